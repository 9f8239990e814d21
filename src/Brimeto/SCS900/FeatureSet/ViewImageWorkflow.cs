using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Globals;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.FeatureSet;

internal class ViewImagePanelTask : WorkflowPanelTask
{
    /// <summary>
    /// The image control
    /// </summary>
    protected IGCViewImageControl ViewImageControl;
    /// <summary>
    /// Gets the name of the current task
    /// </summary>
    public override NLSmartString TaskName
    {
        get
        {
            return Args.GetData(ViewImageWorkflowElement.TaskName) as NLSmartString;
        }
    }

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="args">The arguments</param>
    public ViewImagePanelTask(IWorkflowArgs args) : base(args)
    {
    }

    /// <summary>
    /// Whether keyboard should show when the task is initiated
    /// </summary>
    protected override bool ShouldShowKeyboard
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// The function to create the panel for the task
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    /// <returns></returns>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        ViewImageControl = UIFactory.CreateViewImageControl();

        String imagePath = Args.GetData(ViewImageWorkflowElement.ImagePath).ToString();

        bool showBackButton = (bool)Args.GetData(ViewImageWorkflowElement.ShowBackButton);

        SetCancelButtonText(SCS900Strings.Btn_Back);

        if (!ViewImageControl.SetImage(imagePath))
            showBackButton = false;

        panel.AddControl(ViewImageControl);

        if (showBackButton == false)
        {
            ShowOkButton(false);
        }

        return true;
    }

    /// <summary>
    /// Function to handle logic when the operator finished viewing image
    /// </summary>
    /// <param name="errorMsg"></param>
    /// <returns></returns>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        return true;
    }

    /// <summary>
    /// Function to handle logic when the operator finished viewing image
    /// </summary>
    /// <returns></returns>
    protected override bool OnAction()
    {
        return true;
    }
}

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Defines the ViewImageWorkflow
    /// </summary>
    public class ViewImageWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Gets the name of the current workflow
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                return Args.GetData(ViewImageWorkflowElement.TaskName) as NLSmartString;
            }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="args">Workflow input arguments</param>
        public ViewImageWorkflow(IWorkflowArgs args) : base(args)
        {
            ViewImagePanelTask taskOne = new ViewImagePanelTask(args);

            AddInitialTask(taskOne);
            SetFinalTask(taskOne);
        }
    }
}
