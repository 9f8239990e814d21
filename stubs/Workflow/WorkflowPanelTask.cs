// Stand-in for the host application: one panel of a workflow (builds its controls, checks input, acts).
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Work a task runs inside a command, with a wait message.</summary>
    public delegate void CommandActionHandler(WorkflowCommand command);

    /// <summary>A step of a workflow that shows a panel.</summary>
    public abstract class WorkflowPanelTask : Brimeto.SCS900.Framework.Application.IActionRunner
    {
        /// <summary>When the workflow's status bar items show while this task is up.</summary>
        public enum StatusItemVisible
        {
            None,
            NONE,
            sivNone,
            Show,
            Hide,
            TS,
            sivDataSourceStatus,
            VisibleUntilMeasureButtonAppears,
            InvisibleWhenMeasureButtonAppears,
        }

        private readonly List<WorkflowCommand> preCommands = new List<WorkflowCommand>();
        private readonly List<WorkflowCommand> postCommands = new List<WorkflowCommand>();

        protected WorkflowPanelTask(IWorkflowArgs args)
        {
            Args = args;
            IsOkButtonVisible = true;
            IsCancelButtonVisible = true;
        }

        public IWorkflowArgs Args { get; }

        /// <summary>The application's log under the task's class name.</summary>
        protected Brimeto.SCS900.Framework.Application.IApplicationLogger Logger
        {
            get { return Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.Application.GetApplicationLogger(GetType().FullName); }
        }

        /// <summary>Runs the action at once: headless, the workflow thread is the UI thread.</summary>
        public void PerformAction(System.Action action, bool isLongAction)
        {
            action();
        }

        public abstract NLSmartString TaskName { get; }

        /// <summary>The workflow the task belongs to (set when the workflow adds it).</summary>
        public PanelBasedWorkflow Workflow { get; internal set; }

        /// <summary>The panel the task built, while it shows.</summary>
        public IGCExpandablePanel Panel { get; private set; }

        public NLSmartString ActionButtonText { get; private set; }

        public NLSmartString CancelButtonText { get; private set; }

        public bool IsOkButtonVisible { get; private set; }

        public bool IsCancelButtonVisible { get; private set; }

        public bool IsBackButtonVisible { get; private set; }

        public bool IsTaskNameOnly { get; private set; }

        /// <summary>True while the task's panel stands (from its creation until it is destroyed).</summary>
        public bool IsOpened
        {
            get { return Panel != null; }
        }

        /// <summary>True while the task shows (its panel stands), so that it acts on device events.</summary>
        protected bool IsActive
        {
            get { return Panel != null; }
        }

        /// <summary>The last text of the wait message box.</summary>
        public NLSmartString WaitMessage { get; private set; }

        /// <summary>True while the user's accept is being checked and acted on.</summary>
        protected bool IsAcceptingData { get; private set; }

        /// <summary>Run the post commands only, without the task's action.</summary>
        protected bool PostCommandOnly { get; set; }

        #region Overridables

        protected abstract bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory);

        protected virtual bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }

        protected virtual bool OnAction()
        {
            return true;
        }

        protected virtual void OnDestroyPanel()
        {
        }

        protected virtual void OnUpdateOpenedTaskPanel()
        {
        }

        /// <summary>The back button; false stays on the task.</summary>
        protected virtual bool OnBack()
        {
            return true;
        }

        /// <summary>The user cancels while this task shows.</summary>
        protected virtual void OnCancel()
        {
        }

        protected virtual bool ShouldShowKeyboard
        {
            get { return false; }
        }

        public virtual StatusItemVisible GetStatusItemVisibility()
        {
            return StatusItemVisible.None;
        }

        #endregion

        #region Called by the workflow

        internal bool CreatePanel(IGCExpandablePanel panel, IGCUIFactory factory)
        {
            Panel = panel;
            if (!OnCreatePanel(panel, factory))
            {
                return false;
            }

            // The pre commands run once the panel stands (they fill it), before the user acts on it.
            return preCommands.All(command => command.Run());
        }

        /// <summary>
        /// The task checks its entries; an entry error it lets out (a text that is not a number) is
        /// caught as the host's engine catches it: its message is the error and the panel stays open.
        /// </summary>
        internal bool ValidateData(out NLSmartString errorMsg)
        {
            IsAcceptingData = true;
            try
            {
                return OnValidateData(out errorMsg);
            }
            catch (Exception e) when (EntryError(e) != null)
            {
                errorMsg = EntryError(e);
                return false;
            }
            finally
            {
                IsAcceptingData = false;
            }
        }

        /// <summary>The task acts on accept; an entry error it lets out is shown and the panel stays open.</summary>
        internal bool PerformAction()
        {
            IsAcceptingData = true;
            try
            {
                return PostCommandOnly || OnAction();
            }
            catch (Exception e) when (EntryError(e) != null)
            {
                ShowErrorMessage(EntryError(e));
                return false;
            }
            finally
            {
                IsAcceptingData = false;
            }
        }

        /// <summary>The message of an entry error (a formatter's or a param's refusal of a text), or null for any other exception.</summary>
        private static NLSmartString EntryError(Exception e)
        {
            return (e as NLSmartStringException)?.SmartMessage ?? (e is FormatException ? NLSmartString.FromFixedText(e.Message) : null);
        }

        internal bool RunPostCommands()
        {
            foreach (WorkflowCommand command in postCommands)
            {
                if (!command.Run())
                {
                    return false;
                }
            }

            return true;
        }

        internal void DestroyPanel()
        {
            OnDestroyPanel();
            Panel = null;
        }

        internal void CancelPressed()
        {
            OnCancel();
        }

        internal bool BackPressed()
        {
            return OnBack();
        }

        #endregion

        #region Buttons and messages

        public IGCUIFactory GetUIFactory()
        {
            return Workflow != null ? Workflow.GetUIFactory() : WorkflowManager.Instance.UIFactory;
        }

        public void SetActionButtonText(NLSmartString text)
        {
            ActionButtonText = text;
        }

        public void SetCancelButtonText(NLSmartString text)
        {
            CancelButtonText = text;
        }

        public void ShowOkButton(bool show = true)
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

        protected void UseTaskNameOnly(bool taskNameOnly)
        {
            IsTaskNameOnly = taskNameOnly;
        }

        /// <summary>The panel shows its controls as they are now (headless: they are read directly).</summary>
        public void RefreshPanelDisplay()
        {
        }

        public void RefreshPanelDisplay(bool refreshAll)
        {
        }

        public void RefreshPanelButtons()
        {
        }

        public MessageBoxResultType ShowErrorMessage(NLSmartString message)
        {
            return GetUIFactory().ShowMessageBox(message, MessageBoxType.Error);
        }

        /// <summary>Marks a button of the workflow's left bar as the active one.</summary>
        protected void ActivateLeftBarButton(UIBitmapButton button)
        {
            if (Workflow != null)
            {
                Workflow.ActivateLeftBarButton(button);
            }
        }

        /// <summary>Shows an information message; the user can only acknowledge it.</summary>
        public MessageBoxResultType ShowInfoMessage(NLSmartString message)
        {
            GetUIFactory().ShowInfoMessage(message);
            return MessageBoxResultType.OK;
        }

        /// <summary>The name of a settings task: the setting's label with the value it holds.</summary>
        protected NLSmartString GetDefaultSettingTaskName(NLSmartString label, DoubleParam setting)
        {
            return global::Brimeto.SCS900.Resources.SCS900Strings.ValueLabelWithValueFormat(label, setting.ValueWithUnit);
        }

        /// <summary>A multi-line text for the panel.</summary>
        protected IGCStaticTextControl CreateInfoTextControl(NLSmartString text)
        {
            IGCStaticTextControl control = GetUIFactory().CreateStaticTextControl();
            control.IsMultiLine = true;
            control.StaticText = text;
            return control;
        }

        /// <summary>A labelled combo box for the panel.</summary>
        protected IGCComboBoxControl CreateComboBoxControl(NLSmartString label)
        {
            return GetUIFactory().CreateComboBoxControl(label);
        }

        public MessageBoxResultType ShowMessageBox(NLSmartString message, MessageBoxType type)
        {
            return GetUIFactory().ShowMessageBox(message, type);
        }

        public MessageBoxResultType ShowMessageBox(NLSmartString title, NLSmartString message, MessageBoxType type)
        {
            return GetUIFactory().ShowMessageBox(title, message, type);
        }

        /// <summary>A box whose two buttons show their own texts (yes, no).</summary>
        public MessageBoxResultType ShowMessageBox(NLSmartString message, MessageBoxType type, NLSmartString title, NLSmartString yesText, NLSmartString noText)
        {
            return GetUIFactory().ShowMessageBox(title, message, type);
        }

        public MessageBoxResultType ShowYesNoMessage(NLSmartString message)
        {
            return GetUIFactory().ShowMessageBox(message, MessageBoxType.YesNo);
        }

        public MessageBoxResultType ShowYesNoMessage(NLSmartString message, NLSmartString yesText, NLSmartString noText)
        {
            return GetUIFactory().ShowMessageBox(message, MessageBoxType.YesNo);
        }

        public void UpdateWaitMessageBox(NLSmartString message)
        {
            WaitMessage = message;
        }

        #endregion

        #region Commands and events

        protected void SetPreCommand(WorkflowCommand command)
        {
            preCommands.Clear();
            preCommands.Add(command);
        }

        protected void SetPostCommand(WorkflowCommand command)
        {
            postCommands.Clear();
            postCommands.Add(command);
        }

        protected void SetPostCommands(WorkflowCommand[] commands)
        {
            postCommands.Clear();
            postCommands.AddRange(commands);
        }

        /// <summary>Runs a command to its end now; true when it succeeded.</summary>
        protected bool RunCommandUntilFinish(WorkflowCommand command)
        {
            return command.Run();
        }

        /// <summary>Runs work inside a command to its end (headless: at once), showing the wait message.</summary>
        protected bool PerformCommandAction(CommandActionHandler action, NLSmartString waitMessage, bool showWaitMessage)
        {
            return RunCommandUntilFinish(new ActionCommand(this, action, showWaitMessage ? waitMessage : null));
        }

        /// <summary>Runs the panel's validation as accept would; shows the error when it refuses.</summary>
        protected bool PerformDataValidation()
        {
            NLSmartString error;
            if (OnValidateData(out error))
            {
                return true;
            }

            if (!string.IsNullOrEmpty(NLSmartString.SafeToString(error)))
            {
                ShowErrorMessage(error);
            }

            return false;
        }

        /// <summary>Accepts the task as if the user pressed OK, after the current action.</summary>
        protected void PostOKEvent()
        {
            PanelBasedWorkflow workflow = Workflow;
            WorkflowManager.Instance.Post(() =>
            {
                if (workflow != null && workflow.CurrentTask == this)
                {
                    workflow.AcceptTask();
                }
            });
        }

        /// <summary>Accepts the task now, as if the user pressed OK.</summary>
        protected void SendOKEvent()
        {
            if (Workflow != null && Workflow.CurrentTask == this)
            {
                Workflow.AcceptTask();
            }
        }

        /// <summary>Cancels now, as if the user pressed cancel.</summary>
        protected void SendCancelEvent()
        {
            if (Workflow != null && Workflow.CurrentTask == this)
            {
                Workflow.OnUserCancel();
            }
        }

        protected void PostBackEvent()
        {
            PanelBasedWorkflow workflow = Workflow;
            WorkflowManager.Instance.Post(() =>
            {
                if (workflow != null && workflow.CurrentTask == this)
                {
                    workflow.GoBack();
                }
            });
        }

        /// <summary>Runs a child workflow modally (it becomes the active one until it ends), for the feature this task runs for.</summary>
        public bool ExecuteWorkflow(IWorkflow workflow)
        {
            if (workflow == null)
            {
                return false;
            }

            bool handOn = workflow.Args.GetData(BaseWorkflowArgs.Feature_Data) == null;
            if (handOn)
            {
                workflow.Args.SetData(BaseWorkflowArgs.Feature_Data, GetData(BaseWorkflowArgs.Feature_Data));
            }

            try
            {
                return workflow.Execute(GetUIFactory(), null);
            }
            finally
            {
                if (handOn)
                {
                    workflow.Args.SetData(BaseWorkflowArgs.Feature_Data, null);
                }
            }
        }

        #endregion

        #region Data and params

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

        public object GetData(Brimeto.SCS900.Data.JobData.DataID id)
        {
            return Args.GetData(id);
        }

        public void SetData(Brimeto.SCS900.Data.JobData.DataID id, object value)
        {
            Args.SetData(id, value);
        }

        protected void SetIntParamValue(IntParam param, int value)
        {
            param.IntValue = value;
        }

        protected void SetBoolParamValue(BoolParam param, bool value)
        {
            param.BoolValue = value;
        }

        protected void SetParamBoolValue(BoolParam param, bool value)
        {
            param.BoolValue = value;
        }

        protected void SetDoubleParamValue(DoubleParam param, double value)
        {
            param.DoubleValue = value;
        }

        protected void SetParamValue(Param param, NLSmartString value)
        {
            param.SetText(value);
        }

        protected void SetParamFixedTextValue(Param param, string value)
        {
            param.SetText(NLSmartString.FromFixedText(value));
        }

        protected void ResetParamValue(Param param)
        {
            param.Reset();
        }

        #endregion
    }
}
