using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseMeasureFeature
    {
        /// <summary>After a station setup: offers to check the setup on a known control point.</summary>
        private void PromptRecheckSystemSetup()
        {
            if (UIFactory.ShowMessageBox(SCS900Strings.Query_RecheckSystemSetup, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
            {
                StackMode(FEATURE_TYPE.FEATURE_MEASURE_CP);
            }
        }

        /// <summary>A measure feature has nothing of its own to undo on cancel.</summary>
        protected override void OnCancel()
        {
        }
    }
}
