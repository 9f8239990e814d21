/*
 * Supplies the localized display text for each TurnToTargetOptions value, which the
 * NLEnumFormatWrapper base asks for through GetName.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Module;
using Brimeto.SCS900.Module.AutoManage;
using Brimeto.SCS900.Module.UIEx;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class TurnToTargetOption : NLEnumFormatWrapper<TurnToTargetOptions>
    {
        public TurnToTargetOption(TurnToTargetOptions value) : base(value) { }

        protected override NLSmartString GetName(TurnToTargetOptions value)
        {
            switch (value)
            {
                case TurnToTargetOptions.turn_from_last_pos:
                    return SCS900Strings.Item_TsTurnTo_LastTrackedPos;

                case TurnToTargetOptions.turn_to_point:
                    return SCS900Strings.Item_TsTurnTo_Point;

                // Any other value trips an assertion in debug builds and falls back to the
                // specified-angles text, so release builds still get a label.
                default:
                    System.Diagnostics.Debug.Assert(false);
                    return SCS900Strings.Item_TsTurnTo_SpecifiedAngles;
            }
        }
    }
}
