// Stand-in for the host application: the ComputeCoverageMapArgs workflow arguments (the coverage map workflow's args type).
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class ComputeCoverageMapArgs : BaseWorkflowArgs
    {
    }
}
