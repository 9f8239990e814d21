/*
 * Hosts a SaveRoadTemplateTask as the only task of a single-task workflow, built from the same
 * args the workflow receives.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Data.ShapeObject;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Operations.OperationPath;
using Brimeto.SCS900.Framework.Operations.OperationPath.OperationPathElement;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Utilities.Display;
using Brimeto.SCS900.Framework.Utilities.Evidence;
using Brimeto.SCS900.Framework.Utilities.MathNumerics;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Enums;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Roadway Save as Template Workflow
    /// </summary>
    public class SaveRoadTemplateWorkflow : FeatureSingleTaskWorkflow
    {
        /// <summary>
        /// The task stores the entered name under Roadway_Template_Name and the export check box
        /// state under Save_And_Not_Export, asking about an existing template only when that box is
        /// checked.
        /// </summary>
        public SaveRoadTemplateWorkflow(IWorkflowArgs args)
            : base(args, new SaveRoadTemplateTask(args))
        {
        }
    }
}
