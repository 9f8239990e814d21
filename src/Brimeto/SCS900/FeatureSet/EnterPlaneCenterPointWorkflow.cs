/*
 * Wraps EnterPlaneCenterPointTask in a single-task workflow and gives the right function key
 * handler an empty body, so that key does nothing here.
 */
using System;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public class EnterPlaneCenterPointWorkflow : SingleTaskWorkflow
    {
        public EnterPlaneCenterPointWorkflow(IWorkflowArgs args)
            : base(args, new EnterPlaneCenterPointTask(args))   
        {
        }

        protected override void OnRightfunctionKey(object sender, EventArgs args)
        {
            //prevent reject
        }
    }
}
