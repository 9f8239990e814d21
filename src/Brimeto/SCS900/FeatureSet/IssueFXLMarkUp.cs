/*
 * Defines two feature-panel workflows and the asynchronous command that writes an RTF report for a
 * feature. Each workflow constructor makes one task both the initial and the final task, so each
 * workflow consists of that single task. Only the supervisor report workflow overrides
 * OnCreateFinalCommand, so finishing its task runs ReportGenerationCommand. That command reads the
 * feature code and target directory from the task arguments in OnExecute, calls
 * RTFDocument.CreateReport, and keeps the result in m_ok. OnFinish then reads m_ok to show a
 * success or error message.
 */
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    public class SupervisorReportMarkUpWorkflow : FeaturePanelBasedWorkflow
    {
        public SupervisorReportMarkUpWorkflow(IWorkflowArgs args)
            : base(args)
        {
            ExistingPointTask task = new ExistingPointTask(Args);
            this.AddInitialTask(task);
            // The same task is registered as both initial and final, so completing it ends the
            // workflow and triggers the final command.
            this.SetFinalTask(task);
        }

        protected override WorkflowCommand OnCreateFinalCommand(WorkflowPanelTask task)
        {
            // Ties the final command to the finished task, whose Args supply FEATURE_DATA and
            // DIRECTORY to OnExecute.
            return new ReportGenerationCommand(task);
        }

        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Title_SupervisorReport;
            }
        }
    }

    public class IssueFXLMarkUpWorkflow : FeaturePanelBasedWorkflow
    {
        public IssueFXLMarkUpWorkflow(IWorkflowArgs args)
            : base(args)
        {
            IssuePointTask task = new IssuePointTask(Args);
            this.AddInitialTask(task);
            this.SetFinalTask(task);
        }

        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.TapAndHold_GenIssueReport;
            }
        }
    }
}

internal class ReportGenerationCommand : AsynchronousCommand
{
    public override bool IsCancelEnabled
    {
        get
        {
            // Report creation cannot be cancelled once started, so OnCancel just reports success.
            return false;
        }
    }

    protected override bool OnCancel()
    {
        return true;
    }

    protected override bool OnStart()
    {
        return true;
    }

    private NLSmartString m_errorMsg;
    /// <summary>
    /// Set in OnExecute and read in OnFinish. It stays false, its default, when the required data
    /// is missing, so OnFinish shows the error message.
    /// </summary>
    private bool m_ok;

    public ReportGenerationCommand(WorkflowPanelTask args) : base(args)
    {
    }

    protected override bool OnExecute()
    {
        FxlCodeAttribute code = Task.Args.GetData("FEATURE_DATA") as FxlCodeAttribute; // IGNORE:C0103
        string destinationDirectory = Task.Args.GetData("DIRECTORY") as string; // IGNORE:C0103
        // A missing or wrongly typed FEATURE_DATA or DIRECTORY value fails the command before any
        // file is written.
        if (code == null || destinationDirectory == null)
        {
            return false;
        }

        m_ok = RTFDocument.CreateReport(destinationDirectory, code, Task.GetUIFactory().Application);

        return m_ok;
    }
    protected override bool OnFinish()
    {
        if (m_ok)
        {
            ShowInfoMessage(SCS900Strings.Msg_ReportCreated);
        }
        else
        {
            // Returning false marks the finish step as failed after the user has seen the error.
            ShowErrorMessage(SCS900Strings.Err_ErrorWhileCreatingReport);
            return false;
        }
        return true;
    }
}
