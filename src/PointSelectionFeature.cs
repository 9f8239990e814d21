/*
 * Implements a stakeout feature that asks the user to pick a point, either by typing its name or
 * through a point-list workflow, and then switches to default point mode. The chosen point lives
 * in GlobalData.LastSelectedPoint. SelectedPoint, SelectedObject, CurrentObject and CurrentPoint
 * all read that single value. Assigning CurrentPoint also refreshes the top bar text and the red
 * map marker. Pressing Enter switches mode only when the name is non-empty and the lookup
 * succeeds.
 */
using global::Brimeto.Notelib;
using global::Brimeto.SCS900.Framework.Data;
using global::Brimeto.SCS900.Framework.Map;
using global::Brimeto.SCS900.Framework.Projects;
using global::Brimeto.SCS900.Framework.Workflow;
using global::Brimeto.TELMELIX.FeatureSet;
using global::Brimeto.TELMELIX.FeatureSet.CoordinateDefinition;
using global::Brimeto.TELMELIX.FeatureSet.DynamicCoordinateDefinition;
using global::Brimeto.TELMELIX.FeatureSet.Generic;
using global::Brimeto.SCS900.Framework.Settings;
using global::Brimeto.SCS900.Framework.WorkflowArgs;
using global::Brimeto.SCS900.Resources;
using global::Brimeto.SCS900.UI;
using global::Brimeto.SCS900.FeatureSet;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

internal class PointSelectionFeature : StakeoutFeatureBase
{
    public override global::Brimeto.SCS900.FeatureSet.FEATURE_TYPE FeatureID => FEATURE_TYPE.RoadSurface;

    public PointSelectionFeature()
    {
        SetSelectionFilter(SelectObjectsWorkflowArgs.SelectionFilters.Point);
    }

    protected override void OnEnter()
    {
        // An empty name shows an error and stays in this feature without trying a lookup.
        if (EditableText.ValueText.IsEmpty())
        {
            m_UIFactory.ShowErrorMessage(SCS900Strings.Err_SelectAnItem);
            return;
        }

        // When the name lookup fails, the mode is left unchanged.
        if (!TrySelectByName())
        {
            return;
        }

        SwitchMode(FEATURE_TYPE.DefaultPoint);
    }

    /// <summary>
    /// Returns true without storing anything, so this feature saves no position.
    /// </summary>
    protected override bool SaveCurrentPosition()
    {
        return true;
    }

    protected override void AddTopControls()
    {
        m_enterKey.Text = SCS900Strings.Btn_OK;

        var panel = m_UIFactory.CreateFixedTopbarControl();

        EditableText = m_UIFactory.CreateEditableTextControl();
        EditableText.LeftAlignBox = true;
        EditableText.LabelText = SCS900Strings.Lbl_PointName;
        EditableText.ValueText = SCS900Strings.Value_Pick;
        panel.AddControl(EditableText);

        var pointBtn = m_UIFactory.CreatePointListButtonControl();
        pointBtn.Click += OnPointListClick;
        panel.AddControl(pointBtn);

        panel.RefreshDisplay();
        m_mainForm.AddTopbarControl(panel);
    }

    protected virtual IGCPoint SelectedPoint
    {
        get { return GlobalData.LastSelectedPoint; }
        set { GlobalData.LastSelectedPoint = value; }
    }

    /// <summary>
    /// The setter goes through CurrentPoint, so assigning SelectedObject also updates the map and
    /// the text field; values that are not points become null.
    /// </summary>
    protected sealed override IGCShapeObject SelectedObject
    {
        get { return CurrentPoint; }
        set { CurrentPoint = value as IGCPoint; }
    }

    /// <summary>
    /// Unlike SelectedObject, this setter writes the stored point directly and skips the map and
    /// text updates.
    /// </summary>
    protected sealed override IGCShapeObject CurrentObject
    {
        get { return SelectedPoint; }
        set { SelectedPoint = value as IGCPoint; }
    }

    public virtual IGCPoint CurrentPoint
    {
        get { return SelectedPoint; }
        set
        {
            // Old temporary objects and the alignment are removed before the new point is stored.
            // As a result, assigning null clears the marker but leaves the previous name in the
            // text field.
            RemoveTempObjects();
            RemoveMapAlignment(GetAlignmentName());
            SelectedPoint = value;
            EditableText.LabelText = SCS900Strings.Lbl_PointName;

            if (SelectedPoint != null)
            {
                EditableText.ValueText = NLSmartString.FromFixedText(SelectedPoint.ToString());
                AddSelectedPointToMap(SelectedPoint, Color.Red);
                EditableText.LabelText = SCS900Strings.Lbl_PointName;
                ((IGCMap)MapManager.GetPlanMap()).RedrawTemporaryObjects(new Rectangle(), true);
                m_mainForm.RefreshTopBars(false);
            }
        }
    }

    protected override void OnPointListClick(object sender, EventArgs e)
    {
        IWorkflow p = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.PointCommon);
        p.Args.SetData("", 95u);
        p.Args.SetData("", SelectedObject);

        // If the point workflow does not complete, the current point stays as it was.
        if (!ExecuteWorkflow(p))
        {
            return;
        }

        object data = p.Args.GetData("");
        // Only an IGCPoint result replaces the current point, through the setter that updates the
        // map and the text.
        if (data != null && data is IGCPoint)
        {
            CurrentPoint = (IGCPoint)data;
        }
    }
}
