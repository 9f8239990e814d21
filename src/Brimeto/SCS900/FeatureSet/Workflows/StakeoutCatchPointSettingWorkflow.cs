/*
 * Runs a panel workflow whose single StakeoutCatchPointSettingPanelTask is both its first and its
 * last step, titled with the catch point stake setting string. When that panel finishes, the final
 * command is a NullSynchronousCommand built from the task.
 */
#region Using Directives

using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;

#endregion

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    /// <summary>
    /// Stakeout catch point setting page workflow
    /// </summary>
   
    public class StakeoutCatchPointSettingWorkflow : FeaturePanelBasedWorkflow
    {
        #region Properties

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Title_Stake_CP_Setting; }
        }

        #endregion

        #region Overrides

        protected override WorkflowCommand OnCreateFinalCommand(WorkflowPanelTask task)
        {
            return new NullSynchronousCommand(task);
        }
        #endregion

        #region Constructors

        public StakeoutCatchPointSettingWorkflow(IWorkflowArgs args)
            : base(args)
        {
            StakeoutCatchPointSettingPanelTask selectPage = new StakeoutCatchPointSettingPanelTask(args);

            // Registering the same instance as both initial and final task makes this one panel
            // the whole flow.
            AddInitialTask(selectPage);
            SetFinalTask(selectPage);
        }

        #endregion
    }
}
