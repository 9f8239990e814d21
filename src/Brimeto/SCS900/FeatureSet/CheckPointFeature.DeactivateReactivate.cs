/*
 * Handles how the check-point feature leaves and returns to the screen, and what sits in its
 * enter-key area. Deactivate removes temporary map graphics, the detail-mode drawing hookup and
 * the two bitmap buttons, and clears the target and the global move-back flag. Reactivate puts
 * these back, refreshes the design elevation label and redraws the graphics. SetEnterKeyText shows
 * either a Check enter key or a pair of buttons, and automatic measuring is turned off.
 */
using System;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Instrument;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Guidance;

using Brimeto.Notelib;

using Brimeto.SCS900.Resources;


using Brimeto.SCS900.INS;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Data.JobData;

using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class CheckPointFeature : BaseMeasurePointFeature, ICheckPointFeature, ICheckFeature
    {
        public override bool Deactivate(bool bFromWorkflow)
        {
            // Change the detail mode setting
            #region
            RemoveTempObjects();

            if (this._currentMapFrame != null)
            {
                // Draw map frame to clear additional object setting
                this._currentMapFrame.Map.RedrawTemporaryObjects(new System.Drawing.Rectangle(), true);
            }


            if (detailModeOperation != null)
            {
                // Detaching both the listener and the drawing operation from the plan map stops
                // hidden detail-mode graphics from drawing; Reactivate adds them back in mirrored
                // order.
                this.detailModeOperation.RemoveEnableDetailModeChangeListener(MapManager.GetPlanMap());
                MapManager.GetPlanMap().RemoveDrawingOperations(detailModeOperation);
            }

            #endregion
            // The target is invalidated before the base deactivation runs, so no stale guide
            // target remains while the feature is inactive.
            SetTargetLocation(NLLocation.GetInvalidLoc());
            base.Deactivate(bFromWorkflow);

            // Disposing and nulling both buttons makes SetEnterKeyText build fresh ones the next
            // time it needs them.
            if (enterButton != null)
            {
                enterButton.Dispose();
                enterButton = null;
            }

            if (measureButton != null)
            {
                measureButton.Dispose();
                measureButton = null;
            }

            // Reactivate sets this flag again from moveBackToLastMeasure.
            GlobalData.bMoveBackToLastMeasureFeature = false;

            return true;
        }

        public override bool Reactivate()
        {
            // The target is restored from the guide arrow location before the base reactivation
            // runs.
            NLLocation loc = GetGuideArrowLocation();
            SetTargetLocation(loc);

            bool ret = base.Reactivate();

            // reset the "design elevation1" control when reactivating a check point feature
            if (m_checkPoint != null)
            {
                // The check point's z is shown only for features other than measure-to-point and
                // stakeout-to-point; those two get the missing-value placeholder.
                if (FeatureID != FEATURE_TYPE.FEAT_MEASURE_TO_POINT && FeatureID != FEATURE_TYPE.FEAT_STAKEOUT_TO_POINT)
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, FormatHorizontalDistance(m_checkPoint.Location.z));
                }
                else
                {
                    m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignElevation1_Abbr, NLConstants.NL_MISSING_SMARTSTRING);
                }
            }

            if (detailModeOperation != null)
            {
                MapManager.GetPlanMap().AddDrawingOperations(detailModeOperation);
                this.detailModeOperation.AddEnableDetailModeChangeListener(MapManager.GetPlanMap());
            }

            UpdateTempObjects(null);   // to draw the graphics for the new target point
            GlobalData.bMoveBackToLastMeasureFeature = this.moveBackToLastMeasure;

            return ret;
        }

        protected override bool ShouldShowEnteryKey()
        {
            // After Deactivate measureButton is null, so this returns true and the plain enter key
            // is shown.
            return measureButton == null || !measureButton.Visible;
        }
        protected override void SetEnterKeyText()
        {
            // Only a connected instrument without servo gets the dual buttons; a servo instrument
            // or no connection falls through to the Check key.
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                if (!InstrumentsInterface.TheInstruments.HasServo)
                {
                    HideEnterKey();

                    // Each button is created once and then reused, so its Click handler is
                    // attached only at creation and never added twice across repeated calls.
                    if (measureButton == null)
                    {
                        measureButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.MapMeasureAtDistanceBearingBitmapButton);
                        measureButton.HasBorder = false;
                        measureButton.Click += OnMeasureButtonClick;
                    }

                    if (enterButton == null)
                    {
                        enterButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.MapMeasureButtonBitmapButton);
                        enterButton.HasBorder = false;
                        enterButton.Click += OnEnterButtonClick;
                    }

                    m_mainForm.AddDualRightButtons(this.measureButton, this.enterButton);
                    measureButton.Visible = true;
                    enterButton.Visible = true;
                    // Returning here skips ShowEnterKey, which keeps the enter key hidden while
                    // the dual buttons are up.
                    return;
                }
            }

            ShowEnterKey();

            if (m_enterKey != null)
            {
                m_enterKey.Text = SCS900Strings.Btn_Check;
            }

        }

        private void OnMeasureButtonClick(object s,  EventArgs e)
        {
            IDeviceData deviceData = null;
            // The device data that comes back is not used here.
            EnsureConnectionThenGetMeasurement(true, out deviceData, false);
        }

        private void OnEnterButtonClick(object s,  EventArgs e)
        {
            // Routes the button to the same OnEnter path as the normal enter key.
            OnEnter();
        }

        protected override bool ShouldDoAutoMeasure(IPosition data, NLLocation newLoc)
        {
            // Always false, so a new position never triggers a measurement by itself.
            return false;
        }
    }
}
