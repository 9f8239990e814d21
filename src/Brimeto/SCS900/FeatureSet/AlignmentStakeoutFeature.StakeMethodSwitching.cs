/*
 * Keeps an alignment stakeout in step as it moves between line, slope and catch methods, is
 * deactivated or reactivated, gets a new reference line or gets a new station. The menu items from
 * GetStakeoutMenuItem call handlers that check the line's elevation setting, running a 2D-to-3D
 * conversion workflow if needed, before SwitchMode. The shared state is designStation,
 * m_stakeoutPoint and SectionLocation. In point-edit mode, UpdateHingeLocation2 runs first, then
 * SectionLocation is copied into the stake point, and only after that is the target location set
 * from it. OnClearStakeoutPoint runs the settings workflow to pick a station and clears the
 * section and pending elevation for the new point.
 */
#region

using System;
using ATG.Testing;
using Brimeto.Notelib;
using Brimeto.SCS900.BaseObjects;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.DataModel.SmartTypes;
using Brimeto.SCS900.Datum;
using Brimeto.SCS900.Drivers;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.FeatureServices;
using Brimeto.SCS900.Framework.Services;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using DSegment = Brimeto.SCS900.Framework.Data.DSegment;
using NLPoint = Brimeto.SCS900.Framework.Data.NLPoint;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Brimeto.SCS900.FeatureSet
{
    internal partial class AlignmentStakeoutFeature : StakeoutPointFeature, IStakeHelperFeatureClient, IFeature, IStakeoutFeature, IStakeoutLineFeature, IAlignmentFeature
    {
        /// <summary>
        /// Removes the map alignment and temporary graphics, stops the four readouts from flashing
        /// and sets an invalid target location before the base class deactivates.
        /// </summary>
        public override bool Deactivate(bool bFromWorkflow)
        {
            RemoveMapAlignment("");
            RemoveTempObjects();
            m_measuredStaCtrl.FlashBg = false;
            m_measuredOffsetCtrl.FlashBg = false;
            m_antennaHeightCtrl.FlashBg = false;
            m_designStaCtrl.FlashBg = false;
            SetTargetLocation(Brimeto.Notelib.NLLocation.GetInvalidLoc());
            return base.Deactivate(bFromWorkflow);
        }
        /// <summary>
        /// When iCode matches the unselect constant, the reference line is cleared; otherwise the
        /// tapped object is passed on as an IGCPolyline. If either step fails the method returns
        /// false and the stake point is not touched.
        /// </summary>
        public override bool SelectReferenceAlignmentFromTapAndHold(int iCode, object shObj, Brimeto.Notelib.NLLocation locTap,
            bool bPromptForSettings)
        {
            if (iCode == Brimeto.SCS900.Data.DataManagement.TapHoldHelper.constUnselectRefLine)
            {
                if (!HandleClearReferenceLine())
                    return false;
            }
            else
            {
                if (!TapHoldHelper.SelectReferenceLine(MapManager, shObj as IGCPolyline, false,
                    ExecuteWorkflow, bPromptForSettings, UIFactory))
                    return false;
            }
            // With no stake point chosen yet there is nothing to retarget, so the new reference
            // line is accepted as it is.
            if (m_stakeoutPoint == null)
                return true;

            // Slope and catch modes only refresh the hinge and show the missing-value marker as
            // design elevation; the other modes show the stake point's z.
            if (FeatureID == FEATURE_TYPE.STAKEOUT_LINE_CATCH || FeatureID == FEATURE_TYPE.STAKEOUT_LINE_SLOPE)
            {
                UpdateHingeLocation2();
                m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(
                    SCS900Strings.Lbl_DesignElevation1_Abbr, Brimeto.Notelib.NLConstants.NL_MISSING_SMARTSTRING);
            }
            else
            {
                if (FeatureID == FEATURE_TYPE.STAKEOUT_PT_EDIT)
                {
                    // Point-edit mode moves the design point onto the alignment at zero offset for
                    // the same station, refreshes the hinge and takes SectionLocation as the stake
                    // point, so the elevation label and target come from that location.
                    Brimeto.Notelib.NLLocation loc = PolyAlignment.GetOffsetLocToOriginal(designStation.Station, 0);
                    designStation = new StationPoint(loc, designStation.Station);
                    UpdateHingeLocation2();
                    ((INLPointLocation)m_stakeoutPoint).Location = SectionLocation;
                }
                // The z value is formatted through FormatHorizontalDistance with map units neither
                // ignored nor used.
                m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(
                    SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(((INLPointLocation)m_stakeoutPoint).Location.z,
                    ignoreMapUnits: false, useMapUnits: false));
            }

            SetTargetLocation(((INLPointLocation)m_stakeoutPoint).Location);
            return true;
        }

        /// <summary>
        /// Both hinge updates in this feature go through UpdateHingeLocation2.
        /// </summary>
        protected override void UpdateHingeLocation()
        {
            UpdateHingeLocation2();
        }

        /// <summary>
        /// Follows the same per-mode steps as a reference line change, except that in point-edit
        /// mode the stored design point is kept when it still lies on its station.
        /// </summary>
        public override bool Reactivate()
        {
            if (!base.Reactivate())
                return false;

            if (m_stakeoutPoint == null)
                return true;

            if (FeatureID != FEATURE_TYPE.STAKEOUT_LINE_CATCH && FeatureID != FEATURE_TYPE.STAKEOUT_LINE_SLOPE)
            {
                if (FeatureID == FEATURE_TYPE.STAKEOUT_PT_EDIT)
                {
                    // loc is the zero-offset point at the stored station, used only if the check
                    // below rejects the stored point.
                    Brimeto.Notelib.NLLocation loc = PolyAlignment.GetOffsetLocToOriginal(designStation.Station, 0);
                    StationPoint newStaPt;
                    double offset;
                    // If the stored point projects back to its own station within the
                    // zero-distance tolerance, it keeps its offset. If projection fails or gives a
                    // different station, the point is reset onto the alignment at the stored
                    // station.
                    if (!PolyAlignment.GetStationOffsetOfPoint(designStation.Point, out newStaPt, out offset, true) ||
                        !NLMath.IsZeroStationDistance(newStaPt.Station - designStation.Station))
                    {
                        designStation = new StationPoint(loc, designStation.Station);
                    }
                    UpdateHingeLocation2();
                    ((INLPointLocation)m_stakeoutPoint).Location = SectionLocation;
                }
                m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(
                        SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(((INLPointLocation)m_stakeoutPoint).Location.z, 
                        ignoreMapUnits: false, useMapUnits: false));
            }
            else
                m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(
                    SCS900Strings.Lbl_DesignElevation1_Abbr, Brimeto.Notelib.NLConstants.NL_MISSING_SMARTSTRING);
            
            SetTargetLocation(((INLPointLocation)m_stakeoutPoint).Location);

            return true;
        }

        public double Station
        {
            get { return designStation.Station; }
        }

        /// <summary>
        /// Unlike slope and catch, switching to line mode needs no elevation check.
        /// </summary>
        protected virtual void OnChangeToLine(object sender, EventArgs e)
        {
            SwitchMode(FEATURE_TYPE.STAKEOUT_PT_EDIT);
            return;
        }

        protected override void onChangeToSlope(object sender, EventArgs e)
        {
            // If the check fails (the 3D workflow or settings were not applied), the method stays
            // as it is.
            if (!ValidateLineElevation())
                return;

            SwitchMode(FEATURE_TYPE.STAKEOUT_LINE_SLOPE);
            return;
        }

        protected override void onChangeToCatch(object sender, EventArgs e)
        {
            if (!ValidateLineElevation())
                return;

            SwitchMode(FEATURE_TYPE.STAKEOUT_LINE_CATCH);
            return;
        }

        /// <summary>
        /// A StakeLineElevation value of 4, or 0 on a 2D alignment, forces the 3D conversion
        /// workflow and then ApplyAlignmentSettings; either failing returns false. Values 1 or 2
        /// only check surface coverage.
        /// </summary>
        private bool ValidateLineElevation()
        {
            // slope and catch lines need a 3D line
            if ((PolyAlignment.Is2D && StakeoutSettingArgs.StakeLineElevation.IntValue == 0) ||
                StakeoutSettingArgs.StakeLineElevation.IntValue == 4)
            {
                if (!RunLine3DWorkflow(true))
                    return false;
                if (!ApplyAlignmentSettings())
                    return false;
            }

            // design elevations need a design surface along the whole line
            if (StakeoutSettingArgs.StakeLineElevation.IntValue == 1 ||
                StakeoutSettingArgs.StakeLineElevation.IntValue == 2)
            {
                // The warning does not block the switch; the method still returns true.
                if (!IsDesignSurfaceAlongAlignment)
                    m_UIFactory.ShowMessageBox(SCS900Strings.Msg_EntireLineNotOverSurface, MessageBoxType.Critical);
            }

            return true;
        }

        /// <summary>
        /// Shows the must-be-3D message first, then runs the conversion workflow with the
        /// alignment, its 2D flag as the point-mode flag, and the given surface flag, which the
        /// only call here passes as true.
        /// </summary>
        private bool RunLine3DWorkflow(bool fFoundDesignSurfaces)
        {
            IWorkflow wf = null;
            m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_LineMustBe3D);
            wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_LINE_CONVERT_2D3D);
            wf.Args.SetData(AlignmentEditControllerWorkflowArgs.EDIT_ALIGNMENT, PolyAlignment);
            wf.Args.SetData(AlignmentEditControllerWorkflowArgs.EDIT_FOR_POINT_MODE, PolyAlignment.Is2D);
            wf.Args.SetData(AlignmentEditControllerWorkflowArgs.HAVE_ALIGNMENT_OVER_SURFACE, fFoundDesignSurfaces);
            if (!ExecuteWorkflow(wf))
                return false;
            return true;
        }

        protected virtual bool ChangeSideSlopes(object sender, EventArgs e)
        {
            // Slopes are reinitialised and the hinge recomputed only when the slope workflow
            // actually executed.
            bool executed = ExecuteWorkflow(WORKFLOW_TYPE.STAKEOUT_CHANGE_SLOPE);
            if (executed)
            {
                stakeHelper.ReInitSlopes();
                UpdateHingeLocation2();
            }
            return executed;
        }

        protected override IGCMenuItem GetStakeoutMenuItem(BaseFeature.MenuItems item)
        {
            // Each handled item gets its label, an empty second string, 9 and its handler; any
            // other item yields null.
            switch (item)
            {
                case BaseFeature.MenuItems.MI_SWITCH_TO_LINE:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Value_LineType_Line, "", 9, OnChangeToLine);
                case BaseFeature.MenuItems.MI_SWITCH_TO_SLOPE:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Item_StkOutMethod_Slope, "", 9, onChangeToSlope);
                case BaseFeature.MenuItems.MI_SWITCH_TO_CATCH:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Item_StkOutMethod_Catch, "", 9, onChangeToCatch);
            }
            return null;
        }

        protected override void DisplayStakeoutMenuItems()
        {
            // The menu always lists line, slope and catch in that order.
            IGCMenuItem[] menuItems = new IGCMenuItem[3];
            menuItems[0] = GetMenuItem(BaseFeature.MenuItems.MI_SWITCH_TO_LINE);
            menuItems[1] = GetMenuItem(BaseFeature.MenuItems.MI_SWITCH_TO_SLOPE);
            menuItems[2] = GetMenuItem(BaseFeature.MenuItems.MI_SWITCH_TO_CATCH);

            m_mainForm.DisplayMenu(menuItems, SCS900Strings.Change_Stake_Method, true);
        }

        // Select a new stakeout station on the alignment
        protected virtual bool OnClearStakeoutPoint()
        {
            // The current station seeds the settings workflow so the picker opens at it.
            WorkflowArgsQuickModifier wa = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutLineSettingWorkflowArgs));
            wa.SetDoubleValue(StakeoutLineSettingWorkflowArgs.SelectedStation, designStation.Station);

            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_ALIGN_SETTING);
            wf.Args.SetData(AlignmentEditControllerWorkflowArgs.EDIT_POLYLINE, alignmentPolyline);
            wf.Args.SetData(AlignmentEditControllerWorkflowArgs.EDIT_ALIGNMENT, PolyAlignment);
            wf.Args.SetData(AlignmentEditControllerWorkflowArgs.USE_DESIGN_LINE, UsesDesignLine);

            // On failure the old stake point is kept and only the target is refreshed.
            if (!ExecuteWorkflow(wf))
            {
                RefreshTargetLocation();
                return false;
            }

            // A new unnamed stake point replaces the previous one.
            m_stakeoutPoint = new StakePoint();
            ((StakePoint)m_stakeoutPoint).m_name = "";

            StationPoint curStakePt = wf.Args.GetData(AlignmentEditControllerWorkflowArgs.PROJECTED_STATIONPOINT) as StationPoint;
            // The projected station point returned by the workflow gets its elevation from
            // ApplyLineElevation before it becomes the design station.
            designStation = new StationPoint(ApplyLineElevation(curStakePt.Point), curStakePt.Station);

            ((INLPointLocation)m_stakeoutPoint).Location = designStation.Point;
            SetTargetLocation(((INLPointLocation)m_stakeoutPoint).Location);

            m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(
                SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(designStation.Station, PolyAlignment, false));

            // Section location and pending elevation are cleared so nothing from the previous
            // station carries over, and the temporary objects are updated with null.
            SectionLocation = null;
            PendingElevation = NLConstants.MissingValue;
            UpdateTempObjects(null);

            return true;
        }

        /// <summary>
        /// Adds nothing to the base handler.
        /// </summary>
        protected override void ChangeStakeObject(object sender, EventArgs e)
        {
            base.ChangeStakeObject(sender, e);
            return;
        }

        /// <summary>
        /// Restores state purely through the base class.
        /// </summary>
        public override bool RestorePreviousState()
        {
            return base.RestorePreviousState();
        }
    }
}
