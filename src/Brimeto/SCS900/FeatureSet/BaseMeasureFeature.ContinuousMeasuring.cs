/*
 * Drives the measuring screen's single-shot and continuous measuring, and draws a selected
 * polyline on the plan map. In single-shot mode, OnEnter can put the instrument in freezing mode
 * for one measurement and queue ResumeTrackingThread, which turns freezing mode off after a
 * timeout or when signalled through m_ThreadStopEvent. In continuous mode, StartContinousMeasuring
 * and StopContinousMeasuring toggle autoMeasureEnabled. While it runs, the last point names are
 * kept in fields and written back to SaveObjectWorkflowArgs only on stop. SetEnterKeyText swaps
 * the Enter key for a stop/measure button pair to match the current mode and state.
 */
using System;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Driver.Instrument;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using Brimeto.Notelib;


namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
    {
        #region Drawing functions
        /// <summary>
        /// Builds one temporary map object per segment, from point k-1 to point k, so n points give
        /// n-1 objects. Any segment type other than Line is cast to IGCArcSegment for its radius
        /// point and side. The temporary objects are redrawn once after the loop rather than after
        /// each add.
        /// </summary>
        protected virtual void AddSelectedLineToMap(IGCPolyline line, Color color)
        {
            // draw line segments

            for (int k = 0; k < line.PointCount; k++)
            {
                // Point 0 has no preceding point, so no segment ends at it.
                if (k == 0)
                    continue;

                SegmentType segType = line.GetSegment(k-1).Type;

                if (segType == SegmentType.Line)
                {
                    MapLine mapLine = new MapLine();
                    mapLine.Location1 = ((IGCReadonlyPolyline)line).GetPoint(k - 1).Location;
                    mapLine.Location2 = ((IGCReadonlyPolyline)line).GetPoint(k).Location;
                    mapLine.LineWidth = 3;
                    mapLine.Color = color;
                    mapLine.SelectFlag = true;
                    ((IGCMap)MapManager.GetPlanMap()).GetTemporaryDB().AddTempObject(mapLine);
                }
                else
                {
                    // draw circular arc
                    MapArc mapArc = new MapArc();
                    mapArc.Location1 = ((IGCReadonlyPolyline)line).GetPoint(k - 1).Location;
                    mapArc.Location2 = ((IGCReadonlyPolyline)line).GetPoint(k).Location;
                    mapArc.RadiusLocation = ((IGCArcSegment)line.GetSegment(k - 1)).RadiusPoint;
                    mapArc.Left = ((IGCArcSegment)line.GetSegment(k - 1)).Left;
                    mapArc.LineWidth = 3;
                    ((MapObject)mapArc).Color = color;
                    ((MapObject)mapArc).SelectFlag = true;
                    ((IGCMap)MapManager.GetPlanMap()).GetTemporaryDB().AddTempObject(mapArc);
                }
            }

            ((IGCMap)MapManager.GetPlanMap()).RedrawTemporaryObjects(new Rectangle(), true);
        }
        #endregion Drawing functions

        #region Continuous Stockpiling Functions

        /// <summary>
        /// The bitmap buttons are ignored while a stockpile scan timer exists.
        /// </summary>
        private void OnCancelButtonClick(object e, EventArgs g)
        {
            if (m_StockpileScanTimer == null)
            {
                OnCancel();
            }
        }

        private void OnMeasureButtonClick(object e, EventArgs g)
        {
            if (m_StockpileScanTimer == null)
            {
                DoMeasure(true, true);
            }
        }

        /// <summary>
        /// Chooses between three layouts. Single-shot mode shows the Enter key as "Measure".
        /// Continuous mode that is idle shows it as "Start". Running continuous mode hides it and
        /// shows the stop and measure buttons instead.
        /// </summary>
        protected virtual void SetEnterKeyText()
        {
            if (!IsContinuousMode(m_measureMode))
            {
                ShowEnterKey();
                if (m_enterKey != null)
                {
                    m_enterKey.Text = SCS900Strings.Btn_Measure;
                }
            }
            else
            {
                if (!autoMeasureEnabled)
                {
                    ShowEnterKey();

                    if (m_enterKey != null)
                    {
                        m_enterKey.Text = SCS900Strings.Btn_Start;
                    }
                }
                else
                {
                    HideEnterKey();

                    // The buttons are created lazily and kept in fields, so each Click handler is
                    // attached only once, however often this runs.
                    if (cancelButton == null)
                    {
                        cancelButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.StopToMeasureRight);
                        cancelButton.Click += new EventHandler(OnCancelButtonClick);
                    }

                    if (measureButton == null)
                    {
                        measureButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.MeasureContinuousRight);
                        measureButton.Click += new EventHandler(OnMeasureButtonClick);
                    }

                    m_mainForm.AddDualRightButtons(cancelButton, measureButton);
                }
            }

            // This runs after every branch, so the button pair stays hidden whenever the Enter key
            // is visible, and the reverse.
            if (cancelButton != null)
            {
                cancelButton.Visible = !m_enterKey.Visible;
            }

            if (measureButton != null)
            {
                measureButton.Visible = !m_enterKey.Visible;
            }
        }

        /// <summary>
        /// For the three moving modes, invalid density or elevation-change settings trigger that
        /// mode's change handler once, and the settings are checked again. It returns false only if
        /// they are still invalid. Every other mode passes unchecked.
        /// </summary>
        public bool EnsureMeasureSettingsReady()
        {
            switch (m_measureMode)
            {
                case MEASUREMODE.Walking:
                    if (!MovingMeasurementSettingArgs.Density.IsValid || !MovingMeasurementSettingArgs.ElevationChange.IsValid)
                    {
                        onChangeToWalking(null, null);
                        if (!MovingMeasurementSettingArgs.Density.IsValid || !MovingMeasurementSettingArgs.ElevationChange.IsValid)
                        {
                            return false;
                        }
                    }
                    break;

                case MEASUREMODE.Vehicle:
                    if (!MovingMeasurementSettingArgs.Density.IsValid || !MovingMeasurementSettingArgs.ElevationChange.IsValid)
                    {
                        onChangeToVehicle(null, null);
                        if (!MovingMeasurementSettingArgs.Density.IsValid || !MovingMeasurementSettingArgs.ElevationChange.IsValid)
                        {
                            return false;
                        }
                    }
                    break;

                case MEASUREMODE.VehicleWithDynamicTilt:
                    if (!MovingMeasurementSettingArgs.Density.IsValid || !MovingMeasurementSettingArgs.ElevationChange.IsValid)
                    {
                        OnChangeToVehicleDynamicTilt(null, null);
                        if (!MovingMeasurementSettingArgs.Density.IsValid || !MovingMeasurementSettingArgs.ElevationChange.IsValid)
                        {
                            return false;
                        }
                    }
                    break;

                default:
                    break;
            }

            return true;
        }


        /// <summary>
        /// Each guard must pass in order: device connected, ready to measure, then settings valid.
        /// If any fails, nothing changes.
        /// </summary>
        protected void StartContinousMeasuring()
        {
            if (EnsureDeviceConnected())
            {
                if (EnsureReadyToMeasure(false))
                {
                    if (EnsureMeasureSettingsReady())
                    {
                        // This is set before SetEnterKeyText, so the stop/measure buttons replace
                        // the Enter key.
                        autoMeasureEnabled = true;

                        // The workflow's last point names are copied into fields here and written
                        // back only by StopContinousMeasuring.
                        lastPointName = SaveObjectWorkflowArgs.LastPointName.StringValue;
                        lastLinePointName = SaveObjectWorkflowArgs.LastLinePointName.StringValue;
                        SetEnterKeyText();

                        DoMeasure(false, true);

                        IDeviceData devicedata;
                        // The starting location and tick count give later automatic measurements a
                        // reference position and time.
                        lastAutoMeasureLocation = GetMeasurement(false, out devicedata, false);

                        creationTickCount = NLHelpers.SafeGetTickCount();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the flag first, so SetEnterKeyText restores the "Start" key.
        /// </summary>
        protected void StopContinousMeasuring()
        {
            autoMeasureEnabled = false;
            var wfmod = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
            // A name is written back only if it differs from the stored value, so unchanged names
            // cause no workflow modification.
            if (lastPointName != SaveObjectWorkflowArgs.LastPointName.StringValue)
            {
                wfmod.SetValue(SaveObjectWorkflowArgs.LastPointName, NLSmartString.FromFixedText(lastPointName));
            }
            if (lastLinePointName != SaveObjectWorkflowArgs.LastLinePointName.StringValue)
            {
                wfmod.SetValue(SaveObjectWorkflowArgs.LastLinePointName, NLSmartString.FromFixedText(lastLinePointName));
            }
            SetEnterKeyText();
        }

        /// <summary>
        /// The finally block redraws temporary objects on the plan or cross-section map, even after
        /// the early return or an exception.
        /// </summary>
        protected override void OnEnter()
        {
            try
            {
                if (m_StockpileScanTimer != null)
                {
                    return;
                }

                if (!IsContinuousMode(m_measureMode))
                {
                    // A resume thread from an earlier shot may still be waiting. Setting the event
                    // ends its wait so it turns freezing mode off.
                    if (m_StoppedTracking)
                    {
                        m_ThreadStopEvent.Set();
                    }

                    if (IsInstrumentConnected())
                    {
                        if (InstrumentsInterface.TheInstruments.ShouldSetFreezingMode())
                        {
                            // In a dual measurement, freezing is enabled only on the first shot. A
                            // single measurement is always eligible.
                            if (!m_bIsDualMeasurement || (m_bIsDualMeasurement && m_bIsFirstShot))
                            {
                                InstrumentsInterface.TheInstruments.SetActivePlusFreezingMode(true);
                                m_StoppedTracking = true;
                            }
                        }
                    }

                    // If the measurement fails, freezing mode is undone at once. If it succeeds, a
                    // background thread undoes it later.
                    if (!DoMeasure(true, true))
                    {
                        if (!m_StoppedTracking)
                            return;

                        InstrumentsInterface.TheInstruments.SetActivePlusFreezingMode(false);
                        m_StoppedTracking = false;
                    }
                    else if (m_StoppedTracking)
                    {
                        // The event is reset before queueing, so the new thread does not see an
                        // earlier signal and exit at once.
                        m_ThreadStopEvent.Reset();
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ResumeTrackingThread));
                    }
                }
                else
                {
                    StartContinousMeasuring();
                }
            }
            finally
            {
                if (!IsInXSView)
                {
                    MapManager.GetPlanMap().RedrawTemporaryObjects(new Rectangle(), true);
                }
                else
                {
                    MapManager.GetXSectionMap().RedrawTemporaryObjects(new Rectangle(), true);
                }
            }
        }

        /// <summary>
        /// Waits in one-second slices until the event is signalled or the configured number of
        /// seconds has passed. Then it turns freezing mode off and clears m_StoppedTracking.
        /// </summary>
        protected void ResumeTrackingThread(object ignored)
        {
            uint tickBegin = NLHelpers.SafeGetTickCount();
            // The setting is in seconds and is converted to milliseconds; for example, 5 gives
            // 5000, which is about five one-second waits. A value of 0 skips the loop, so freezing
            // ends at once.
            uint timeout = (uint)(ConnectInstrumentArgs.ActivePlusFreezingModeTimeout.IntValue * 1000);
            // Unsigned subtraction keeps the elapsed time correct even if the tick counter wraps
            // around between the two reads.
            while (NLHelpers.SafeGetTickCount() - tickBegin < timeout)
            {
                bool bThreadStopped = m_ThreadStopEvent.WaitOne(1000);

                if (bThreadStopped)
                    break;
            }

            InstrumentsInterface.TheInstruments.SetActivePlusFreezingMode(false);
            m_StoppedTracking = false;
        }

        #endregion Continuous Stockpiling Functions

    }
}
