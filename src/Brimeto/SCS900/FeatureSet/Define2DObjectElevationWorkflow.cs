/*
 * Runs the elevation-definition task as a single-task workflow that shares this workflow's
 * arguments, and on cleanup returns the task's shared input flags to their defaults.
 */
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Resources = Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow.Impl;
using Brimeto.SCS900.Framework.OutputData.Config;
using Brimeto.SCS900.Framework.Util.LogFile;
using Brimeto.SCS900.Framework.ExceptionHandling;
using Brimeto.SCS900.Framework.OutputData;
using Brimeto.SCS900.Driver.Instrument;
using FeatureSet.FeatureSetInterface;
using Brimeto.SCS900.Framework.ConfigManager;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class Define2DObjectElevationWorkflow : FeatureSingleTaskWorkflow
    {
        public Define2DObjectElevationWorkflow(IWorkflowArgs args)
            : base(args, new Define2DObjectElevationTask(args))
        {
        }

        /// <summary>
        /// Resets the flags that OnCreatePanel reads, so a later run that does not set them gets
        /// these defaults instead of this run's values.
        /// </summary>
        protected override void OnCleanUp()
        {
            base.SetData(Define2DObjectElevationTaskArgs.UnderlyingObjectHasElevation, true);
            base.SetData(Define2DObjectElevationTaskArgs.HasActiveDesignSurface, false);
            base.SetData(Define2DObjectElevationTaskArgs.HasActiveDesignPoints, null);
            base.SetData(Define2DObjectElevationTaskArgs.HasActiveDesignRoad, false);
            base.SetData(Define2DObjectElevationTaskArgs.UnderlyingObject, null);

        }
    }
}
