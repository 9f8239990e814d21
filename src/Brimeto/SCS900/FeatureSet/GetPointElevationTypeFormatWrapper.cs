/*
 * Supplies the display name for each GetPointElevationType value. Key-in, ignore, and
 * extract-from-point each get their own resource string, and every other value falls through to
 * the extract-from-surface label.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class GetPointElevationTypeFormatWrapper : NLEnumFormatWrapper<GetPointElevationType>
    {
        public GetPointElevationTypeFormatWrapper(GetPointElevationType value)
            : base(value)
        {
        }

        protected override NLSmartString GetName(GetPointElevationType value)
        {
            switch (value)
            {
                case GetPointElevationType.key_in:
                    return SCS900Strings.Item_KeyIn;

                case GetPointElevationType.ignore_elevation:
                    return SCS900Strings.Item_Ignore;

                case GetPointElevationType.extract_from_point:
                    return SCS900Strings.Item_ExtractFromPoint;

                // Any value not matched above, not only extract-from-surface, is shown with this
                // label.
                default:
                    return SCS900Strings.Item_ExtractFromSurface;
            }
        }
    }
}//namespace Brimeto.SCS900.FeatureSet
