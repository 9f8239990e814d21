/*
 * Shows a close-only panel workflow with three tabs: ground surface, top of stake and measured
 * point stake marking diagrams. The tab to open on is chosen from the ShowStakeMarkingDiagramIndex
 * setting. Because it derives from FeaturePanelBasedWorkflow, the right function key can still
 * open instrument control.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class ShowStakeMarkingBitmapWorkfow : FeaturePanelBasedWorkflow
    {
        private WorkflowPanelTask m_activeTask;

        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Title_StakeMarkingMethod;
            }
        }

        private WorkflowPanelTask GetTabViewFirstTask()
        {
            return m_activeTask;
        }

        public ShowStakeMarkingBitmapWorkfow(IWorkflowArgs args) : base(args)
        {
            var taskGroundStake = new GroundStakeMarkingTask(args);
            var taskTOS = new TopOfStakeMarkingTask(args);
            var taskMeasuredPoints = new MeasuredPointStakeMarkingTask(args);

            // A setting of 0 picks the ground tab. Any other value goes to the switch below: 1
            // gives top of stake, and 2 or any other value, negatives included, gives measured
            // points.
            var showDiagram = StakeoutSettingArgs.ShowStakeMarkingDiagramIndex.IntValue == 0 ? 0 : 1;
            if (showDiagram == 0)
            {
                m_activeTask = taskGroundStake;
            }
            else
            {
                var index = StakeoutSettingArgs.ShowStakeMarkingDiagramIndex.IntValue;
                switch (index)
                {
                    case 1:
                        m_activeTask = taskTOS;
                        break;
                    default:
                        m_activeTask = taskMeasuredPoints;
                        break;
                }
            }
            // GetTabViewFirstTask is passed as a method and returns m_activeTask as set above. The
            // tab order stays fixed whichever task is chosen.
            EnableTabView( new WorkflowPanelTask[] { taskGroundStake, taskTOS, taskMeasuredPoints }, GetTabViewFirstTask, false);
            SetCancelButtonText(SCS900Strings.Btn_Close);
            ShowOkButton(false);
        }

        /// <summary>
        /// Accepting always succeeds, with no check of any data.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
