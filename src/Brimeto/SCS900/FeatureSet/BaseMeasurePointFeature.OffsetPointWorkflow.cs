/*
 * Manages the offset-point and dual-measurement parts of a point-measurement feature, plus
 * stakeout-plane switching, top-of-stake prompting and top-bar setup. The offset edit button runs
 * RunOffsetPointWorkflow. It executes the offset workflow, finds the reference point by name in
 * the shape database or takes the instrument's current point, and then enters or leaves
 * dual-measurement mode. StartDualMeasurementMode and StopDualMeasurementMode swap the second
 * scrolling top bar with a fixed info bar. They share m_bIsDualMeasurement, m_bIsFirstShot,
 * m_referencePoint and the two shot-data objects. PopulateTopBars builds fresh scrolling bars and
 * fills the readouts with missing-value placeholders until real positions arrive.
 */
using Brimeto.Notelib;
using System;
using Brimeto.SCS900;
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Feature;
using Brimeto.SCS900.Framework.Logging;
namespace Brimeto.SCS900.FeatureSet
{
    public partial class BaseMeasurePointFeature : BaseMeasureFeature
    {
        /// <summary>
        /// Replaces the second top bar with the dual-measurement bar. On the first shot it clears
        /// shot 1; otherwise it suppresses target-lost handling. Shot 2 is cleared in both cases,
        /// so a new pair always starts with an empty second shot.
        /// </summary>
        protected void StartDualMeasurementMode()
        {
            m_mainForm.RemoveTopbarControl(m_topBar2);
            // The bar is created once and kept in the field, so later calls only refresh its text
            // and add it back.
            if (m_dualMeasurementBar == null)
            {
                m_dualMeasurementBar = UIFactory.CreateFixedTopbarControl();
                // An info text control that already exists is reused rather than replaced before
                // being attached to the new bar.
                if (m_dualMeasurementInfoText == null) m_dualMeasurementInfoText = UIFactory.CreateStaticTextControl();
                m_dualMeasurementBar.AddLeftControl(m_dualMeasurementInfoText);
            }
            // The text is refreshed before the bar is added, so it never shows stale content from
            // a previous session.
            UpdateDualMeasurementBarText();
            m_mainForm.AddTopbarControl(m_dualMeasurementBar);
            m_mainForm.RefreshTopBars(true);
            if (m_bIsFirstShot)
                m_ShotData1.Invalidate();
            else
                IgnoreTargetLost(true);
            m_ShotData2.Invalidate();
        }
        /// <summary>
        /// Reverses StartDualMeasurementMode: restores m_topBar2, removes the cancel button, turns
        /// target-lost handling back on and clears temporary map objects by passing null.
        /// </summary>
        protected void StopDualMeasurementMode()
        {
            m_mainForm.RemoveTopbarControl(m_dualMeasurementBar);
            m_mainForm.AddTopbarControl(m_topBar2);
            m_mainForm.RefreshTopBars(true);
            RemoveCancelButton();
            IgnoreTargetLost(false);
            UpdateTempObjects(null);
        }

        /// <summary>
        /// Returns false only when the offset workflow does not complete; every other path returns
        /// true. Callers must not treat true as meaning that an offset reference point exists.
        /// </summary>
        private bool RunOffsetPointWorkflow()
        {
            Framework.Workflow.IWorkflow workflow;
            workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.OFFSET_POINT_WORKFLOW);
            OffsetPointWorkflowArgs args = (OffsetPointWorkflowArgs)workflow.Args;

            // Tells the workflow whether an instrument is connected, checked at the moment the
            // workflow is built.
            args.IsTs = BaseFieldWorkFeature.IsInstrumentConnected();

            WorkflowArgsQuickModifier quickModifier;

            quickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(OffsetPointWorkflowArgs));

            if (m_referencePoint != null)
                quickModifier.SetValue(OffsetPointWorkflowArgs.ReferencePoint, Notelib.NLSmartString.FromFixedText(m_referencePoint.Name));

            if (!ExecuteWorkflow(workflow)) return false;

            // Reads the chosen name back from the shared workflow argument. GetPointByName can
            // give null, which the checks below handle.
            m_referencePoint = SCS900ShapeObjectDB.Instance.GetPointByName(OffsetPointWorkflowArgs.ReferencePoint.StringValue);

