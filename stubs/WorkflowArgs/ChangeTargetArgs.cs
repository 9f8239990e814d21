// Stand-in for the host application: the ChangeTargetArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Position;
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class ChangeTargetArgs : BaseWorkflowArgs
    {
        public static readonly DoubleParam ChangeTargetConstant = new DoubleParam("ChangeTargetArgs.ChangeTargetConstant", null, 0.0);
        public static readonly IntParam ChangeTargetPrismID = new IntParam("ChangeTargetArgs.ChangeTargetPrismID", null, 0);
        public static readonly IntParam ChangeTargetPrismMode = new IntParam("ChangeTargetArgs.ChangeTargetPrismMode", null, 0);
        public static readonly IntParam ChangeTargetType = new IntParam("ChangeTargetArgs.ChangeTargetType", null, 0);
        public static readonly BoolParam ChangeTargetUseTiltable = new BoolParam("ChangeTargetArgs.ChangeTargetUseTiltable", null, false);
        public static readonly StringParam ChangeTargetXML = new StringParam("ChangeTargetArgs.ChangeTargetXML", null, NLSmartString.Empty);
        public static readonly StringParam CustomTargetName = new StringParam("ChangeTargetArgs.CustomTargetName", null, NLSmartString.Empty);
        public static readonly DoubleParam Height_of_Target_Excavator = new DoubleParam("ChangeTargetArgs.Height_of_Target_Excavator", null, 0.0);
        public static readonly DoubleParam Height_of_Vertical_Offset_Excavator = new DoubleParam("ChangeTargetArgs.Height_of_Vertical_Offset_Excavator", null, 0.0);
        public static readonly IntParam TargetID = new IntParam("ChangeTargetArgs.TargetID", null, 0);

        /// <summary>Whether the workflow offers Cancel.</summary>
        public bool AllowCancel { get; set; } = true;

        /// <summary>The prism type kept in ChangeTargetType.</summary>
        public static PrismTypes GetChangeTargetType
        {
            get { return (PrismTypes)ChangeTargetType.IntValue; }
        }
    }
}
