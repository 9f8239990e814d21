namespace Brimeto.SCS900.FeatureSet
{
    using System;

    using Brimeto.SCS900.Framework.Application;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Workflow;

    /// <summary>
    /// Asks the feature controller to change to, or stack, another feature.
    /// </summary>
    public delegate IFeature ChangeModeHandler(object sender, IChangeFeatureArgs args);

    /// <summary>
    /// A feature: one mode of the field screen, which the feature controller activates, stacks and
    /// deactivates.
    /// </summary>
    public interface IFeature
    {
        FEATURE_TYPE FeatureID { get; }

        IGCMapManager MapManager { get; }

        bool IsModeActive { get; }

        bool IsCancelled { get; set; }

        bool IsStacked { get; set; }

        Func<IFeature> TopFeature { get; set; }

        event ChangeModeHandler ChangeFeature;

        event ChangeModeHandler StackFeature;

        void Init(IApplication application, IGCMapManager mapManager, IFeatureController featureController);

        bool PreHandleActivate(IFeature pPreviousMode, out bool bSuccess);

        bool Activate(IFeature pPreviousMode);

        bool Deactivate(bool bFromWorkflow);

        bool RestorePreviousState();

        bool ExecuteWorkflow(IWorkflow workflow);

        bool ExecuteWorkflow(WORKFLOW_TYPE workflowType);
    }
}
