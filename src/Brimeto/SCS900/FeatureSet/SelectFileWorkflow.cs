/*
 * Runs one SelectFilePanelTask as both the first and the final task of a file-selection workflow,
 * sharing the caller's args so the chosen path returns through them. The workflow hands itself to
 * the task so the panel can use Panel_KeyDown. In that handler, Escape sends cancel and Enter
 * posts OK, and each marks the key as handled.
 */
using System.Windows.Forms;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Workflow for selecting a file
    /// </summary>
    public class SelectFileWorkflow : FeaturePanelBasedWorkflow
{
#region Properties

public override NLSmartString WorkflowName
{
get { return SCS900Strings.Task_SelectXFormat(SCS900Strings.Item_File); }
}

#endregion

#region Constructor

/// <summary>
/// Initializes a new instance of the <see cref="SelectFileWorkflow" /> class.
/// </summary>
/// <param name="args">The workflow args.</param>
public SelectFileWorkflow(IWorkflowArgs args)
: base(args)
{
    SelectFilePanelTask selectFileTask = new SelectFilePanelTask(args, this);
    AddInitialTask(selectFileTask);
    SetFinalTask(selectFileTask);
}

#endregion

#region Public Methods

public void Panel_KeyDown(object sender, KeyEventArgs e)
{
  switch (e.KeyCode)
  {
    case Keys.Escape:
    {
      e.Handled = true;
      SendCancelEvent();
      break;
    }
    case Keys.Enter:
    {
      e.Handled = true;
      PostOKEvent();
      break;
    }
  }
}

#endregion
}
}
