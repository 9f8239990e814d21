// Stand-in for the host application: Brimeto.Notelib.NLSmartString and its kinds, the display texts.
namespace Brimeto.Notelib
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Something that can show itself as a display text (combo box items, check boxes, columns).
    /// </summary>
    public interface INLFormattableSmartString
    {
        NLSmartString ToSmartString();
    }

    /// <summary>
    /// A text shown to the user: a fixed text, a number turned into text, or a composed message.
    /// Compares by text. Converts implicitly to string (callers compare with plain strings);
    /// a string becomes one only through FromFixedText, so that comparisons stay unambiguous.
    /// </summary>
    public class NLSmartString : INLFormattableSmartString, IEquatable<NLSmartString>
    {
        public static readonly NLFixedTextSmartString Empty = new NLFixedTextSmartString(string.Empty);
        public static readonly NLFixedTextSmartString NULL = new NLFixedTextSmartString(string.Empty);

        private readonly string text;

        public NLSmartString(string text)
        {
            this.text = text ?? string.Empty;
        }

        /// <summary>The text as a plain string.</summary>
        public string StringValue
        {
            get { return text; }
        }

        /// <summary>The text as a plain string.</summary>
        public string GetText()
        {
            return text;
        }

        public bool IsEmpty()
        {
            return text.Length == 0;
        }

        public static NLFixedTextSmartString FromFixedText(string text)
        {
            return new NLFixedTextSmartString(text);
        }

        /// <summary>A composed text: the format ({0} or @0 for the first argument) with its arguments put in.</summary>
        public static NLFixedTextSmartString FromFixedText(string format, params object[] args)
        {
            format = format ?? string.Empty;
            for (int i = (args?.Length ?? 0) - 1; i >= 0; i--)
            {
                format = format.Replace("@" + i, "{" + i + "}");
            }

            return new NLFixedTextSmartString(string.Format(CultureInfo.CurrentCulture, format, args));
        }

        public static NLIntSmartString From(int value)
        {
            return new NLIntSmartString(value);
        }

        public static NLSmartString From(long value)
        {
            return new NLSmartString(value.ToString(CultureInfo.CurrentCulture));
        }

        public static NLSmartString From(double value)
        {
            return new NLSmartString(value.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// A number in a .NET numeric format ("F03"); a text that is no numeric format ("ppm") is
        /// taken as the unit written after the number.
        /// </summary>
        public static NLSmartString From(double value, string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                return From(value);
            }

            if (IsNumericFormat(format))
            {
                return new NLSmartString(value.ToString(format, CultureInfo.CurrentCulture));
            }

            return new NLSmartString(value.ToString(CultureInfo.CurrentCulture) + " " + format);
        }

        public static NLSmartString From(DateTime value, string format)
        {
            return new NLSmartString(value.ToString(format, CultureInfo.CurrentCulture));
        }

        public static string SafeToString(NLSmartString value)
        {
            return ReferenceEquals(value, null) ? string.Empty : value.text;
        }

        public NLSmartString ToSmartString()
        {
            return this;
        }

        public static implicit operator string(NLSmartString value)
        {
            return ReferenceEquals(value, null) ? null : value.text;
        }

        public static bool operator ==(NLSmartString left, NLSmartString right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            return !ReferenceEquals(left, null) && left.Equals(right);
        }

        public static bool operator !=(NLSmartString left, NLSmartString right)
        {
            return !(left == right);
        }

        public bool Equals(NLSmartString other)
        {
            return !ReferenceEquals(other, null) && other.text == text;
        }

        public override bool Equals(object obj)
        {
            NLSmartString smart = obj as NLSmartString;
            if (!ReferenceEquals(smart, null))
            {
                return Equals(smart);
            }

            string plain = obj as string;
            return plain != null && plain == text;
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }

        public override string ToString()
        {
            return text;
        }

        private static bool IsNumericFormat(string format)
        {
            if (format.IndexOfAny(new[] { '0', '#' }) >= 0)
            {
                return true;
            }

            // Standard numeric formats: one letter, optionally followed by a precision.
            if (format.Length > 3 || "CcDdEeFfGgNnPpRrXx".IndexOf(format[0]) < 0)
            {
                return false;
            }

            for (int i = 1; i < format.Length; i++)
            {
                if (!char.IsDigit(format[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// A text shown as it is (names, codes, file names), not translated.
    /// </summary>
    public class NLFixedTextSmartString : NLSmartString
    {
        public NLFixedTextSmartString(string text)
            : base(text)
        {
        }

        public static NLFixedTextSmartString ConvertFixedText(string text)
        {
            return new NLFixedTextSmartString(text);
        }
    }

    /// <summary>
    /// A whole number shown as text.
    /// </summary>
    public class NLIntSmartString : NLSmartString
    {
        public NLIntSmartString(int value)
            : base(value.ToString(CultureInfo.CurrentCulture))
        {
            Value = value;
        }

        public int Value { get; }
    }

    /// <summary>
    /// A message composed from a format and its values.
    /// </summary>
    public class NLCompoundSmartString : NLSmartString
    {
        public NLCompoundSmartString(string format, params object[] args)
            : base(args == null || args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format ?? string.Empty, args))
        {
        }
    }

    /// <summary>
    /// Raised when a display text cannot be made.
    /// </summary>
    public class NLSmartStringException : Exception
    {
        public NLSmartStringException(NLSmartString smartMessage)
            : base(NLSmartString.SafeToString(smartMessage))
        {
            SmartMessage = smartMessage;
        }

        /// <summary>The message as it is shown to the user.</summary>
        public NLSmartString SmartMessage { get; }
    }
}
