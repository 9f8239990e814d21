using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class BaseMeasurePointFeature
    {
        /// <summary>Shows a new horizontal angle from the instrument in the HA top bar item.</summary>
        private class DoubleValueInvoker
        {
            public InstrumentsInterface.DoubleValueEventArg ValueArgs;
            public BaseMeasurePointFeature Owner;

            public void UpdateHADisplay()
            {
                Owner.LineStationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HA, Owner.FormatHA(ValueArgs.Value, false));
            }
        }

        /// <summary>Shows a new vertical angle from the instrument in the VA top bar item.</summary>
        private class DoubleValueUpdateInvoker
        {
            public InstrumentsInterface.DoubleValueEventArg ValueArgs;
            public BaseMeasurePointFeature Owner;

            public void UpdateVADisplay()
            {
                Owner.LineElevationCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VA, Owner.FormatVA(ValueArgs.Value, false));
            }
        }

        /// <summary>Shows a new slope distance from the instrument in the SD top bar item.</summary>
        private class DoubleValueRefreshInvoker
        {
            public InstrumentsInterface.DoubleValueEventArg ValueArgs;
            public BaseMeasurePointFeature Owner;

            public void UpdateSDDisplay()
            {
                Owner.LineDeltaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_SD, Owner.FormatHorizontalDistance(ValueArgs.Value, false, false));
            }
        }
    }
}
