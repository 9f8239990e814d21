/*
 * Sets up a point-management screen built from one PointManagerTask and shares a point manager
 * with it as workflow data. The constructor hides OK, relabels Cancel as Close, and makes the same
 * task both the initial and final task. OnInit creates the manager and limits it to control points
 * when the ControlPointsOnly argument is set. OnCleanUp resets that argument before base cleanup.
 */
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;

using Brimeto.SCS900.UI;
using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    public class PointManagerWorkflow : FeaturePanelBasedWorkflow
    {
        protected PointManagerTask m_Task;
        private IPointManager m_PointManager;

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Workflow_PointManager; }
        }

        public PointManagerWorkflow(IWorkflowArgs args)
            : base(args)
        {
            ShowOkButton(false);
            SetCancelButtonText(SCS900Strings.Btn_Close);
            // The task receives the same Args the workflow was built with, so it reads the same
            // parameters, such as ControlPointsOnly.
            m_Task = new PointManagerTask(Args);
            AddInitialTask(m_Task);
            SetFinalTask(m_Task);
            ShouldAllTasksOpenable = true;
        }

        protected override bool OnInit()
        {
            m_PointManager = new SCS900.Data.DataManagement.SCS900PointManager();

            // The filter is applied before the manager is passed to SetData. When the flag is
            // false, no filter call is made and the manager keeps whatever filtering it starts
            // with.
            if (PointManagerWorkflowArgs.ControlPointsOnly.BoolValue)
            {
                m_PointManager.SetFilter(PointTypeFilter.ControlPoints);
            }
            SetData("", m_PointManager);
            return true;
        }

        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }

        protected override void OnCleanUp()
        {
            // This reset runs before base cleanup, so the next run starts with ControlPointsOnly
            // at its reset value.
            ResetParamValue (PointManagerWorkflowArgs.ControlPointsOnly);
            base.OnCleanUp();
        }
   }
}
