// Stand-in for the host application: the ShowDiagramWorkflowArgs workflow arguments (the diagram a help workflow shows).
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class ShowDiagramWorkflowArgs : BaseWorkflowArgs
    {
        /// <summary>The title the workflow shows.</summary>
        public NLSmartString WorkflowTitle { get; set; } = NLSmartString.Empty;

        /// <summary>The diagram shown, or null.</summary>
        public NLSmartBitmap WorkflowBitmap { get; set; }
    }
}
