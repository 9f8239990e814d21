/*
 * Builds a feature-panel workflow for the road tie slope task, made of one DefineRoadTieSlopeTask
 * that shares the workflow's args.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Text;
using global::Brimeto.Notelib;
using global::Brimeto.SCS900.FeatureSet;
using global::Brimeto.SCS900.Framework.Workflow;
using global::Brimeto.SCS900.Resources;

namespace Brimeto.TELMELIX.FeatureSet
{
    public class DefineRoadTieSlopeWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName => SCS900Strings.Task_DefineRoadTieSlope;

        public DefineRoadTieSlopeWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The same task instance is registered as both the initial and the final task, so the
            // workflow starts and ends with it.
            DefineRoadTieSlopeTask task = new DefineRoadTieSlopeTask(base.Args);
            AddInitialTask(task);
            SetFinalTask(task);
        }
    }
}
