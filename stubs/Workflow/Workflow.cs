// Stand-in for the host application: workflows (a run of panel tasks) and how they are driven headless.
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Decides whether a task link, initial task or final task applies.</summary>
    public delegate bool ConditionChecker();

    public enum WorkflowResult
    {
        None,
        Accepted,
        Cancelled,
    }

    public interface IWorkflow
    {
        IWorkflowArgs Args { get; }

        /// <summary>How deep the workflow runs inside others (0: started by a feature).</summary>
        int UseLevel { get; }

        NLSmartString WorkflowName { get; }

        bool IsTransparentWindow { get; }

        bool ShouldShowPreLoadDialog { get; set; }

        NLSmartBitmap Background { get; set; }

        /// <summary>Runs the workflow modally; true when the user accepted it.</summary>
        bool Execute();

        bool Execute(IGCUIFactory uiFactory, IGCForm parentForm);

        /// <summary>Headless: starts the workflow and returns once it waits for the user (or has ended).</summary>
        void Start();

        /// <summary>Headless: the user presses accept on the current panel.</summary>
        void Accept();

        /// <summary>Headless: the user presses cancel.</summary>
        void Cancel();

        WorkflowPanelTask CurrentTask { get; }

        IGCExpandablePanel CurrentPanel { get; }

        bool IsFinished { get; }

        WorkflowResult Result { get; }

        /// <summary>The manager that runs the workflow.</summary>
        WorkflowManager Manager { get; }

        event EventHandler Finished;
    }

    /// <summary>What every workflow shares: args, the UI factory, running and ending.</summary>
    public abstract class WorkflowBase : IWorkflow
    {
        private bool started;

        protected WorkflowBase(IWorkflowArgs args)
        {
            Args = args ?? new BaseWorkflowArgs();
        }

        public event EventHandler Finished;

        public IWorkflowArgs Args { get; }

        public WorkflowManager Manager
        {
            get { return WorkflowManager.Instance; }
        }

        public int UseLevel { get; set; }

        public abstract NLSmartString WorkflowName { get; }

        public virtual bool IsTransparentWindow
        {
            get { return false; }
        }

        public bool ShouldShowPreLoadDialog { get; set; }

        public NLSmartBitmap Background { get; set; }

        public virtual WorkflowPanelTask CurrentTask
        {
            get { return null; }
        }

        public virtual IGCExpandablePanel CurrentPanel
        {
            get { return null; }
        }

        public bool IsFinished { get; private set; }

        public WorkflowResult Result { get; private set; }

        /// <summary>The workflow that started this one, while it runs.</summary>
        public WorkflowBase ParentWorkflow { get; private set; }

        public IGCUIFactory GetUIFactory()
        {
            return uiFactory ?? WorkflowManager.Instance.UIFactory;
        }

        private IGCUIFactory uiFactory;

        public bool Execute()
        {
            return Execute(null, null);
        }

        public bool Execute(IGCUIFactory factory, IGCForm parentForm)
        {
            if (started)
            {
                throw new InvalidOperationException("A workflow runs once.");
            }

            started = true;
            uiFactory = factory;
            ParentWorkflow = WorkflowManager.Instance.ActiveWorkflow as WorkflowBase;
            WorkflowManager.Instance.Begin(this);
            BaseWorkflowArgs plainArgs = Args as BaseWorkflowArgs;
            if (plainArgs != null)
            {
                plainArgs.UseCount++;
            }

            try
            {
                OnStartRun();
                if (!IsFinished)
                {
                    WorkflowManager.Instance.RunUntilFinished(this);
                }
            }
            finally
            {
                if (plainArgs != null)
                {
                    plainArgs.UseCount--;
                }

                WorkflowManager.Instance.End(this);
            }

            return Result == WorkflowResult.Accepted;
        }

        public void Start()
        {
            WorkflowManager.Instance.Invoke(() => Execute(null, null));
        }

        public void Accept()
        {
            WorkflowManager.Instance.Invoke(() =>
            {
                CheckActive();
                OnUserAccept();
            });
        }

        public void Cancel()
        {
            WorkflowManager.Instance.Invoke(() =>
            {
                CheckActive();
                OnUserCancel();
            });
        }

        /// <summary>Runs a child workflow modally (it becomes the active one until it ends).</summary>
        public virtual bool ExecuteWorkflow(IWorkflow workflow)
        {
            return workflow != null && workflow.Execute(GetUIFactory(), null);
        }

        /// <summary>Called when the run starts; shows the first panel or ends at once.</summary>
        internal abstract void OnStartRun();

        internal abstract void OnUserAccept();

        internal abstract void OnUserCancel();

        internal void Finish(WorkflowResult result)
        {
            if (IsFinished)
            {
                return;
            }

            IsFinished = true;
            Result = result;
            EventHandler handler = Finished;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public MessageBoxResultType ShowMessageBox(NLSmartString message, MessageBoxType type)
        {
            return GetUIFactory().ShowMessageBox(message, type);
        }

        public void ShowErrorMessage(NLSmartString message)
        {
            GetUIFactory().ShowMessageBox(message, MessageBoxType.Error);
        }

        private void CheckActive()
        {
            if (WorkflowManager.Instance.ActiveWorkflow != this)
            {
                throw new InvalidOperationException(
                    IsFinished ? "The workflow has ended." : "Another workflow shows its panel now: act on WorkflowManager.Instance.ActiveWorkflow.");
            }
        }
    }

    /// <summary>The workflow a WORKFLOW_TYPE stands for when no project class answers to it: it ends at once, accepted.</summary>
    internal sealed class StandInWorkflow : WorkflowBase
    {
        private readonly string name;

        public StandInWorkflow(string name, IWorkflowArgs args)
            : base(args)
        {
            this.name = name;
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText(name); }
        }

        internal override void OnStartRun()
        {
            Finish(WorkflowResult.Accepted);
        }

        internal override void OnUserAccept()
        {
        }

        internal override void OnUserCancel()
        {
        }
    }
}
