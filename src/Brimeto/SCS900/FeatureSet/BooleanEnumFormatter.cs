/*
 * Wraps a bool so enum-style formatting shows it as a localized value: true gives the Enabled
 * string and false gives Disabled.
 */
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    internal class BooleanEnumFormatter : NLEnumFormatWrapper<bool>
{
    public BooleanEnumFormatter(bool value) : base(value)
    {
    }

    protected override NLSmartString GetName(bool value)
    {
        return value ? SCS900Strings.Value_Enabled : SCS900Strings.Value_Disabled;
    }
}
}
