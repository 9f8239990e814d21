/*
 * Sets up a panel-based workflow, named by the custom tie string resource, whose work is done by
 * one DefineCustomTieTask built from the workflow's arguments.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Types.Enums;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Geometry;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Drivers.Instrument;
using Brimeto.SCS900.Controls;
using Brimeto.SCS900.Drivers.GPS;
using Brimeto.SCS900.Calculations.Instrument;
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.Framework;

namespace Brimeto.SCS900.FeatureSet
{
    public class DefineCustomTieWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
				return SCS900Strings.Item_DefineCustomTie;
            }
        }

        public DefineCustomTieWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // Args is read here, after base(args) has run, so the task gets the arguments this
            // workflow was constructed with.
            DefineCustomTieTask task1 = new DefineCustomTieTask(Args);
            AddInitialTask(task1);
            // The same instance serves as initial and final task, so this workflow has a single
            // step.
            SetFinalTask(task1);
        }
    }
}
