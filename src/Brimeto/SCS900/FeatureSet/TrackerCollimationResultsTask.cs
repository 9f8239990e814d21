/*
 * Shows the outcome of a tracker collimation run and lets the user decide whether to keep it.
 * Building the panel formats the old and new horizontal and vertical collimation errors as angles
 * into a report. Below the report sits a single save checkbox, checked and enabled only when
 * CollimationArgs.GotError is false. OnAction writes the same four values plus a Yes/No acceptance
 * into a global result log section. The nested post command reads the same checkbox and either
 * stores the new results on the instrument or cancels the collimation, so both rely on
 * OnCreatePanel having assigned checkBoxCtrl first.
 */
using System;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;
using Converter = Brimeto.SCS900.Framework.Converter;

namespace Brimeto.SCS900.FeatureSet
{
    public class TrackerCollimationResultsTask : WorkflowPanelTask
    {
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Menu_TsCalibration;
            }
        }

        public TrackerCollimationResultsTask(IWorkflowArgs args)
            : base(args)
        {
            // The command keeps this task as its parent so that OnExecute can read checkBoxCtrl;
            // it is registered before any panel exists, and its constructor only stores the
            // reference.
            SetPostCommand(new TrackerCollimationCommand(this));
        }

        /// <summary>
        /// Both controls stay null until OnCreatePanel assigns them, so OnAction and the nested
        /// command depend on the panel having been created first.
        /// </summary>
        public IGCReportControl reportCtrl;
        public IGCCheckBoxGroupControl checkBoxCtrl;
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            this.reportCtrl = UIFactory.CreateReportControl();
            {
                ReportGroupItem groupItem;
                // This untitled-content group only carries the report's heading; the value rows go
                // into the two groups that follow.
                groupItem = new ReportGroupItem(0, SCS900Strings.Txt_TrackerCollimation, null);
                // add the report group to report
                reportCtrl.AddReportItem(groupItem);
            }
            ReportGroupItem oldErrorGroup = new ReportGroupItem(0, SCS900Strings.Txt_OldValues, null);
            // Every value passes through the shared angle formatter, so the displayed unit and
            // precision come from that formatter rather than from this task.
            oldErrorGroup.AddItem(SCS900Strings.Lbl_Hcollimation, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(CollimationArgs.OldHError.DoubleValue));
            oldErrorGroup.AddItem(SCS900Strings.Lbl_Vcollimation, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(CollimationArgs.OldVError.DoubleValue));
            reportCtrl.AddReportItem(oldErrorGroup);

            ReportGroupItem newErrorGroup = new ReportGroupItem(0, SCS900Strings.Txt_NewValues, null);
            newErrorGroup.AddItem(SCS900Strings.Lbl_Hcollimation, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(CollimationArgs.NewHError.DoubleValue));
            newErrorGroup.AddItem(SCS900Strings.Lbl_Vcollimation, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(CollimationArgs.NewVError.DoubleValue));
            reportCtrl.AddReportItem(newErrorGroup);

            // add the report to panel
            panel.AddControl(reportCtrl);

            // The group holds exactly one box, so index 0 here, in OnAction and in OnExecute
            // always means the save-new-values box.
            this.checkBoxCtrl = UIFactory.CreateCheckBoxGroupControl();

            checkBoxCtrl.AddCheckBox(SCS900Strings.Lbl_SaveNewValues);
            panel.AddControl(checkBoxCtrl);

            // When GotError is true the box is forced unchecked and disabled, so the user cannot
            // choose to save; OnAction then logs acceptance No and the command cancels the
            // collimation instead of storing it.
            if (!CollimationArgs.GotError.BoolValue)
            {
                checkBoxCtrl.SetChecked(0, true);
                checkBoxCtrl.Enabled = true;
            }
            else
            {
                checkBoxCtrl.SetChecked(0, false);
                checkBoxCtrl.Enabled = false;
            }
            // return true if page created successfully 
            return true;
        }

        /// <summary>
        /// The panel has nothing that needs checking, so validation always passes and leaves no
        /// message.
        /// </summary>
        protected override bool OnValidateData(out Notelib.NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }

        protected override bool OnAction()
        {
            // The section is flagged both global and result; the group below has no title, so its
            // rows appear directly under the section heading.
            IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_Collimation, LoggerFlags.Global | LoggerFlags.Result);
            {
                ReportGroupItem groupItem;
                groupItem = new ReportGroupItem(0, null, null);

                groupItem.AddItem(SCS900Strings.Lbl_ControlPointType, SCS900Strings.Txt_TrackerCollimation);
                groupItem.AddItem(SCS900Strings.Lbl_OldHA, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(CollimationArgs.OldHError.DoubleValue));
                groupItem.AddItem(SCS900Strings.Lbl_OldVA, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(CollimationArgs.OldVError.DoubleValue));
                groupItem.AddItem(SCS900Strings.Lbl_NewHA, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(CollimationArgs.NewHError.DoubleValue));
                groupItem.AddItem(SCS900Strings.Lbl_NewVA, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Angle).ToString(CollimationArgs.NewVError.DoubleValue));

                // Acceptance mirrors the checkbox at the time of the action, the same state the
                // post command uses to choose between storing and cancelling.
                if (!checkBoxCtrl.IsChecked(0))
                {
                    groupItem.AddItem(SCS900Strings.Lbl_Acceptance, SCS900Strings.Value_No);
                }
                else
                {
                    groupItem.AddItem(SCS900Strings.Lbl_Acceptance, SCS900Strings.Value_Yes);

                }
                // add the report group to report
                section.AddReportGroupItem(groupItem);
            }
            // Save comes after the group is added, so the section is written with all six rows.
            section.Save();

            return true;
        }

        /// <summary>
        /// Carries out the instrument side of the user's choice as an asynchronous step; its start,
        /// finish and cancel hooks do nothing but report success.
        /// </summary>
        class TrackerCollimationCommand : AsynchronousCommand
        {
            #region Members & Methods

            TrackerCollimationResultsTask trackerCollimationResultsTask;

            #endregion

            #region Members

            /// <summary>
            /// The cancel button is both hidden and disabled, so the user cannot interrupt the
            /// instrument call from the wait box.
            /// </summary>
            public override bool HideCancelButton
            {
                get
                {
                    return true;
                }
            }

            public override bool IsCancelEnabled
            {
                get
                {
                    return false;
                }
            }

            #endregion

            #region Methods

            public TrackerCollimationCommand(TrackerCollimationResultsTask parent) : base(parent)
            {
                trackerCollimationResultsTask = parent;
            }

            protected override bool OnStart()
            {
                return true;
            }

            protected override bool OnExecute()
            {
                // Unchecked, including the forced case after an error, drops the pending
                // collimation; checked first updates the wait message and then stores the results
                // on the instrument.
                if (!trackerCollimationResultsTask.checkBoxCtrl.IsChecked(0))
                {
                    InstrumentsInterface.TheInstruments.CancelCollimationProcess();
                }
                else
                {
                    this.UpdateWaitMessageBox(SCS900Strings.Lbl_SavingNewErrors);
                    InstrumentsInterface.TheInstruments.StoreCollimationResults();
                }
                // True is returned from both branches, so the outcome of the instrument calls is
                // not reported back through this method.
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
            #endregion
        }
    }
}