            // With an instrument connected, the reference becomes a new StakePoint at the
            // instrument's own position. This happens when no named point was found or when the
            // method is OffsetFromInstrument, so a named point is then overridden.
            if (BaseFieldWorkFeature.IsInstrumentConnected()
                && (m_referencePoint == null || OffsetPointWorkflowArgs.OffsetMethod.IntValue == (int)OffsetPointWorkflowArgs.OffsetMethodEnum.OffsetFromInstrument))
            {
                Notelib.NLLocation Loc = new Notelib.NLLocation();
                string pointName = string.Empty;
                InstrumentsInterface.TheInstruments.GetCurrentInstrumentPt(out Loc, out pointName);
                m_referencePoint = new StakePoint();
                m_referencePoint.Location = Loc;
                m_referencePoint.Name = pointName;
            }

            if (BaseFieldWorkFeature.IsInstrumentConnected())
            {
                // With an instrument, OffsetFromInstrument turns dual mode on and any other method
                // turns it off. Each change happens only if the mode is not already in that state,
                // so repeated runs do not re-add bars.
                if (OffsetPointWorkflowArgs.OffsetMethod.IntValue == (int)OffsetPointWorkflowArgs.OffsetMethodEnum.OffsetFromInstrument)
                {
                    if (!m_bIsDualMeasurement)
                    {
                    	m_bIsDualMeasurement = true;
                        StartDualMeasurementMode();
                        // This flag is set after StartDualMeasurementMode runs, so that call sees
                        // the flag's previous value when choosing which shot to clear.
                        m_bIsFirstShot = true;
                    }
                    // Both instrument branches return here, so the toolbar cleanup below only runs
                    // when no instrument is connected.
                    return true;
                }
                else
                {
                    if (m_bIsDualMeasurement)
                    {
	                    m_bIsDualMeasurement = false;
	                    StopDualMeasurementMode();
	                    m_bIsFirstShot = false;
	                }
                    return true;
                }
            }

