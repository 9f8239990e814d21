/*
 * Applies the compensator choice saved by the level task to the instrument when the workflow ends.
 * OnExecute reads the instrument's current compensator state and writes the saved
 * LastLevelCompensatorEnabled value only when the two differ. Cancel is disabled, and OnFinish
 * always returns true.
 */
using System;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

using Brimeto.SCS900.Framework.Position;

using Brimeto.SCS900.Framework.Data;
using static Brimeto.SCS900.Driver.Instrument.InstrumentsInterface;
using Brimeto.SCS900.Driver.Instrument;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

class LevelCompensatorCommand : SynchronousCommand
{
    #region Constructor
    /// <summary>
    /// LevelCompensatorCommand constructor.
    /// </summary>
    public LevelCompensatorCommand(WorkflowPanelTask _WorkflowTask)
        : base(_WorkflowTask)
    {
    }
    #endregion

    public override bool IsCancelEnabled
    {
        get {return false;}
    }

    protected override bool OnExecute()
    {
        // The initial true is replaced by the out value from GetCompensatorState.
        bool bEnabled = true;

        TheInstruments.GetCompensatorState(out bEnabled);

       // Comparing first skips writing to the instrument when the saved choice already matches its
       // state.
       if( bEnabled !=WorkflowArgs.LevelArgs.LastLevelCompensatorEnabled.BoolValue)
        {
            TheInstruments.SetCompensatorState(WorkflowArgs.LevelArgs.LastLevelCompensatorEnabled.BoolValue);
        }

        return true;
    }

    #region OnFinish
    /// <summary>
    /// Handles user action on the final step in workflow.
    /// </summary>
    /// <returns>Boolean value determining if controlling the next step.</returns>
    protected override bool OnFinish()
    {
        return true;
    }
    #endregion
}
