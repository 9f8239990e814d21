/*
 * Handles each position update for a measuring feature and stores measured points.
 * ProcessPositionUpdate drops unusable fixes, flags sudden elevation jumps, and passes the fix to
 * PositionUpdated and AfterPositionUpdated. Its finally block then checks the plan map's avoidance
 * zones and drives flashing, sounds, dialogs and task-log entries from state kept in fields
 * (flashState, avoidanceZoneState, defaultLocation, lastDetectionTick). The MeasurePoint overloads
 * all lead to one method. It rejects invalid or repeated shots, fills an add-point workflow with
 * location, name suffix, offset and raw data, runs it, and returns the newly stored point or null.
 */
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        /// <summary>
        /// Handles a position update and checks the position against the avoidance zones
        /// </summary>
        private void ProcessPositionUpdate(IPosition e, IPosition g, NLLocation i)
        {
            // Each of these log sections is opened by a different case of the avoidance-zone
            // switch in the finally block: case 1 uses nTaskSection, case 3 uses aNTaskSection,
            // case 2 uses nTaskSectionEnd.
            IGCTaskSection aNTaskSection = null;
            IGCTaskSection nTaskSection  = null;
            IGCTaskSection nTaskSectionEnd  = null;

            // If we are not measuring a point totally exit.
            //
            if (!ShouldHandleGpsUpdate)
                return;

            // Temporary map objects are removed here and repainted by RedrawTemporaryObjects in
            // the finally block, which runs on every exit from the try, including the early
            // returns.
            RemoveTempObjects();
            try
            {
                // Runs before any validity check, so it is called even when the position is null
                // or the location is invalid.
                HandleGpsRecovery();

                // If we don't have good GPS, then simply do the normal update
                //
                if (e == null || !i.IsValid())
                {
                    // Returning here still runs the finally block, so the tilt refresh and
                    // temporary redraw always happen; the zone check in it is skipped only when
                    // the location is invalid.
                    PositionUpdated(e, g, i);
                    AfterPositionUpdated(e, g, i);
                    return;
                }

                // Ensure that we have GPS capability and it is working well... otherwise say the elevation is not good
                GpsDeviceData gpsDeviceData = (GpsDeviceData)e.GetDeviceData(DeviceDataType.GPS);
                // Without valid GPS device data the fix is passed on as is, and m_bBadElevation
                // keeps whatever value it had from an earlier update.
                if (gpsDeviceData == null || !gpsDeviceData.GPSData.m_bValidData)
                {
                    PositionUpdated(e, g, i);
                    AfterPositionUpdated(e, g, i);
                    return;
                }

                // Elevation is checked only for 3D locations while a receiver is connected; in
                // every other case the bad-elevation flag is cleared.
                if (GPSInterface.TheReceivers.IsReceiverConnected() && i.Is3d())
                {
                    double dCurrentElevation = i.z;

                    // The first checked elevation has nothing to compare against, so it becomes
                    // the reference and is treated as good.
                    if (m_dLastGoodElevation == NLConstants.MissingValue)
                    {
                        m_dLastGoodElevation = dCurrentElevation;
                        m_bBadElevation = false;
                    }
                    else
                    {
                        uint uiCurTickCount = NLHelpers.SafeGetTickCount();

                        // A jump of more than 2.0 within 1000 ms of the previous reading is
                        // flagged. Example: reference 100.0, reading 102.5 arriving 400 ms later
                        // is bad and the reference stays 100.0. The same reading arriving 1200 ms
                        // later is accepted and becomes the new reference.
                        if ((uiCurTickCount - lastElevationTick) < 1000 && Math.Abs(m_dLastGoodElevation - dCurrentElevation) > 2.0f)
                            m_bBadElevation = true;
                        else
                        {
                            m_bBadElevation = false;
                            m_dLastGoodElevation = dCurrentElevation;
                        }

                        // Updated on every check, good or bad, so the 1000 ms window runs from the
                        // previous reading, not from the last good one.
                        lastElevationTick = uiCurTickCount;
                    }
                }
                else
                {
                    m_bBadElevation = false;
                }

                // If everything checks out, then call the desired update
                PositionUpdated(e, g, i);
                AfterPositionUpdated(e, g, i);
            }
            finally
            {
                //
                // When this closes, check to see if we are in/out of an Avoidance Zone and act accordingly
                //
                IGCMap pMap;

                // The map follows the current view. The zone logic below needs the plan map, so in
                // cross-section view only the suspend reset, the redraw and the tilt refresh
                // apply.
                if (IsInXSView)
                    pMap = MapManager.GetXSectionMap();
                else
                    pMap = MapManager.GetPlanMap();

                // A suspension is consumed here. The state is set back to -1 so the next detection
                // pass queries the map again, and the suspension is lifted at once.
                if (pMap != null && pMap.SuspendAvoidanceZone == true)
                    {
                        avoidanceZoneState        = -1;
                        pMap.SuspendAvoidanceZone = false;
                    }

                if (i.IsValid() && pMap == MapManager.GetPlanMap())
                {
                    // Zones are checked only while the map is active and the instruments are not
                    // in IsInDRMode.
                    if (pMap.Active && !pMap.SuspendAvoidanceZone && !InstrumentsInterface.TheInstruments.IsInDRMode)
                    {
                        uint    dwTickCount = 0;
                        dwTickCount = NLHelpers.SafeGetTickCount();

                        // defaultLocation holds the location where zones were last evaluated; the
                        // first valid fix seeds it.
                        if (defaultLocation == NLLocation.GetInvalidLoc())
                            defaultLocation = i;

                        //// Only query every 1 second due to performance issues on slate...
                        if (handleGpsUpdates)
                        {
                            // When handleGpsUpdates has been set, this pass skips detection once
                            // and clears the flag.
                            handleGpsUpdates = false;
                        }
                        else if (((dwTickCount - lastDetectionTick) > 1000) || (i.Inverse(defaultLocation) > 0.015))
                        {
                            handleGpsUpdates = false;
                            // The map is queried again only when the state is unknown or the fix
                            // has moved. A time-only trigger keeps the previous state and repeats
                            // that state's case below, such as the sound checks.
                            if ((avoidanceZoneState == -1) || (i.Inverse(defaultLocation) > 0.015))
                                avoidanceZoneState = pMap.GPSPositionUpdated(i);

                            defaultLocation = i;

                            // States from the map: -1 and 0 need no action, 1 is leaving, 3 is
                            // entering the warning area and 2 is inside the zone. flashState
                            // records the last state acted on, so each state's one-time actions
                            // run once per entry.
                            switch (avoidanceZoneState)
                            {
                                default:
                                case -1:
                                case 0: // ok do nothing
                                    break;

                                case 1: // leaving avoidance, this gets logged then reverted to previety
                                    {
                                        // Exit actions run only when the previous state was not
                                        // already 1.
                                        if (flashState != 1)
                                        {
                                            pMap.EnableAvoidanceFlash = false;
                                            pMap.EnableFlashZone      = false;
                                            // Only an exit from state 3 releases the dialog and
                                            // logs the exit location.
                                            if (flashState == 3)
                                            {
                                                IGCForm pForm = m_UIFactory.GetActiveForm();
                                                // BeginInvoke queues the dialog call on the active
                                                // form's thread instead of calling it directly from
                                                // this handler.
                                                pForm.BeginInvoke(new Action(ReleaseAvoidanceZoneBox));
                                                nTaskSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.Open | LoggerFlags.Continue);
                                                nTaskSection.AddNEZ(i);
                                                nTaskSection.Save();
                                            }
                                            // Flashing is turned off and the map repainted when
                                            // leaving either of the flashing states.
                                            if (flashState == 3 || flashState == 2)
                                            {
                                                pMap.DrawFlashZone(false);
                                                pMap.Redraw();
                                            }
                                            flashState = 1;
                                        }
                                    }
                                    break;
                                case 3:// -- within perhiety to inside violateion
                                    {
                                        // The warning sound is checked on every detection pass and
                                        // is started again unless it is already looping.
                                        if (!m_application.SoundManager.IsLooping(SoundType.FlashZoneEnterPrehiety))
                                            m_application.SoundManager.PlayAsyncSound(SoundType.FlashZoneEnterPrehiety);

                                        // Already in state 3, only the sound check repeats. break
                                        // leaves the switch, and lastDetectionTick is still
                                        // updated below.
                                        if (flashState == 3)
                                            break;

                                        // Coming from state 2, the map is repainted before the
                                        // warning flash starts.
                                        if (flashState == 2)
                                            pMap.Redraw();

                                        pMap.EnableFlashZone = true;
                                        pMap.EnableAvoidanceFlash = true;

                                        // The breach entry records the location and, when valid
                                        // GPS data is present, the solution type.
                                        aNTaskSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_AvoidanceZoneBreached, LoggerFlags.Open | LoggerFlags.Continue);
                                        aNTaskSection.AddNEZ(i);

                                        // e can be null here, because the finally block also runs
                                        // after the early return for a null position.
                                        GpsDeviceData gpsDeviceData = (e != null) ? (GpsDeviceData)e.GetDeviceData(DeviceDataType.GPS) : null;
                                        if (gpsDeviceData != null && gpsDeviceData.GPSData.m_bValidData)
                                            aNTaskSection.AddText(SCS900Strings.Lbl_PrecisionType,gpsRawData.GetSolutionType(gpsDeviceData.GPSData.SolutionType));

                                        aNTaskSection.Save();

                                        IGCForm pForm = m_UIFactory.GetActiveForm();
                                        pForm.BeginInvoke(new Action(ShowAvoidanceZoneBox));

                                        // flashState is set before the flash is drawn, so later
                                        // passes in state 3 stop at the check above.
                                        flashState = 3;
                                        pMap.DrawFlashZone(true);
                                    }
                                    break;

                                case 2: // inside violation... player alarm
                                    {
                                            // The violation sound repeats on each pass unless it
                                            // is already looping, as in state 3.
                                            if (!m_application.SoundManager.IsLooping(SoundType.FlashZoneViolation))
                                                m_application.SoundManager.PlayAsyncSound(SoundType.FlashZoneViolation);

                                            if (flashState == 2)
                                                break;

                                            // Moving straight from state 3 to state 2 dismisses
                                            // the dialog, repaints the map and logs an exit entry
                                            // with the same text used in case 1.
                                            if (flashState == 3)
                                            {
                                                IGCForm pForm = m_UIFactory.GetActiveForm();
                                                pForm.BeginInvoke(new Action(DismissAvoidanceZoneBox));
                                                pMap.Redraw();
                                            }

                                            pMap.EnableFlashZone = true;
                                            pMap.EnableAvoidanceFlash = true;

                                            if (flashState == 3)
                                            {
                                                nTaskSectionEnd = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_AvoidanceZoneExited, LoggerFlags.Open | LoggerFlags.Continue);
                                                nTaskSectionEnd.AddNEZ(i);
                                                nTaskSectionEnd.Save();
                                            }

                                            flashState = 2;
                                            pMap.DrawFlashZone(true);
                                    }
                                    break;
                            }
                            // The detection time is updated only when detection ran, so a skipped
                            // pass does not delay the next timed check.
                            lastDetectionTick = dwTickCount;
                        }
                    }
                }

                // Runs on every pass, repainting the temporary objects removed before the try.
                pMap.RedrawTemporaryObjects(Rectangle.Empty, true);

                // The tilt callback is released and the bubble refreshed whenever viewState does
                // not match the map being shown.
                if (IsInXSView)
                {
                    if (viewState != MeasureViewMode.Plan)
                    {
                        ReleaseTiltCallback();
                        RefreshTiltBubble();
                    }
                }
                else
                {
                    if (viewState != MeasureViewMode.Horizontal)
                    {
                        ReleaseTiltCallback();
                        RefreshTiltBubble();
                    }
                }


            }

        }
        #region  Functions

        /// <summary>
        /// The default overload measures a SUB_POINT with no offset data and no repeat of the last
        /// location allowed.
        /// </summary>
        protected virtual IGCPoint MeasurePoint(bool showUI, NLLocation shotLocation, IDeviceData rawPosData, IGCPoint refPoint, bool bAdvanceToNext)
        {
            return MeasurePoint(showUI, jobPointSubType.SUB_POINT, shotLocation, rawPosData, refPoint, bAdvanceToNext, false);
        }

        /// <summary>
        /// Hook for derived features. Its result is passed to the add-point workflow as
        /// Point_Name_Suffix and is empty by default.
        /// </summary>
        protected virtual string GetPointNameSuffix()
        {
            return "";
        }

        /// <summary>
        /// Selects which offset arguments MeasurePoint reads: the line offset values when true, the
        /// point offset values otherwise.
        /// </summary>
        protected virtual bool IsMeasuringLine()
        {
            return false;
        }

        /// <summary>
        /// Returns false by default; derived classes can override it.
        /// </summary>
        protected virtual bool IsStakeout()
        {
            return false;
        }

        protected virtual string GetDefautlStakeoutPointName()
        {
            return "";
        }

        /// <summary>
        /// Every overload in this chain passes false for bAllowSameLocAsLastPoint, so only direct
        /// callers of the last overload can store a repeat location.
        /// </summary>
        protected IGCPoint MeasurePoint(bool showUI, jobPointSubType subType, NLLocation shotLocation, IDeviceData rawPosData, IGCPoint refPoint, bool bAdvanceToNext, bool bHasOffsetData = false)
        {
            return MeasurePoint(showUI, subType, shotLocation, rawPosData, PointNameTypes.Normal, refPoint, bAdvanceToNext, false, bHasOffsetData, false);
        }

        protected IGCPoint MeasurePoint(bool showUI, jobPointSubType subType, NLLocation shotLocation, IDeviceData rawPosData, PointNameTypes pointNameType, IGCPoint refPoint, bool bAdvanceToNext, bool bHasOffsetData = false)
        {
            return MeasurePoint(showUI, subType, shotLocation, rawPosData, pointNameType, refPoint, bAdvanceToNext, false, bHasOffsetData, false);
        }

        protected IGCPoint MeasurePoint(bool showUI, jobPointSubType subType, NLLocation shotLocation, IDeviceData rawPosData, PointNameTypes pointNameType, IGCPoint refPoint, bool bAdvanceToNext, bool bHasOffsetData, bool bIsChangingPoint)
        {
            return MeasurePoint(showUI, subType, shotLocation, rawPosData, pointNameType, refPoint, bAdvanceToNext, false, bHasOffsetData, bIsChangingPoint);
        }

        /// <summary>
        /// Returns null when the input is invalid, the job cannot be opened, the shot repeats the
        /// last location, or no new point was stored. Otherwise it returns the newly stored point.
        /// </summary>
        protected IGCPoint MeasurePoint(bool showUI, jobPointSubType subType, NLLocation shotLocation, 
            IDeviceData rawPosData, PointNameTypes pointNameType, IGCPoint refPoint, bool bAdvanceToNext, 
            bool bAllowSameLocAsLastPoint, bool bHasOffsetData, bool bIsChangingPoint)
        {
            if (shotLocation==null || !shotLocation.IsValid() || rawPosData == null)
                return null;

            if (!EnsureJobOpen())
                return null;

            // The last stored point is read before storing, so the end of the method can tell
            // whether a new point was added.
            IGCPoint prevShot = SCS900ShapeObjectDB.Instance.GetLastStoredJobPoint();

            // If it is a repeat shot, just ignore it.
            // We now have the capability of storing the same point twice. 
            if ((!UIFactory.Application.IsOptionInstalled(OptionConstants.MT_ADVANCED_OPTIONS_FEAT_NAME)) && (prevShot != null))
            {
                NLLocation nlPrevShotLoc = prevShot.Location;
                if((shotLocation.IsEqual(nlPrevShotLoc)) && (!bAllowSameLocAsLastPoint))
                {
                    return null;
                }
            }

            // Only play the shot sound 
            // the workflow handles the sound playing when the answer is accepted,
            // the workflow currently doesn't do it in continuous mode...  
            // so we do it here
            if ( (m_measureMode != MEASUREMODE.Continuous) && (m_measureMode != MEASUREMODE.StakeoutPoint))
            {
                if ((OffsetPointWorkflowArgs.RecordPoint.BoolValue == false)
                    && (refPoint != null))
                {
                    m_application.SoundManager.PlayAsyncSound(SoundType.Take_Shot);
                }
                else
                {
                    m_application.SoundManager.PlayAsyncSound(SoundType.Take_Shot);
                }

            }

            // Arguments are set in order; a second Point_Location set further down replaces the
            // first.
            IWorkflow pWorkFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_ADD_POINT_TO_DB);

            // set the point location
            pWorkFlow.Args.SetData(BaseWorkflowArgs.Point_Location, shotLocation);

            // set the point name
            pWorkFlow.Args.SetData(BaseWorkflowArgs.Point_Name_Suffix, GetPointNameSuffix());


            // set the utility locator attributes
            if (ShouldHandleRadioDetection)
            {
                // The advantage of passing the argument here like this instead of using the Args.RemapData is that the setup workflow
                // has already run
                if (UtilityLocatorSetupArgs.ApplyDepth.BoolValue)
                {
                    // Depth is subtracted from elevation. Example: z 100.00 with dDepth 1.25
                    // stores the point at 98.75 instead of the shot location.
                    NLLocation nlLocationWithDepth = new NLLocation(shotLocation.x,shotLocation.y,shotLocation.z-m_utilityLocatorData.dDepth);
                    pWorkFlow.Args.SetData(BaseWorkflowArgs.Point_Location, nlLocationWithDepth);
                }
            }
            pWorkFlow.Args.SetData(PointWorkflowArgs.Raw_Position, rawPosData);


            //
            // The magic part
            //    Earlier version of the code did all the name calculation/creation of all
            //    characters.  This version of the code is different.   We now allow users
            //    to create the names themselves, so we let the data creation mechanism itself
            //    do the name creation for us.
            pWorkFlow.Args.SetData(PointWorkflowArgs.Point_Sub_Type, subType);
            pWorkFlow.Args.SetData(PointWorkflowArgs.Point_Name_Type, pointNameType);
            // Offset info is built when the reference point has a name or the caller says offset
            // data exists; otherwise the argument is set to null.
            if (refPoint != null && (!string.IsNullOrEmpty(refPoint.Name) || bHasOffsetData))
            {
                JOB_OFFSET_INFO jobOffsetInfo = new JOB_OFFSET_INFO();
                if (IsMeasuringLine())
                {
                    jobOffsetInfo.dHOffset = OffsetLineWorkflowArgs.HOffset.DoubleValue;
                    jobOffsetInfo.dVOffset = OffsetLineWorkflowArgs.VOffset.DoubleValue;

                    // Northing is taken from y and easting from x of the reference location.
                    jobOffsetInfo.dSourceNorthing = refPoint.Location.y;
                    jobOffsetInfo.dSourceEasting = refPoint.Location.x;

                    jobOffsetInfo.dSourceElevation = refPoint.Location.z; // also used to transform the grid VH offset.

                    jobOffsetInfo.eOffsetDir = jobOffsetDir.NONE;
                    // Line direction 0 maps to STATION_DOWN and 1 to STATION_ERR; any other value
                    // leaves NONE.
                    switch (OffsetLineWorkflowArgs.OffsetDirection.IntValue)
                    {
                        case 0:
                            jobOffsetInfo.eOffsetDir = jobOffsetDir.STATION_DOWN;
                            break;

                        case 1:
                            jobOffsetInfo.eOffsetDir = jobOffsetDir.STATION_ERR;
                            break;
                    }
                }
                else
                {
                    jobOffsetInfo.dHOffset = OffsetPointWorkflowArgs.HOffset.DoubleValue;
                    jobOffsetInfo.eOffsetDir = jobOffsetDir.NONE;
                    // Point direction 0 to 3 maps to STATION_ON, STATION_UP, STATION_DOWN and
                    // STATION_ERR; any other value leaves NONE.
                    switch (OffsetPointWorkflowArgs.OffsetDirection.IntValue)
                    {
                        case 0:
                            jobOffsetInfo.eOffsetDir = jobOffsetDir.STATION_ON;
                            break;

                        case 1:
                            jobOffsetInfo.eOffsetDir = jobOffsetDir.STATION_UP;
                            break;
                        case 2:
                            jobOffsetInfo.eOffsetDir = jobOffsetDir.STATION_DOWN;
                            break;
                        case 3:
                            jobOffsetInfo.eOffsetDir = jobOffsetDir.STATION_ERR;
                            break;
                    }
                    jobOffsetInfo.dSourceNorthing = refPoint.Location.y;
                    jobOffsetInfo.dSourceEasting = refPoint.Location.x;

                    jobOffsetInfo.dSourceElevation = refPoint.Location.z;
                    jobOffsetInfo.dVOffset = OffsetPointWorkflowArgs.VOffset.DoubleValue;


                }

                pWorkFlow.Args.SetData(PointWorkflowArgs.Point_Offset_Info, jobOffsetInfo);
            }
            else
            {
                pWorkFlow.Args.SetData(PointWorkflowArgs.Point_Offset_Info, null);
            }

            bool removeShotWorkflow = false;

            // Continuous auto-measure without UI calls AddPointToDB directly, and lastPointName
            // and lastLinePointName are updated by reference. If the workflow is not an
            // AddPointToDBWorkflow, nothing is stored and removeShotWorkflow stays false.
            if ((IsContinuousMode(m_measureMode)) && (autoMeasureEnabled) && (!showUI))
            {
                AddPointToDBWorkflow aPntWorkflow = pWorkFlow as AddPointToDBWorkflow;
                if (aPntWorkflow != null)
                {
                    // Give it the ability to tweak itself
                    aPntWorkflow.Args.SetData(BaseWorkflowArgs.Feature_Data, this);

                    removeShotWorkflow = aPntWorkflow.AddPointToDB(ref lastPointName, ref lastLinePointName);

                    aPntWorkflow.Args.SetData(BaseWorkflowArgs.Feature_Data, null);
                }
            }
            else
            {
                // The workflow always runs with HideUI set here, even when showUI is true.
                pWorkFlow.Args.HideUI = true;
                removeShotWorkflow = ExecuteWorkflow(pWorkFlow);
            }

            // When the workflow reports true, the stored point is either registered as a changing
            // point or drawn on the map.
            if (removeShotWorkflow == true)
            {
                IGCPoint lastShot = JobDatabase.GetLastStoredJobPoint();
                if (bIsChangingPoint)
                {
                    SCS900ShapeObjectDB.Instance.AddChangingPoint(lastShot);
                }
                else
                    DrawNewPoint(JobDatabase.GetLastStoredJobPoint());

            }

            // Interface references compare by identity here. If the last stored point is still
            // prevShot, nothing new was stored and null is returned.
            IGCPoint currentShot = SCS900ShapeObjectDB.Instance.GetLastStoredJobPoint();
            if (currentShot == prevShot)
                return null;

            // In radio-detection jobs the new point also gets the current utility-locator data as
            // an attribute.
            if (ShouldHandleRadioDetection) // save the point's attributes when doing a radio detection job
                StoreUtiliyLocatorDataAttributes(currentShot);

            return currentShot;
        }

        /// <summary>
        /// Builds an attribute map for the point, sets the UtilityLocatorData entry from
        /// m_utilityLocatorData, and writes the map back to the point.
        /// </summary>
        protected void StoreUtiliyLocatorDataAttributes(IGCPoint point)
        {
            IShapeAttributeMap attributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);

            attributeMap[PointAttributes.UtilityLocatorData] = m_utilityLocatorData;

            SCS900ShapeObjectDB.Instance.SetAttributeValues(point, attributeMap);
        }

        #endregion
    }
}
