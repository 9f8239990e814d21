/*
 * Workflow that adds nothing to StakeReportBase and only passes its arguments to the base
 * constructor.
 */
using Brimeto.SCS900.Framework.Workflow;

using Brimeto.SCS900.Resources;


namespace Brimeto.SCS900.FeatureSet.Workflows
{
  public class TapHoldStakeoutReport : StakeReportBase
  {
    public TapHoldStakeoutReport(IWorkflowArgs args)
      : base(args)
    { }
  }
}
