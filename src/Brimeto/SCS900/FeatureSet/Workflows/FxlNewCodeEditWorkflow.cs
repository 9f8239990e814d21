/*
 * Runs FxlNewCodeEditTask as the only task of a workflow, registering it as both the initial and
 * the final task. The new code is stored during that task's validation, so accepting the workflow
 * just returns true.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class FxlNewCodeEditWorkflow : FeaturePanelBasedWorkflow
    {
        protected FxlNewCodeEditTask m_NewCodeEditTask;

        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Task_New_Feature_Definition;
            }
        }

        //
        // FxlNewCodeEditWorkflow constructor
        //
        public FxlNewCodeEditWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_NewCodeEditTask = new FxlNewCodeEditTask(args);
            AddInitialTask(m_NewCodeEditTask);
            SetFinalTask(m_NewCodeEditTask);
        }

        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
