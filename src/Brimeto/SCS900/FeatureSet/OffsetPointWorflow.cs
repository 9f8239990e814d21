/*
 * Defines the offset point settings workflow, which consists of just one panel task built from the
 * workflow arguments.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
  public class OffsetPointWorflow : FeaturePanelBasedWorkflow
  {
    public override NLSmartString WorkflowName
    {
      get
      {
        return SCS900Strings.OffsetPointSettings;
      }
    }

    public OffsetPointWorflow(IWorkflowArgs args)
      : base(args)
    {
      // The same task instance is both the initial and the final task, so the workflow shows this
      // single panel and ends when it completes.
      OffsetPointPanelTask task = new OffsetPointPanelTask(this.Args);
      this.AddInitialTask((WorkflowPanelTask) task);
      this.SetFinalTask((WorkflowPanelTask) task);
    }
  }
}
