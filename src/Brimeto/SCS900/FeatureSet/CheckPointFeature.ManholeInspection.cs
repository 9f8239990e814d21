/*
 * Runs when the check point feature is entered and routes the current check point by the type of
 * its source object. With no check point, it starts run and object selection. Junction boxes and
 * manholes get a manhole inspection settings workflow, filled from the design point's dimensions.
 * After that workflow the plan map view is put back, and the feature moves to the next check point
 * only if the workflow completed. Generic or valve nodes, the generic pipe, conduit and duct
 * lines, and objects of any other kind go straight to measuring, while unsupported node or line
 * types show an error. As positions arrive, detail mode turns on near the check point, and the go
 * and delta NEZ displays are refreshed against m_CheckTargetLocation.
 */
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.GPS.Data;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.FeatureAbstracts;
using Brimeto.SCS900.Framework.QC;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Utility;
using Brimeto.SCS900.Framework.Utility;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.PointCollection;


namespace Brimeto.SCS900.FeatureSet
{
    public partial class CheckPointFeature : BaseMeasurePointFeature, ICheckPointFeature
    {
        /// <summary>
        /// The sentinel that the design node dimension properties hold when unset. Each read below
        /// turns it into 0 before it goes into the workflow args.
        /// </summary>
        private const double UtilityValueNotSet = NLConstants.MissingValue;

        #region Public Methods

