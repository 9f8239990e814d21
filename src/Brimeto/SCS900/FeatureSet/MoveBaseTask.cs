/*
 * Guides the user through moving a GPS base station. The panel shows an instruction heading and
 * four prompts, and OnAction runs the sequence: it restarts Bluetooth through a workflow, waits
 * for the user to confirm the base has been moved, disconnects the GPS, and copies the move-base
 * point's latitude, longitude, height, code and name into the last-move-base parameters. It then
 * reconnects through PromptReconnectController. If that fails, it keeps asking for base or rover
 * setup until a GPS base/rover workflow succeeds. Validation has nothing to check.
 */
using Brimeto.Notelib;
using Brimeto.SCS900;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Driver.GPS;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;
namespace Brimeto.SCS900.FeatureSet
{
    class MoveBaseTask : WorkflowPanelTask
    {
        /// <summary>
        /// Assigned in OnCreatePanel: the heading first, then the four prompts in order.
        /// </summary>
        IGCStaticTextControl staticText1 = null;
        IGCStaticTextControl staticText2 = null;
        IGCStaticTextControl staticText3 = null;
        IGCStaticTextControl staticText4 = null;
        IGCStaticTextControl staticText5 = null;

        public override Notelib.NLSmartString TaskName
        {
            get { return SCS900Strings.Task_MoveGpsBase; }
        }

        public MoveBaseTask(IWorkflowArgs args) : base(args) { }

        /// <summary>
        /// Builds the panel by adding the heading and then four borderless, multi-line prompts, in
        /// the order they are added; it always reports success.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // Instructions
            staticText1 = UIFactory.CreateStaticTextControl();
            staticText1.StaticText = SCS900Strings.Lbl_Instructions;
            staticText1.HasBorder = false;
            panel.AddControl(staticText1);

            // Instruction 1
            staticText2 = UIFactory.CreateStaticTextControl();
            staticText2.StaticText = SCS900Strings.Msg_MoveBasePrompt1;
            staticText2.IsMultiLine = true;
            staticText2.HasBorder = false;
            panel.AddControl(staticText2);

            // Instruction 2
            staticText3 = UIFactory.CreateStaticTextControl();
            staticText3.StaticText = SCS900Strings.Msg_MoveBasePrompt2;
            staticText3.IsMultiLine = true;
            staticText3.HasBorder = false;
            panel.AddControl(staticText3);

            // Instruction 3
            staticText4 = UIFactory.CreateStaticTextControl();
            staticText4.StaticText = SCS900Strings.Msg_MoveBasePrompt3;
            staticText4.IsMultiLine = true;
            staticText4.HasBorder = false;
            panel.AddControl(staticText4);

            // Instruction 4
            staticText5 = UIFactory.CreateStaticTextControl();
            staticText5.StaticText = SCS900Strings.Msg_MoveBasePrompt4;
            staticText5.IsMultiLine = true;
            staticText5.HasBorder = false;
            panel.AddControl(staticText5);
  
            return true;
        }

        /// <summary>
        /// The task takes no user input, so validation always passes with a null message.
        /// </summary>
        protected override bool OnValidateData(out Brimeto.Notelib.NLSmartString errorMsg)
        {           
            errorMsg = null;  
            return true;
        }

        /// <summary>
        /// Returns false only when the Bluetooth workflow fails or the user cancels the first
        /// prompt. Past that point the method never returns false, because the loop below repeats
        /// until some workflow succeeds.
        /// </summary>
        protected override bool OnAction()
        {
            //need restart bluetoot
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Bluetooth);
            wf.Args.SetData(WorkflowArgs.ConnectGPSArgs.ExternalCaller, true);
            wf.Args.SetData(WorkflowArgs.BluetoothArgs.RunningByUser, true);
            // Stopping here leaves the GPS connected and the saved move-base parameters untouched.
            if (!ExecuteWorkflow(wf))
            {
                return false;
            }

