// Stand-in for the host application: the FxlAttributeEditWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class FxlAttributeEditWorkflowArgs
    {
        // The callers hand the record to edit under several names of the one key the workflow reads (FxlAttributeData).
        public const string DATA_FxlCodeAttribute = FxlAttributeData;
        public const string FCodeInfoData = "FxlAttributeEditWorkflowArgs.FCodeInfoData";
        public const string FXL_ATTRIBUTE = FxlAttributeData;
        public const string FeatureAttributes = "FxlAttributeEditWorkflowArgs.FeatureAttributes";
        public const string FxlAttributeData = "FxlAttributeEditWorkflowArgs.FxlAttributeData";
        public const string FxlAttributeEditAllowAttributeEdit = "FxlAttributeEditWorkflowArgs.FxlAttributeEditAllowAttributeEdit";
        public const string FxlAttributeEditMode = "FxlAttributeEditWorkflowArgs.FxlAttributeEditMode";
        public const string FxlAttributeIsNewFeature = "FxlAttributeEditWorkflowArgs.FxlAttributeIsNewFeature";
        public const string FxlAttributes = FxlAttributeData;
        public const string FxlCodeAttribute = "FxlAttributeEditWorkflowArgs.FxlCodeAttribute";
        public const string Quick_Modifier = "FxlAttributeEditWorkflowArgs.Quick_Modifier";
        public const string SetInitialAttributeValues = FxlAttributeData;

        public static readonly StringParam FxlAttributeEditTitle = new StringParam("FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle", null, NLSmartString.Empty);
    }
}
