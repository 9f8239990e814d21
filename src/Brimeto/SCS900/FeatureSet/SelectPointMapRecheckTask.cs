/*
 * Turns the point-map selection task into its recheck variant by setting the inherited recheck
 * flag at construction and clearing the selected point before base initialization runs.
 */
using Brimeto.SCS900.Framework.Localization;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Driver;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using System.Windows.Forms;
using Brimeto.SCS900.Framework.Applications;

namespace Brimeto.SCS900.FeatureSet
{
  internal class SelectPointMapRecheckTask : SelectPointMapTask
  {
    public SelectPointMapRecheckTask(IWorkflowArgs args)
      : base(args)
    { m_bRecheckSystem = true; }

    protected override void OnInit()
    {
      // Cleared before base.OnInit so initialization starts with no point kept from an earlier
      // run.
      m_SelectedPoint = null;
      base.OnInit();
    }

    protected override bool OnAction()
    {
      return base.OnAction();
    }
  }
}
