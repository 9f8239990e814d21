/*
 * Shows a single warning step, with the same version warning task registered as both the initial
 * and the final task. The workflow therefore ends when that one panel is completed.
 */
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.DataModel;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.ProData;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
public class VersionWarningWorkflow : FeaturePanelBasedWorkflow
{
    public override NLSmartString WorkflowName
    {
        get { return SCS900Strings.Task_Warning; }
    }



    /// <summary>
    /// The constructor parameter args, not the Args property, is handed to the task.
    /// </summary>
    public VersionWarningWorkflow(IWorkflowArgs args) : base(args)
    {
        VersionWarningTask task = new VersionWarningTask(args);

        AddInitialTask(task);
        SetFinalTask(task);
    }
}
}
