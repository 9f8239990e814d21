// Stand-in for the host application: the check confirm workflow (shows a check report, stores the checked point on accept).
using System;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Shows the check report its caller hands it (CheckConfirmArgs.Report) with the name the checked
    /// point gets (CreateCheckPtArgs.AssignName) and a note. Accept hands the name, code, note and result
    /// (in tolerance or not, from the check model's report) to the caller's handler, which stores the
    /// checked point; the workflow is accepted when a point was stored.
    /// </summary>
    public class CheckConfirmWorkflow : WorkflowBase
    {
        private GCExpandablePanel panel;
        private GCEditableTextControl nameControl;
        private GCEditableTextControl noteControl;

        public CheckConfirmWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("CheckConfirmWorkflow"); }
        }

        public override IGCExpandablePanel CurrentPanel
        {
            get { return panel; }
        }

        internal override void OnStartRun()
        {
            panel = new GCExpandablePanel();
            var reportControl = new GCReportControl();
            Brimeto.SCS900.Framework.Data.Report report = Args.GetData(CheckConfirmArgs.Report) as Brimeto.SCS900.Framework.Data.Report;
            if (report != null)
            {
                foreach (ReportGroupItem item in report.GetReportGroupItems().Where(i => i != null))
                {
                    reportControl.AddReportItem(item);
                }
            }

            panel.AddControl(reportControl);
            nameControl = new GCEditableTextControl { LabelText = SCS900Strings.Lbl_PointName, ValueText = Args.GetData(CreateCheckPtArgs.AssignName) as NLSmartString };
            panel.AddControl(nameControl);
            noteControl = new GCEditableTextControl { LabelText = SCS900Strings.Lbl_Note };
            panel.AddControl(noteControl);
        }

        internal override void OnUserAccept()
        {
            BaseCheckModel checkModel = Args.GetData(CheckConfirmArgs.CheckModel) as BaseCheckModel;
            Args.SetData(Param.CheckPointName, nameControl.ValueText);
            Args.SetData(Param.CheckPointNamePart1, Args.GetData(CheckConfirmArgs.CheckPointCode) as NLSmartString ?? NLSmartString.Empty);
            Args.SetData(Param.Note, noteControl.ValueText);
            Args.SetData(Param.CheckResult, checkModel == null || checkModel.InTolerance);
            Args.SetData(Param.PhotoFile, new string[0]);
            Args.SetData(Param.CheckCriteria, Args.GetData(CheckMarkingWorkflowArgs.Inspections));
            Args.SetData(Brimeto.SCS900.Framework.Util.StringConstants.str_ShowAdditionalOffsets, false);

            CheckReportDataModel uiModel = Args.GetData(CheckConfirmArgs.UiInputModel) as CheckReportDataModel;
            IGCPoint stored = uiModel != null && uiModel.CreateCheckPointHandler != null ? uiModel.CreateCheckPointHandler(Args) : null;
            Finish(stored != null ? WorkflowResult.Accepted : WorkflowResult.Cancelled);
        }

        internal override void OnUserCancel()
        {
            Finish(WorkflowResult.Cancelled);
        }
    }
}
