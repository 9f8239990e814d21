// Stand-in for the host application: the FindPointWorkflowArgs workflow arguments.
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class FindPointWorkflowArgs : BaseWorkflowArgs
    {
        /// <summary>The title the workflow shows.</summary>
        public NLSmartString WorkflowTitle { get; set; } = NLSmartString.Empty;
    }
}
