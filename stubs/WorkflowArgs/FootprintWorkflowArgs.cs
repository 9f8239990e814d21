// Stand-in for the host application: the FootprintWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// Holds the footprint workflow's argument keys. They are plain string constants, each the
    /// class name joined to the member name.
    /// </summary>
    public static class FootprintWorkflowArgs
    {
        public const string FOOTPRINT_ARG_Horizontal_OFFSET = "FootprintWorkflowArgs.FOOTPRINT_ARG_Horizontal_OFFSET";
        public const string FOOTPRINT_ARG_MEASUREMENT_MODE = "FootprintWorkflowArgs.FOOTPRINT_ARG_MEASUREMENT_MODE";
        public const string FOOTPRINT_ARG_POLE_HEIGHT_FROM_SURVEY_SETUP = "FootprintWorkflowArgs.FOOTPRINT_ARG_POLE_HEIGHT_FROM_SURVEY_SETUP";
        public const string FOOTPRINT_ARG_Vertical_OFFSET = "FootprintWorkflowArgs.FOOTPRINT_ARG_Vertical_OFFSET";
    }
}
