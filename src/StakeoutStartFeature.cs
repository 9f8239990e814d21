/*
 * Starts a stakeout for the object chosen on the map, either a new stake object published in
 * GlobalData or the shape held by a preceding StakeTapHandler. Activate records the object and the
 * one staked before it, then StakeSelectedObject sends points and lines down separate paths chosen
 * by the last object method in SelectObjectsWorkflowArgs. Each path runs prompt workflows in
 * order: elevation and side slope for points, and station, tangents and spiral parameters for
 * lines. Only when every prompt succeeds does it switch to the matching stakeout mode. Line
 * settings are saved before being reset, so a cancelled line prompt can put them back.
 */
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Data.Mapping;
using Brimeto.SCS900.Framework.Stakeout;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.UI.MapUpdate;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;

internal class StakeoutStartFeature : BaseFeature, IStakeoutPointOrLineStartFeature
{
	public override FEATURE_TYPE FeatureID
	{
		get
		{
			return FEATURE_TYPE._LineStartParamCollectionContext;
		}
	}

	public IGCShapeObject StakingObject
	{
		get
		{
			return this.stakingObject;
		}
	}

	public IGCShapeObject PrevStakingObject
	{
		get
		{
			return this.prevStakingObject;
		}
	}

	public double StakePointElevation
	{
		get
		{
			return this.stakePointElevation;
		}
	}

	public override bool Activate(IFeature pPreviousMode)
	{
		// Returns false without switching mode when base activation fails or no object can be
		// found. Once an object is recorded it returns true even if staking is refused, but in
		// that case it sets IsCancelled and switches back to map selection.
		bool result = base.Activate(pPreviousMode);
		if (!result)
		{
			return false;
		}
		IGCShapeObject newStakeObject = GlobalData.NewStakeObject;
		if (newStakeObject != null)
		{
			this.stakingObject = GlobalData.NewStakeObject;
			// A freshly published stake object has no predecessor, so the later comparisons with
			// prevStakingObject treat it as a new object.
			this.prevStakingObject = null;
		}
		else
		{
			// Without a published object, only a StakeTapHandler predecessor can supply the shape.
			// Any other mode, or a null mode, ends activation.
			if (pPreviousMode == null || !(pPreviousMode is StakeTapHandler))
			{
				return false;
			}
			IGCShapeObject shapeObject = (pPreviousMode as StakeTapHandler).ShapeObject;
			if (shapeObject == null)
			{
				return false;
			}
			this.stakingObject = shapeObject;
			this.prevStakingObject = (pPreviousMode as StakeTapHandler).StakeoutShape;
		}
		if (!this.StakeSelectedObject())
		{
			this.IsCancelled = true;
			base.SwitchMode(FEATURE_TYPE._MapSelection);
		}
		return true;
	}

	private bool StakeSelectedObject()
	{
		// Every shape that is not an IGCPoint goes to StakeLine, which rejects anything that is
		// not also an IGCPolyline.
		if (this.stakingObject is IGCPoint)
		{
			return this.StakePoint();
		}
		return this.StakeLine();
	}

	private bool StakePoint()
	{
		FEATURE_TYPE intValue = (FEATURE_TYPE)SelectObjectsWorkflowArgs.LastObjectMethod.IntValue;
		// The two pattern modes take over before any elevation check, so a 2D point never triggers
		// the elevation prompt on those paths.
		if (intValue == FEATURE_TYPE._StakePatternCollectionContext)
		{
			base.SwitchMode(FEATURE_TYPE._StakePatternCollectionContext);
			return true;
		}
		if (intValue == FEATURE_TYPE._StakeoutPatternPointChecker)
		{
			base.SwitchMode(FEATURE_TYPE._StakeoutPatternPointChecker);
			return true;
		}
		if (!this.CheckPointElevation(this.stakingObject as IGCPoint))
		{
			return false;
		}
		if (intValue == FEATURE_TYPE._PointParamCollectionContext)
		{
			base.SwitchMode(FEATURE_TYPE._PointParamCollectionContext);
		}
		else
		{
			base.SwitchMode(FEATURE_TYPE._PointStakeout);
		}
		return true;
	}

