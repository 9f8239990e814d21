// Stand-in for the host application: the CheckSettingArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class CheckSettingArgs
    {
        public static readonly IntParam CheckLineElevation = new IntParam("CheckSettingArgs.CheckLineElevation", null, 0);
        public static readonly BoolParam CheckLineIsFixedInterval = new BoolParam("CheckSettingArgs.CheckLineIsFixedInterval", null, false);
        public static readonly IntParam LineGenerateTangents = new IntParam("CheckSettingArgs.LineGenerateTangents", null, 0);
        public static readonly DoubleParam LineHOffset = new DoubleParam("CheckSettingArgs.LineHOffset", null, 0.0);
        public static readonly DoubleParam LineStartStation = new DoubleParam("CheckSettingArgs.LineStartStation", null, 0.0);
        public static readonly DoubleParam LineVOffset = new DoubleParam("CheckSettingArgs.LineVOffset", null, 0.0);
        public static readonly DoubleParam StationInterval = new DoubleParam("CheckSettingArgs.StationInterval", null, 0.0);
        public static readonly DoubleParam SurfaceOffset = new DoubleParam("CheckSettingArgs.SurfaceOffset", null, 0.0);
        public static readonly IntParam SurfaceOffsetType = new IntParam("CheckSettingArgs.SurfaceOffsetType", null, 0);
        public static readonly DoubleParam UserEnteredLineElev = new DoubleParam("CheckSettingArgs.UserEnteredLineElev", null, NLConstants.MissingValue);

        /// <summary>A check line elevation method as a list item: its value and display text.</summary>
        public class CheckLineElevationMethod
        {
            public CheckLineElevationMethod(CheckLineElevations value, string text)
            {
                Value = value;
                Text = text;
            }

            public CheckLineElevations Value { get; private set; }

            public string Text { get; private set; }

            public override string ToString()
            {
                return Text;
            }
        }

        /// <summary>The code's numbers: 0 the line's own elevation, 1 the design surface, 3 keyed in.</summary>
        public enum CheckLineElevations
        {
            FROM_DESIGN_SURFACE = 1,
            FROM_LINE = 0,
            USER_ENTERED = 3
        }
    }
}
