/*
 * Builds and validates the attribute entry page of the attribute edit workflow. OnCreatePanel
 * reads the code attribute, the selected feature and a one-shot new-feature flag from the shared
 * args, hands them to an FxlEntryCollection and adds each of its controls to the panel.
 * OnValidateData then defers to that collection, and OnAction does no work of its own.
 */
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;


internal class FxlAttributeEditTask : WorkflowPanelTask
{
    private FxlEntryCollection m_AttributeProcessor;

    public override NLSmartString TaskName
    {
        get { return FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle.Value; }
    }

    public FxlAttributeEditTask(IWorkflowArgs args)
        : base(args)
    {

    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        FxlCodeAttribute fxlAttr = (FxlCodeAttribute)Args.GetData(FxlAttributeEditWorkflowArgs.FxlAttributeData);
        bool bIsNewFeature = false;
        // A missing flag leaves bIsNewFeature false, so the feature is treated as existing.
        object newObj = Args.GetData(FxlAttributeEditWorkflowArgs.FxlAttributeIsNewFeature);
        if (newObj != null)
        {
            bIsNewFeature = (bool)newObj;
        }

        // Clearing the flag after reading means any later OnCreatePanel call sees no flag and
        // treats the feature as existing unless the caller sets it again.
        Args.SetData(FxlAttributeEditWorkflowArgs.FxlAttributeIsNewFeature, null);

        IFeature curFeature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);

        m_AttributeProcessor = new FxlEntryCollection(UIFactory, fxlAttr, curFeature, bIsNewFeature, null);

        foreach (IGCUIControl control in m_AttributeProcessor.EnumerateControls())
        {
            panel.AddControl(control);
        }

        return true;
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = NLSmartString.Empty;

        // Relies on OnCreatePanel having run first, since m_AttributeProcessor is only assigned
        // there.
        if (!m_AttributeProcessor.ValidateEntries(out errorMsg))
        {
            return false;
        }

        return true;
    }

    protected override bool OnAction()
    {
        return true;
    }
}
