// Stand-in for the host application: runs a handler later on the UI thread (the workflow thread headless).
namespace Brimeto.SCS900.UI
{
    using System;
    using Brimeto.SCS900.Framework.Workflow;

    public static class SafeInvoker
    {
        /// <summary>Queues the handler; it runs once the current user action is done.</summary>
        public static void BeginInvoke(EventHandler handler)
        {
            WorkflowManager.Instance.Post(() => handler(null, EventArgs.Empty));
        }
    }
}
