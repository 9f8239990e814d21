// Stand-in for the host application: commands a task runs before or after its panel (run to their end headless).
using Brimeto.Notelib;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>A piece of work a task runs; true from Run when it succeeded.</summary>
    public abstract class WorkflowCommand
    {
        protected WorkflowCommand(WorkflowPanelTask task)
        {
            Task = task;
        }

        public WorkflowPanelTask Task { get; }

        public IWorkflowArgs Args
        {
            get { return Task != null ? Task.Args : null; }
        }

        /// <summary>Whether the run succeeded (set when it ends).</summary>
        public bool IsSuccess { get; protected set; }

        public virtual bool IsCancelEnabled
        {
            get { return true; }
        }

        public virtual bool HideCancelButton
        {
            get { return false; }
        }

        /// <summary>The last text of the wait message box.</summary>
        public NLSmartString WaitMessage { get; private set; }

        /// <summary>True once the user cancelled the command.</summary>
        public bool IsCancelled { get; private set; }

        /// <summary>Whether the wait box shows a progress bar.</summary>
        public bool IsProgressBarShown { get; private set; }

        internal abstract bool Run();

        /// <summary>The user presses cancel on the wait box.</summary>
        public void Cancel()
        {
            if (IsCancelEnabled)
            {
                IsCancelled = true;
            }
        }

        protected void ShowProgressBar(bool show)
        {
            IsProgressBarShown = show;
        }

        protected void ShowInfoMessage(NLSmartString message)
        {
            GetUIFactory().ShowInfoMessage(message);
        }

        protected void SetIntParamValue(IntParam param, int value)
        {
            param.IntValue = value;
        }

        protected void SetBoolParamValue(BoolParam param, bool value)
        {
            param.BoolValue = value;
        }

        protected void SetDoubleParamValue(DoubleParam param, double value)
        {
            param.DoubleValue = value;
        }

        public IGCUIFactory GetUIFactory()
        {
            return Task != null ? Task.GetUIFactory() : WorkflowManager.Instance.UIFactory;
        }

        protected void UpdateWaitMessageBox(NLSmartString message)
        {
            WaitMessage = message;
        }

        protected void ShowErrorMessage(NLSmartString message)
        {
            GetUIFactory().ShowMessageBox(message, MessageBoxType.Error);
        }

        protected MessageBoxResultType ShowYesNoMessage(NLSmartString message)
        {
            return GetUIFactory().ShowMessageBox(message, MessageBoxType.YesNo);
        }

        protected MessageBoxResultType ShowYesNoMessage(NLSmartString message, NLSmartString yesText, NLSmartString noText)
        {
            return GetUIFactory().ShowMessageBox(message, MessageBoxType.YesNo);
        }
    }

    /// <summary>A command that runs at once: execute, then finish.</summary>
    public abstract class SynchronousCommand : WorkflowCommand
    {
        protected SynchronousCommand(WorkflowPanelTask task)
            : base(task)
        {
        }

        protected abstract bool OnExecute();

        protected virtual bool OnFinish()
        {
            return true;
        }

        internal override bool Run()
        {
            IsSuccess = OnExecute();
            return OnFinish() && IsSuccess;
        }
    }

    /// <summary>A synchronous command that does nothing and succeeds.</summary>
    public class NullSynchronousCommand : SynchronousCommand
    {
        public NullSynchronousCommand(WorkflowPanelTask task)
            : base(task)
        {
        }

        protected override bool OnExecute()
        {
            return true;
        }
    }

    /// <summary>A command with a wait box: start, execute, finish (headless: run one after another).</summary>
    public abstract class AsynchronousCommand : WorkflowCommand
    {
        protected AsynchronousCommand(WorkflowPanelTask task)
            : base(task)
        {
        }

        protected virtual NLSmartString InitMsg
        {
            get { return NLSmartString.Empty; }
        }

        protected virtual bool ShouldDelayStart
        {
            get { return false; }
        }

        protected virtual bool OnStart()
        {
            return true;
        }

        protected abstract bool OnExecute();

        protected virtual bool OnCancel()
        {
            return true;
        }

        protected virtual bool OnFinish()
        {
            return true;
        }

        internal override bool Run()
        {
            UpdateWaitMessageBox(InitMsg);
            if (!OnStart())
            {
                IsSuccess = false;
                return false;
            }

            IsSuccess = OnExecute();
            return OnFinish() && IsSuccess;
        }
    }
}

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Runs a task's action handler as a command.</summary>
    internal sealed class ActionCommand : SynchronousCommand
    {
        private readonly CommandActionHandler action;

        public ActionCommand(WorkflowPanelTask task, CommandActionHandler action, Brimeto.Notelib.NLSmartString waitMessage)
            : base(task)
        {
            this.action = action;
            if (waitMessage != null)
            {
                UpdateWaitMessageBox(waitMessage);
            }
        }

        protected override bool OnExecute()
        {
            if (action != null)
            {
                action(this);
            }

            return !IsCancelled;
        }
    }
}
