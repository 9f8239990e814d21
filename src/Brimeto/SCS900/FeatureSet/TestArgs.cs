/*
 * Workflow arguments with no members beyond those of BaseWorkflowArgs.
 */
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public class TestArgs : BaseWorkflowArgs
    {
        public TestArgs()
        {
        }
    }
}
