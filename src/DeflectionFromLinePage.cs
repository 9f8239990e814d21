/*
 * Computes a point deflected from a line by an angle held in a DeflectionFromLineModel, and hands
 * that point to a stakeout workflow. On init the page fetches the shared model from workflow data,
 * resets it and recomputes. The top control holds an editable angle in degrees and two arrow
 * buttons that step the angle by a quarter turn. Each step or validation writes the angle to the
 * model, reformats the text and recomputes the deflection point before the base refresh.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.IO;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;

internal class DeflectionFromLinePage : LineOffsetBaseTask
{
    private IGCStaticTextControl m_deflectionAngleLabel;
    private IGCEditableTextControl m_deflectionAngleValue;
    private IGCBitmapButtonControl m_outButton;
    private IGCBitmapButtonControl m_inButton;

    /// <summary>
    /// Both property overrides below return this one field, so the base task sees the same model as
    /// this page.
    /// </summary>
    protected DeflectionFromLineModel DeflectionModel;
    protected override ICogoModel DataModel
    {
        get
        {
            return this.DeflectionModel;
        }
    }

    protected override BaseLineStationOffsetModel LineOffsetModel
    {
        get
        {
            return this.DeflectionModel;
        }
    }

    #region Constructors

    public DeflectionFromLinePage(IWorkflowArgs e)
        : base(e)
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        // The object stored under this key must be a DeflectionFromLineModel; the as-cast yields
        // null otherwise and Reset would throw.
        this.DeflectionModel = this.GetData(ModelKeys.RoadSelectionModel) as DeflectionFromLineModel;

        // Reset runs before the first OnUpdateData, so the first deflection point is computed from
        // the model's reset state.
        this.DeflectionModel.Reset();
        this.OnUpdateData();
    }

    protected override void OnDestroy()
    {
        // References are dropped before base teardown so the page no longer holds its controls or
        // model.
        this.m_deflectionAngleLabel = null;
        this.DeflectionModel = null;
        this.m_deflectionAngleValue = null;
        this.m_inButton = null;
        this.m_outButton = null;

        base.OnDestroy();
    }

    #endregion

    #region Live Feed & Is Displayable

    /// <summary>
    /// Left empty so map position updates cause no handling on this page.
    /// </summary>
    protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
    {
    }

    /// <summary>
    /// Each control is created once and reused. Every call adds them again to the given top
    /// control: the label on the left, then the value, the in button and the out button on the
    /// right, in that order.
    /// </summary>
    protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
        if (m_deflectionAngleLabel == null)
        {
            m_deflectionAngleLabel = UIFactory.CreateStaticTextControl();
            this.m_deflectionAngleLabel.StaticText = SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_DeflectionAngle);
        }

        topControl.AddLeftControl(this.m_deflectionAngleLabel);

        if (m_deflectionAngleValue == null)
        {
            this.m_deflectionAngleValue = UIFactory.CreateEditableTextControl(true);

            m_deflectionAngleValue.ValueWidthType = UIControlWidthType.ExtraLarge;

            // The initial text is the model's angle formatted in degrees.
            this.m_deflectionAngleValue.ValueText =
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Degree).ToString(this.DeflectionModel.DeflectionAngle, true);
        }
        
        topControl.AddRightControl(this.m_deflectionAngleValue);

        if (this.m_inButton == null)
        {
            this.m_inButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.LeftArrow);
            this.m_inButton.Click += new EventHandler(this.OnInButtonClick);
        }

        topControl.AddRightControl(this.m_inButton);

        if (this.m_outButton == null)
        {
            this.m_outButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.RightArrow);
            this.m_outButton.Click += new EventHandler(this.OnOutButtonClick);
        }
        
        topControl.AddRightControl(this.m_outButton);
    }

    /// <summary>
    /// Adds π/2 radians (90°), so 30° becomes 120°; no wrap is applied here.
    /// </summary>
    private void OnOutButtonClick(object sender, EventArgs e)
    {
        this.DeflectionModel.DeflectionAngle += Math.PI / 2;
        
        // Rewrites the text from the model so the display shows the stepped angle.
        this.m_deflectionAngleValue.ValueText =
            Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Degree).ToString(this.DeflectionModel.DeflectionAngle, true);

        this.OnUpdateData();
    }

    /// <summary>
    /// Subtracts π/2 radians, so 30° becomes −60°.
    /// </summary>
    private void OnInButtonClick(object sender, EventArgs e)
    {
        this.DeflectionModel.DeflectionAngle -= Math.PI / 2;

        this.m_deflectionAngleValue.ValueText =
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Degree).ToString(this.DeflectionModel.DeflectionAngle, true);

        this.OnUpdateData();
    }

    #endregion

    #region Miscellaneous Events

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;

        // If base validation fails, the typed angle is left unparsed and the model is unchanged.
        if (!base.OnValidateData(out errorMsg))
        {
            return false;
        }
        // Parses the typed degrees back into the model, then reformats the text from the parsed
        // value and recomputes.
        this.DeflectionModel.DeflectionAngle = 
            Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Degree).FromString(this.m_deflectionAngleValue.ValueText.ToString());
        this.m_deflectionAngleValue.ValueText = 
            Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Degree).ToString(this.DeflectionModel.DeflectionAngle, true);
        this.OnUpdateData(); 

        return true;
    }

    protected override void OnUpdateData()
    {
        IGCPoint rtoPnt = this.DeflectionModel.Point;

        // With no point yet, this returns before both the recompute and base.OnUpdateData.
        if (rtoPnt == null)
        {
            return;
        }

        // Runs before base.OnUpdateData, so the base refresh follows the new deflection point.
        this.DeflectionModel.CreateDeflectionPoint();

        base.OnUpdateData();
    }

    protected override bool OnAction()
    {
        IGCPoint rtoPnt = this.DeflectionModel.Point;
        if (rtoPnt == null)
        {
            return false;
        }

        List<IGCPoint> computedPoints = new List<IGCPoint>();
        // Wraps the model point's location in a new LocationPoint instead of passing the model's
        // point object.
        computedPoints.Add(new LocationPoint(this.DeflectionModel.Point.Location));

        // Elevation is adjusted only when the offset is in use. A failed adjustment aborts without
        // starting the workflow.
        if (this.DeflectionModel.ShouldUseOffset
            && !this.AdjustPointsElev(ref computedPoints, false, true))
        {
            return false;
        }

        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_DEFLECTION_POINT);
        workflow.Args.SetData(ModelKeys.ReducedOnlyProperties, computedPoints);
        // The as-cast passes null when the current map is not an IGCAlignmentBasedMap.
        workflow.Args.SetData(ModelKeys.MapDataStore, this.CurrentMap as IGCAlignmentBasedMap);
        this.ExecuteWorkflow(workflow);
        // Returns false on every path, even after the workflow has been launched.
        return false;
    }
    #endregion
}