            // Without an instrument and with no resolvable reference point, offset mode is
            // switched off. The toggle is released and the edit button is removed from the left
            // toolbar.
            if (m_referencePoint == null)
            {
                m_toggleOffsetPointButton.Pressed = false;
                m_leftToolBar.RemoveControl(m_offsetPointEditButton);
            }
            return true;
        }

        protected void m_offsetPointEditButton_Click(object sender, EventArgs e)
        {
            // The result is ignored; a cancelled workflow simply leaves the current state
            // unchanged.
            RunOffsetPointWorkflow();
        }

        protected void m_stakeoutPlaneButton_Click(object sender, EventArgs e)
        {
            // The pre-load dialog is requested before execution. The feature switches to plane
            // stakeout only when the workflow completes.
            Framework.Workflow.IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_PLANE_WORKFLOW);
            workflow.ShouldShowPreLoadDialog = true;
            if (!ExecuteWorkflow(workflow))
                return;

            SwitchMode(FEATURE_TYPE.STAKEOUT_PLANE_FEATURE);
        }

        /// <summary>
        /// Returns true with dTopOfStake left as MissingValue when stake placement is not AboveTop.
        /// Returns false only if the footprint workflow is aborted. Otherwise the measured vertical
        /// offset is read back from the workflow.
        /// </summary>
        protected bool PromptForTopOfStakeMeasurement(double groundHeight, out double dTopOfStake)
        {
            dTopOfStake = NLConstants.MissingValue;

            if (StakeoutSettingArgs.StakePlacement.IntValue != (int)StakeoutSettingArgs.StakePlacementEnum.AboveTop)
                return true;

            // measure from the top
            IWorkflow workflow;
            workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FOOTPRINT);

            // The footprint workflow receives the survey pole height and the measure mode as an
            // int. groundHeight is passed under the horizontal-offset key.
            workflow.Args.SetData(FootprintWorkflowArgs.FOOTPRINT_ARG_POLE_HEIGHT_FROM_SURVEY_SETUP, GetCurrentPoleHeight());
            workflow.Args.SetData(FootprintWorkflowArgs.FOOTPRINT_ARG_MEASUREMENT_MODE, (int)m_measureMode);
            workflow.Args.SetData(FootprintWorkflowArgs.FOOTPRINT_ARG_Horizontal_OFFSET, groundHeight);

            if (!ExecuteWorkflow(workflow))
                return false;

            // The stored value is unboxed straight to Double, so the workflow must leave a boxed
            // double under this key or the cast throws.
            dTopOfStake = (Double)(workflow.Args.GetData(FootprintWorkflowArgs.FOOTPRINT_ARG_Vertical_OFFSET));

            return true;
        }

        /// <summary>
        /// Both scrolling bars are always created, but the second is shown and stored only when
        /// topbar2 is not null. Otherwise m_topBar2 keeps its previous reference. When both exist,
        /// each bar listens to the other's data-item text changes.
        /// </summary>
        protected virtual void PopulateTopBars(StringParam topbar1, StringParam topbar2)
        {
            IScrollingTopbarControl newTopBar1 = m_UIFactory.CreateScrollingTopbarControl();
            IScrollingTopbarControl newTopBar2 = m_UIFactory.CreateScrollingTopbarControl();
            AddTopBarControls(newTopBar1, topbar1);
            // Restores the saved scroll position so rebuilding the bars does not reset which item
            // is shown first.
            newTopBar1.SetBeginningItem(m_topBar1Pos);
            m_mainForm.AddTopbarControl(newTopBar1);
            m_topBar1 = newTopBar1;
            if (topbar2 != null)
            {
                AddTopBarControls(newTopBar2, topbar2);
                newTopBar2.SetBeginningItem(m_topBar2Pos);
                m_mainForm.AddTopbarControl(newTopBar2);
                m_topBar2 = newTopBar2;
                m_topBar1.AddDataItemTextChangeListener(m_topBar2);
                m_topBar2.AddDataItemTextChangeListener(m_topBar1);
            }

            // Each readout is formatted with MissingValue so it shows its label with an empty
            // value until the first position update overwrites it.
            SurfaceStationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_X, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
            SurfaceElevationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Y, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
            SurfaceDeltaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Z, FormatHorizontalDistance(NLConstants.MissingValue, false, false));

            LineStationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HA, FormatHA(NLConstants.MissingValue, false));
            LineElevationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VA, FormatVA(NLConstants.MissingValue, false));
            LineDeltaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_SD, FormatHorizontalDistance(NLConstants.MissingValue, false, false));

            m_cutFill1Ctrl.CutFillValueWithParam(NLConstants.MissingValue, (int)FeatureControlEnum.CutFill1);
            m_cutFill2Ctrl.CutFillValueWithParam(NLConstants.MissingValue, (int)FeatureControlEnum.CutFill2);
            m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Thickness, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
            m_designDeltaCtrl.CutFillValueWithParam(NLConstants.MissingValue, (int)FeatureControlEnum.DesignDelta);

            latitudeItem.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Latitude_Abbr, FormatLatitude(NLConstants.MissingValue, false));
            longitudeItem.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Longitude_Abbr, FormatLongitude(NLConstants.MissingValue, false));
            heightItem.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Height_Abbr, FormatHorizontalDistance(NLConstants.MissingValue, false, false));

            // ElevationCtrl is given the Hrms label and HeightCtrl the Vrms label, as the code
            // stands.
            ElevationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Hrms_Abbr, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
            HeightCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Vrms_Abbr, FormatHorizontalDistance(NLConstants.MissingValue, false, false));

            m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
            m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation2_Abbr, FormatHorizontalDistance(NLConstants.MissingValue, false, false));

            m_refLineStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_RefLineStation_Abbr, FormatStation(NLConstants.MissingValue, null, false));
            // Offset readouts pass true as the third formatting argument, unlike the other
            // distance fields.
            m_refLineOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_RefLineOffset_Abbr, FormatHorizontalDistance(NLConstants.MissingValue, false, true));

            m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Station_Abbr, FormatStation(NLConstants.MissingValue, null, false));
            m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Offset_Abbr, FormatHorizontalDistance(NLConstants.MissingValue, false, true));

            m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(NLConstants.MissingValue, null, false));

            m_dxCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DeltaEasting_Abbr, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
            m_dyCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DeltaNorthing_Abbr, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
            m_dzCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DeltaElev_Abbr, FormatVerticalDistance(NLConstants.MissingValue, false, false));

            m_goText.Text = SCS900Strings.Lbl_Go_NoTarget;
            m_aheadText.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Ahead_Abrv, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
            m_inwardText.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Outward_Abrv, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
            m_designDeltaCtrl.CutFillValueWithParam(NLConstants.MissingValue, (int)FeatureControlEnum.DesignDelta);

            // Target and antenna heights are displayed last, after all placeholders are in place.
            UpdateTargetAndAntennaHeightDisplay();

            // An invalid location clears the offset-related top-bar values in the same way as the
            // placeholders above.
            UpdateOffsetTopBars(Notelib.NLLocation.GetInvalidLoc());
        }
    }
}
