/*
 * Sets up the line stakeout feature: it builds the offset alignment from the selected polyline,
 * draws it on the map, and derives the hinge point and azimuth at the design station.
 * DoStakeoutLineSettings, ApplyAlignmentSettings and RefreshTargetLocation form the settings path:
 * the user edits offsets in a workflow, the alignment takes the new parameters or rolls back, and
 * then the map, hinge and stake target are rebuilt in that order. The hinge (SectionLocation) and
 * azimuth (PendingElevation) are cached, and the properties that read them recompute them when
 * SectionLocation is null.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.ImagePreview;
using Brimeto.SCS900.Framework.PointManagerData;
using Brimeto.SCS900.Framework.Staking;
using Brimeto.SCS900.Framework.UIFactory.UIComponents.Labels;
using Brimeto.SCS900.Framework.UIFactory.UIComponents.SoftKeywords;
using Brimeto.SCS900.Framework.UIFactory.UIComponents.TextFields;
using Brimeto.SCS900.Framework.VisualStakingHelper;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.UI;
using System;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.UIFactory.UIComponents.Forms;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Map.IMap;
using Brimeto.SCS900.FeatureSet;

// A part of Brimeto.SCS900.FeatureSet.AlignmentStakeoutFeature (the other parts are in Brimeto/SCS900/FeatureSet/).
namespace Brimeto.SCS900.FeatureSet {
internal partial class AlignmentStakeoutFeature : StakeoutPointFeature, IStakeHelperFeatureClient, IFeature, IStakeoutFeature, IStakeoutLineFeature, IAlignmentFeature
{
	/// <summary>
	/// Limit for IsOffsetNegligible: an ahead distance of -1.5 counts as negligible, and 2.5 does
	/// not.
	/// </summary>
	protected const double OffsetTolerance = 2d;

	private bool isConfigured;

	protected IGCRandomFixedStakeoutItem RandomFixedItem;

	protected IGCPolyline alignmentPolyline;

	protected SCS900PolyAlignment PolyAlignment;

	protected NLLocation SectionLocation;

	protected StakeHelper stakeHelper;

	private bool isUpdatePending;

	protected StationPoint designStation;

	protected StationPoint CurrentStationPoint;

	protected bool isSnapped;

	private bool flashEnabled;

	/// <summary>
	/// Holds the azimuth at the design station, in radians, written by UpdateHingeLocation2 and
	/// read by Azimuth and DirectionalAzimuth; it keeps its missing-value start until a design
	/// station exists.
	/// </summary>
	protected double PendingElevation = NLConstants.MissingValue;

	protected double aheadDistance = NLConstants.MissingValue;

	protected double inOutDistance = NLConstants.MissingValue;

	private double cachedStation = NLConstants.MissingValue;

	public AlignmentStakeoutFeature()
	{
		this.stakeHelper = new StakeHelper(this);
		// This sets a process-wide flag, so it affects more than this instance.
		GlobalData.bHideRefLineCrossSections = true;
	}

	public override FEATURE_TYPE FeatureID
	{
		get
		{
			return FEATURE_TYPE.FEATURE_TYPE_STAKEOUT_LINE;
		}
	}

	public IGCAlignment Alignment
	{
		get
		{
			return this.PolyAlignment;
		}
	}

	protected override jobPointSubType GetSubType()
	{
		return jobPointSubType.StakeoutLine;
	}

	protected override bool SupportsSwitchView
	{
		get
		{
			return true;
		}
	}

	protected virtual bool UsesDesignLine
	{
		get
		{
			return true;
		}
	}

	public override object GetSelectedObject()
	{
		return this.PolyAlignment;
	}

	public bool IsOffsetNegligible()
	{
		// A snapped position counts as on the line whatever the ahead distance is; with no ahead
		// distance measured yet, the offset is never treated as negligible.
		if (this.isSnapped)
		{
			return true;
		}
		if (NLConstants.IsMissingValue(this.aheadDistance))
		{
			return false;
		}
		return Math.Abs(this.aheadDistance) <= OffsetTolerance;
	}

	public SlopeDirectionType Direction
	{
		get
		{
			if (!LineSideSlopeArgs.IsLeft.BoolValue)
			{
				return SlopeDirectionType.SlopeDirectionRight;
			}
			return SlopeDirectionType.SlopeDirectionLeft;
		}
	}

	protected override uint GetReportItems
	{
		get
		{
			return 584u;
		}
	}

	protected override NLSmartString GetStakeoutReportLogHeader()
	{
		return SCS900Strings.Log_StakeLine;
	}

	protected override void ConfigureTopbars(object sender, EventArgs e)
	{
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_TOPBAR_SETTING);
		workflow.Args.SetData("FirstTopbar", TopbarSettingsArg.StakeoutLineFirstTopbar);
		workflow.Args.SetData("SecondTopbar", TopbarSettingsArg.StakeoutLineSecondTopbar);
		this.ExecuteWorkflow(workflow);
	}

	protected override void AddTopControls()
	{
		base.SetEnterKeyText();
		this.PopulateTopBars(TopbarSettingsArg.StakeoutLineFirstTopbar, TopbarSettingsArg.StakeoutLineSecondTopbar);
		if (this.designStation != null)
		{
			this.m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, base.FormatStation(this.designStation.Station, this.PolyAlignment, false));
			return;
		}
		// With no design station yet, the label still shows, formatted from the missing value.
		this.m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, base.FormatStation(NLConstants.MissingValue, this.PolyAlignment, false));
	}

	public double Azimuth
	{
		get
		{
			if (this.SectionLocation == null)
			{
				// When there is no design station, the recompute does nothing, so the last stored
				// value, or the missing value, is returned.
				this.UpdateHingeLocation2();
			}
			return this.PendingElevation;
		}
		set
		{
			this.PendingElevation = value;
		}
	}

	public double DirectionalAzimuth
	{
		get
		{
			if (this.SectionLocation == null)
			{
				this.UpdateHingeLocation2();
			}
			// Turns the stored azimuth by half a turn for a left slope and wraps it into 0..2π, so
			// 4.0 becomes 4.0 + π − 2π ≈ 0.858.
			if (this.Direction == SlopeDirectionType.SlopeDirectionLeft)
			{
				return NLMath.Mod2PI(this.PendingElevation + 3.141592653589793);
			}
			return this.PendingElevation;
		}
	}

	protected override void SetAlignmentOnMap()
	{
		base.SetAlignmentOnMap();
		// The offset polyline is drawn when one exists, otherwise the base line; both are drawn
		// under the same map key that RefreshTargetLocation removes.
		if (this.PolyAlignment.OffsetPolyline == null)
		{
			base.SetMapAlignment("StakeOutAlignment", this.PolyAlignment.PolyLine.ConvertToPolySeg(), this.PolyAlignment.GetTangentStations());
		}
		else
		{
			base.SetMapAlignment("StakeOutAlignment", this.PolyAlignment.OffsetPolyline.PolyLine.ConvertToPolySeg(), this.PolyAlignment.GetTangentStations());
		}
		base.UpdateTempObjects(null);
	}

	protected override void DoStakeoutLineSettings()
	{
		// These are the settings before editing, so a cancelled workflow can write them back into
		// the shared settings args.
		double doubleValue = StakeoutSettingArgs.LineHOffset.DoubleValue;
		double doubleValue2 = StakeoutSettingArgs.LineVOffset.DoubleValue;
		double doubleValue3 = StakeoutSettingArgs.LineStartStation.DoubleValue;
		int intValue = StakeoutSettingArgs.LineGenerateTangents.IntValue;
		this.isUpdatePending = true;
		// The dialog is opened again until the alignment accepts the settings; if the user
		// confirms values that cannot be applied, the error is shown and the workflow reopens.
		do
		{
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_EXTEND_LINE_TO_INTERSECT);
			workflow.Args.SetData("HOffsetValue", this.UsesOffsetDesign);
			workflow.Args.SetData("Is2D", this.PolyAlignment.Is2D);
			workflow.Args.SetData("CurAlign", this.PolyAlignment);
			if (!this.ExecuteWorkflow(workflow))
			{
				WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutSettingArgs));
				workflowArgsQuickModifier.SetDoubleValue(StakeoutSettingArgs.LineVOffset, doubleValue2);
				workflowArgsQuickModifier.SetDoubleValue(StakeoutSettingArgs.LineStartStation, doubleValue3);
				workflowArgsQuickModifier.SetDoubleValue(StakeoutSettingArgs.LineHOffset, doubleValue);
				workflowArgsQuickModifier.SetIntValue(StakeoutSettingArgs.LineGenerateTangents, intValue);
			}
		}
		while (!this.ApplyAlignmentSettings());
		this.RefreshTargetLocation();
	}

	protected void RefreshTargetLocation()
	{
		this.isUpdatePending = false;
		base.RemoveMapAlignment("StakeOutAlignment");
		this.SetAlignmentOnMap();
		// Requires a design station. It is rebuilt at its own station before the hinge is reset,
		// because UpdateHingeLocation2 derives the hinge from designStation.Point.
		Brimeto.Notelib.NLLocation location = this.PolyAlignment.GetOffsetLocToOriginal(this.designStation.Station, 0.0);
		this.designStation = new StationPoint(location, this.designStation.Station);
		this.SetHingeEnabled(true);
		((INLPointLocation)this.m_stakeoutPoint).Location = this.SectionLocation;
		base.SetTargetLocation(((INLPointLocation)this.m_stakeoutPoint).Location);
		this.UpdateTempObjects(null);
	}

	public NLLocation HingeLocation
	{
		get
		{
			if (this.SectionLocation == null)
			{
				this.UpdateHingeLocation2();
			}
			return this.SectionLocation;
		}
		set
		{
			this.SectionLocation = value;
		}
	}

	protected void SetHingeEnabled(bool bResetHinge)
	{
		// UpdateHingeLocation2 overwrites the hinge whenever a design station exists, so the reset
		// only changes the result when there is none: the hinge then stays null.
		if (bResetHinge)
		{
			this.HingeLocation = null;
		}
		this.UpdateHingeLocation2();
	}

	protected virtual void UpdateHingeLocation2()
	{
		if (this.designStation == null)
		{
			return;
		}
		this.SectionLocation = this.ApplyLineElevation(this.designStation.Point);
		Brimeto.Notelib.NLLocation nllocation;
		// Only the direction output of GetOffsetLoc at zero offset is kept; the location it
		// returns is discarded in favour of the elevated design point.
		this.PolyAlignment.GetOffsetLoc(new StationPoint(this.SectionLocation, this.designStation.Station), 0.0, out nllocation, out this.PendingElevation);
		// A left slope turns the stored azimuth half a turn here, before DirectionalAzimuth
		// applies its own turn.
		if (this.Direction == SlopeDirectionType.SlopeDirectionLeft)
		{
			this.PendingElevation = NLMath.Mod2PI(this.PendingElevation + 3.141592653589793);
		}
	}

	protected virtual bool UsesOffsetDesign
	{
		get
		{
			// Sent to the extend-line workflow as its "HOffsetValue" argument; subclasses can
			// return true.
			return false;
		}
	}

	protected override double GetDesignElevationChange()
	{
		return StakeoutSettingArgs.LineVOffset.DoubleValue;
	}

	/// <summary>
	/// Empty hook for subclasses; nothing in this class calls it.
	/// </summary>
	protected virtual void OnDesignElevationChange(double dOffset)
	{
	}

	protected virtual bool ApplyAlignmentSettings()
	{
		double previousHOffset;
		double previousVOffset;
		double previousStartStation;
		bool previousTangents;
		// Snapshot of the current parameters so a rejected set can be rolled back, leaving the
		// alignment as it was.
		this.PolyAlignment.GetParameters(out previousHOffset, out previousVOffset, out previousStartStation, out previousTangents);
		double verticalOffset = StakeoutSettingArgs.LineVOffset.DoubleValue;
		if (!this.PolyAlignment.SetParameters(StakeoutSettingArgs.LineHOffset.DoubleValue, verticalOffset, StakeoutSettingArgs.LineStartStation.DoubleValue, StakeoutSettingArgs.LineGenerateTangents.IntValue != 0))
		{
			this.m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_UnableToOffsetSegments);
			this.PolyAlignment.SetParameters(previousHOffset, previousVOffset, previousStartStation, previousTangents);
			return false;
		}
		// The station interval changes only after the offsets are accepted; on failure it keeps
		// its old value.
		this.PolyAlignment.StationInterval = StakeoutSettingArgs.StationInterval.DoubleValue;
		return true;
	}

	protected bool CreateAlignment()
	{
		// Without a source polyline, no alignment is built and PolyAlignment keeps its previous
		// value.
		if (this.alignmentPolyline == null)
		{
			return false;
		}
		// Replaces any previous alignment; a false result means the settings were rejected and the
		// new alignment kept its default parameters.
		this.PolyAlignment = new SCS900PolyAlignment(this.alignmentPolyline);
		return this.ApplyAlignmentSettings();
	}

	private bool RunStakeoutWorkflow(IGCAlignment align, double dStation)
	{
		WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutLineSettingWorkflowArgs));
		// The chosen station goes through the shared settings args before the workflow is created,
		// so the workflow can read it at start.
		workflowArgsQuickModifier.SetDoubleValue(StakeoutLineSettingWorkflowArgs.SelectedStation, dStation);
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_PARALLEL_SETTINGS);
		workflow.Args.SetData("SourceLine", this.alignmentPolyline);
		workflow.Args.SetData("SourceAlign", align);
		// The design-line flag is passed under the "IsSkewPerpendicularV2" key.
		workflow.Args.SetData("IsSkewPerpendicularV2", this.UsesDesignLine);
		if (!this.ExecuteWorkflow(workflow))
		{
			return false;
		}
		return true;
	}

	protected override CogoSettingsArgs.SelectedObjType GetSelectedObjForCogo(out Object selectedObj)
	{
		// COGO always works on the raw source polyline here, not on the offset alignment.
		selectedObj = this.alignmentPolyline;
		return CogoSettingsArgs.SelectedObjType.SelectedObjIsLine;
	}

	protected override void pointManagerClicked(object sender, EventArgs e)
	{
		WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(PointManagerWorkflowArgs));
		workflowArgsQuickModifier.SetBoolValue(PointManagerWorkflowArgs.ControlPointsOnly, false);
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_POINT_MANAGER);
		// Any drawing in progress on the map is cancelled before the point manager opens, and the
		// map is redrawn after it closes.
		this.CurrentMapFrame().Map.CancelDrawing();
		if (this.alignmentPolyline != null)
		{
			workflow.Args.SetData("AlongMouseTable", this.alignmentPolyline);
		}
		this.ExecuteWorkflow(workflow);
		this.CurrentMapFrame().Map.Redraw();
		object alignmentsUpdated = workflow.Args.GetData("AlignmentsUpdated");
		// The flag is read back from the workflow args; if it is missing or false, the coverage
		// map is not updated.
		if (alignmentsUpdated != null && (bool)alignmentsUpdated)
		{
			this.UpdateCoverageMap();
		}
	}
}
}
