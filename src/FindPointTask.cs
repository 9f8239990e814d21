/*
 * Lets the user type a point name and looks it up in the point list held in the workflow
 * arguments. Creating the panel clears the finding flag, loads the list and drops any earlier
 * match. Validation searches the list and refuses with a message when nothing matches. The action
 * step then stores the match as the selected point. The match is kept in a field between
 * validation and action, so OnAction depends on validation having succeeded first.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.GlobalSoftware;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using System.Collections.Generic;

internal class FindPointTask : WorkflowPanelTask
{
    #region Fields
    List<IGCPoint> allPoints;
    IGCPoint foundPoint = null;
    IGCStaticTextControl pointNameLabel;
    IGCEditableTextControl pointNameEdit;
    #endregion

    public override NLSmartString TaskName
    {
        get
        {
            // Requires Args to be a FindPointWorkflowArgs, since the as-cast yields null for any
            // other type.
            return (Args as FindPointWorkflowArgs).WorkflowTitle;
        }
    }

    public FindPointTask(IWorkflowArgs args)
        : base(args)
    {
    }
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        SetBoolParamValue(AddEditPointsWorkflowArgs.IsFindingPoint, false);

        allPoints = (List<IGCPoint>)GetData(AddEditPointsWorkflowArgs.ALL_POINTS);
        // Clears a match left from an earlier pass through the panel.
        foundPoint = null;

        pointNameLabel = UIFactory.CreateStaticTextControl();
        pointNameLabel.StaticText = SCS900Strings.Lbl_EnterPointNameToFind;
        pointNameLabel.HasBorder = false;
        pointNameLabel.IsMultiLine = true;

        panel.AddControl(pointNameLabel);

        pointNameEdit = UIFactory.CreateEditableTextControl();
        pointNameEdit.LabelText = SCS900Strings.Lbl_PointName;

        panel.AddControl(pointNameEdit);

        return true;
    }
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;

        // user may have entered space as the point name. do not allow this.
        string name = pointNameEdit.ValueText.ToString().Trim();

        // With no point list the search is skipped.
        if (allPoints != null)
        {
            // Takes the first point whose name matches while ignoring case, so an entry of "pt1"
            // finds a point named "PT1".
            foreach (IGCPoint pt in allPoints)
            {
                if (string.Compare((string)pt[PointAttributes.Name], name, true) == 0)
                {
                    foundPoint = pt;
                    break;
                }
            }
        }

        if (foundPoint == null)
        {
            // Reports the failure through an info message and leaves errorMsg null.
            ShowInfoMessage(SCS900Strings.Msg_UnableFindPoint);
            return false;
        }

        return true;
    }
    protected override bool OnAction()
    {
        // Passes the match back through the shared arguments under the selected-point key.
        SetData(AddEditPointsWorkflowArgs.SELECTED_POINT, foundPoint);
        return true;
    }
}
