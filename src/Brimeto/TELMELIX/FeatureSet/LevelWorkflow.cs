using System.Diagnostics.CodeAnalysis;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Math;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Resources;
using static Brimeto.SCS900.Driver.Instrument.InstrumentsInterface;
using static Brimeto.SCS900.Driver.Instrument.InstrumentConnection;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.FeatureSet;
namespace Brimeto.TELMELIX.FeatureSet
{
    /// <summary>
    /// The workflow of level task.
    /// </summary>
    public class LevelWorkflow : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// The name of the workflow "Level".
        /// </summary>
        /// <value>The name of the workflow "Level".</value>
        override public NLSmartString WorkflowName
        {
            // Name depends on the live compensator state, so it is read from the instrument each
            // time it is asked for.
            get 
            { 
                bool bCompensator;
                TheInstruments.GetCompensatorState(out bCompensator);
                return bCompensator ? SCS900Strings.Workflow_LevelCompInitialized : SCS900Strings.Workflow_LevelCompUninitialized; 
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="args">The given workflow args</param>
        public LevelWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // A single task serves as both the first and the last step of this workflow.
            LevelPanelTask loLevelTask = new LevelPanelTask(args);

            //add tasks to the workflow
            AddInitialTask(loLevelTask);
            SetFinalTask(loLevelTask);
        }

        /// <summary>
        /// After the final step, runs the command that applies the saved compensator choice.
        /// </summary>
        protected override WorkflowCommand OnCreateFinalCommand(WorkflowPanelTask task)
        {
            return new LevelCompensatorCommand(task);
        }
    }//end class
}
