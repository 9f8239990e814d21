// The start: does the host application's part and no more. It creates the stand-in's UI factory,
// runs the workflow that its command line names, prints its panel, enters the Label=value
// arguments as a user would, presses accept and prints the panel again.
namespace Brimeto.SCS900.Host
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.UI;

    public static class Program
    {
        public static int Main(string[] args)
        {
            return Run(args, Console.Out);
        }

        /// <summary>
        /// Runs the workflow named by <paramref name="args"/>[0] (a WORKFLOW_TYPE member or a
        /// workflow class name) with the Label=value entries that follow.
        /// </summary>
        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length == 0)
            {
                output.WriteLine("usage: Brimeto.SCS900.Host <WORKFLOW_TYPE or workflow class> [Label=value ...]");
                return 2;
            }

            // The host loads the feature set plug-in.
            Assembly.Load("Brimeto.SCS900.FeatureSet");
            GCUIFactory.Messages.Clear();
            WorkflowManager.Instance.UIFactory = new GCUIFactory();

            IWorkflow workflow = Enum.TryParse(args[0], out WORKFLOW_TYPE type)
                ? WorkflowManager.Instance.CreateWorkflow(type)
                : WorkflowManager.Instance.CreateWorkflow(args[0]);
            workflow.Start();
            Print(output);

            foreach (string entry in args.Skip(1))
            {
                int split = entry.IndexOf('=');
                string label = split < 0 ? entry : entry.Substring(0, split);
                string value = split < 0 ? string.Empty : entry.Substring(split + 1);
                IHeadlessControl control = FindControl(label);
                if (control == null)
                {
                    output.WriteLine("no control labelled '{0}'", label);
                    return 1;
                }

                WorkflowManager.Instance.Invoke(() => control.UserEnter(value));
            }

            if (args.Length > 1)
            {
                output.WriteLine("-- entered --");
                Print(output);
            }

            IWorkflow active = WorkflowManager.Instance.ActiveWorkflow;
            if (active != null)
            {
                active.Accept();
            }

            output.WriteLine("-- accept --");
            Print(output);
            output.WriteLine(workflow.IsFinished ? "finished: " + workflow.Result : "still open");
            return 0;
        }

        private static IHeadlessControl FindControl(string label)
        {
            IGCExpandablePanel panel = WorkflowManager.Instance.ActiveWorkflow?.CurrentPanel;
            return panel == null
                ? null
                : ((GCExpandablePanel)panel).Controls.OfType<IHeadlessControl>().FirstOrDefault(c => c.Label == label);
        }

        private static void Print(TextWriter output)
        {
            IWorkflow active = WorkflowManager.Instance.ActiveWorkflow;
            if (active != null && active.CurrentPanel is GCExpandablePanel panel)
            {
                output.WriteLine("[{0}]", active.CurrentTask?.TaskName);
                foreach (IHeadlessControl control in panel.Controls.OfType<IHeadlessControl>())
                {
                    output.WriteLine("  {0}: {1}", control.Label, control.Display);
                }
            }

            foreach (var message in GCUIFactory.Messages)
            {
                output.WriteLine("message: {0}", message);
            }
        }
    }
}
