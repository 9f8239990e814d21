#region Using Directives

using Brimeto.SCS900;
using Brimeto.SCS900.Framework.Database;
using Brimeto.SCS900.Framework.Notifications;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Graphics;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.FeatureSet.Operation;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;

#endregion

namespace Brimeto.SCS900.FeatureSet
{
/// <summary>
/// Turn to Target Workflow. This is used to turn instrument to specific direction. 
/// </summary>
    public class TurnToTargetWorkflow : FeaturePanelBasedWorkflow
    {
        #region Protected Members
        protected TurnToTask m_TurnToTask;
        #endregion

        #region Constructor
        /// <summary>
        /// TurnToTargetWorkflow constructor
        /// </summary>
        /// <param name="args"></param>
        public TurnToTargetWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_TurnToTask = new TurnToTask(args);
            this.AddInitialTask(m_TurnToTask);
            this.SetFinalTask(m_TurnToTask);
        }
        #endregion
        #region Override Functions
        /// <summary>
        /// Workflow Name property. 
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get { return (NLSmartString)SCS900Strings.Task_TurnInstrumentTo; }
        }
        /// <summary>
        ///  Implementation of abstract OnWorkflowAccept. Always accepts the workflow.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
        #endregion
    }
}
