/*
 * Refreshes the measurement readouts for a point being measured, swaps the menu bar between a
 * Cancel button and the Home/Feature buttons, and builds the name for a staked point.
 * AddCancelButton and RemoveCancelButton both clear the menu buttons before adding their own set,
 * and both wrap the change in SuspendLayout and ResumeLayout. A cancel from the workflow goes
 * through OnCancel into cancelClicked, which flips the first-shot flag and refreshes the dual
 * measurement bar and the temporary map objects. Staked point names come from asking the shape
 * object database for the next available name and incrementing until the candidate is free.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.UnitConversion;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Map.Actions;
using Brimeto.SCS900.Map.DisplayObjects;
using Brimeto.SCS900.Map.Args;
using Brimeto.SCS900.Map.Cameras;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Logging;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.GPS;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class BaseMeasurePointFeature : BaseMeasureFeature
    {

        #region Methods

        /// <summary>
        /// The sign picks the label and NLMath.Abs gives the shown magnitude: a positive ahead
        /// value shows Ahead, zero or negative shows Back; a negative in/out value shows Inward,
        /// zero or positive shows Outward. For example, -2.5 ahead shows Back with 2.5. A missing
        /// value still fills the field, under the Ahead or Outward label.
        /// </summary>
        protected virtual void UpdateAheadAndInOut(double dAheadOrBack, double dInOrOut)
        {
        if (NLConstants.IsMissingValue(dAheadOrBack))
        {
            m_aheadText.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Ahead_Abrv, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
        }
        else if (dAheadOrBack > 0)
        {
            m_aheadText.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Ahead_Abrv, FormatHorizontalDistance(NLMath.Abs(dAheadOrBack), false, false));
        }
            else
        {
            m_aheadText.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Back_Abrv, FormatHorizontalDistance(NLMath.Abs(dAheadOrBack), false, false));
        }
        if(NLConstants.IsMissingValue(dInOrOut))
        {
            m_inwardText.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Outward_Abrv, FormatHorizontalDistance(NLConstants.MissingValue, false, false));
        }
        else if (dInOrOut < 0)
        {
            m_inwardText.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Inward_Abrv, FormatHorizontalDistance(NLMath.Abs(dInOrOut), false, false));
        }
        else
        {
            m_inwardText.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Outward_Abrv, FormatHorizontalDistance(NLMath.Abs(dInOrOut), false, false));
        }
        }

        /// <summary>
        /// Deltas are target minus measured, so target x 105 and measured x 100 give dx = 5. Any
        /// delta that cannot be computed stays MissingValue and is passed to the formatter as is.
        /// </summary>
        protected virtual void UpdateDeltaNEZInfo(NLLocation targetLoc, NLLocation measuredLoc)
        {
            double dx, dy, dz;
            dx = dy = dz = NLConstants.MissingValue;

            if (!NLLocation.IsNullOrInvalid(measuredLoc)
                && !NLLocation.IsNullOrInvalid(targetLoc))
            {
                if (measuredLoc.IsValid() && targetLoc.IsValid())
                {
                    dx = targetLoc.x - measuredLoc.x;
                    dy = targetLoc.y - measuredLoc.y;
                }

                //Z value
                if (measuredLoc.Is3d() && targetLoc.Is3d())
                {
                    dz = targetLoc.z - measuredLoc.z;
                }
            }

            m_dxCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DeltaEasting_Abbr,
                 Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorDist_Wide_Label).ToString(dx, false, false));
            m_dyCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DeltaNorthing_Abbr,
                 Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorDist_Wide_Label).ToString(dy, false, false));
            m_dzCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DeltaElev_Abbr,
                 Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerDist_longest).ToString(dz, false, false));
        }

        /// <summary>
        /// Any existing menu buttons are removed first, so the bar holds only the Cancel button
        /// afterwards.
        /// </summary>
        protected void AddCancelButton()
        {
            m_mainForm.SuspendLayout();
            m_mainForm.RemoveMenuButtons();

            if (CancelButton == null)  // lazy creation since most of the time we will not use a Cancel
            {
                CancelButton = m_UIFactory.CreateCancelButton();
            }
            // The button is kept between calls, so detaching before attaching leaves exactly one
            // cancelClicked subscription however often this runs.
            CancelButton.Click -= new EventHandler(cancelClicked);
            CancelButton.Click += new EventHandler(cancelClicked);

            m_mainForm.AddMenuButtons(new IGCUIControl[]{ CancelButton });

            CancelButton.BringToFront();
            CancelButton.Text = SCS900Strings.Btn_Cancel;
            CancelButton.Invalidate();

            m_mainForm.ResumeLayout();
        }

        /// <summary>
        /// Does nothing if the Cancel button was never created; otherwise it detaches the handler
        /// and puts back the Home button and, when m_addFeatureButton allows, the Feature button.
        /// </summary>
        protected void RemoveCancelButton()
        {
            if (CancelButton == null)
            {
                return;
            }

            CancelButton.Click -= new EventHandler(cancelClicked);
            m_mainForm.SuspendLayout();

            m_mainForm.RemoveMenuButtons();

            if (_currentMapFrame != null)
            {
                _currentMapFrame.EnableBorderlessBackgroundBitmap(false);
            }

            // Home and Feature buttons are created lazily, only the first time they are needed
            // here.
            if (m_homeKey == null)
            {
                m_homeKey = m_UIFactory.CreateHomeButton();
            }

            if (m_featureKey == null && m_addFeatureButton)
            {
                m_featureKey = m_UIFactory.CreateFeatureButton();
            }
            m_mainForm.AddMenuButtons(new IGCUIControl[]{ m_homeKey, m_featureKey });

            if (m_homeKey != null)
            {
                m_homeKey.BringToFront();
                m_homeKey.RefreshDisplay();
            }

            if (m_featureKey != null)
            {
                m_featureKey.BringToFront();
                m_featureKey.RefreshDisplay();
            }

            m_mainForm.ResumeLayout();
        }

        /// <summary>
        /// Runs the same step as a Cancel button click before the base class handles the cancel.
        /// </summary>
        protected override void OnCancel()
        {
            cancelClicked(this, new EventArgs());

            base.OnCancel();
        }

        protected override void cancelClicked(object sender, EventArgs e)
        {
            // Flipping the flag switches which shot of the dual measurement is active, and the bar
            // text and temporary objects are then redrawn from the new state, with a default
            // location for the temporary objects.
            m_bIsFirstShot = !m_bIsFirstShot;

            UpdateDualMeasurementBarText();

            UpdateTempObjects(new NLLocation());
        }

        /// <summary>
        /// When UseDesignName is 0, the last staked name is the base: if it ends in "-", that
        /// separator is stripped and the suffixed path below is used; otherwise the last name
        /// itself is incremented until free and returned. Otherwise the design point name is the
        /// base.
        /// </summary>
        protected NLSmartString CreateStakedPointName(string sDesignPointName)
        {
            const string UNIQUE_SEPARATOR = "-";
            string strPrefix; // variable to hold the actual name prefix
            string uniqueStr = string.Empty;

            if (StakeMarkingWorkflowArgs.UseDesignName.IntValue == 0)
            {
                // store the text before the unique identifier
                strPrefix = StakeMarkingWorkflowArgs.LastStakePointName.Value.ToString();
                // A name shorter than the separator, such as an empty one, skips the check and
                // leaves uniqueStr empty, so it takes the plain increment path.
                if (strPrefix.Length >= UNIQUE_SEPARATOR.Length)
                {
                    // get the last part of the string to compare against the separator
                    uniqueStr = strPrefix.Substring(strPrefix.Length - UNIQUE_SEPARATOR.Length);
                    if (strPrefix.Length >= UNIQUE_SEPARATOR.Length && uniqueStr.Equals(UNIQUE_SEPARATOR))
                    {
                        // remove the unique portion of the string
                        strPrefix = strPrefix.Substring(0, strPrefix.Length - UNIQUE_SEPARATOR.Length);
                    }
                    // there was no unique separator, indicate that there is no unique identifier
                    else
                    {
                        uniqueStr = string.Empty;
                    }
                }

                if (uniqueStr.Length == 0)
                {
                    // reset the prefix to the last name
                    strPrefix = StakeMarkingWorkflowArgs.LastStakePointName.Value.ToString();

                    // GetNextAvailablePointName returning the same string marks the name as free,
                    // which ends the loop.
                    while (string.Compare(strPrefix, SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(strPrefix)) != 0)
                    {
                        strPrefix = SCS900ShapeObjectDB.Instance.IncrementPointName(strPrefix);
                    }
                    return NLSmartString.FromFixedText(strPrefix);
                }
            }
            else
            {
                // prefix is the name of the design point
                strPrefix = sDesignPointName;
            }

            // Only the prefix is incremented, and the "-" is re-appended on each test; with last
            // name "P7-" the first candidate is "P7-", then the increment of "P7" followed by "-"
            // if that is taken.
            uniqueStr = UNIQUE_SEPARATOR;

            while (string.Compare(strPrefix + uniqueStr, SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(strPrefix + uniqueStr)) != 0)
            {
                strPrefix = SCS900ShapeObjectDB.Instance.IncrementPointName(strPrefix);
            }

            string uniquePointName = strPrefix + uniqueStr;

            // A candidate over 16 characters is cut to its first 15, which can collide with an
            // existing name, so it is checked and incremented again.
            if (uniquePointName.Length > 16)
            {
                //Trim the uniquePointName so that it won't exceed the maximum length. 
                uniquePointName = uniquePointName.Substring(0, 15);

                // see if we've conflicted some existing name
                while (string.Compare(uniquePointName, SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(uniquePointName)) != 0)
                {
                    uniquePointName = SCS900ShapeObjectDB.Instance.IncrementPointName(uniquePointName);
                }
            }

            return NLSmartString.FromFixedText(uniquePointName);
        }
        #endregion Methods
    }
}