	private bool StakeLine()
	{
		FEATURE_TYPE intValue = (FEATURE_TYPE)SelectObjectsWorkflowArgs.LastObjectMethod.IntValue;
		// Line selection context is switched to straight away, before the object is cast to a
		// polyline or any settings are touched.
		if (intValue == FEATURE_TYPE._LineSelectionContext)
		{
			base.SwitchMode(FEATURE_TYPE._LineSelectionContext);
			return true;
		}
		IGCPolyline igcpolyline = this.stakingObject as IGCPolyline;
		if (igcpolyline == null)
		{
			return false;
		}
		SCS900PolyAlignment scs900PolyAlignment = new SCS900PolyAlignment(igcpolyline);
		if (StakeoutSettingArgs.LineGenerateTangents.IntValue != 0)
		{
			scs900PolyAlignment.SetParameters(0.0, 0.0, 0.0, true);
		}
		// For example, with fixed interval on, object A and previous object B, promptForStation is
		// true. For the same object it is decided by the workflow argument lookup below.
		bool promptForStation = StakeoutSettingArgs.LineIsFixedInterval.BoolValue && this.stakingObject != this.prevStakingObject;
		if (!promptForStation)
		{
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE._MultipleParametersWorkflow);
			promptForStation = (workflow.Args.GetData(XorStringDecoder.Decode("", 60078)) == null);
		}
		double doubleValue;
		if (promptForStation)
		{
			doubleValue = StakeoutSettingArgs.LineStartStation.DoubleValue;
			// A new object starts at its own alignment start station, and a repeat object reuses
			// the saved LineStartStation.
			if (this.stakingObject != this.prevStakingObject)
			{
				doubleValue = scs900PolyAlignment.StartStationPoint.Station;
			}
			if (!this.EnterLineStation(scs900PolyAlignment, doubleValue, igcpolyline))
			{
				return false;
			}
		}
		bool parameters = false;
		// Settings are reset only when no earlier step marked them as set and the object is new or
		// has no predecessor. The flag is then cleared so the next activation decides again.
		if (!StakeoutLineSettingWorkflowArgs.LineSettinsSet.BoolValue && (this.stakingObject != this.prevStakingObject || this.prevStakingObject == null))
		{
			// The second argument is true for every method except CAD stakeout, and it is passed
			// to GetFirstValidMethod as the road-stake choice.
			this.ResetLineSettings(scs900PolyAlignment.Is2D, intValue != FEATURE_TYPE._CADStakeout);
			parameters = true;
		}
		WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutLineSettingWorkflowArgs));
		workflowArgsQuickModifier.SetBoolValue(StakeoutLineSettingWorkflowArgs.LineSettinsSet, false);
		if (intValue == FEATURE_TYPE._CADStakeout)
		{
			base.SwitchMode(FEATURE_TYPE._CADStakeout);
			return true;
		}
		// Repeats the tangent and spiral prompts until they succeed. After each failure the user
		// may re-enter the station when a station prompt applies. Otherwise any settings this call
		// reset are restored before giving up.
		while (!this.CheckLineParameters(scs900PolyAlignment))
		{
			if (!promptForStation || !this.EnterLineStation(scs900PolyAlignment, StakeoutLineSettingWorkflowArgs.SelectedStation.DoubleValue, igcpolyline))
			{
				if (parameters)
				{
					this.RestoreLineSettings();
				}
				return false;
			}
		}
		if (intValue == FEATURE_TYPE._AlignmentStakeout)
		{
			base.SwitchMode(FEATURE_TYPE._AlignmentStakeout);
		}
		else
		{
			base.SwitchMode(FEATURE_TYPE._LineStakeout);
		}
		return true;
	}

	private bool CheckPointElevation(IGCPoint pObj)
	{
		if (pObj == null)
		{
			return false;
		}
		// Cleared first so a failed prompt does not leave an elevation from an earlier point.
		this.stakePointElevation = NLConstants.MissingValue;
		if (!this.EnterPointElevation(pObj))
		{
			return false;
		}
		// The side slope origin is the point's x and y paired with the elevation just chosen,
		// which may be the user-entered value rather than the point's own z.
		if (this.EnterSideSlope(new LocationPoint(new NLLocation(((INLPointLocation)pObj).Location.x, ((INLPointLocation)pObj).Location.y, this.stakePointElevation))))
		{
			return true;
		}
		// If the side slope step fails, a 3D point ends staking. A 2D point recurses to ask for
		// its elevation again, so the loop ends only when the user cancels the elevation prompt or
		// completes the side slope.
		if (((INLPointLocation)pObj).Location.Is3d())
		{
			return false;
		}
		return this.CheckPointElevation(this.stakingObject as IGCPoint);
	}

	private bool EnterPointElevation(IGCPoint pObj)
	{
		// A 3D point keeps its own z. A 2D point shows an error and asks for an elevation through
		// the enter-point workflow.
		this.stakePointElevation = ((INLPointLocation)pObj).Location.z;
		if (((INLPointLocation)pObj).Location.Is3d())
		{
			return true;
		}
		this.m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_PointMustBe3D);
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE._EnterPointWorkflow);
		workflow.Args.SetData(XorStringDecoder.Decode("", 62441), -9.99E+27);
		workflow.Args.SetData(XorStringDecoder.Decode("", 61645), -9.99E+27);
		workflow.Args.SetData(XorStringDecoder.Decode("", 63436), false);
		workflow.Args.SetData(XorStringDecoder.Decode("", 60499), true);
		workflow.Args.SetData(XorStringDecoder.Decode("", 58150), false);
		if (!this.ExecuteWorkflow(workflow))
		{
			return false;
		}
		// Reads back the same argument key that was seeded two lines before the false flag, after
		// the workflow has run.
		this.stakePointElevation = (double)workflow.Args.GetData(XorStringDecoder.Decode("", 61645));
		return true;
	}

	private bool EnterSideSlope(IGCPoint pObj)
	{
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE._SideSlopeWorkflow);
		workflow.Args.SetData(PointSideSlopeArgs.ORIGIN_POINT, pObj);
		return this.ExecuteWorkflow(workflow);
	}

	private bool CheckLineParameters(SCS900PolyAlignment pAlign)
	{
		if (!pAlign.Is2D)
		{
			// The tangent workflow runs only for 3D alignments whose elevation setting is not 3.
			// The spiral editor runs in every case.
			int stakeLineElevation = StakeoutSettingArgs.StakeLineElevation.IntValue;
			if (stakeLineElevation != 3 && !this.RecalculateTangents(pAlign))
			{
				return false;
			}
		}
		return this.EditSpiralParameters();
	}

	private bool EnterLineStation(IGCAlignment pAlign, double Stat, IGCPolyline pPoly)
	{
		// Same new-object test as in StakeLine, so re-entering the station for a new object resets
		// settings again before the prompt.
		if (this.stakingObject != this.prevStakingObject || this.prevStakingObject == null)
		{
			this.ResetLineSettings((pAlign as SCS900PolyAlignment).Is2D, false);
		}
		WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutLineSettingWorkflowArgs));
		// Seeds the chosen station so the parameters workflow opens on it, and the retry loop
		// reads it back as the next starting value.
		workflowArgsQuickModifier.SetDoubleValue(StakeoutLineSettingWorkflowArgs.SelectedStation, Stat);
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE._MultipleParametersWorkflow);
		workflow.Args.SetData(XorStringDecoder.Decode("", 62825), pPoly);
		workflow.Args.SetData(XorStringDecoder.Decode("", 58647), pAlign);
		workflow.Args.SetData(XorStringDecoder.Decode("", 63530), false);
		return this.ExecuteWorkflow(workflow);
	}

	private bool RecalculateTangents(SCS900PolyAlignment pAlign)
	{
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE._AlternateHElementsWorkflow);
		workflow.Args.SetData(XorStringDecoder.Decode("", 60289), true);
		workflow.Args.SetData(XorStringDecoder.Decode("", 60394), true);
		workflow.Args.SetData(XorStringDecoder.Decode("", 59648), pAlign);
		workflow.Args.SetData(XorStringDecoder.Decode("", 57825), true);
		return this.ExecuteWorkflow(workflow);
	}

	private bool EditSpiralParameters()
	{
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE._EditSpiralParamsWorkflow);
		return this.ExecuteWorkflow(workflow);
	}

	private void ResetLineSettings(bool Is2D, bool IsRoadStk)
	{
		// Saves the elevation method and the two offsets, the values RestoreLineSettings puts
		// back, before the reset overwrites them.
		this.savedElevationMethod = (StakeoutSettingArgs.StakeLineElevations)StakeoutSettingArgs.StakeLineElevation.IntValue;
		this.savedHOffset = StakeoutSettingArgs.LineHOffset.DoubleValue;
		this.savedVOffset = StakeoutSettingArgs.LineVOffset.DoubleValue;
		// A design surface counts only when one exists and reports HasDesignSurface. A 2D
		// alignment overrides the chosen method with POINT.
		StakeoutSettingArgs.StakeLineElevationMethod stakeLineElevationMethod = GetStakeoutLineParamsWorkflow.GetFirstValidMethod(IsRoadStk, Is2D, SCS900ShapeObjectDB.Instance.GetDesignSurface() != null && SCS900ShapeObjectDB.Instance.GetDesignSurface().HasDesignSurface());
		StakeoutSettingArgs.StakeLineElevations value = stakeLineElevationMethod.Value;
		if (Is2D)
		{
			value = StakeoutSettingArgs.StakeLineElevations.POINT;
		}
		WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutSettingArgs));
		workflowArgsQuickModifier.SetDoubleValue(StakeoutSettingArgs.LineStartStation, 0.0);
		workflowArgsQuickModifier.SetDoubleValue(StakeoutSettingArgs.LineHOffset, 0.0);
		workflowArgsQuickModifier.SetDoubleValue(StakeoutSettingArgs.LineVOffset, 0.0);
		workflowArgsQuickModifier.SetIntValue(StakeoutSettingArgs.StakeLineElevation, (int)value);
	}

	private void RestoreLineSettings()
	{
		// Writes back the three values captured by the last ResetLineSettings call, so it is
		// meaningful only after that call.
		WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutSettingArgs));
		workflowArgsQuickModifier.SetDoubleValue(StakeoutSettingArgs.LineHOffset, this.savedHOffset);
		workflowArgsQuickModifier.SetDoubleValue(StakeoutSettingArgs.LineVOffset, this.savedVOffset);
		workflowArgsQuickModifier.SetIntValue(StakeoutSettingArgs.StakeLineElevation, (int)this.savedElevationMethod);
	}

	private StakeoutSettingArgs.StakeLineElevations savedElevationMethod;

	private IGCShapeObject stakingObject;

	private IGCShapeObject prevStakingObject;

	/// <summary>
	/// Holds the elevation used for point stakeout and side slope, and is exposed through
	/// StakePointElevation.
	/// </summary>
	private double stakePointElevation = NLConstants.MissingValue;

	private double savedHOffset = NLConstants.MissingValue;

	private double savedVOffset = NLConstants.MissingValue;
}
