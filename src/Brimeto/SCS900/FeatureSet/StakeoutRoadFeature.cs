/*
 * Runs the road stakeout setup when the feature is activated. It mirrors the cross-section map
 * according to the orientation setting. It then runs the road selection workflow, which picks the
 * alignment and the kind of object to stake, and switches to the alignment, surface or catch point
 * stakeout feature. RunRoadSelection decides the object kind from the last object method setting
 * and resets the selection parameters when the road is new or has changed. It shows the dialog
 * through ShowSelectionDialogForPath, which picks a task path and a start station. If the road
 * changed, SetStakeoutModel keeps a copy of the previous model in the fields so that
 * RevertRoadSelectionConfig can put it back when the dialog is cancelled. State is shared through
 * static StakeoutRoadSettingWorkflowArgs settings, the workflow args data and GlobalData's
 * reference road.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Stakeout a road feature
    /// </summary>
    internal class StakeoutRoadFeature : BaseFeature
    {
        /// <summary>
        /// Snapshot of the previous road's model, filled by SetStakeoutModel. All three model
        /// fields are cleared first, and then at most one of them is set, the one matching the
        /// object type.
        /// </summary>
        private IStakeoutRoadFeatureModel m_featureModel;
        private IStakeoutRoadCatchPointModel m_catchModel;
        private IStakeoutRoadSurfaceModel m_surfaceModel;
        /// <summary>
        /// Cross-section at the snapshot station. RevertRoadSelectionConfig restores it as the
        /// current cross-section.
        /// </summary>
        private IGCXSection m_lastSelectedXsection;
        /// <summary>
        /// Snapshot station. It is NLConstants.MissingValue when no previous model was found.
        /// RevertRoadSelectionConfig writes this value back as it is.
        /// </summary>
        private double m_lastSelectedStation;

        #region Overrides

        /// <summary>
        /// GetFeatureID needs to return the appropriate feature Id
        /// </summary>
        public override FEATURE_TYPE FeatureID
        {
            get { return FEATURE_TYPE.FT_FEATURE_STAKEOUT_ROAD; }
        }

        /// <summary>
        /// Returns false only when the base activation fails. A cancelled selection still returns
        /// true, after marking the feature cancelled and switching to the main menu.
        /// </summary>
        public override bool Activate(IFeature pPreviousMode)
        {
            if (!base.Activate(pPreviousMode))
                return false;

            // Only an orientation value of 1 passes true to SetMirror. Every other value passes
            // false, so the cross-section map is set unmirrored about the vertical axis.
            bool bMirror = StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue == 1;
            IGCXSectionMap map = MapManager.GetXSectionMap();
            map.SetMirror(bMirror, MapAxis.Vertical);

            if (!RunRoadSelection())
            {
                IsCancelled = true;
                SwitchMode(FEATURE_TYPE.FT_FEATURE_MAIN_MENU);
            }

            return true;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns false when the args hold no alignment or the dialog is cancelled. Otherwise it
        /// returns true, even when no stakeout mode is switched to.
        /// </summary>
        public bool RunRoadSelection()
        {
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Stakeout_Road_Feature_Setting);

            // This type decides which mode is switched to at the end. It stays CAD only when the
            // last object method was the road alignment feature. The surface feature gives
            // Surface, and any other value, including the catch point feature, gives
            // StakeoutPoints.
            StakeoutRoadSettingWorkflowArgs.StakeRoadObjType stakeoutCadAndStakeoutSurface =
                StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.CAD;

            int nLastObjectMethod = SelectObjectsWorkflowArgs.LastObjectMethod.IntValue;
            if (nLastObjectMethod != (int)FEATURE_TYPE.FT_FEATURE_STAKEOUT_ROAD_ALIGNMENT)
            {
                stakeoutCadAndStakeoutSurface =
                    (nLastObjectMethod == (int)FEATURE_TYPE.FT_FEATURE_STAKEOUT_ROAD_SURFACE)
                        ? StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface
                        : StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeoutPoints;
            }

            // The new workflow's args are expected to hold a selected alignment already. Without
            // one there is nothing to stake, and the selection fails.
            IGCAlignment alignment = wf.Args.GetData(Property.ArgsData.RoadSelectedAlignment) as IGCAlignment;

            if (alignment == null)
                return false;

            ((StakeoutRoadSettingWorkflowArgs)wf.Args).CreateNewSelectedStationParam(alignment);

            // Name of the road used in the last completed selection. It is empty the first time.
            string strPreAlignment = StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName.StringValue;

            // True only when there was a previous road with a different name. Previous "A" and
            // current "B" gives true. An empty previous name gives false.
            bool bResetSelectedAlignment = !string.IsNullOrEmpty(strPreAlignment) &&
                                           !strPreAlignment.Equals(alignment.Name);

            // Object type stored in the args by the previous session. It can differ from the type
            // computed above, and it chooses which old model is snapshotted and restored.
            StakeoutRoadSettingWorkflowArgs.StakeRoadObjType currentStakeoutObjType =
                StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.CAD;
            if (wf.Args.GetData(Property.ArgsData.RoadStakeoutObj) != null)
            {
                currentStakeoutObjType =
                    (StakeoutRoadSettingWorkflowArgs.StakeRoadObjType)wf.Args.GetData(Property.ArgsData.RoadStakeoutObj);
            }

            // Defaults are reset on first use or when the road changed. When the same road is
            // selected again, the previous station, offset and models are kept.
            if (string.IsNullOrEmpty(strPreAlignment) || bResetSelectedAlignment)
            {
                if (bResetSelectedAlignment)
                {
                    // This must run before the clears below, because it reads the models they
                    // remove. It also sets RoadSelectedAlignment to the working alignment, so the
                    // alignment is read again afterwards.
                    SetStakeoutModel(wf, currentStakeoutObjType);

                    alignment = wf.Args.GetData(Property.ArgsData.RoadSelectedAlignment) as IGCAlignment;
                    ((StakeoutRoadSettingWorkflowArgs)wf.Args).CreateNewSelectedStationParam(alignment);
                }
                // Models from the previous road are cleared so that the dialog builds new ones for
                // this alignment.
                wf.Args.SetData(Property.ArgsData.RoadCatchPointStakeoutOption, null);
                wf.Args.SetData(Property.ArgsData.RoadAlignment, null);
                wf.Args.SetData(Property.ArgsData.RoadSurface, null);
                ((StakeoutRoadSettingWorkflowArgs)wf.Args).SetCurrentXSection(null);

                WorkflowArgsQuickModifier mod =
                    WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(
                        typeof(StakeoutRoadSettingWorkflowArgs));
                // Selection restarts at the alignment's start station, with zero offset.
                mod.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, alignment.StartStationPoint.Station);
                mod.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedOffset, 0);

                // Elevation option 1 is chosen only for an alignment that has elevations but no
                // cross-sections. All other alignments get 0.
                if (!alignment.IsXSectionDefined && alignment.IsElevationDefined)
                    mod.SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption, 1);
                else
                    mod.SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedElevOption, 0);

                mod.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedElevationEntered, false);
            }

            // If a changed road's selection is cancelled, the old road's settings and model are
            // put back.
            if (!ShowSelectionDialogForPath(wf, alignment, stakeoutCadAndStakeoutSurface))
            {
                if (bResetSelectedAlignment)
                    RevertRoadSelectionConfig(wf, currentStakeoutObjType);
                return false;
            }

            // The road name is logged, with a timestamp, only after a successful selection.
            IGCTaskSection logSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_RoadSelection, LoggerFlags.TimeStamp);

            logSection.AddText(SCS900Strings.Item_Road, NLSmartString.FromFixedText(alignment.Name));
            logSection.Save();

            WorkflowArgsQuickModifier nameModifier =
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(
                    typeof(StakeoutRoadSettingWorkflowArgs));
            // Stored so that the next activation can detect a road change.
            // FindXSecForFixIntervalStakeoutRoadCad and RevertRoadSelectionConfig also look up the
            // road by this name.
            nameModifier.SetValue(StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName,
                                  NLSmartString.FromFixedText(alignment.Name));

            // Surface and CAD switch mode only when the workflow left a model in the args. Without
            // one, the method still returns true and no mode is switched to.
            switch (stakeoutCadAndStakeoutSurface)
            {
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface:
                    {
                        if (null != wf.Args.GetData(Property.ArgsData.RoadSurface))
                        {
                            SwitchMode(FEATURE_TYPE.FT_FEATURE_STAKEOUT_ROAD_SURFACE);
                        }
                        break;
                    }
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeoutPoints:
                    {
                        SwitchMode(FEATURE_TYPE.FT_FEATURE_STAKEOUT_ROAD_CATCHPOINT);
                        break;
                    }
                default:
                    {
                        if (null != wf.Args.GetData(Property.ArgsData.RoadAlignment))
                        {
                            SwitchMode(FEATURE_TYPE.FT_FEATURE_STAKEOUT_ROAD_ALIGNMENT);
                        }
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// Chooses a task path, runs the workflow and returns true as soon as one run succeeds.
        /// Outside the fixed interval branch, a failed selection restores the station that was
        /// selected before.
        /// </summary>
        private bool ShowSelectionDialogForPath(IWorkflow wf, IGCAlignment alignment,
                                                StakeoutRoadSettingWorkflowArgs.StakeRoadObjType objType)
        {
            // The workflow reads the object type and the task path from these args. The path set
            // here can be changed below, before the workflow runs.
            wf.Args.SetData(Property.ArgsData.RoadStakeoutObj, objType);
            wf.Args.SetData(Property.ArgsData.RoadSelectionTaskPath,
                            StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.FullSelectionPath);

            //show the selection dialog
            WorkflowArgsQuickModifier mod =
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(
                    typeof(StakeoutRoadSettingWorkflowArgs));

            // These two settings are written on every path, before any branch runs.
            mod.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadSelectionFromHome, true);
            mod.SetIntValue(StakeoutRoadSettingWorkflowArgs.RoadDiscoverObjOption, 1);

            // Stakeout points always turns fixed interval on, and the check below reads that
            // setting.
            if (objType == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeoutPoints)
            {
                mod.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadOuterSegmentAsTie, false);
                mod.SetBoolValue(StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval, true);
            }

            // The fixed interval branch keeps the selected station. It tries the full path first
            // and, for stakeout points not chosen through browse other, retries from the first
            // path.
            if (StakeoutRoadSettingWorkflowArgs.RoadIsFixedInterval.BoolValue)
            {
                if (ExecuteWorkflow(wf))
                    return true;

                // Read after the failed run, because the workflow's result decides whether a retry
                // is allowed.
                bool isSelectFromBrowseOtherSurface = (bool)wf.Args.GetData(Property.ArgsData.RoadSelectFromBrowseOther);
                if (objType == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeoutPoints
                    && isSelectFromBrowseOtherSurface == false)
                {
                    wf.Args.SetData(Property.ArgsData.RoadSelectionTaskPath,
                                    StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.SelectionFromFirstPath);
                    return ExecuteWorkflow(wf);
                }

                return false;
            }

            // Kept so that a cancelled dialog does not leave the station moved to the current
            // position.
            double previousStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue;
            double station = alignment.StartStationPoint.Station;

            // Start at the station nearest to the current position
            NLLocation currentPosition;
            // Example: if the position projects onto the alignment at station 250.3, selection
            // starts there. If the projection fails, it stays at the start station. The offset is
            // stored either way, because an out parameter is always assigned.
            if (GetCurrentPosition(out currentPosition))
            {
                StationPoint stationPoint;
                double offset;
                if (alignment.GetStationOffsetOfPoint(currentPosition, out stationPoint, out offset, false))
                    station = stationPoint.Station;

                mod.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadMeasuredOffset, offset);
            }

            SetSelectedStation(station);

            if (objType == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface)
            {
                wf.Args.SetData(Property.ArgsData.RoadSelectionTaskPath,
                                StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.FullSelectionPath);
                // For a surface, the dialog UI is hidden when the alignment has cross-sections.
                wf.Args.HideUI = alignment.IsXSectionDefined;

                if (ExecuteWorkflow(wf))
                    return true;

                SetSelectedStation(previousStation);
                return false;
            }

            // CAD uses the KGPM path. Other types use the cross-section path when cross-sections
            // exist, and the full path when they do not.
            if (objType == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.CAD)
            {
                wf.Args.SetData(Property.ArgsData.RoadSelectionTaskPath,
                                StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.KGPMPath);
            }
            else
            {
                wf.Args.SetData(Property.ArgsData.RoadSelectionTaskPath,
                                alignment.IsXSectionDefined
                                    ? StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.XSectionPath
                                    : StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.FullSelectionPath);
            }

            wf.Args.HideUI = false;

            IGCXSection xs = ((StakeoutRoadSettingWorkflowArgs)wf.Args).GetCurrentXSection();

            // The current cross-section is reused only when its station exactly equals the chosen
            // station. Otherwise the cross-section at that station is fetched, with no location
            // given.
            if (xs == null || xs.Station != station)
            {
                xs = alignment.GetXSection(new StationPoint(null, station));
                ((StakeoutRoadSettingWorkflowArgs)wf.Args).SetCurrentXSection(xs);
            }

            if (ExecuteWorkflow(wf))
                return true;

            // The same retry rule as in the fixed interval branch. If the retry also fails, the
            // earlier station is restored below.
            bool isSelectFromBrowseOther = (bool)wf.Args.GetData(Property.ArgsData.RoadSelectFromBrowseOther);
            if (objType == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeoutPoints
                && isSelectFromBrowseOther == false)
            {
                wf.Args.SetData(Property.ArgsData.RoadSelectionTaskPath,
                                StakeoutRoadSettingWorkflowArgs.RoadSelectionTaskPath.SelectionFromFirstPath);
                if (ExecuteWorkflow(wf))
                    return true;
            }

            SetSelectedStation(previousStation);
            return false;
        }

        /// <summary>
        /// Get the current position from the instrument or the GPS receiver
        /// </summary>
        /// <returns>false if the instrument shot could not be converted to a location</returns>
        private bool GetCurrentPosition(out NLLocation location)
        {
            // Starts invalid, so the invalid location is returned unless a device supplies a
            // position.
            location = NLLocation.GetInvalidLoc();

            // A connected instrument takes priority over a GPS receiver.
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                TSShotData shot;
                // Fails only when a shot is taken but cannot be converted to a location. A failed
                // shot still returns true, with the invalid location.
                if (InstrumentsInterface.TheInstruments.TakeShot(out shot)
                    && !InstrumentsInterface.TheInstruments.ShotToStationLocation(shot, out location))
                {
                    return false;
                }
            }
            else if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                // With neither device connected, the method returns true with the invalid
                // location.
                GPSInterface.TheReceivers.GetLastMapLocation(ref location);
            }

            return true;
        }

        /// <summary>
        /// Writes the station setting and always returns true.
        /// </summary>
        private bool SetSelectedStation(double station)
        {
            WorkflowArgsQuickModifier mod =
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(
                    typeof(StakeoutRoadSettingWorkflowArgs));

            mod.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, station);

            return true;
        }

        /// <summary>
        /// Keep a copy of the current stakeout model so that it can be restored
        /// </summary>
        private void SetStakeoutModel(IWorkflow wf,
                            StakeoutRoadSettingWorkflowArgs.StakeRoadObjType stakeoutCadAndStakeoutSurface)
        {
            // All snapshot fields are cleared first, so a stale model from an earlier call can
            // never be restored.
            m_featureModel = null;
            m_catchModel = null;
            m_surfaceModel = null;
            m_lastSelectedXsection = null;
            m_lastSelectedStation = NLConstants.MissingValue;

            IStakeoutRoadModel tempModel = null;

            switch (stakeoutCadAndStakeoutSurface)
            {
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.CAD:
                    {
                        tempModel = wf.Args.GetData(Property.ArgsData.RoadAlignment) as IStakeoutRoadFeatureModel;
                        break;
                    }
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface:
                    {
                        tempModel = wf.Args.GetData(Property.ArgsData.RoadSurface) as IStakeoutRoadSurfaceModel;
                        break;
                    }
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeoutPoints:
                    {
                        tempModel = wf.Args.GetData(Property.ArgsData.RoadCatchPointStakeoutOption) as IStakeoutRoadCatchPointModel;
                        break;
                    }
            }

            // With no model of this type, only the station stays MissingValue and nothing can be
            // restored later.
            if (tempModel == null)
                return;

            // The station is recorded before the lookup. The lookup also changes
            // RoadSelectedAlignment in the args.
            m_lastSelectedStation = StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.DoubleValue;
            m_lastSelectedXsection = FindXSecForFixIntervalStakeoutRoadCad(wf, m_lastSelectedStation);

            if (m_lastSelectedXsection == null)
                return;

            // A new model is built from the old one for the snapshot cross-section. It is stored
            // in the field matching the object type, and it is null if no model is built.
            switch (stakeoutCadAndStakeoutSurface)
            {
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.CAD:
                    {
                        m_featureModel = tempModel.CreateNewStakeoutRoadModel(m_lastSelectedXsection) as IStakeoutRoadFeatureModel;
                        break;
                    }
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface:
                    {
                        m_surfaceModel = tempModel.CreateNewStakeoutRoadModel(m_lastSelectedXsection) as IStakeoutRoadSurfaceModel;
                        break;
                    }
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeoutPoints:
                    {
                        m_catchModel = tempModel.CreateNewStakeoutRoadModel(m_lastSelectedXsection) as IStakeoutRoadCatchPointModel;
                        break;
                    }
            }
        }

        /// <summary>
        /// Find the cross-section of the last selected road at the given station.
        /// </summary>
        /// <returns>The cross-section</returns>
        private IGCXSection FindXSecForFixIntervalStakeoutRoadCad(IWorkflow wf, double station)
        {
            // Looks the road up by the last stored name rather than by the alignment in the args,
            // so it finds the previous road.
            IGCPolyline pl = SCS900ShapeObjectDB.Instance.GetRoadByName(StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName.StringValue);

            if (null == pl)
                return null;

            // Captured before the last road is selected as the working alignment below, and passed
            // to the helper again afterwards.
            IGCPolyline workingPolyline = SCS900ShapeObjectDB.Instance.GetWorkingAlignment().PolyLine;

            IGCAlignment alignment = HandleReferenceRoadForFixedInterval(pl);

            NLLocation xsPos;
            double topo;
            // A point at zero offset on the station is needed to fetch the cross-section. Without
            // it, no cross-section is returned.
            if (!alignment.GetOffsetLoc(new StationPoint(null, station), 0, out xsPos, out topo))
                return null;

            IGCXSection xs = alignment.GetXSection(new StationPoint(xsPos, station));

            IGCAlignment workingAlignment = HandleReferenceRoadForFixedInterval(workingPolyline);

            // Set even when no cross-section is found, once the offset location succeeded.
            wf.Args.SetData(Property.ArgsData.RoadSelectedAlignment, workingAlignment);

            if (xs == null)
                return null;

            // Example: a subgrade of 0 returns the design cross-section. A subgrade of 0.3 returns
            // a cross-section offset by 0.3, horizontally when the offset type is 0 and sloped
            // otherwise.
            if (StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue == 0)
                return xs;

            double subgrade = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
            ShapeOffsetType offsetType = StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue == 0 ? ShapeOffsetType.HorizontalOffset
                                                                            : ShapeOffsetType.SlopedOffset;
            xs = xs.CreateGradeOffsetXSection(subgrade, offsetType);

            return xs;
        }

        /// <summary>
        /// Revert the road selection config if the road selection is cancelled
        /// </summary>
        private void RevertRoadSelectionConfig(IWorkflow wf,
                            StakeoutRoadSettingWorkflowArgs.StakeRoadObjType stakeoutCadAndStakeoutSurface)
        {
            WorkflowArgsQuickModifier mod =
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(
                    typeof(StakeoutRoadSettingWorkflowArgs));

            // Always restored, even when it is MissingValue or no model can be restored below.
            mod.SetDoubleValue(StakeoutRoadSettingWorkflowArgs.RoadSelectedStation, m_lastSelectedStation);

            wf.Args.SetData(Property.ArgsData.RoadStakeoutObj, stakeoutCadAndStakeoutSurface);

            // Stops when there is no snapshot for this type. The station and object type above are
            // still restored.
            if ((stakeoutCadAndStakeoutSurface == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.CAD && m_featureModel == null)
                || (stakeoutCadAndStakeoutSurface == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface && m_surfaceModel == null)
                || (stakeoutCadAndStakeoutSurface == StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeoutPoints && m_catchModel == null))
                return;

            // The last alignment name is still the old road here, because the name is only updated
            // after a successful selection.
            IGCPolyline pl = SCS900ShapeObjectDB.Instance.GetRoadByName(StakeoutRoadSettingWorkflowArgs.RoadLastAlignmentName.StringValue);
            if (pl == null)
                return;

            IGCAlignment alignment = HandleReferenceRoadForFixedInterval(pl);

            wf.Args.SetData(Property.ArgsData.RoadSelectedAlignment, alignment);

            ((StakeoutRoadSettingWorkflowArgs)wf.Args).CreateNewSelectedStationParam(alignment);

            // The snapshot cross-section is restored only when one was found.
            if (m_lastSelectedXsection != null)
                ((StakeoutRoadSettingWorkflowArgs)wf.Args).SetCurrentXSection(m_lastSelectedXsection);

            // The snapshot model goes back into the args key for its type, so that the next
            // selection starts from it.
            switch (stakeoutCadAndStakeoutSurface)
            {
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.CAD:
                    {
                        if (null != m_featureModel)
                        {
                            wf.Args.SetData(Property.ArgsData.RoadAlignment, m_featureModel);
                        }
                        break;
                    }
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.StakeoutPoints:
                    {
                        if (null != m_catchModel)
                        {
                            wf.Args.SetData(Property.ArgsData.RoadCatchPointStakeoutOption, m_catchModel);
                        }
                        break;
                    }
                case StakeoutRoadSettingWorkflowArgs.StakeRoadObjType.Surface:
                    {
                        if (null != m_surfaceModel)
                        {
                            wf.Args.SetData(Property.ArgsData.RoadSurface, m_surfaceModel);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Handle reference road for fixed interval
        /// </summary>
        /// <params name="polyline">Selected polyline.</params>
        /// <returns>The selected alignment.</returns>
        private IGCAlignment HandleReferenceRoadForFixedInterval(IGCPolyline polyline)
        {
            // Makes the polyline the working alignment. The method returns null when that fails.
            IGCAlignment selectedAlignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(polyline);

            if (selectedAlignment == null)
                return null;

            IGCAlignment referenceLine = null;

            // When the polyline is the reference road itself, or there is no reference road,
            // GlobalData is left unchanged.
            if(GlobalData.HasReferenceRoad)
            {
                if (polyline != GlobalData.ReferencePolyLine)
                {
                    referenceLine = SCS900ShapeObjectDB.Instance.GetAlignment(GlobalData.ReferencePolyLine);

                    // Not overrride the reference road here. If operator select Cad on stakeout, current KG
                    // should be still used.
                    GlobalData.SetReferenceLine(GlobalData.ReferencePolyLine, referenceLine);
                }
            }

            return selectedAlignment;
        }

        #endregion
    }

}
