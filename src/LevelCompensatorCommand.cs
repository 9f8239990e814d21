using System;
using Brimeto.TELMELIX.Framework;
using Brimeto.TELMELIX.Framework.Workflow;
using Brimeto.TELMELIX.Resources;

using Brimeto.TELMELIX.Framework.Position;

using Brimeto.TELMELIX.Framework.Data;
using Brimeto.TELMELIX.Driver.Instrument.InstrumentsInterface;
using Brimeto.TELMELIX.Driver.Instrument;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

/// <summary>
/// Sets the instrument compensator to the value saved in LastLevelCompensatorEnabled; it cannot be
/// cancelled.
/// </summary>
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
        bool bEnabled = true;

        TheInstruments.GetCompensatorState(out bEnabled);

       // Writes to the instrument only when the current state differs from the saved one, which
       // avoids a redundant set.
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
