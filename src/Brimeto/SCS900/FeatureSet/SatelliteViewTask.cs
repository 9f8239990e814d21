/*
 * Shows live satellite status in a workflow panel: a sky view, the count of satellites used, the
 * fix type, horizontal and vertical precision, and PDOP, HDOP and VDOP, plus a GPS-only checkbox
 * and a tolerances button. OnCreatePanel builds the controls and then subscribes two handlers to
 * receiver events on GPSInterface.TheReceivers, and OnDestroyPanel removes them. The
 * satellite-info handler feeds the sky view and the count. The status handler refreshes the
 * precision and DOP labels and repaints the panel only when the fix-type text changes. The
 * checkbox state is kept in m_bEnableNonGps, which the nested EnableNonGpsCommand later sends to
 * the receivers.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using System.Windows.Forms;
using Brimeto.SCS900.UI;

using Brimeto.SCS900.Framework.Localization;
using Brimeto.SCS900.Framework.Manager;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Position;

using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.GPS.Espx;


namespace Brimeto.SCS900.FeatureSet
{
    public class SatelliteViewTask : WorkflowPanelTask
    {
        /// <summary>
        /// These controls are created in OnCreatePanel, and the GPS event handlers write to them,
        /// so the handlers rely on OnCreatePanel having run before the event subscriptions take
        /// effect.
        /// </summary>
        protected IGCSatelliteViewControl m_SatelliteControl;
        protected IGCStaticTextControl m_SatNumberUsed;
        protected IGCStaticTextControl m_SatSolution;
        protected IGCStaticTextControl m_SatPrecisionLabel;
        protected IGCStaticSpacerControl m_HPrecisionSpacer;
        protected IGCStaticTextControl m_HPrecision;
        protected IGCStaticSpacerControl m_VPrecisionSpacer;
        protected IGCStaticTextControl m_VPrecision;
        protected IGCStaticSpacerControl m_PdopSpacer;
        protected IGCStaticTextControl m_Pdop;
        protected IGCStaticSpacerControl m_HdopSpacer;
        protected IGCStaticTextControl m_Hdop;
        protected IGCStaticSpacerControl m_VdopSpacer;
        protected IGCStaticTextControl m_Vdop;

        /// <summary>
        /// Spacers 0 to 4 are created only when UIFactory.IsPortrait is true, and m_Spacer3 also
        /// needs a non-RTK connection, so in landscape they stay null; any new code that touches
        /// them must check for null first.
        /// </summary>
        protected IGCStaticSpacerControl m_Spacer0;
        protected IGCStaticSpacerControl m_Spacer1;
        protected IGCStaticSpacerControl m_Spacer2;
        protected IGCStaticSpacerControl m_Spacer3;
        protected IGCStaticSpacerControl m_Spacer4;
        protected IGCButtonGroupControl m_ToleranceButton;
        /// <summary>
        /// The checkbox is always created, wired and given a checked state, but it is added to the
        /// panel only when the last connection type is not RTK.
        /// </summary>
        protected IGCCheckBoxGroupControl m_GpsOnlyCheckBox;

        // TASK NAME
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_GpsStatus; }
        }

        // WORKFLOW CONSTRUCTOR
        public SatelliteViewTask(IWorkflowArgs args) :
            base(args)
        {
            // The action button reads Close, and OnAction below performs no work of its own.
            SetActionButtonText(SCS900Strings.Btn_Close);
        }

        /// <summary>
        /// Holds the inverse of the checkbox: checked (GPS only) means false. OnCreatePanel sets it
        /// from the receivers' current setting, GpsOnly_ItemClick sets it on each click, and
        /// EnableNonGpsCommand.OnExecute reads it.
        /// </summary>
        public bool m_bEnableNonGps = true;

        /// <summary>
        /// Runs on every satellite-info event: the raw data always goes to the sky view, but the
        /// count label is reassigned only when its formatted text differs, which avoids needless
        /// redraws.
        /// </summary>
        protected void GPSManager_NewSatInfo(object send, SatInfoUpdateEventArg SatInfoArgs)
        {
            IGCSatelliteViewControl SatelliteControl = m_SatelliteControl;

            SatelliteControl.SetSvOutputData(SatInfoArgs.Data);

            // For example, m_iNumSatsUsedInPos = 8 produces the Lbl_SatsInUse label formatted with
            // "8".
            NLSmartString SatNumber = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_SatsInUse, NLSmartString.From(SatInfoArgs.Data.m_iNumSatsUsedInPos));
            if (m_SatNumberUsed.StaticText != SatNumber)
            {
                m_SatNumberUsed.StaticText = SatNumber;
            }
        }

        public void GPSManager_NewStatusData(object sender, StatusUpdateEventArg NewStatusDataArgs)
        {
            // All five values keep this fixed start value unless m_bValidData is set, so invalid
            // status data is formatted from this value rather than from the last good reading.
            double HRMS = - 9.99e+27;
            double VRMS = - 9.99e+27;
            double PDOP = - 9.99e+27;
            double HDOP = - 9.99e+27;
            double VDOP = - 9.99e+27;
            // Becomes true only when the fix-type text changes, and it decides whether the panel
            // is repainted at the end.
            bool UpdatedSatelliteStatus = false;

            if (NewStatusDataArgs.Data.m_bValidData)
            {
                HRMS = NewStatusDataArgs.Data.m_dHRms;
                VRMS = NewStatusDataArgs.Data.m_dVRms;

                PDOP = NewStatusDataArgs.Data.m_dPdop;
                HDOP = NewStatusDataArgs.Data.m_dHdop;
                VDOP = NewStatusDataArgs.Data.m_dVdop;
            }

            // Horizontal precision
            NLSmartString HorzPrecision = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HorzPrecision_Abbr, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Horizontal).ToString(HRMS, false, true));
            // The DOP labels use fixed, non-localized text and the DOP formatter, with an extra
            // argument 1 that the horizontal and vertical precision calls do not pass.
            NLSmartString PDOP_ = SCS900Strings.ValueLabelWithValueFormat(NLSmartString.FromFixedText("PDOP:"), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOP).ToString(PDOP, false, true, 1));
            NLSmartString VDOP_ = SCS900Strings.ValueLabelWithValueFormat(NLSmartString.FromFixedText("VDOP:"), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOP).ToString(VDOP, false, true, 1));
            NLSmartString HDOP_ = SCS900Strings.ValueLabelWithValueFormat(NLSmartString.FromFixedText("HDOP:"), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DOP).ToString(HDOP, false, true, 1));

            NLSmartString VertPrecision = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VertPrecision_Abbr, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Vertical).ToString(VRMS, false, true));
            // The solution type is read whether or not m_bValidData is set, so the fix label still
            // follows the receiver when the precision values are invalid.
            NLSmartString SatSolution = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_PositionFix, gpsRawData.GetSolutionType(NewStatusDataArgs.Data.SolutionType));
            // only update solution type if necessary to avoid 
            // unusable UI issue
            if (m_SatSolution.StaticText != SatSolution)
            {
                m_SatSolution.StaticText = SatSolution;
                UpdatedSatelliteStatus = true;
            }
            // The precision and DOP labels change in place without setting UpdatedSatelliteStatus,
            // so only a fix-type change triggers RefreshPanelDisplay.
            if (m_HPrecision.StaticText != HorzPrecision)
            {
                m_HPrecision.StaticText = HorzPrecision;
            }
            if (m_VPrecision.StaticText != VertPrecision)
            {
                m_VPrecision.StaticText = VertPrecision;
            }
            if (m_Pdop.StaticText != PDOP_)
            {
                m_Pdop.StaticText = PDOP_;
            }
            if (m_Hdop.StaticText != HDOP_)
            {
                m_Hdop.StaticText = HDOP_;
            }
            if (m_Vdop.StaticText != VDOP_)
            {
                m_Vdop.StaticText = VDOP_;
            }

            // Check if the RTK status was changed.
            if (UpdatedSatelliteStatus == true)
            {
                // Repaint pannel.
                RefreshPanelDisplay();
            }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // Controls appear in the panel in the order AddControl is called, so moving these
            // calls rearranges the layout.
            m_SatelliteControl = UIFactory.CreateSatelliteViewControl();
            m_SatelliteControl.AutoWidth = 45;

            m_SatNumberUsed = UIFactory.CreateStaticTextControl();
            m_SatNumberUsed.AutoWidth = 45;
            m_SatNumberUsed.HasBorder = false;
            m_SatNumberUsed.StaticText = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_SatsInUse, NLSmartString.From(0));
            panel.AddControl(m_SatelliteControl);
            panel.AddControl(m_SatNumberUsed);

            m_SatSolution = UIFactory.CreateStaticTextControl();
            m_SatSolution.AutoWidth = 45;
            m_SatSolution.HasBorder = false;
            m_SatSolution.IsMultiLine = true;
            // Until the first events arrive, the fix label shows RTK_SOLUTION_NONE, the count
            // shows 0, and the precision and DOP labels show the missing-value placeholder.
            m_SatSolution.StaticText = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_PositionFix, gpsRawData.GetSolutionType(rtkSolutionType.RTK_SOLUTION_NONE));
            panel.AddControl(m_SatSolution);
            // The elevation mask is read here once and read again only after the Ctrl+M workflow
            // in Panel_KeyUp.
            m_SatelliteControl.SetElevationMask(GPSInterface.TheReceivers.GetElevationMask());

            m_SatPrecisionLabel = UIFactory.CreateStaticTextControl();
            m_SatPrecisionLabel.AutoWidth = 45;
            m_SatPrecisionLabel.HasBorder = false;
            m_SatPrecisionLabel.StaticTextLabel = SCS900Strings.Lbl_Precision;
            panel.AddControl(m_SatPrecisionLabel);

            m_HPrecisionSpacer = UIFactory.CreateStaticSpacerControl();
            m_HPrecisionSpacer.AutoWidth = 5;

            m_VPrecisionSpacer = UIFactory.CreateStaticSpacerControl();
            m_VPrecisionSpacer.AutoWidth = 5;

            m_HPrecision = UIFactory.CreateStaticTextControl();
            m_HPrecision.AutoWidth = 45;
            m_HPrecision.HasBorder = false;
            m_HPrecision.StaticText = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HorzPrecision_Abbr, NLConstants.NL_MISSING_SMARTSTRING);

            m_VPrecision = UIFactory.CreateStaticTextControl();
            m_VPrecision.AutoWidth = 45;
            m_VPrecision.HasBorder = false;
            m_VPrecision.StaticText = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VertPrecision_Abbr, NLConstants.NL_MISSING_SMARTSTRING);

            panel.AddControl(m_HPrecisionSpacer);
            panel.AddControl(m_HPrecision);
            panel.AddControl(m_VPrecisionSpacer);
            panel.AddControl(m_VPrecision);

            // In portrait, a 40-wide spacer goes before each of the PDOP, HDOP and VDOP rows;
            // landscape leaves these spacers out.
            if(UIFactory.IsPortrait)
            {
                m_Spacer0 = UIFactory.CreateStaticSpacerControl();
                m_Spacer0.AutoWidth = 40;
                panel.AddControl(m_Spacer0); 
            }

            m_PdopSpacer = UIFactory.CreateStaticSpacerControl();
            m_PdopSpacer.AutoWidth = 5;
            m_Pdop = UIFactory.CreateStaticTextControl();
            m_Pdop.AutoWidth = 45;
            m_Pdop.HasBorder = false;
            m_Pdop.StaticText = SCS900Strings.ValueLabelWithValueFormat(NLSmartString.FromFixedText("PDOP:"), NLConstants.NL_MISSING_SMARTSTRING);
            panel.AddControl(m_PdopSpacer);
            panel.AddControl(m_Pdop);

            if(UIFactory.IsPortrait)
            {
                m_Spacer1 = UIFactory.CreateStaticSpacerControl();
                m_Spacer1.AutoWidth = 40;
                panel.AddControl(m_Spacer1); 
            }

            m_HdopSpacer = UIFactory.CreateStaticSpacerControl();
            m_HdopSpacer.AutoWidth = 5;
            m_Hdop = UIFactory.CreateStaticTextControl();
            m_Hdop.AutoWidth = 45;
            m_Hdop.HasBorder = false;
            m_Hdop.StaticText = SCS900Strings.ValueLabelWithValueFormat(NLSmartString.FromFixedText("HDOP:"), NLConstants.NL_MISSING_SMARTSTRING);
            panel.AddControl(m_HdopSpacer);
            panel.AddControl(m_Hdop);

            if(UIFactory.IsPortrait)
            {
                m_Spacer2 = UIFactory.CreateStaticSpacerControl();
                m_Spacer2.AutoWidth = 40;
                panel.AddControl(m_Spacer2); 
            }

            m_VdopSpacer = UIFactory.CreateStaticSpacerControl();
            m_VdopSpacer.AutoWidth = 5;
            m_Vdop = UIFactory.CreateStaticTextControl();
            m_Vdop.AutoWidth = 45;
            m_Vdop.HasBorder = false;
            m_Vdop.StaticText = SCS900Strings.ValueLabelWithValueFormat(NLSmartString.FromFixedText("VDOP:"), NLConstants.NL_MISSING_SMARTSTRING);
            panel.AddControl(m_VdopSpacer);
            panel.AddControl(m_Vdop);

            m_GpsOnlyCheckBox = UIFactory.CreateCheckBoxGroupControl();
            m_GpsOnlyCheckBox.AddCheckBox(SCS900Strings.Item_GpsOnly);
            m_GpsOnlyCheckBox.AutoWidth = 45;
            // When the last connection was RTK the checkbox stays off the panel, yet the click
            // handler and the checked state below are still applied to it.
            if (Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastConnectionType.IntValue != (int)CONNECTION_TYPE.CONNECTION_TYPE_RTK)
            {
                if(UIFactory.IsPortrait)
                {
                    m_Spacer3 = UIFactory.CreateStaticSpacerControl();
                    m_Spacer3.AutoWidth = 45;
                    panel.AddControl(m_Spacer3); 
                }

                panel.AddControl(m_GpsOnlyCheckBox);
            }
            m_GpsOnlyCheckBox.ItemClick += new ItemClickHandler(GpsOnly_ItemClick);

            // Starts the checkbox and the flag from the receivers' current setting so the two
            // agree before any click: non-GPS enabled gives unchecked and true, and otherwise
            // checked and false.
            if (GPSInterface.TheReceivers.NonGpsSVsEnabled())
            {
                m_bEnableNonGps = true;
                m_GpsOnlyCheckBox.SetChecked(0, false);
            }
            else
            {
                m_GpsOnlyCheckBox.SetChecked(0, true);
                m_bEnableNonGps = false;
            }

            if(UIFactory.IsPortrait)
            {
                m_Spacer4 = UIFactory.CreateStaticSpacerControl();
                m_Spacer4.AutoWidth = 45;
                panel.AddControl(m_Spacer4); 
            }

            m_ToleranceButton = UIFactory.CreateButtonGroupControl();
            m_ToleranceButton.AutoWidth = 45;
            // The anonymous delegate forwards the button press to ToleranceClicked, which opens
            // the tolerance list workflow.
            m_ToleranceButton.AddButton(SCS900Strings.Btn_Tolerances, delegate { ToleranceClicked(); });

            panel.AddControl(m_ToleranceButton);

            // Watch for Updates to GPS Data
            GPSInterface.TheReceivers.NewSatInfo += new GPSInterface.NewSatInfoDelegate(GPSManager_NewSatInfo);

            // Both GPS subscriptions are made only after every control exists, because their
            // handlers write to those controls; each subscription is paired with a removal in
            // OnDestroyPanel.
            panel.KeyUp += new KeyEventHandler(Panel_KeyUp);
            // Start GPS Data Acquisition
            GPSInterface.TheReceivers.NewStatusData += new GPSInterface.NewStatusDataDelegate(GPSManager_NewStatusData);

            return true;
        }

        protected override void OnDestroyPanel()
        {
            // Removing a freshly built delegate works because delegate equality compares target
            // and method. Without these removals the receivers would keep calling handlers on a
            // destroyed panel and keep the task reachable.
            GPSInterface.TheReceivers.NewSatInfo -= new GPSInterface.NewSatInfoDelegate(GPSManager_NewSatInfo);
            GPSInterface.TheReceivers.NewStatusData -= new GPSInterface.NewStatusDataDelegate(GPSManager_NewStatusData);
            base.OnDestroyPanel();
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // The panel has no user input to check, so validation always succeeds with no message.
            errorMsg = null;
            return true;
        }

        protected override bool OnAction()
        {

            return true;
        }

        /// <summary>
        /// The index argument is ignored and only item 0 is read. The flag must be set before the
        /// command runs, because OnExecute reads it from this task.
        /// </summary>
        protected void GpsOnly_ItemClick(int i)
        {
            if (m_GpsOnlyCheckBox.IsChecked(0))
            {
                m_bEnableNonGps = false;
            }
            else
            {
                m_bEnableNonGps = true;
            }

            RunCommandUntilFinish(new EnableNonGpsCommand(this));
        }

        protected void ToleranceClicked()
        {
            IWorkflow ToleranceWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TOLERANCE_LIST);
            ExecuteWorkflow(ToleranceWorkflow);
        }

        protected void Panel_KeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+O opens the receiver selection workflow.
            if (e.Control == true)
            {
                if (e.KeyCode == Keys.O)
                {
                    IWorkflow ChooseReceiverWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_CHOOSE_RECEIVER);
                    ExecuteWorkflow(ChooseReceiverWorkflow);
                }
            }
            if (e.KeyCode == Keys.M && e.Control) //Ctrl+M - Manual search for Receiver
            {
                IWorkflow ManualReceiverIDWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_MANUAL_RECEIVER_ID);
                ExecuteWorkflow(ManualReceiverIDWorkflow);
                // Re-reads the elevation mask after the manual receiver ID workflow is started, so
                // the sky view uses the mask the receivers report at that point.
                m_SatelliteControl.SetElevationMask(GPSInterface.TheReceivers.GetElevationMask());
            }
        }

        /// <summary>
        /// An asynchronous command whose only work is in OnExecute; OnStart, OnFinish and OnCancel
        /// do nothing but report success.
        /// </summary>
        internal class EnableNonGpsCommand : AsynchronousCommand
        {
            protected SatelliteViewTask OwnerTask;
            /// <summary>
            /// Cancel is both hidden and disabled, so the receiver setting change cannot be
            /// interrupted from the UI.
            /// </summary>
            public override bool HideCancelButton
            {
                get { return true; }
            }
            public override bool IsCancelEnabled
            {
                get { return false; }
            }

            public EnableNonGpsCommand(SatelliteViewTask task) : base(task) { OwnerTask = task; }
            protected override bool OnStart()
            {
                return true;
            }
            protected override bool OnExecute()
            {
                // The flag is read from the owning task when the command executes, not captured
                // when the command is constructed.
                GPSInterface.TheReceivers.EnableNonGpsSvs(OwnerTask.m_bEnableNonGps);
                return true;
            }
            protected override bool OnFinish()
            {
                return true;
            }
            protected override bool OnCancel()
            {
                return true;
            }
        }
    }
}
