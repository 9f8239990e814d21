using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Opens a work order (job): stacked by OpenWorkorder when no job is open. The features that
    /// follow it ask WasCancelled to learn whether the user left it without a job.
    /// </summary>
    internal class OpenWorkOrderFeature : BaseFeature
    {
        public override FEATURE_TYPE FeatureID
        {
            get { return FEATURE_TYPE.FEATURE_OPEN_WORK_ORDER; }
        }

        public override bool Activate(IFeature pPreviousMode)
        {
            if (!base.Activate(pPreviousMode))
            {
                return false;
            }

            // The work order is picked in the application's job list (OpenWOWorkflowArgs); without
            // an open job the feature counts as cancelled.
            IsCancelled = !HasJobOpen();
            return true;
        }

        /// <summary>
        /// True when the work order was not opened.
        /// </summary>
        public bool WasCancelled()
        {
            return IsCancelled;
        }
    }
}
