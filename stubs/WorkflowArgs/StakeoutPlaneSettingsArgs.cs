// Stand-in for the host application: the StakeoutPlaneSettingsArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class StakeoutPlaneSettingsArgs
    {
        public static readonly DoubleParam CrossSlopeLeft = new DoubleParam("StakeoutPlaneSettingsArgs.CrossSlopeLeft", null, 0.0);
        public static readonly DoubleParam CrossSlopeRight = new DoubleParam("StakeoutPlaneSettingsArgs.CrossSlopeRight", null, 0.0);
        public static readonly StringParam OriginalPoint = new StringParam("StakeoutPlaneSettingsArgs.OriginalPoint", null, NLSmartString.Empty);
        public static readonly DoubleParam PlaneElevation = new DoubleParam("StakeoutPlaneSettingsArgs.PlaneElevation", null, 0.0);
        public static readonly StringParam PlaneFirstPoint = new StringParam("StakeoutPlaneSettingsArgs.PlaneFirstPoint", null, NLSmartString.Empty);
        public static readonly IntParam PlaneOffsetType = new IntParam("StakeoutPlaneSettingsArgs.PlaneOffsetType", null, 0);
        public static readonly DoubleParam PlaneOffsetValue = new DoubleParam("StakeoutPlaneSettingsArgs.PlaneOffsetValue", null, 0.0);
        public static readonly StringParam PlaneSecondPoint = new StringParam("StakeoutPlaneSettingsArgs.PlaneSecondPoint", null, NLSmartString.Empty);
        public static readonly StringParam PlaneThirdPoint = new StringParam("StakeoutPlaneSettingsArgs.PlaneThirdPoint", null, NLSmartString.Empty);
        public static readonly IntParam PlaneType = new IntParam("StakeoutPlaneSettingsArgs.PlaneType", null, 0);
        public static readonly DoubleParam SlopeDirection = new DoubleParam("StakeoutPlaneSettingsArgs.SlopeDirection", null, 0.0);
        public static readonly DoubleParam SlopeGrade = new DoubleParam("StakeoutPlaneSettingsArgs.SlopeGrade", null, 0.0);
    }
}
