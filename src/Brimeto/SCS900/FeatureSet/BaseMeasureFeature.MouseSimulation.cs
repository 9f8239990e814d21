using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    // Basic Work flow class to be inherited by child code base for create points, streams etc...
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        /// <summary>
        /// Override the site Measurements Clicked base. Picks the measure mode from the selected
        /// feature code, or from the type of the last saved object.
        /// </summary>
        protected override void siteMeasurementsClicked(object sender, EventArgs e)
        {
            // While a stockpile scan timer is running, the mode is not switched, so the scan is
            // not interrupted.
            if (m_StockpileScanTimer != null)
                return;

            NLSmartString fxlCodeText = FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value;

            // Make sure selected feature code is not empty
            if (!fxlCodeText.IsEmpty())
            {
                FxlCode enteredCode;
                // A code that is not found in the feature code file falls through to the
                // last-saved-object rule below, the same as an empty selection.
                if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(fxlCodeText.ToString(), out enteredCode))
                {
                    // The settings are updated before the mode switch, so the new mode sees the
                    // chosen code type.
                    UpdateFxlCodeTypeInSettings(enteredCode);

                    // Point codes are measured; every other code type (lines, surfaces and so on)
                    // goes to stakeout.
                    if (enteredCode.IsPointFeatureCode())
                    {
                        SwitchMode(FEATURE_TYPE.MEASUREMENTS);
                    }
                    else
                    {
                        SwitchMode(FEATURE_TYPE.STAKEOUT);
                    }
                    // Returning here keeps the last saved object from overriding a mode chosen by
                    // a found code.
                    return;
                }
            }

            if (SaveObjectWorkflowArgs.LastObjectType.IsValid)
            {
                // Type 0 maps to measurement mode; any other value maps to stakeout.
                if (SaveObjectWorkflowArgs.LastObjectType.IntValue != 0)
                {
                    SwitchMode(FEATURE_TYPE.STAKEOUT);                            
                }
                else
                {
                    SwitchMode(FEATURE_TYPE.MEASUREMENTS);                            
                }
            }
            else
            {
                // With no valid last object and no usable code, measurement mode is the default.
                SwitchMode(FEATURE_TYPE.MEASUREMENTS);
            }
        }

        // Converts the given mouse position from view coordinates into plan coordinates,
        // based on the XsectionViewer.
        protected virtual NLLocation ConvertMouseXSCoordsToPlan(NLLocation loc)
        {
            // Check for invalid location.
            if ((loc == null) || (loc.IsValid() == false) || (m_currentRefStation == null))
            {
                return NLLocation.GetInvalidLoc();
            }

            // The mouse position coordinates are with respect to the default GPS location
            // on the XSection Viewer. That is, the Easting value is the station, and the 
            // Northing value is the offset.  So they need to be converted to model coordinates.
            if (GlobalData.HasReferenceRoad)
            {
                // Easting of the mouse point is treated as station and Northing as offset, at the
                // current reference station.
                return GlobalData.ReferenceAlignment.ConvertXSCoordsToPlan(m_currentRefStation.Station,
                                                                           loc);
            }
            // With no reference road this returns null, not an invalid location, so callers must
            // check both.
            return null;
        }

        // Converts the given view coordinates into plan coordinates,
        // based on the XsectionViewer.
        protected virtual NLLocation ConvertXSCoordsToPlan(NLLocation loc)
        {
            // Check for invalid location.
            if ((loc == null) || (loc.IsValid() == false) || (m_currentRefStation == null))
            {
                return NLLocation.GetInvalidLoc();
            }

            // The coordinates are with respect to the XSection Viewer. That is, the Easting
            // value is the station, and the Northing value is the offset.  So they need to be
            // converted to model coordinates.
            if (GlobalData.HasReferenceRoad)
            {
                return GlobalData.ReferenceAlignment.ConvertXSCoordsToPlan(m_currentRefStation.Station,
                                                                           loc);
            }
            // Null without a reference road, in contrast to the invalid location returned for bad
            // input.
            return null;
        }

        // Converts the given Plan coordinates into current cross-section view coordinates,
        // based on the XsectionViewer.
        protected virtual NLLocation ConvertPlanCoordsToCurrentXS(NLLocation planLoc)
        {
            // Make sure station is valid as this is the most important information needed for
            // this conversion.
            if (m_currentRefStation == null)
                return NLLocation.GetInvalidLoc();

            // planLoc is not validated here; a null or invalid location is passed straight to the
            // alignment.
            if (GlobalData.HasReferenceRoad)
            {
                return GlobalData.ReferenceAlignment.ConvertPlanCoordsToXS(m_currentRefStation.Station, planLoc);
            }
            // Null without a reference road, as in the reverse conversions.
            return null;
        }

        // Closes the floating message box when the mouse is outside of it.
        // Returns true if the mouse position should be processed further.
        protected bool HandleTargetLostMessageBox(MousePositionUpdateEventArgs MousePosArgs)
        {
            double msgBoxWidth = 0;
            double msgBoxHeight = 0;

            Point MsgBoxPosition;
            Point MousePosInCursorCoordinates;

            if (gpsLowPowerBox != null)
            {
                // A box the user already closed is dropped here, so it is not disposed a second
                // time below.
                if (gpsLowPowerBox.IsMessageBoxRemoved())
                {
                    gpsLowPowerBox = null;
                }
            }

            // With no box shown, every mouse position is processed.
            if (gpsLowPowerBox == null)
                return true;

            MsgBoxPosition = gpsLowPowerBox.MessageBoxLocation();
            gpsLowPowerBox.GetBoxSize(out msgBoxWidth, out msgBoxHeight);

            MousePosInCursorCoordinates = MousePosArgs.MousePoint;

            // Both bounds are strict, so a point exactly on an edge counts as outside and closes
            // the box.
            if ((MousePosInCursorCoordinates.X > MsgBoxPosition.X) && (MousePosInCursorCoordinates.X < MsgBoxPosition.X + msgBoxWidth))
            {
                MousePosInCursorCoordinates = MousePosArgs.MousePoint;

                // A click inside the box is passed on and leaves the box open.
                if ((MousePosInCursorCoordinates.Y > MsgBoxPosition.Y) && (MousePosInCursorCoordinates.Y < MsgBoxPosition.Y + msgBoxHeight))
                    return true;
            }

            // Any position outside the box closes and releases it, and that position is then
            // ignored.
            gpsLowPowerBox.EndAndDispose();
            gpsLowPowerBox = null;
            return false;
        }

        /// <summary>
        /// Updates the GPS to match the mouse position. The mouse position will be in either
        /// Plan view coordinates or XSection View coordinates. If in Plan View, its elevation
        /// is taken from the design surface. If the XSView is open, the position needs to be
        /// converted to Plan Coordinates before it is used any further.
        /// </summary>
        /// <param name="MousePosArgs"> The mouse position event argument.</param>
        protected virtual void HandleNewMousePosition(object send, MousePositionUpdateEventArgs MousePosArgs)
        {
            // A false result means the click only dismissed the lost-target box, so the mouse move
            // must not shift the simulated position.
            if (!HandleTargetLostMessageBox(MousePosArgs))
                return;

            // Fetch the mouse position and convert it to plan coordinates if needed.
            NLLocation newPos = MousePosArgs.MouseLocation;
            if (IsInXSView)
            {
                // Add the pole height to the converted elevation.
                double PoleHeight = GetCurrentPoleHeight();
                // ConvertMouseXSCoordsToPlan returns null when there is no reference road, and then
                // the position is not updated; an invalid location from it is still used as if it
                // were a real position.
                newPos = ConvertMouseXSCoordsToPlan(MousePosArgs.MouseLocation);
                if (newPos == null)
                    return;
                // Pole height is added after conversion, so the simulated antenna sits above the
                // cross-section point; for example, a converted elevation of 100.0 with a 2.0 pole
                // gives z = 102.0.
                newPos = new NLLocation(newPos.x, newPos.y, newPos.z + PoleHeight);
            }
            else
            {
                // The sentinel marks "no grade found"; if the surface call succeeds but leaves it
                // unchanged, the elevation becomes 0 rather than the huge sentinel value.
                double ground = -999e+25;
                if (SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(newPos, ref ground))
                    newPos = new NLLocation(newPos.x, newPos.y, ground == -999e+25 ? 0 : ground);
            }

            // Update the instrument position so that the instrument's reticule follows mouse pointer
            InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition(newPos);

            // Update the GPS position so that icon follows mouse pointer
            GPSInterface.TheReceivers.UpdateMouseClickedPosition(newPos);
        }

        /// <summary>
        /// While connected to the instrument, shows or updates the lost connection prompt,
        /// using the remote mode text when the instrument is in remote mode.
        /// </summary>
        private void UpdateInstrumentConnectionMessage()
        {
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                // Remote mode uses its own text; both branches share one box field, so switching
                // modes updates the text rather than opening a second box.
                if (InstrumentsInterface.TheInstruments.IsInRemoteMode())
                {
                    if (instrumentLowPowerBox != null)
                    {
                        // A box the user removed is replaced by a new one instead of having its
                        // text updated.
                        if (instrumentLowPowerBox.IsMessageBoxRemoved())
                        {
                            instrumentLowPowerBox = m_UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_LostConnectionRemote, true);
                        }
                        else
                        {
                            instrumentLowPowerBox.UpdateText(SCS900Strings.Err_LostConnectionRemote);
                        }
                    }
                    else
                    {
                        instrumentLowPowerBox = m_UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_LostConnectionRemote, true);
                    }
                }
                else
                {
                    if (instrumentLowPowerBox != null)
                    {
                        if (instrumentLowPowerBox.IsMessageBoxRemoved())
                        {
                            instrumentLowPowerBox = m_UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_LostConnectionWithInstrument, true);
                        }
                        else
                        {
                            instrumentLowPowerBox.UpdateText(SCS900Strings.Err_LostConnectionWithInstrument);

                        }
                    }
                    else
                    {
                        instrumentLowPowerBox = m_UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_LostConnectionWithInstrument, true);
                    }
                }
            }
        }

        /// <summary>
        /// While connected to the gps, shows or updates the prompt about lost communication
        /// with the GPS
        /// </summary>
        private void UpdateReceiverConnectionMessage()
        {
            // The prompt is only shown or refreshed while a receiver is reported connected;
            // otherwise the existing box is left as it is.
            if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                if (gpsConnectionBox != null)
                {
                    // A removed box is recreated; a live one only has its text refreshed, so at
                    // most one prompt exists.
                    if (gpsConnectionBox.IsMessageBoxRemoved())
                    {
                        gpsConnectionBox = UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_LostCommunicationMeasuring, true);
                    }
                    else
                    {
                        gpsConnectionBox.UpdateText(SCS900Strings.Err_LostCommunicationMeasuring);

                    }
                }
                else
                {
                    gpsConnectionBox = UIFactory.ShowFloatingMessageBox(SCS900Strings.Err_LostCommunicationMeasuring, true);
                }
            }
        }

        /// <summary>
        /// Handles the recovery of the fake GPS connection
        /// </summary>
        private void HandleGpsRecovery()
        {
            //Check to see if user is using fake gps
            if(GPSInterface.TheReceivers.IsFakeGPS)
            {
                // Recovery runs only when a lost-communication prompt has been created for the
                // simulated receiver.
                if (gpsConnectionBox != null)
                {
                    onGPSConnectionRecovered();
                }

            }
        }
    }

    // End BaseMeasureFeature
}