            if (ShowMessageBox(SCS900Strings.Lbl_Instructions,
                SCS900Strings.Msg_MoveBaseAndSetupAtLoc,
                MessageBoxType.OKCancel)
                == MessageBoxResultType.Cancel)
            {
                return false;
            }

            // The receiver is disconnected before the new base position is saved and before any
            // reconnection workflow is run.
            GPSInterface.TheReceivers.DisconnectGps();

            //new move base point, save as last move base
            SetDoubleParamValue(WorkflowArgs.ConnectGPSArgs.LastMoveBaseLongitude, WorkflowArgs.ControlPointArgs.MoveBaseLng.DoubleValue);
            SetDoubleParamValue(WorkflowArgs.ConnectGPSArgs.LastMoveBaseHeight, WorkflowArgs.ControlPointArgs.MoveBaseHt.DoubleValue);
            SetParamValue(WorkflowArgs.ConnectGPSArgs.LastMoveBasePointCode, WorkflowArgs.ControlPointArgs.LastCtrlPointCode.Value);
            SetDoubleParamValue(WorkflowArgs.ConnectGPSArgs.LastMoveBaseLatitude, WorkflowArgs.ControlPointArgs.MoveBaseLat.DoubleValue);
            SetParamValue(WorkflowArgs.ConnectGPSArgs.LastMoveBasePointName, WorkflowArgs.ControlPointArgs.LastCtrlPointName.Value);

            // First reconnection attempt; if it succeeds, no base or rover question is asked.
            if (PromptReconnectController())
            {
                return true;
            }

            // The only way out of this loop is a successful workflow, so the user keeps being
            // asked until one succeeds.
            while (true)
            {
                // The Base and Rover labels are passed for the two answer buttons.
                MessageBoxResultType yesOrNo = ShowMessageBox(SCS900Strings.Msg_SetupBaseRover, MessageBoxType.YesNo,
                        Notelib.NLSmartString.Empty,
                        SCS900Strings.Value_Base, SCS900Strings.Value_Rover);

                // A No result runs a single base/rover workflow with antenna tag 1. Any other
                // result retries the full PromptReconnectController sequence.
                if (yesOrNo == MessageBoxResultType.No)
                {
                    wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPS_Base_Rover);
                    wf.Args.SetData(WorkflowArgs.ConnectGPSArgs.ExternalCaller, true);
                    wf.Args.SetData(WorkflowArgs.GPSBaseRoverArgs.SelectedAntennaTypeTag, 1);

                    if (ExecuteWorkflow(wf))
                    {
                        return true;
                    }
                }
                else if (PromptReconnectController())
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Runs a GPS base/rover workflow with antenna tag 0, asks the user to reconnect and resume
        /// calibration, then runs a second one with antenna tag 1. Returns false if the first
        /// workflow fails or the user cancels; otherwise returns the result of the second run.
        /// </summary>
        protected bool PromptReconnectController()
        {
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPS_Base_Rover);
            wf.Args.SetData(WorkflowArgs.GPSBaseRoverArgs.SelectedAntennaTypeTag, 0);
            wf.Args.SetData(WorkflowArgs.ConnectGPSArgs.ExternalCaller, true);
            wf.Args.SetData(XorStringDecoder.Decode("", 59288), false);

            if (!ExecuteWorkflow(wf))
            {
                return false;
            }

            if (ShowMessageBox(SCS900Strings.Lbl_Instructions,
                SCS900Strings.Msg_ReconnectControllerResumeCalib,
                MessageBoxType.OKCancel)
                == MessageBoxResultType.Cancel)
            {
                return false;
            }

            // A new workflow object is created for the second run instead of reusing the first.
            wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPS_Base_Rover);
            wf.Args.SetData(WorkflowArgs.GPSBaseRoverArgs.SelectedAntennaTypeTag, 1);
            wf.Args.SetData(WorkflowArgs.ConnectGPSArgs.ExternalCaller, true);

            return ExecuteWorkflow(wf);
        }
    }
}
