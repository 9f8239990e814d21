using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This file manages the use cases associated with creating a line.
    /// </summary>
    public class CreateLineTask : CreateCogoLineTask 
    {
        public CreateLineTask(IWorkflowArgs args)
            : base(args)
        {
            // Runs after the base constructor sets true and before OnInit, so the model is built
            // without line points and point selection is enabled.
            ShouldAlwaysCreateLinePoints = false;
        }
    }
}
