/*
 * Stakes out a plane by reusing the point stakeout and turning off its point-specific behaviour:
 * the temporary line, the point legend, the guide arrow, detail mode and the next-point step. As
 * the position changes, the stake point is rebuilt at the current horizontal location, with its
 * elevation read from the plane data model. The plane model wraps m_stakeoutPoint. It is rebuilt
 * when the feature is constructed and again after the plane is defined, and its offset is
 * refreshed after the surface offset workflow. Left-bar buttons and menu items are added only for
 * the plane and surface offset commands. The stakeout plane button appears only when the stakeout
 * module is licensed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Units;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.UI;

internal class StakeoutPlaneFeature : StakeoutPointFeature
{
    #region Member variables

    /// <summary>
    /// Holds the design model that UpdateStakeoutPoint reads elevations from. Null is tolerated, so
    /// that method and surfaceOffsetMenuClicked both check for it.
    /// </summary>
    protected StakeoutPlaneDataModel PlaneDataModel;

    #endregion

    #region Overrides

    public override FEATURE_TYPE FeatureID
    {
        get
        {
            return FEATURE_TYPE.TS_STAKEOUT_PLANE_FEATURE;
        }
    }

    /// <summary>
    /// Returns true without picking an object, so the plane stakeout never asks for a selection.
    /// </summary>
    protected override bool GetStakeoutObject(IFeature pPreviousMode)
    {
        return true;
    }

    protected override void ToggleDetailModeIfNeeded(NLLocation newLoc)
    {
        //No detail mode pos
    }

    protected override jobPointSubType GetSubType()
    {
        return jobPointSubType.sptSTAKEOUT;
    }

    protected override NLSmartString GetStakeoutReportLogHeader()
    {
        return SCS900Strings.Log_StakeoutPlane;
    }

    /// <summary>
    /// Get content for the stakeout report
    /// </summary>
    protected override uint GetReportItems
    {
        get
        {
            return 512u;
        }
    }
    #endregion

    #region constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public StakeoutPlaneFeature()
        : base()
    {
        PlaneDataModel = new StakeoutPlaneDataModel(m_stakeoutPoint);
    }

    #endregion
    #region Event handlers

    /// <summary>
    /// Launch the settings if needed.
    /// </summary>
    protected override void stakeoutSettingsMenuClicked(object sender, System.EventArgs e)
    {
        base.stakeoutSettingsMenuClicked(sender, e);

        // OnDesignElevationChange is empty in this class, so after the base settings run this call
        // does nothing more here.
        OnDesignElevationChange();
    }

    /// <summary>
    /// Define the plane.
    /// </summary>
    protected override void definePlaneClicked(object sender, System.EventArgs e)
    {
        base.definePlaneClicked(sender, e);

        // Need to update the plane model.
        PlaneDataModel = new StakeoutPlaneDataModel(m_stakeoutPoint);
    }

    protected override void UpdateOffsetTopBars(NLLocation currentLoc)
    {
        //Here we need the design elevation.
        double designElevation;
        // Road designs take their design elevation from the road subgrade setting. Any other
        // design uses the plane offset setting.
        if(SCS900ShapeObjectDB.Instance.IsRoadDesign())
        {
            designElevation = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
        }
        else
        {
            designElevation = StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue;
        }

        // The base overload receives, in order: the horizontal line offset, the vertical line
        // offset, the chosen design elevation and the second surface offset.
        UpdateOffsetTopBars(StakeoutSettingArgs.LineHOffset.DoubleValue,
            StakeoutSettingArgs.LineVOffset.DoubleValue,
            designElevation,
            MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue);
    }

    /// <summary>
    /// Launch the settings if needed.
    /// </summary>
    protected override void surfaceOffsetMenuClicked(object sender, System.EventArgs e)
    {
        // While the stockpile scan timer exists, the surface offset menu does nothing.
        if (null != m_StockpileScanTimer)
        {
            return;
        }

        IWorkflow planeSurfaceOffsetWF = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SURFACE_OFFSET_WORKFLOW);
        // If the workflow fails or is cancelled, the plane model keeps its old offset.
        if (!ExecuteWorkflow(planeSurfaceOffsetWF))
        {
            return;
        }

        OnDesignElevationChange();

        if (null != PlaneDataModel)
        {
            // The offset is refreshed only after a successful workflow, so later design elevations
            // use the new value.
            PlaneDataModel.UpdateOffsetValue();
        }
    }

    protected override void FeatureStatusItemClicked1(object sender, MouseEventArgs e)
    {
    }
    #endregion

    protected override IGCStatusBarItem GetFeatureStatusItem1()
    {
        // There is no first feature status item, which is why its click handler above is empty.
        return null;
    }

    protected override void GetStakeoutFeatureContextMenuItems(List<MenuItems> items, 
        ref NLSmartString title)
    {
        title = SCS900Strings.Title_StakeoutPlane;
        items.Add(MenuItems.MI_DEFINE_PLANE);
    }

    protected override void OnDesignElevationChange()
    {
    }

    #region Formatting methods

    protected override void AddTopControls()
    {
        SetEnterKeyText();

        PopulateTopBars(TopbarSettingsArg.StakeoutSurfaceFirstTopbar,
                        TopbarSettingsArg.StakeoutSurfaceSecondTopbar);
    }

    protected override void ConfigureTopbars(object sender, EventArgs e)
    {
        IWorkflow topbarSettingsWF = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_TOPBARS_WORKFLOW);
        topbarSettingsWF.Args.SetData(TopbarSettingsArg.FIRST_TOPBAR_ARG,
            TopbarSettingsArg.StakeoutSurfaceFirstTopbar);
        topbarSettingsWF.Args.SetData(TopbarSettingsArg.SECOND_TOPBAR_ARG,
            TopbarSettingsArg.StakeoutSurfaceSecondTopbar);
        if (!ExecuteWorkflow(topbarSettingsWF))
        { return; }
    }

    /// <summary>
    /// Add a leftbar for the stakeout feature
    /// </summary>
    protected override void AddLeftBars()
    {
        base.AddLeftBars();

        // Without the stakeout licence, neither the toolbar nor the plane button is added.
        bool StakeoutLicensed = GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout);

        if (StakeoutLicensed) 
        {
            if (m_leftToolBar == null)
            {
                m_leftToolBar = m_UIFactory.GetToolbar();
            }

            // The button is created and wired once, then reused each time the left bars are added.
            if (m_stakeoutPlaneButton == null)
            {
                m_stakeoutPlaneButton = m_UIFactory.CreateStakeoutPlanButton();
                m_stakeoutPlaneButton.Click += new EventHandler(m_stakeoutPlaneButton_Click);
            }
            m_leftToolBar.AddControl(m_stakeoutPlaneButton);

            m_mainForm.AddLeftbar(m_leftToolBar);
        }
    }

    /// <summary>
    /// Remove the leftbar for the stakeout feature
    /// </summary>
    protected override void RemoveLeftBars()
    {
        base.RemoveLeftBars();

        bool StakeoutLicensed = GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout);

        if (StakeoutLicensed)
        {
            // The button is disposed only under the same licence check that created it, so it can
            // be rebuilt on the next AddLeftBars call.
            if (m_stakeoutPlaneButton != null)
            {
                m_stakeoutPlaneButton.Dispose();
                m_stakeoutPlaneButton = null;
            }
        }
    }

    #endregion


    #region Map Formatting

    /// <summary>
    /// Update the temporary line on the map to point to the new direction
    /// </summary>
    protected override void UpdateTempLine(NLLocation curLoc, NLLocation stakeLoc, System.Drawing.Color color, bool drawArrow)
    {
    }

    /// <summary>
    /// Add a hot legend for the stakeout point to the current map
    /// </summary>
    protected override void AddSelectedPointToMap(IGCPoint point, System.Drawing.Color color)
    {
        //Do not show the legend for plane
    }
    #endregion

    #region Settings

    /// <summary>
    /// Get the menu itmes for the right click context menu
    /// </summary>
    protected override void GetSettingsContextMenuItems(List<MenuItems> items)
    {
        base.GetSettingsContextMenuItems(items);
        items.Add(MenuItems.MI_SURFACEOFFSET);
    }

    #endregion
    #region Feature methods

    protected override void GetNextStakePoint()
    {
        //Don't need to do anything.  Don't do any updating.
    }

    protected override NLLocation GetGuideArrowLocation()
    {
        // An invalid location suppresses the guide arrow, because a plane has no single target
        // point.
        return NLLocation.GetInvalidLoc(); 
    }

    protected override void UpdateStakeoutPoint(NLLocation newLoc)
    {
        if (null == PlaneDataModel)
        { return; }

        // An invalid position leaves the previous stake point in place.
        if (! newLoc.IsValid())
        { return; }

        //Get the elevation from the design surface.
        double desElevation = PlaneDataModel.GetDesignElevation(newLoc);
        // A fresh stake point is built on each update. For example, a position of (100, 200, 15)
        // with a design elevation of 12.3 gives a stake point of (100, 200, 12.3).
        m_stakeoutPoint = new StakePoint();
        m_stakeoutPoint.Location = new NLLocation(newLoc.x, newLoc.y, desElevation);
    }

    protected override BaseStakeoutModel CreateStakeoutModel()
    {
        // Builds a model separate from the PlaneDataModel field, although both wrap the same
        // m_stakeoutPoint at the moment they are created.
        return new StakeoutPlaneDataModel(m_stakeoutPoint);
    }

    protected override CogoSettingsArgs.SelectedObjType GetSelectedObjForCogo(out object selectedObj)
    {
        // COGO always gets the point type with no selected object.
        selectedObj = null;
        return CogoSettingsArgs.SelectedObjType.Point;
    }

    #endregion
}
