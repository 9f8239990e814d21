// Stand-in for the host application: data keys common to many workflows (the WorkflowArgs class of the WorkflowArgs namespace).
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// Data keys common to many workflows. Files that alias the namespace as <c>WorkflowArgs</c> reach them as
    /// <c>WorkflowArgs.WorkflowArgs.Key</c>.
    /// </summary>
    public static class WorkflowArgs
    {
        /// <summary>The measure mode the workflow switched to.</summary>
        public const string OUTPUT_NEW_MODE = "WorkflowArgs.OUTPUT_NEW_MODE";

        /// <summary>Whether the control point is measured at once (bool).</summary>
        public const string WORKFLOW_ARG_MEASURE_CPT = "WorkflowArgs.WORKFLOW_ARG_MEASURE_CPT";

        /// <summary>Whether the measure panel shows a small image (bool).</summary>
        public const string WORKFLOW_ARG_SMALL_IMAGE = "WorkflowArgs.WORKFLOW_ARG_SMALL_IMAGE";

        /// <summary>Whether an automatic measurement is stacked (bool).</summary>
        public const string WORKFLOW_ARG_STACK_AUTO_MEASURE = "WorkflowArgs.WORKFLOW_ARG_STACK_AUTO_MEASURE";

        /// <summary>The shot a measure workflow took.</summary>
        public const string WORKFLOW_ARG_SHOT_DATA = "WorkflowArgs.WORKFLOW_ARG_SHOT_DATA";

        /// <summary>The repeated shots a measure workflow took.</summary>
        public const string WORKFLOW_ARG_REP_SHOT_DATA = "WorkflowArgs.WORKFLOW_ARG_REP_SHOT_DATA";

        /// <summary>The backup file to restore from.</summary>
        public const string WORKFLOW_ARG_RESTORE_FROM_BU = "WorkflowArgs.WORKFLOW_ARG_RESTORE_FROM_BU";

        /// <summary>The folder chosen for the backup.</summary>
        public const string WORKFLOW_ARG_BACK_UP_DIR = "WorkflowArgs.WORKFLOW_ARG_BACK_UP_DIR";

        /// <summary>Key of what the entry workflow does with the entered value; <see cref="DataObjectToUISave"/> is one value.</summary>
        public const string DataObjectSaveFlag = "WorkflowArgs.DataObjectSaveFlag";

        /// <summary>Value of <see cref="DataObjectSaveFlag"/>: the entered value is handed back to the caller.</summary>
        public const string DataObjectToUISave = "WorkflowArgs.DataObjectToUISave";

        /// <summary>The value the entry workflow shows and gives back.</summary>
        public const string DataObjectToshow = "WorkflowArgs.DataObjectToshow";

        /// <summary>The text an entry field starts with.</summary>
        public const string DefaultValueString = "WorkflowArgs.DefaultValueString";

        /// <summary>The prompt shown above an entry field.</summary>
        public const string PromptString = "WorkflowArgs.PromptString";

        /// <summary>The points offered for selection.</summary>
        public const string ListOfPoints = "WorkflowArgs.ListOfPoints";

        /// <summary>The point selected.</summary>
        public const string SelectedPoint = "WorkflowArgs.SelectedPoint";

        /// <summary>Whether the GPS is connected over Bluetooth (bool).</summary>
        public const string ConnectionMode = "WorkflowArgs.ConnectionMode";
    }
}
