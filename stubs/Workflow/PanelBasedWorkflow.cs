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

        /// <summary>The args key of the name a workflow shows instead of its own.</summary>
        public const string EXTRA_WORKFLOW_NAME = "EXTRA_WORKFLOW_NAME";

        /// <summary>A button of the tool bar at the left of the map.</summary>
        public sealed class LeftBarButton
        {
            public UIBitmapButton Button;
            public IToolbar Toolbar;
            public EventHandler Handler;
            public Type TaskType;
            public NLSmartString Label;
            public bool ShowsHelp;
        }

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
        private readonly List<WorkflowPanelTask> attached = new List<WorkflowPanelTask>();
        private readonly Stack<WorkflowPanelTask> history = new Stack<WorkflowPanelTask>();
        private readonly List<IWorkflowStatusItem> statusItems = new List<IWorkflowStatusItem>();
        private readonly List<IGCStatusBarItem> statusBarItems = new List<IGCStatusBarItem>();
        private readonly List<LeftBarButton> leftBarButtons = new List<LeftBarButton>();
        private readonly List<IToolbar> leftBars = new List<IToolbar>();
        private readonly List<IToolbar> switchBars = new List<IToolbar>();
        private readonly Dictionary<UIBitmapButton, Type> buttonTasks = new Dictionary<UIBitmapButton, Type>();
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

        /// <summary>The workflow's own button texts and buttons (null: each task decides).</summary>
        public NLSmartString ActionButtonText { get; private set; }

        public NLSmartString CancelButtonText { get; private set; }

        public NLSmartString BackButtonText { get; private set; }

        public bool? IsOkButtonVisible { get; private set; }

        public bool? IsCancelButtonVisible { get; private set; }

        public bool? IsBackButtonVisible { get; private set; }

        /// <summary>The buttons of the left tool bars, in the order added.</summary>
        public IList<LeftBarButton> LeftBarButtons
        {
            get { return leftBarButtons.AsReadOnly(); }
        }

        /// <summary>The left tool bars shown (AddLeftBar), in order.</summary>
        public IList<IToolbar> LeftBars
        {
            get { return leftBars.AsReadOnly(); }
        }

        /// <summary>The button of the left bar that is active now.</summary>
        public UIBitmapButton ActiveLeftBarButton { get; private set; }

        /// <summary>True once the workflow has shown a panel (a workflow whose start refuses never does).</summary>
        public bool HasShownPanel { get; private set; }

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

        /// <summary>
        /// Names a run of steps (the header shows the name and the step; the condition says when the
        /// name applies). The steps' order is not set here: the workflows link each step to the next
        /// themselves (AddTaskLink), some only under a condition.
        /// </summary>
        protected void AddWizard(NLSmartString name, params WorkflowPanelTask[] tasks)
        {
            AddWizard(name, null, tasks);
        }

        protected void AddWizard(NLSmartString name, ConditionChecker condition, WorkflowPanelTask[] tasks)
        {
            foreach (WorkflowPanelTask task in tasks)
            {
                Attach(task);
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

        protected void AddLeftBarButton(UIBitmapButton button, IToolbar toolbar, Type taskType, NLSmartString label)
        {
            AddLeftBarButton(button, toolbar, null, taskType, label);
        }

        protected void AddLeftBarButton(UIBitmapButton button, IToolbar toolbar, EventHandler handler, Type taskType, NLSmartString label)
        {
            leftBarButtons.Add(new LeftBarButton { Button = button, Toolbar = toolbar, Handler = handler, TaskType = taskType, Label = label, ShowsHelp = true });
        }

        /// <summary>A button of the given left bar (by its index; the toolbar is that bar).</summary>
        protected void AddLeftBarButton(UIBitmapButton button, IToolbar toolbar, int barIndex, Type taskType, NLSmartString label)
        {
            AddLeftBarButton(button, toolbar, null, taskType, label);
        }

        protected void AddLeftBarButton(UIBitmapButton button, IToolbar toolbar, int barIndex, EventHandler handler, Type taskType, NLSmartString label)
        {
            AddLeftBarButton(button, toolbar, handler, taskType, label);
        }

        /// <summary>A left bar button whose tap runs the handler without showing the help first.</summary>
        protected void AddLeftBarButtonNoHelpClick(UIBitmapButton button, IToolbar toolbar, EventHandler handler, Type taskType, NLSmartString label)
        {
            leftBarButtons.Add(new LeftBarButton { Button = button, Toolbar = toolbar, Handler = handler, TaskType = taskType, Label = label });
        }

        protected void AddLeftBar(IToolbar toolbar)
        {
            if (toolbar != null && !leftBars.Contains(toolbar))
            {
                leftBars.Add(toolbar);
            }
        }

        /// <summary>The tool bar gets a button that switches to the next left bar.</summary>
        protected void AddLeftBarSwitchButton(IToolbar toolbar)
        {
            if (toolbar != null)
            {
                switchBars.Add(toolbar);
            }
        }

        /// <summary>The button shows as active while a task of this type shows.</summary>
        protected void AssociateLeftBarButtonToTask(UIBitmapButton button, Type taskType)
        {
            buttonTasks[button] = taskType;
        }

        public void ActivateLeftBarButton(UIBitmapButton button)
        {
            ActiveLeftBarButton = button;
        }

        /// <summary>Headless: the user taps a button of the left bar; its handler runs.</summary>
        public void PressLeftBarButton(UIBitmapButton button)
        {
            WorkflowManager.Instance.Invoke(() =>
            {
                LeftBarButton entry = leftBarButtons.FirstOrDefault(b => b.Button == button);
                if (entry == null)
                {
                    throw new InvalidOperationException("The left bar has no button " + button + ".");
                }

                ActiveLeftBarButton = button;
                if (entry.Handler != null)
                {
                    entry.Handler(this, EventArgs.Empty);
                }
                else if (entry.TaskType != null)
                {
                    // A button without a handler opens the workflow's task of its type, one of exactly that type first.
                    WorkflowPanelTask task = attached.FirstOrDefault(t => t.GetType() == entry.TaskType) ?? attached.FirstOrDefault(t => entry.TaskType.IsInstanceOfType(t));
                    if (task != null && task != currentTask)
                    {
                        HideTask();
                        ShowTask(task);
                    }
                }
            });
        }

        public void SetActionButtonText(NLSmartString text)
        {
            ActionButtonText = text;
        }

        public void SetCancelButtonText(NLSmartString text)
        {
            CancelButtonText = text;
        }

        public void SetBackButtonText(NLSmartString text)
        {
            BackButtonText = text;
        }

        public void ShowOkButton(bool show)
        {
            IsOkButtonVisible = show;
        }

        public void ShowCancelButton(bool show)
        {
            IsCancelButtonVisible = show;
        }

        public void ShowBackButton(bool show)
        {
            IsBackButtonVisible = show;
        }

        /// <summary>The task that shows now, or null.</summary>
        public WorkflowPanelTask GetActiveTask()
        {
            return currentTask;
        }

        public object GetData(string name)
        {
            return Args.GetData(name);
        }

        public void SetData(string name, object value)
        {
            Args.SetData(name, value);
        }

        public object GetData(Param key)
        {
            return Args.GetData(key);
        }

        public void SetData(Param key, object value)
        {
            Args.SetData(key, value);
        }

        protected void SetBoolParamValue(BoolParam param, bool value)
        {
            param.BoolValue = value;
        }

        protected void SetIntParamValue(IntParam param, int value)
        {
            param.IntValue = value;
        }

        protected void SetParamValue(Param param, NLSmartString value)
        {
            param.SetText(value);
        }

        protected void ResetParamValue(Param param)
        {
            param.Reset();
        }

        /// <summary>Accepts the current task as if the user pressed OK, after the current action.</summary>
        protected void PostOKEvent()
        {
            WorkflowManager.Instance.Post(() =>
            {
                if (!IsFinished && currentTask != null)
                {
                    AcceptTask();
                }
            });
        }

        /// <summary>Cancels now, as if the user pressed cancel.</summary>
        protected void SendCancelEvent()
        {
            OnUserCancel();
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
                if (!attached.Contains(task))
                {
                    attached.Add(task);
                }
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
            // A hidden OK button cannot be pressed.
            if (currentTask == null || currentTask.IsOkButtonVisible)
            {
                AcceptTask();
            }
        }

        /// <summary>Accepts the current task: an OK the code posts or sends runs as a pressed one, even while the OK button is hidden.</summary>
        internal void AcceptTask()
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
            // A link whose condition holds goes before a plain one from the same task.
            WorkflowPanelTask next = isFinal ? null : links
                .Where(l => l.From == task && (l.Condition == null || l.Condition()))
                .OrderBy(l => l.Condition == null)
                .Select(l => l.To)
                .FirstOrDefault();

            if (next != null)
            {
                // The task stays alive under the next one (Back shows it again); only its panel goes.
                history.Push(task);
                HideTask(false);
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

        /// <summary>The user picks another tab: the shown tab's entries are checked and kept, then the other tab shows.</summary>
        internal void SwitchTab(WorkflowPanelTask tab)
        {
            WorkflowPanelTask task = currentTask;
            if (task == null || tab == task || !TabTasks.Contains(tab))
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

            if (!task.PerformAction() || IsFinished || currentTask != task)
            {
                return;
            }

            HideTask();
            ShowTask(tab);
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
            HasShownPanel = true;
            foreach (KeyValuePair<UIBitmapButton, Type> pair in buttonTasks)
            {
                if (pair.Value != null && pair.Value.IsInstanceOfType(task))
                {
                    ActiveLeftBarButton = pair.Key;
                }
            }

            IGCUIFactory factory = GetUIFactory();
            currentPanel = factory is GCUIFactory ? ((GCUIFactory)factory).CreateExpandablePanel() : null;
            if (!task.CreatePanel(currentPanel, factory))
            {
                End(WorkflowResult.Cancelled);
                return;
            }

            if (TabTasks.Count > 1 && TabTasks.Contains(task) && currentPanel != null)
            {
                currentPanel.AddControl(new HeadlessTabStrip(this, task));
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

        private void HideTask(bool destroy = true)
        {
            if (currentTask != null && destroy)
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
            foreach (WorkflowPanelTask covered in history.Distinct().ToList())
            {
                covered.DestroyPanel();
            }

            history.Clear();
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

        /// <summary>The one task (the name the host's workflows use).</summary>
        protected WorkflowPanelTask m_task
        {
            get { return Task; }
        }

        /// <summary>The task's name, where the workflow does not name itself.</summary>
        public override NLSmartString WorkflowName
        {
            get { return Task.TaskName; }
        }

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
