/*
 * Runs AntennaHeightTask as a single-task workflow. The title is chosen from the measure mode in
 * Args, and accepting the workflow always succeeds.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Data;


namespace Brimeto.SCS900.FeatureSet
{
    public class EnterAntennaHeightWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                // When the mode is present and is standing, the title is the standing settings
                // title. A missing mode or any other mode uses the antenna-height title.
                object measureModeData = Args.GetData(WorkflowParams.WFP_AntennaMeasureMode);

                if (measureModeData != null)
                {
                    MEASUREMODE measureMode = (MEASUREMODE)measureModeData;

                    if (measureMode == MEASUREMODE.MEASUREMODE_STANDING)
                    {
                        return SCS900Strings.Lbl_StandingModeSettings;
                    }
                }

                return SCS900Strings.Workflow_AntennaHeight;
            }
        }

        public EnterAntennaHeightWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // One task instance serves as both the initial and the final step.
            AntennaHeightTask enterAntennaHeightWorkflowTask = new AntennaHeightTask(Args);
            AddInitialTask(enterAntennaHeightWorkflowTask);
            SetFinalTask(enterAntennaHeightWorkflowTask);
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            // Accept always returns true, because the height is stored and applied by
            // AntennaHeightTask itself.
            return true;
        }
    }
}