        /// <summary>
        /// Every path that opens a settings workflow or shows an error returns early. Only the
        /// fall-through cases reach DoMeasure at the end.
        /// </summary>
        protected override void OnEnter()
        {
            if (m_checkPoint == null)
            {
                SelectRunAndObjectWorkflow();
                return;
            }

            // The type test comes before the cast, so the as-cast below cannot give null.
            if (m_checkPoint.OriginalObject is IGCUtilityNodePoint)
            {
                IGCUtilityNodePoint utilityNodePoint = m_checkPoint.OriginalObject as IGCUtilityNodePoint;
                switch (utilityNodePoint.NodeType)
                {
                    case SupportedUtilityNodeType.JunctionBox:
                    {
                        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ManholeInspectionSettingWorkflow);
                        ManholeInspectionSettingsArgs manholeInspectionSettingsArgs = (ManholeInspectionSettingsArgs)workflow.Args;
                        // DesignPoint may not be a junction box. In that case every dimension
                        // stays 0 and the box is treated as centered.
                        var manHoleNode = m_checkPoint.DesignPoint as IGCUtilityNodeJunctionBox;
                        double thickness = 0;
                        double width = 0;
                        double length = 0;
                        double orientation = 0;
                        double xyTolerance = 0;
                        // height and distanceFromCenter are never assigned in this branch, so the
                        // workflow always receives 0 for them.
                        double height = 0;
                        double distanceFromCenter = 0;
                        if (manHoleNode != null)
                        {
                            // Thickness is read first because the width and length below are
                            // widened by twice its value.
                            thickness = manHoleNode.Thickness == UtilityValueNotSet ? 0 : manHoleNode.Thickness;
                            // An outer size is built from the inner size plus both walls. For
                            // example, width 1.2 with thickness 0.15 gives 1.5. If thickness is
                            // unset it counts as 0, so the inner width passes through unchanged.
                            width = manHoleNode.Width == UtilityValueNotSet ? 0 : manHoleNode.Width + 2 * thickness;
                            length = manHoleNode.Length == UtilityValueNotSet ? 0 : manHoleNode.Length + 2 * thickness;
                            orientation = manHoleNode.Orientation == UtilityValueNotSet ? 0 : manHoleNode.Orientation;
                            xyTolerance = (manHoleNode.XYTolerance == null) ? 0 : manHoleNode.XYTolerance.Value;
                        }
                        // A null design point also falls into the else branch, so only a known,
                        // off-center entrance selects RectangularOffset.
                        if (manHoleNode != null && manHoleNode.CenterEntrance == false)
                        {
                            double diff = manHoleNode.CenterDiatance == UtilityValueNotSet ? 0 : manHoleNode.CenterDiatance;
                            // The angle is measured relative to the box orientation. For example,
                            // orientation 1.0 with CenterAngle 0.25 gives 0.75. An unset
                            // CenterAngle gives 0, not the orientation.
                            double angle = manHoleNode.CenterAngle == UtilityValueNotSet ? 0 : orientation - manHoleNode.CenterAngle;
                            manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.ManholeTypeKey, ManholeInspectionSettingsArgs.ManholeType.RectangularOffset);
                            manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.DiffKey, diff);
                            manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.AngleKey, angle);
                        }
                        else
                        {
                            manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.ManholeTypeKey, ManholeInspectionSettingsArgs.ManholeType.RectangularCentered);
                        }
                        manholeInspectionSettingsArgs.IsInternalGps = IsInternalGps();
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.WidthKey, width);
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.OrientationKey, orientation);
                        manholeInspectionSettingsArgs.CheckPoint = m_checkPoint;
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.ToleranceKey, xyTolerance);
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.LengthKey, length);
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.HeightKey, height);
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.DistanceFromCenterKey, distanceFromCenter);
                        // The extent is captured before the workflow runs. The finally block
                        // restores it whether the workflow completes, is cancelled or throws.
                        NLExtents TempMapExtents = m_mapManager.GetPlanMap().GetCurrentMapExtent();
                        bool workflowCompleted;
                        try
                        {
                            workflowCompleted = ExecuteWorkflow(workflow);
                        }
                        finally
                        {
                            m_mapManager.GetPlanMap().SetCurrentMapExtent(TempMapExtents);
                        }
                        // A workflow that did not complete leaves the current check point
                        // selected. Both outcomes return without measuring.
                        if (workflowCompleted == true)
                        {
                            GetNextCheckPoint();
                        }
                        return;
                    }

                    case SupportedUtilityNodeType.ManHole:
                    case SupportedUtilityNodeType.CenteredManHole:
                    {
                        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ManholeInspectionSettingWorkflow);
                        ManholeInspectionSettingsArgs manholeInspectionSettingsArgs = (ManholeInspectionSettingsArgs)workflow.Args;
                        var manHole = m_checkPoint.DesignPoint as IGCUtilityNodeManhole;
                        double radius = 0;
                        double xyTolerance = 0;
                        // Thickness is never read from the manhole design, so ThicknessKey is
                        // always 0 here.
                        double thickness = 0;
                        double height = 0;
                        double distanceFromCenter = 0;
                        if (manHole != null)
                        {
                            // The stored diameter is halved. For example, 1.2 gives a radius of
                            // 0.6, and an unset diameter gives 0.
                            radius = manHole.Diameter == UtilityValueNotSet ? 0 : manHole.Diameter / 2;
                            xyTolerance = (manHole.XYTolerance == null) ? 0 : manHole.XYTolerance.Value;
                        }
                        // A plain ManHole sets no diff or angle keys. Only CenteredManHole
                        // supplies them, and each read is guarded for a null design point.
                        if (utilityNodePoint.NodeType == SupportedUtilityNodeType.ManHole)
                            manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.ManholeTypeKey, ManholeInspectionSettingsArgs.ManholeType.Offset);
                        else if (utilityNodePoint.NodeType == SupportedUtilityNodeType.CenteredManHole)
                        {
                            double diff = manHole == null || manHole.CenterDiatance == UtilityValueNotSet ? 0 : manHole.CenterDiatance;
                            // Unlike the junction box case, the angle here is the raw orientation,
                            // not a difference.
                            double angle = manHole == null || manHole.Orientation == UtilityValueNotSet ? 0 : manHole.Orientation;
                            manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.ManholeTypeKey, ManholeInspectionSettingsArgs.ManholeType.Centered);
                            manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.DiffKey, diff);
                            manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.AngleKey, angle);
                        }
                        manholeInspectionSettingsArgs.IsInternalGps = IsInternalGps();
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.RadiusKey, radius);
                        manholeInspectionSettingsArgs.CheckPoint = m_checkPoint;
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.ToleranceKey, xyTolerance);
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.ThicknessKey, thickness);
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.HeightKey, height);
                        manholeInspectionSettingsArgs.SetData(ManholeInspectionSettingsArgs.DistanceFromCenterKey, distanceFromCenter);
                        NLExtents checkpointExt = m_mapManager.GetPlanMap().GetCurrentMapExtent();
                        bool workflowCompleted;
                        try
                        {
                            workflowCompleted = ExecuteWorkflow(workflow);
                        }
                        finally
                        {
                            m_mapManager.GetPlanMap().SetCurrentMapExtent(checkpointExt);
                        }
                        if (workflowCompleted == true)
                        {
                            GetNextCheckPoint();
                        }
                        return;
                    }

                    // These node types leave the switch and reach DoMeasure directly, with no
                    // settings workflow.
                    case SupportedUtilityNodeType.Generic:
                    case SupportedUtilityNodeType.Valve:
                        break;

                    default:
                        // The message is formatted with the object's display type string, and
                        // measuring is skipped.
                        UIFactory.ShowErrorMessage(SCS900Strings.Err_UnsupportedCheckObjTypeFormat(m_checkPoint.OriginalObject.DisplayObjectTypeString));
                        return;
                }
            }
            else if (m_checkPoint.OriginalObject is IGCUtilityLinePolyline)
            {
                IGCUtilityLinePolyline polyline = m_checkPoint.OriginalObject as IGCUtilityLinePolyline;
                switch (polyline.LineType)
                {
                    // Only these three line types are measured. Any other polyline type shows the
                    // same unsupported-type error.
                    case SupportedUtilityLineType.GenericPipeLine:
                    case SupportedUtilityLineType.GenericConduitLine:
                    case SupportedUtilityLineType.GenericDuctLine:
                        break;

                    default:
                        UIFactory.ShowErrorMessage(SCS900Strings.Err_UnsupportedCheckObjTypeFormat(m_checkPoint.OriginalObject.DisplayObjectTypeString));
                        return;
                }
            }

            // An object that is neither a node point nor a utility polyline also lands here.
            DoMeasure(true, true);
        }

        /// <summary>
        /// Returning null means this feature supplies neither status bar item.
        /// </summary>
        protected override IGCStatusBarItem GetFeatureStatusItem()
        {
            return null;
        }

        protected override IGCStatusBarItem GetFeatureStatusItem1()
        {
            return null;
        }


        /// <summary>
        /// Clicks are ignored while m_StockpileScanTimer exists. Otherwise the check-type menu is
        /// shown, which is empty unless a subclass overrides it.
        /// </summary>
        protected override void FeatureStatusItemClicked1(object sender, MouseEventArgs e)
        {
            if (m_StockpileScanTimer != null)
                return;

            DisplayCheckTypeMenuItems();
        }

        protected virtual void DisplayCheckTypeMenuItems()
        {
        }
        #endregion Public Methods

        #region protected methods

        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        protected override void UpdateGoInfo(NLLocation targetLoc, NLLocation sourceLoc)
        {
            base.UpdateGoInfo(targetLoc, sourceLoc);
        }
        /// <summary>
        /// Detail mode is on only while the position is closer than 2 to the check point's
        /// location, outside the cross-section view, and not suppressed by m_noDetailMode. For
        /// example, a position 1.5 away enables it and points its target at the check point. At 2.0
        /// it is disabled, but the user location is still updated.
        /// </summary>
        protected virtual void ToggleDetailModeIfNeeded(NLLocation newLoc)
        {
            // An invalid position leaves detail mode exactly as it was.
            if (newLoc.IsValid() == false) return;

            // Verify if we need to toggle with detail mode on air shot
            IGCDetailModeDrawOperation detailModeDrawOperation = DetailModeDrawOperation;
            if (detailModeDrawOperation != null)
            {
                if (!IsInXSView &&
                    !m_noDetailMode &&
                    m_checkPoint != null &&
                    m_checkPoint.Location.IsValid() &&
                    (newLoc.Inverse(m_checkPoint.Location) < 2))
                {
                    if (DetailModeDrawOperation.Enable == false)
                    {
                        DetailModeDrawOperation.Enable = true;
                    }
                    DetailModeDrawOperation.TargetLocation = m_checkPoint.Location;
                    DetailModeDrawOperation.UserLocation = newLoc;
                    // The instrument location is filled only when an instrument is connected, its
                    // station setup is valid, and the draw operation is not already total-station
                    // ready.
                    if (BaseFieldWorkFeature.IsInstrumentConnected() &&
                        InstrumentsInterface.TheInstruments.StationSetupValid &&
                        !DetailModeDrawOperation.IsTotalStationReady)
                    {
                        DetailModeDrawOperation.InstLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;
                    }
                }
                else
                {
                    if (DetailModeDrawOperation.Enable)
                    {
                        DetailModeDrawOperation.Enable = false;
                    }
                    DetailModeDrawOperation.UserLocation = newLoc;
                }
            }

        }
        
        /// <summary>
        /// A no-op hook for subclasses.
        /// </summary>
        protected virtual void UpdateCheckPoint(NLLocation newLoc)
        {
        }

        /// <summary>
        /// In plan view with detail mode allowed, the north-east display simply mirrors whether
        /// detail mode is enabled. Otherwise it shows only when both locations are valid and closer
        /// than 2. For example, a gap of 1.9 shows it and a gap of 2.0 hides it.
        /// </summary>
        protected override bool ShowGoNorthEast(NLLocation newLoc, NLLocation targetLoc)
        {
            if (!IsInXSView && !m_noDetailMode)
            {
                return ((DetailModeDrawOperation != null) && DetailModeDrawOperation.Enable);
            }

            if ((newLoc != null) && newLoc.IsValid() && (targetLoc != null) && targetLoc.IsValid())
            {
                return (newLoc.Inverse(targetLoc) < 2.0);
            }

            return false;
        }

        /// <summary>
        /// The new position is compared against m_CheckTargetLocation rather than the check point
        /// itself. The data and lastData arguments are not used.
        /// </summary>
        protected override void AfterPositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            UpdateGoInfo(m_CheckTargetLocation, newLoc);

            UpdateDeltaNEZInfo(m_CheckTargetLocation, newLoc);
        }
        #endregion
    }
}
