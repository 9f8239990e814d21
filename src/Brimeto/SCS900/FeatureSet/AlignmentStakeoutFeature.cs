/*
 * Stakes out points along a polyline alignment in either fixed-interval or random mode, with the
 * mode held in the shared StakeoutSettingArgs.LineIsFixedInterval flag. GetStakeoutObject takes
 * the line from the previous feature, builds the alignment and places the first stake point on it.
 * Each PositionUpdated call projects the antenna position onto the alignment to get the measured
 * station and offset. In random mode it also moves the design station to that measured station.
 * BeforeUpdateTempObjects then derives the ahead and in/out distances from the hinge location. The
 * status-item menu changes the flag, and UpdateStakeoutPoint and PositionUpdated check it on every
 * update.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Drive;
using Brimeto.SCS900.Drive.Base;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Scene;
using Brimeto.SCS900.Framework.Security;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Utils;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Stakeout along a line with random offsets
    /// </summary>
    internal partial class AlignmentStakeoutFeature : StakeoutPointFeature, IStakeHelperFeatureClient
    {
        /// <summary>
        /// Stops deletion of the line being staked, or of any of its vertices, by showing a warning
        /// and returning true so the base handler never sees the request; all other codes and
        /// objects fall through to the base.
        /// </summary>
        protected override bool ProcessTapHold(int iCode, object shObj, NLLocation locTap)
        {
            if (iCode == TapHoldHelper.constDeleteLine)
            {
                if (shObj == alignmentPolyline)
                {
                    UIFactory.ShowErrorMessage(SCS900Strings.Warning_DeleteCurrentStakeLine);
                    return true;
                }
            }

            if (iCode == TapHoldHelper.constDeletePoint)
            {
                if (alignmentPolyline != null)
                {
                    // The tapped object is checked against every vertex of the current line, and
                    // the first match ends the search.
                    for (var i = 0; i < alignmentPolyline.PointCount; i++)
                    {
                        if (alignmentPolyline.GetPoint(i) == shObj)
                        {
                            UIFactory.ShowErrorMessage(SCS900Strings.Warning_DeletePntOnCurrentStakeLine);
                            return true;
                        }
                    }
                }
            }

            return base.ProcessTapHold(iCode, shObj, locTap);
        }

        /// <summary>
        /// A previous feature that offers a staking object must supply a polyline, and
        /// CreateAlignment must succeed, or setup returns false. A previous feature of any other
        /// kind leaves the existing alignmentPolyline in use.
        /// </summary>
        protected override bool GetStakeoutObject(IFeature pPreviousMode)
        {
            var pInputObj = pPreviousMode as IStakeoutPointOrLineStartFeature;

            if (pInputObj != null)
            {
                alignmentPolyline = pInputObj.StakingObject as IGCPolyline;
                if (alignmentPolyline == null)
                    return false;

                if (CreateAlignment() == false)
                    return false;
            }

            // A fresh unnamed stake point replaces any earlier one before it is positioned.
            m_stakeoutPoint = new StakePoint();
            var pPoint = (StakePoint)m_stakeoutPoint;
            pPoint.m_name = "";

            var pWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WorkflowType_GetStationStakeoutMethod);
            var pArg = pWorkflow.Args.GetData("STAKEOUT_POINT_ARG") as StationPoint;

            // An offset of 0 puts the point on the alignment at the workflow's station, and the
            // returned offset value is not used.
            PolyAlignment.GetOffsetLoc(pArg, 0, out var locOffset, out var dOffset);

            ((INLPointLocation)m_stakeoutPoint).Location = ApplyLineElevation(locOffset);

            isConfigured = true;

            return true; //success
        }

        /// <summary>
        /// Each read asks the database for the next free name with the "SO" prefix.
        /// </summary>
        protected override string DesignPointName => SCS900ShapeObjectDB.Instance.GetNextAvailablePointName("SO");

        /// <summary>
        /// Writes the fixed-interval flag through a quick modifier of the settings args. It always
        /// returns true, so callers' failure branches are not taken here.
        /// </summary>
        protected bool SetFixedIntervalSetting(bool val)
        {
            var setup = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutSettingArgs));
            setup.SetBoolValue(StakeoutSettingArgs.LineIsFixedInterval, val);

            return true;
        }

        protected virtual bool SupportsNoDetailMode
        {
            //returns whether the current auto selection indicates no detail.
            get { return false; }
        }

        /// <summary>
        /// Acts only when the current mode is fixed. Switching to random also turns on no-detail
        /// mode.
        /// </summary>
        private void OnRandomMenuClicked(object sender, EventArgs e)
        {
            var isFixed = StakeoutSettingArgs.LineIsFixedInterval.BoolValue;
            if (isFixed)
            {
                // change it to random
                if (SetFixedIntervalSetting(false))
                {
                    RandomFixedItem.IsRandom = true;
                    m_noDetailMode = true;
                }
            }
        }

        /// <summary>
        /// Returns true only when the mode goes from random to fixed and ConfirmFixedInterval
        /// accepts. It returns false at once if the mode is already fixed.
        /// </summary>
        protected virtual bool ApplyStakeoutSettings()
        {
            var wasRandom = !StakeoutSettingArgs.LineIsFixedInterval.BoolValue;
            if (StakeoutSettingArgs.LineIsFixedInterval.BoolValue)
                return false;

            if (!SetFixedIntervalSetting(true))
                return false;

            // The flag, the status item and no-detail mode are switched before confirmation, so a
            // declined confirmation has to undo all three.
            RandomFixedItem.IsRandom = false;
            m_noDetailMode = SupportsNoDetailMode;

            if (!wasRandom)
                return false;

            if (ConfirmFixedInterval())
                return true;

            // go back to random
            SetFixedIntervalSetting(false);
            RandomFixedItem.IsRandom = true;
            m_noDetailMode = true;
            return false;
        }

        private void OnFixedMenuClicked(object sender, EventArgs e)
        {
            ApplyStakeoutSettings();
        }
        
        protected override void FeatureStatusItemClicked(object sender, MouseEventArgs e)
        {
            // Clicks are ignored while the stockpile scan timer exists.
            if (m_StockpileScanTimer != null)
                return;

            // Builds a two-entry menu, Fixed and Random, whose handlers change the shared interval
            // setting.
            var pMenuItems = new IGCMenuItem[2];
            pMenuItems[0] = m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Fixed, VectorCanvas.kMenu_FIXED, 7, OnFixedMenuClicked);
            pMenuItems[1] = m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Random, VectorCanvas.kMenu_RANDOM, 7, OnRandomMenuClicked);

            m_mainForm.DisplayMenu(pMenuItems, SCS900Strings.Title_StationMethod, false);

        }

        /// <summary>
        /// Stakes out new position
        /// </summary>
        /// <param name="newLoc"></param>
        protected override void UpdateStakeoutPoint(NLLocation newLoc)
        {
            // Only random mode moves the point here, and invalid positions are ignored.
            var isFixed = StakeoutSettingArgs.LineIsFixedInterval.BoolValue;

            if (isFixed)
                return;

            if (!newLoc.IsValid())
                return;

            // Creates the stake point on first use if setup has not already made one.
            if (m_stakeoutPoint == null)
            {
                m_stakeoutPoint = new StakePoint();
                var pPoint = (StakePoint)m_stakeoutPoint;
                pPoint.m_name = "";
            }

            ((INLPointLocation)m_stakeoutPoint).Location = designStation.Point;
            SetTargetLocation(designStation.Point);
            m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr,
                FormatStation(designStation.Station, PolyAlignment, false));

            UpdateHingeLocation2();
        }

        /// <summary>
        /// Compute Ahead/Back distance rather than station
        /// </summary>
        /// <returns></returns>
        protected virtual double ComputeAheadOrBack(NLLocation newLoc, NLLocation locTangentOnXSection)
        {
            // Uses the hinge location and directional azimuth with the flag false as the reference
            // for ahead or back.
            return ComputeAheadOrBack(HingeLocation, DirectionalAzimuth, false, newLoc, locTangentOnXSection);
        }

        /// <summary>
        /// Called after the position is updated
        /// </summary>
        /// <param name="data"></param>
        /// <param name="lastData"></param>
        /// <param name="newLoc"></param>
        protected override void AfterPositionUpdated(
            IPosition data,
            IPosition lastData,
            NLLocation newLoc)
        {
            base.AfterPositionUpdated(data, lastData, newLoc);
        }

        /// <summary>
        /// Updates the temp objects in scene based on !!!new!!! location supplied
        /// Before the current position is updated
        /// </summary>
        /// <param name="newLoc">The new location of the local antenna</param>
        protected override void BeforeUpdateTempObjects(NLLocation newLoc)
        {
            // Skips the distance update when either the new position or the hinge location is
            // missing or invalid.
            if (newLoc.IsValid() && HingeLocation != null && HingeLocation.IsValid())
            {
                NLLocation locTangentOnXSection;
                // Intersects the line through the hinge along Azimuth with the line through the
                // new position at a right angle to it. The result is the foot of the perpendicular
                // from the antenna to that line.
                NLMath.LineXLine(HingeLocation, Azimuth, newLoc, NLMath.Mod2PI(Azimuth + Math.PI / 2), out locTangentOnXSection);

                // Ahead distance is measured along the line and in/out across it, both from that
                // foot point. They are displayed before the base updates the temp objects.
                aheadDistance = ComputeAheadOrBack(newLoc, locTangentOnXSection);
                inOutDistance = ComputeSignedOffset(HingeLocation, m_StakeTargetLocation, locTangentOnXSection);
                UpdateAheadAndInOut(aheadDistance, inOutDistance);
            }

            base.BeforeUpdateTempObjects(newLoc);
        }
        
        public override void PositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            // While an update is pending, the whole update, including the base call, is skipped.
            if (isUpdatePending)
                return;

            double dOffset;

            // Projects the position onto the alignment. A failed projection, or no alignment,
            // clears CurrentStationPoint.
            if (PolyAlignment != null && PolyAlignment.GetStationOffsetOfPoint(newLoc, out CurrentStationPoint, out dOffset, true))
            {
                // Rebuilds the station point with the line elevation applied and keeps its
                // station. The second output of GetOffsetLoc is stored in cachedStation.
                CurrentStationPoint = new StationPoint(ApplyLineElevation(CurrentStationPoint.Point), CurrentStationPoint.Station);
                PolyAlignment.GetOffsetLoc(CurrentStationPoint, 0, out var locOffset, out cachedStation);

                if (!StakeoutSettingArgs.LineIsFixedInterval.BoolValue)
                {
                    // In random mode the design station follows the measured station. Pending
                    // elevation and section location are cleared before the hinge location is
                    // recomputed.
                    designStation = CurrentStationPoint;
                    m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr,
                        FormatStation(designStation.Station, PolyAlignment, false));
                    PendingElevation = NLConstants.MissingValue;

                    SectionLocation = null;

                    UpdateHingeLocation2();
                }

                m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Station_Abbr, FormatStation(CurrentStationPoint.Station, PolyAlignment, false));
                m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Offset_Abbr, FormatHorizontalDistance(dOffset, false, true));
            }
            else
            {
                CurrentStationPoint = null;
            }

            // Flash backgrounds are refreshed on every update that is not pending, whether or not
            // the projection succeeded.
            UpdateFlashBackgrounds();

            base.PositionUpdated(data, lastData, newLoc);
        }
    }
}
