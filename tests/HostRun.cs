[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.IO;

    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Host;

    using Xunit;

    /// <summary>
    /// Runs a job through the start, as a user would from the command line, and gives back what it printed.
    /// </summary>
    internal static class HostRun
    {
        public static string Run(params string[] args)
        {
            var output = new StringWriter();
            try
            {
                Assert.Equal(0, Program.Run(args, output));
            }
            finally
            {
                // A job left open (a refused entry) is closed, so that the next test starts clean.
                WorkflowManager.Instance.CloseAll();
            }

            return output.ToString();
        }
    }
}
