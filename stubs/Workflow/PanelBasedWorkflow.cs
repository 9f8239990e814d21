// Stand-in for the host application: workflows that show one panel task after another.
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Shows its initial task's panel; accept validates the task, runs its action and post commands,
    /// then moves to the linked task or, at the final task, accepts the workflow.
    /// </summary>
    public abstract class PanelBasedWorkflow : WorkflowBase
    {
        public delegate WorkflowPanelTask GetTabViewFirstTaskDelegate();

        private sealed class Link
        {
            public WorkflowPanelTask From;
            public ConditionChecker Condition;
            public WorkflowPanelTask To;
        }

        private readonly List<KeyValuePair<ConditionChecker, WorkflowPanelTask>> initialTasks =
            new List<KeyValuePair<ConditionChecker, WorkflowPanelTask>>();
        private readonly List<KeyValuePair<ConditionChecker, WorkflowPanelTask>> finalTasks =
            new List<KeyValuePair<ConditionChecker, WorkflowPanelTask>>();
        private readonly List<Link> links = new List<Link>();
        private readonly Stack<WorkflowPanelTask> history = new Stack<WorkflowPanelTask>();
        private readonly List<IWorkflowStatusItem> statusItems = new List<IWorkflowStatusItem>();
        private readonly List<IGCStatusBarItem> statusBarItems = new List<IGCStatusBarItem>();
        private WorkflowPanelTask currentTask;
        private IGCExpandablePanel currentPanel;

        protected PanelBasedWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override WorkflowPanelTask CurrentTask
        {
            get { return currentTask; }
        }

        public override IGCExpandablePanel CurrentPanel
        {
            get { return currentPanel; }
        }

        /// <summary>The status bar items the workflow added.</summary>
        public IList<IGCStatusBarItem> StatusItems
        {
            get { return statusBarItems.AsReadOnly(); }
        }

        /// <summary>Tasks shown side by side as tabs (EnableTabView), or empty.</summary>
        public IList<WorkflowPanelTask> TabTasks { get; private set; } = new WorkflowPanelTask[0];

        protected bool ShouldAllTasksOpenable { get; set; }

        #region Building the workflow

        protected void AddInitialTask(WorkflowPanelTask task)
        {
            AddInitialTask(null, task);
        }

        protected void AddInitialTask(ConditionChecker condition, WorkflowPanelTask task)
        {
            Attach(task);
            initialTasks.Add(new KeyValuePair<ConditionChecker, WorkflowPanelTask>(condition, task));
        }

        protected void SetFinalTask(WorkflowPanelTask task)
        {
            SetFinalTask(task, null);
        }

        protected void SetFinalTask(WorkflowPanelTask task, ConditionChecker condition)
        {
            Attach(task);
            finalTasks.Add(new KeyValuePair<ConditionChecker, WorkflowPanelTask>(condition, task));
        }

        protected void AddTaskLink(WorkflowPanelTask from, WorkflowPanelTask to)
        {
            AddTaskLink(from, null, to);
        }

        protected void AddTaskLink(WorkflowPanelTask from, ConditionChecker condition, WorkflowPanelTask to)
        {
            Attach(from);
            Attach(to);
            links.Add(new Link { From = from, Condition = condition, To = to });
        }

        /// <summary>A run of tasks shown one after another.</summary>
        protected void AddWizard(NLSmartString name, WorkflowPanelTask[] tasks)
        {
            AddWizard(name, null, tasks);
        }

        protected void AddWizard(NLSmartString name, ConditionChecker condition, WorkflowPanelTask[] tasks)
        {
            for (int i = 0; i + 1 < tasks.Length; i++)
            {
                AddTaskLink(tasks[i], i == 0 ? condition : null, tasks[i + 1]);
            }

            if (tasks.Length == 1)
            {
                Attach(tasks[0]);
            }
        }

        protected ConditionChecker CreateConditionChecker(ConditionChecker condition)
        {
            return condition;
        }

        protected void EnableTabView(WorkflowPanelTask[] tasks, bool showTaskHeader)
        {
            EnableTabView(tasks, null, showTaskHeader);
        }

        protected void EnableTabView(WorkflowPanelTask[] tasks, GetTabViewFirstTaskDelegate firstTask, bool showTaskHeader)
        {
            foreach (WorkflowPanelTask task in tasks)
            {
                Attach(task);
            }

            TabTasks = tasks.ToList().AsReadOnly();
            if (initialTasks.Count == 0 && tasks.Length > 0)
            {
                AddInitialTask(firstTask != null ? () => true : (ConditionChecker)null, tasks[0]);
            }
        }

        public void AddStatusItem(IGCStatusBarItem item)
        {
            if (item != null)
            {
                statusBarItems.Add(item);
            }
        }

        private void Attach(WorkflowPanelTask task)
        {
            if (task != null)
            {
                task.Workflow = this;
            }
        }

        #endregion

        #region Overridables

        /// <summary>Called before the first panel shows; false ends the workflow cancelled.</summary>
        protected virtual bool OnInit()
        {
            return true;
        }

        protected virtual void OnCleanUp()
        {
        }

        /// <summary>Called on accept at the final task; false keeps the workflow open.</summary>
        protected virtual bool OnWorkflowAccept()
        {
            return true;
        }

        /// <summary>Called on cancel; false keeps the workflow open.</summary>
        protected virtual bool OnWorkflowCancel()
        {
            return true;
        }

        protected virtual List<IWorkflowStatusItem> CreateStatusItems()
        {
            return new List<IWorkflowStatusItem>();
        }

        protected virtual void AfterSetupStatusItems()
        {
        }

        /// <summary>The command run after the final task's own post commands, or null.</summary>
        protected virtual WorkflowCommand OnCreateFinalCommand(WorkflowPanelTask task)
        {
            return null;
        }

        /// <summary>The right function key of the device.</summary>
        protected virtual void OnRightfunctionKey(object sender, EventArgs args)
        {
        }

        /// <summary>Headless: the user presses the right function key.</summary>
        public void PressRightFunctionKey()
        {
            WorkflowManager.Instance.Invoke(() => OnRightfunctionKey(this, EventArgs.Empty));
        }

        #endregion

        #region Running

        internal override void OnStartRun()
        {
            if (!OnInit())
            {
                End(WorkflowResult.Cancelled);
                return;
            }

            statusItems.AddRange(CreateStatusItems() ?? new List<IWorkflowStatusItem>());
            foreach (IWorkflowStatusItem item in statusItems)
            {
                item.Setup();
            }

            AfterSetupStatusItems();

            WorkflowPanelTask first = initialTasks
                .Where(p => p.Key == null || p.Key())
                .Select(p => p.Value)
                .FirstOrDefault();
            if (first == null)
            {
                End(WorkflowResult.Cancelled);
                return;
            }

            if (!RunCommand(OnCreateInitialCommandCore(first)))
            {
                End(WorkflowResult.Cancelled);
                return;
            }

            ShowTask(first);
        }

        internal virtual WorkflowCommand OnCreateInitialCommandCore(WorkflowPanelTask task)
        {
            return null;
        }

        internal override void OnUserAccept()
        {
            WorkflowPanelTask task = currentTask;
            if (task == null || IsFinished)
            {
                return;
            }

            NLSmartString error;
            if (!task.ValidateData(out error))
            {
                if (!string.IsNullOrEmpty(NLSmartString.SafeToString(error)))
                {
                    GetUIFactory().ShowMessageBox(error, MessageBoxType.Error);
                }

                return;
            }

            if (!task.PerformAction())
            {
                return;
            }

            if (IsFinished || currentTask != task)
            {
                return;
            }

            if (!task.RunPostCommands())
            {
                return;
            }

            bool isFinal = finalTasks.Any(p => p.Value == task && (p.Key == null || p.Key()));
            WorkflowPanelTask next = isFinal ? null : links
                .Where(l => l.From == task && (l.Condition == null || l.Condition()))
                .Select(l => l.To)
                .FirstOrDefault();

            if (next != null)
            {
                history.Push(task);
                HideTask();
                ShowTask(next);
                return;
            }

            if (!RunCommand(OnCreateFinalCommand(task)))
            {
                return;
            }

            if (OnWorkflowAccept())
            {
                End(WorkflowResult.Accepted);
            }
        }

        internal override void OnUserCancel()
        {
            if (IsFinished)
            {
                return;
            }

            if (currentTask != null)
            {
                currentTask.CancelPressed();
            }

            if (OnWorkflowCancel())
            {
                End(WorkflowResult.Cancelled);
            }
        }

        /// <summary>Goes back to the task shown before (the back button).</summary>
        internal void GoBack()
        {
            if (currentTask == null || history.Count == 0 || !currentTask.BackPressed())
            {
                return;
            }

            HideTask();
            ShowTask(history.Pop());
        }

        private void ShowTask(WorkflowPanelTask task)
        {
            currentTask = task;
            IGCUIFactory factory = GetUIFactory();
            currentPanel = factory is GCUIFactory ? ((GCUIFactory)factory).CreateExpandablePanel() : null;
            if (!task.CreatePanel(currentPanel, factory))
            {
                End(WorkflowResult.Cancelled);
                return;
            }

            if (Args.AutoAccept || Args.HideUI)
            {
                WorkflowManager.Instance.Post(() =>
                {
                    if (!IsFinished && currentTask == task)
                    {
                        OnUserAccept();
                    }
                });
            }
        }

        private void HideTask()
        {
            if (currentTask != null)
            {
                currentTask.DestroyPanel();
            }

            currentTask = null;
            currentPanel = null;
        }

        private bool RunCommand(WorkflowCommand command)
        {
            return command == null || command.Run();
        }

        private void End(WorkflowResult result)
        {
            HideTask();
            foreach (IWorkflowStatusItem item in statusItems)
            {
                item.Cleanup();
            }

            OnCleanUp();
            Finish(result);
        }

        #endregion
    }

    /// <summary>A workflow of one task, which is both its initial and its final task.</summary>
    public abstract class SingleTaskWorkflow : PanelBasedWorkflow
    {
        protected SingleTaskWorkflow(IWorkflowArgs args, WorkflowPanelTask task)
            : base(args)
        {
            Task = task;
            AddInitialTask(task);
            SetFinalTask(task);
        }

        protected WorkflowPanelTask Task { get; }

        protected virtual bool ShouldAlwaysCreateNewDialogForWorkflow
        {
            get { return false; }
        }

        /// <summary>A command run before the task's panel shows, or null.</summary>
        protected virtual WorkflowCommand OnCreateInitialCommand(WorkflowPanelTask task)
        {
            return null;
        }

        internal override WorkflowCommand OnCreateInitialCommandCore(WorkflowPanelTask task)
        {
            return OnCreateInitialCommand(task);
        }
    }

    /// <summary>A panel based workflow whose tasks work on the map.</summary>
    public abstract class MapBasePanelWorkflow : PanelBasedWorkflow
    {
        protected MapBasePanelWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }
    }

    /// <summary>A status bar item a workflow shows while it runs.</summary>
    public interface IWorkflowStatusItem
    {
        void Setup();

        void Cleanup();

        void SubscribeEvents(bool subscribe);
    }
}
