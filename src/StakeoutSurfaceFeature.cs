/*
 * Adapts point stakeout to a design surface. Nothing is picked to stake: each valid location
 * becomes a new stake point, and its elevation is read from the design surface using the
 * configured surface offset type and value. That point then feeds the stakeout data model. Map
 * drawing, guide arrows, next-point stepping and the first feature status item are left as no-op
 * overrides. The settings menu gains a surface offset entry.
 */
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Drawing;
using Brimeto.SCS900.Framework.Feature;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.SCS900.Data.DataManagement;

internal class StakeoutSurfaceFeature : StakeoutPointFeature
{
	public override FEATURE_TYPE FeatureID
	{
		get 
		{
			return FEATURE_TYPE.FEATURE_STAKEOUTSURFACE;
		}
	}

	/// <summary>
	/// Reports success without choosing an object, because the stake point is built from each
	/// location in UpdateStakeoutPoint instead.
	/// </summary>
	protected override bool GetStakeoutObject(IFeature pPreviousMode)
	{
		return true;
	}

	protected override void ToggleDetailModeIfNeeded(NLLocation newLoc)
	{
	}

	protected override jobPointSubType GetSubType()
	{
		return jobPointSubType.SUBTYPE_STAKEOUT_SURFACE_POINT;
	}

	protected override NLSmartString GetStakeoutReportLogHeader()
	{
		return SCS900Strings.Log_StakeSurface;
	}

	protected override uint GetReportItems
	{
		get { return 512u; }
	}

	/// <summary>
	/// OnDesignElevationChange is called only after the base handler has run, so it sees the
	/// settings as they stand after the menu action.
	/// </summary>
	protected override void stakeoutSettingsMenuClicked(object sender, EventArgs e)
	{
		base.stakeoutSettingsMenuClicked(sender, e);
        OnDesignElevationChange();
	}

    protected override void surfaceOffsetMenuClicked(object sender, EventArgs e)
    {
        base.surfaceOffsetMenuClicked(sender, e);
        OnDesignElevationChange();
    }

    protected override void FeatureStatusItemClicked1(object sender, MouseEventArgs e)
    {
    }

    protected override IGCStatusBarItem GetFeatureStatusItem1()
    {
        return null;
    }

    protected override void GetStakeoutFeatureContextMenuItems(List<BaseFeature.MenuItems> items, ref NLSmartString title)
    {
        title = SCS900Strings.Title_StakeoutSurface;
    }

    protected override void OnDesignElevationChange()
    {
    }

	protected override void AddTopControls()
	{
        SetEnterKeyText();
		PopulateTopBars(TopbarSettingsArg.StakeoutSurfaceFirstTopbar, TopbarSettingsArg.StakeoutSurfaceSecondTopbar);
	}

	/// <summary>
	/// Preloads the topbar settings workflow with the same two surface topbar keys that
	/// AddTopControls shows.
	/// </summary>
	protected override void ConfigureTopbars(object sender, EventArgs e)
	{
		IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_SETTINGSTOPBARS);
		wf.Args.SetData(TopbarSettingsArg.FIRSTTOPBAR, TopbarSettingsArg.StakeoutSurfaceFirstTopbar);
		wf.Args.SetData(TopbarSettingsArg.SECONDTOPBAR, TopbarSettingsArg.StakeoutSurfaceSecondTopbar);
		ExecuteWorkflow(wf);
	}

	protected override void UpdateTempLine(NLLocation curLoc, NLLocation stakeLoc, Color color, bool drawArrow)
	{
	}

    protected override void AddSelectedPointToMap(IGCPoint point, Color color)
    {
    }

    protected override void GetSettingsContextMenuItems(List<BaseFeature.MenuItems> items)
    {
        base.GetSettingsContextMenuItems(items);
        items.Add(BaseFeature.MenuItems.MI_SURFACEOFFSET);
    }

    protected override void GetNextStakePoint()
    {
    }

    protected override NLLocation GetGuideArrowLocation()
    {
        return NLLocation.GetInvalidLoc();
    }

    protected override void UpdateStakeoutPoint(NLLocation newLoc)
    {
        // An invalid location is ignored and the previous stake point is kept.
        if (!newLoc.IsValid())
            return;

        IDesignSurface surface = SCS900ShapeObjectDB.Instance.GetDesignSurface();
        // The elevation stays NLConstants.MissingValue when no design surface is loaded. Otherwise
        // GetGradeFromSurface writes the surface grade into it by reference, using the offset type
        // and distance from the stakeout settings.
        double elevation = NLConstants.MissingValue;
        if (surface != null)
            surface.GetGradeFromSurface(newLoc, (SurfaceOffsetType)StakeoutSettingArgs.SurfaceOffsetType.IntValue, StakeoutSettingArgs.SurfaceOffset.DoubleValue, ref elevation);

        // A new StakePoint is made on every call, keeping newLoc's horizontal position and
        // replacing its height. For example, newLoc (100, 200, 5) with a grade result of 12 gives
        // (100, 200, 12).
        m_stakeoutPoint = new StakePoint();
        m_stakeoutPoint.Location = new NLLocation(newLoc.x, newLoc.y, elevation);
    }

    protected override BaseStakeoutModel CreateStakeoutModel()
    {
        // The model gets whatever m_stakeoutPoint holds at this moment, which UpdateStakeoutPoint
        // sets only for valid locations.
        return new StakeoutSurfaceDataModel(m_stakeoutPoint);
    }

    protected override CogoSettingsArgs.SelectedObjType GetSelectedObjForCogo(out object selectedObj)
    {
        // COGO receives no selected object but is still told the selection is a point.
        selectedObj = null;
        return CogoSettingsArgs.SelectedObjType.ObjTypePoint;
    }
}
