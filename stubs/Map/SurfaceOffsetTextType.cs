// Stand-in for the host application: the surface offset types as list items (Brimeto.SCS900.Framework.Utility).
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.Framework.Utility
{
    /// <summary>A surface offset type as a list item: its value and display text.</summary>
    public class SurfaceOffsetTextType : INLFormattableSmartString
    {
        /// <summary>The offset types in the order of their values (a list index is the value).</summary>
        public static readonly List<SurfaceOffsetTextType> SurfaceOffsetTypes = new List<SurfaceOffsetTextType>
        {
            new SurfaceOffsetTextType(SurfaceOffsetType.Vertical, SCS900Strings.Value_Vertical),
            new SurfaceOffsetTextType(SurfaceOffsetType.Perpendicular, SCS900Strings.Value_Perpendicular),
        };

        public SurfaceOffsetTextType(SurfaceOffsetType value, NLSmartString text)
        {
            Value = value;
            Text = text;
        }

        public SurfaceOffsetType Value { get; private set; }

        public NLSmartString Text { get; private set; }

        public NLSmartString ToSmartString()
        {
            return Text;
        }

        public override string ToString()
        {
            return NLSmartString.SafeToString(Text);
        }
    }
}
