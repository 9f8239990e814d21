/*
 * Handles how a measuring feature reacts to new position fixes and to taps on its status bar
 * items. PositionUpdated takes each fix and converts it to cross-section coordinates when that
 * view is active. It then passes the fix to the drawing helper and to both maps, and it hides the
 * view switch button when the fix has no 3D data, queuing a switch on the UI thread if the
 * cross-section view is showing. SwitchView refuses to leave the plan map without a valid current
 * location, then rewires tap-and-hold and the tilt display around the base switch.
 * ShouldDoAutoMeasure decides on automatic recording by distance, elevation change or elapsed
 * time, keeping the last recorded location and tick count between calls.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Utilities;
using Utilities;
using Brimeto.SCS900.Driver.Instrument;
using System.Windows.Forms;
using Brimeto.SCS900.Driver.GPS;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Base for measure features
    /// </summary>
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        #region Switch View
         
        /// <summary>
        /// Switch between plan and XS view
        /// </summary>
        /// <returns>True for success, false otherwise</returns>
        protected override bool SwitchView()
        {
            // The location guard below runs only when a map frame exists; with no frame the base
            // switch is attempted directly.
            if (CurrentMapFrame() != null)
            {
                // Leaving the plan map needs a valid current location on the plan map; without one
                // this returns false before any callback or handler is touched, so the view is
                // left as it is.
                if (SupportsSwitchView && CurrentMapFrame().Map == MapManager.GetPlanMap() &&
                    (MapManager.GetPlanMap().GetCurrentLocation() == null ||
                    !MapManager.GetPlanMap().GetCurrentLocation().IsValid()))
                {
                    return false;
                }
            }

            // The tilt callback is released before the base switch and the tilt bubble is
            // refreshed only after a successful switch.
            ReleaseTiltCallback();

            bool ret = base.SwitchView();
            if (ret == true && CurrentMapFrame() != null)
            {
                // Temporary objects are redrawn with a null location once the new frame is active.
                UpdateTempObjects(null);
            }

            // This runs whether or not the switch succeeded, so the shown location stays current
            // either way.
            UpdateCurrentLocation();
            if (ret == true)
            {
                // Tap-and-hold is only wired up on the plan map; any other map gets the handler
                // cleared so a stale plan handler cannot fire in the cross-section view.
                if (CurrentMapFrame().Map == MapManager.GetPlanMap())
                {
                    CurrentMapFrame().tapAndHoldActionHandler = OnTapAndHold;
                }
                else
                {
                    CurrentMapFrame().tapAndHoldActionHandler = null;
                }

                RefreshTiltBubble();
            }

            return ret;
        }

        /// <summary>
        /// Switches the view from the UI thread
        /// </summary>
        /// <param name="sender">Usable object</param>
        /// <param name="e">Event args</param>
        protected void AsyncSwitchView(object sender, EventArgs e)
        {
            // Has an event handler signature so PositionUpdated can queue it with BeginInvoke; the
            // success result of SwitchView is discarded here.
            SwitchView();
        }

        #endregion

        /// <summary>
        /// Draw things like the local grid points on the map
        /// </summary>
        /// <param name="loc">The current location</param>
        protected virtual void AddTempObjects(NLLocation loc)
        {
        }

        /// <summary>
        /// Gets called after the color and visibility properties
        /// are updated
        /// </summary>
        /// <param name="data">The new position</param>
        /// <param name="lastData">The previous position</param>
        /// <param name="newLoc">The new position</param>
        protected virtual void AfterPositionUpdated(IPosition data,
            IPosition lastData, NLLocation newLoc)
        {
        }


        /// <summary>
        /// Gets called when the position of the machine is updated
        /// </summary>
        /// <param name="data">The new position</param>
        /// <param name="lastData">The previous position</param>
        /// <param name="newLoc">The new location</param>
        public virtual void PositionUpdated(IPosition data,
            IPosition lastData, NLLocation newLoc)
        {
            // Stays null unless the position carries GPS position device data, which also keeps
            // speed and the accuracy check below switched off.
            GpsDeviceData gps = null;
            NLLocation loc = newLoc;

            //reconvert?
            if (IsInXSView)
            {
                // From here on loc holds the cross-section coordinate while newLoc keeps the plan
                // coordinate, which the plan map still receives further down.
                loc = ConvertPlanCoordsToCurrentXS(loc);
            }

            // A null loc means there is no location or the conversion failed; the switch button is
            // hidden and no drawing, map or message updates happen for this fix.
            if (loc == null)
            {
                if (SupportsSwitchView)
                {
                    m_mainForm.ShowSwitchViewButton = false;
                }
                return;
            }

            //update the flags
            if (UIFactory.BlinkActivePlusFreezingModeOn != m_StoppedTracking)
            {
                UIFactory.BlinkActivePlusFreezingModeOn = m_StoppedTracking;
            }

            // While freezing mode is on, the Now flag flips on every fix, giving true, false, true
            // over three successive updates, which drives the blinking.
            if (UIFactory.BlinkActivePlusFreezingModeOn)
            {
                UIFactory.BlinkActivePlusFreezingModeNow =
                    !UIFactory.BlinkActivePlusFreezingModeNow;
            }

            //set the location, then the mode.
            drawOperations.CurrentLocation = loc;
            drawOperations.MeasureMode = m_measureMode;

            //get the gps data
            if (data != null && (data.GetDeviceData(DeviceDataType.TYPE_GPSPOSITION) != null))
            {
                gps = (GpsDeviceData)data.GetDeviceData(DeviceDataType.TYPE_GPSPOSITION);
            }

            //for a TS, show the GPS symbol if we are NOT connected
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument == true)
            {
                drawOperations.GpsMode = false;
            }
            else
            {
                drawOperations.GpsMode = true;
            }

            // Speed keeps the missing-value marker when no GPS data came with the fix.
            double speed = NLConstants.MissingValue;
            if (gps != null)
            {
                //handle speed
                speed = gps.GPSData.m_dSpeed;
            }

            //handle position
            if (IsInXSView)
            {
                // The cross-section map gets the converted location, while the plan map below
                // always gets the unconverted newLoc.
                MapManager.GetXSectionMap().SetCurrentLocation(loc, speed);
            }
            
            MapManager.GetPlanMap().SetCurrentLocation(newLoc, speed);

            UpdateCurrentLocation();

            //set view switch?

            if (SupportsSwitchView == true &&
                ((newLoc == null) || (newLoc.Is3d() == false)))
            {
                m_mainForm.ShowSwitchViewButton = false;
                if (IsInXSView)
                {
                    // The switch back is queued through BeginInvoke rather than done in the middle
                    // of this update.
                    m_mainForm.BeginInvoke(new System.EventHandler(this.AsyncSwitchView));
                }
            }

            // The floating message box is closed once a GPS fix falls within accuracy limits for
            // its horizontal and vertical RMS; clearing the field afterwards prevents a second
            // EndAndDispose on later fixes.
            if (gps != null && floatingMessageBox != null &&
                ConnectGPSArgs.IsGpsPositionOutOfAccuracy(GPSInterface.TheReceivers.IsUsingNmea(),
                    gps.GPSData.m_dHRms, gps.GPSData.m_dVRms) == false)
            {
                floatingMessageBox.EndAndDispose();
                floatingMessageBox = null;
            }
        }

        /// <summary>
        /// Give a subclass a chance to continue auto recording
        /// </summary>
        /// <param name="data">The current position</param>
        /// <param name="newLoc">The new Location</param>
        /// <returns>True to continue recording</returns>
        protected virtual bool ShouldDoAutoMeasure(IPosition data,
            NLLocation newLoc)
        {
            // autoMeasureRunning is set before the distance and time checks and cleared in the
            // finally block, so a nested call made while the checks run returns false.
            if (autoMeasureEnabled == false || autoMeasureRunning == true)
            {
                return false;
            }

            // An invalid new location never triggers a recording and leaves the stored location
            // and tick count unchanged.
            if (newLoc.IsValid() == false)
            {
                return false;
            }

            autoMeasureRunning = true;

            try
            {
                //if the last LOC is null or invalid,save it.
                if (lastAutoMeasureLocation != null && lastAutoMeasureLocation.IsValid() == true)
                {
                    // Mode 0 is distance-based and any other value is time-based; the Time setting
                    // is in seconds, so a value of 10 needs 10000 ticks since creationTickCount.
                    int mode = MovingMeasurementSettingArgs.RecordIntervalMode.IntValue;

                    if (mode == 0)
                    {
                        //distance based recording
                        double dVert;
                        lastAutoMeasureLocation.VerticalDistance(newLoc, out dVert);

                        double dTotal3d = lastAutoMeasureLocation.Inverse(newLoc);

                        //handle the density
                        double dDistanceAmount = MovingMeasurementSettingArgs.Density.DoubleValue;
                        // A missing density or elevation threshold blocks distance-based recording
                        // entirely.
                        if (dDistanceAmount == NLConstants.MissingValue)
                        {
                            return false;
                        }

                        double dElevDiff = MovingMeasurementSettingArgs.ElevationChange.DoubleValue;
                        if (dElevDiff == NLConstants.MissingValue)
                        {
                            return false;
                        }

                        // A recording is due when either the 3D distance reaches Density or the
                        // vertical change reaches ElevationChange. With Density 5 and
                        // ElevationChange 0.5, a move of 3 with 0.2 vertical returns false, while
                        // 3 with 0.6 vertical records.
                        if (dTotal3d < dDistanceAmount && Math.Abs(dVert) < dElevDiff)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        //time based recording
                        if ((NLHelpers.SafeGetTickCount() - creationTickCount) <
                            MovingMeasurementSettingArgs.Time.IntValue * 1000)
                        {
                            return false;
                        }
                    }
                }

                //update the last auto time
                lastAutoMeasureLocation = newLoc;
                // Location and tick count reset only when a recording is approved, so the next
                // distance and time are measured from the last recorded point.
                creationTickCount = NLHelpers.SafeGetTickCount();
            }
            finally
            {
                // Runs on every early return as well, so the guard flag never stays set.
                autoMeasureRunning = false;
            }

            return true;
        }

        

        /// <summary>
        /// GPS Status item clicked
        /// </summary>
        /// <param name="itemNo">Status bar item clicked</param>
        protected override void GPSStatusItemClicked(int itemNo)
        {
            // While the stockpile scan timer exists, status item clicks are ignored.
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            // Items 0 and 1 open the GNSS settings workflow, and any other item number leads to
            // the workflow for the current correction type.
            if (itemNo == 0 || itemNo == 1)
            {
                IWorkflow gpsWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_CONFIGURE_GNSS_SETTINGS);
                ExecuteWorkflow(gpsWorkflow);
                return;
            }

            // The flag is true only for the duration of the correction-specific handling below and
            // is set back to false at the end.
            isBaseCheckEnabled = true;

            GPSCorrectionTypes mode = GPSInterface.TheReceivers.CurrentCorrectionType;
            switch (mode)
            {
                case GPSCorrectionTypes.CORRECTION_NONE:
                case GPSCorrectionTypes.CORRECTION_RAWDATA_LOCAL:
                case GPSCorrectionTypes.CORRECTION_RAWDATA_RADIO:
                case GPSCorrectionTypes.CORRECTION_NMEA:
                case GPSCorrectionTypes.CORRECTION_UNKNOWN:
                    {
                        // The lost-radio message is shown first, and the standalone configuration
                        // workflow still runs afterwards.
                        if (GPSInterface.TheReceivers.IsRadioConnectionInError() == true)
                        {
                            UIFactory.ShowErrorMessage(SCS900Strings.Err_LostRadio);
                        }

                        IWorkflow workflow =
                            WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_STANDALONE_GPSCONFIG);
                        ExecuteWorkflow(workflow);
                    }
                    break;
                case GPSCorrectionTypes.CORRECTION_VBS_RTK:
                case GPSCorrectionTypes.CORRECTION_RTN:
                    {
                        IWorkflow workflow =
                            WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_STANDALONE_VBS);
                        ExecuteWorkflow(workflow);
                    }
                    break;

                case GPSCorrectionTypes.CORRECTION_RTX_VRS:
                    {
                        IWorkflow workflow =
                            WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_STANDALONE_VRS);
                        ExecuteWorkflow(workflow);
                    }
                    break;
                case GPSCorrectionTypes.CORRECTION_RTX_SUB:
                    {
                        IWorkflow workflow =
                            WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_STANDALONE_SUBMETER);
                        ExecuteWorkflow(workflow);
                    }
                    break;

                case GPSCorrectionTypes.CORRECTION_RTX_TERRASTAR:
                    {
                        IWorkflow workflow =
                            WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_STANDALONE_RTXDONGLE);
                        ExecuteWorkflow(workflow);
                    }
                    break;

                // RTX land correction opens no workflow and only warns when the receiver reports a
                // wet area; unlisted correction types do nothing.
                case GPSCorrectionTypes.CORRECTION_RTX_LAND:
                    if (GPSInterface.TheReceivers.IsRtxInWetArea() == true)
                    {
                        UIFactory.ShowErrorMessage(SCS900Strings.Err_RTX_LandUseOnly);
                    }
                    break;

                default:
                    break;
            }

            isBaseCheckEnabled = false;

        }

        /// <summary>
        /// TS Status item clicked
        /// </summary>
        /// <param name="iItemNo">Status item clicked</param>
        protected override void TSStatusItemClicked(int iItemNo)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            // With a lost connection only an error message is shown, worded for remote or direct
            // mode, and no workflow starts.
            bool lostCon = InstrumentsInterface.TheInstruments.IsConnectionLost();
            if (lostCon == true)
            {
                bool bRemoteCon = InstrumentsInterface.TheInstruments.IsInRemoteMode();
                if (bRemoteCon == false)
                {
                    m_UIFactory.ShowErrorMessage(SCS900Strings.Err_LostConnectionWithInstrument);
                }
                else
                {
                    m_UIFactory.ShowErrorMessage(SCS900Strings.Err_LostConnectionRemote);
                }
                
                return;
            }

            // The EDM is put into reflectorless mode for the parameters workflow and set to prism
            // afterwards, regardless of the mode it had before.
            InstrumentsInterface.TheInstruments.SetEdmMode(InstrumentsInterface.EdmModes.EdmModeReflectorLess,
                true, false);
            IWorkflow workflow =
                WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_ADVANCED_MEASUREMENT_PARAMETERS);
            ExecuteWorkflow(workflow);
            InstrumentsInterface.TheInstruments.SetEdmMode(InstrumentsInterface.EdmModes.EdmModePrism,
                true, false);
        }

        /// <summary>
        /// display the mode menu
        /// </summary>
        public override void ModeStatusItemClicked(int iItemNo)
        {
            
            // Same stockpile scan guard as the other status items, so the mode menu is not shown
            // during a scan.
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            
            DisplayMeasureModeMenu();
        }
    }
}
