/*
 * Defines a workflow with a single panel task that runs a static measurement. The same task
 * instance is both the initial and the final step, so accepting that one panel ends the workflow.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.GPS.Workflows.Tilt;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
  public class StaticMeasurementWorkflow : FeaturePanelBasedWorkflow
  {
    public override NLSmartString WorkflowName
    {
      get
      {
        return SCS900Strings.Task_StaticMeasurement;
      }
    }

    public StaticMeasurementWorkflow(IWorkflowArgs args)
      : base(args)
    {
      StaticMeasurementTask measurementPanelTask = new StaticMeasurementTask(this.Args);
      // Registering the one instance in both roles means there is no step between start and
      // finish.
      this.AddInitialTask((WorkflowPanelTask) measurementPanelTask);
      this.SetFinalTask((WorkflowPanelTask) measurementPanelTask);
    }

    protected override bool OnWorkflowCancel()
    {
      return base.OnWorkflowCancel();
    }

    protected override bool OnWorkflowAccept()
    {
      return true;
    }
  }
}
