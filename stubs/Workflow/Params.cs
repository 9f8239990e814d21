// Stand-in for the host application: named workflow parameters (values kept in memory).
using System;
using System.Globalization;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Settings;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>Where a group of parameters would be stored: the settings and the section name.</summary>
    public class ArgSettings
    {
        public ArgSettings(ISettings[] settings, string section)
        {
            Settings = settings ?? new ISettings[0];
            Section = section;
        }

        public ISettings[] Settings { get; }

        public string Section { get; }
    }

    /// <summary>A named value of a workflow; the value lives in the param object itself.</summary>
    public abstract class Param
    {
        protected Param(string name, ArgSettings settings)
        {
            Name = name;
            ArgSettings = settings;
        }

        /// <summary>Data keys a workflow hands back in its args.</summary>
        public const string CheckPointName = "CheckPointName";
        public const string CheckPointNamePart1 = "CheckPointNamePart1";
        public const string Note = "Note";
        public const string CheckResult = "CheckResult";
        public const string PhotoFile = "PhotoFile";
        public const string CheckCriteria = "CheckCriteria";
        public const string ThePoint = "ThePoint";
        public const string PositionSetToMapLocationArg = "PositionSetToMapLocationArg";

        public string Name { get; }

        public ArgSettings ArgSettings { get; }

        /// <summary>True once a value was set (the default alone does not count).</summary>
        public bool IsValid { get; internal set; }

        /// <summary>The value as text.</summary>
        public abstract NLSmartString Value { get; }

        /// <summary>Sets the value from text (the parse follows the param's type).</summary>
        internal abstract void SetText(NLSmartString text);

        /// <summary>Puts the default value back.</summary>
        internal abstract void Reset();

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public class BoolParam : Param
    {
        private readonly bool defaultValue;

        public BoolParam(string name, ArgSettings settings, bool defaultValue)
            : base(name, settings)
        {
            this.defaultValue = defaultValue;
            boolValue = defaultValue;
        }

        private bool boolValue;

        public bool BoolValue
        {
            get { return boolValue; }
            internal set { boolValue = value; IsValid = true; }
        }

        public override NLSmartString Value
        {
            get { return NLSmartString.FromFixedText(BoolValue.ToString()); }
        }

        internal override void SetText(NLSmartString text)
        {
            BoolValue = bool.Parse(NLSmartString.SafeToString(text).Trim());
        }

        internal override void Reset()
        {
            boolValue = defaultValue;
            IsValid = false;
        }
    }

    public class IntParam : Param
    {
        private readonly int defaultValue;

        public IntParam(string name, ArgSettings settings, int defaultValue)
            : base(name, settings)
        {
            this.defaultValue = defaultValue;
            intValue = defaultValue;
        }

        private int intValue;

        public int IntValue
        {
            get { return intValue; }
            internal set { intValue = value; IsValid = true; }
        }

        public override NLSmartString Value
        {
            get { return NLSmartString.FromFixedText(IntValue.ToString(CultureInfo.InvariantCulture)); }
        }

        internal override void SetText(NLSmartString text)
        {
            IntValue = int.Parse(NLSmartString.SafeToString(text).Trim(), CultureInfo.InvariantCulture);
        }

        internal override void Reset()
        {
            intValue = defaultValue;
            IsValid = false;
        }
    }

    public class DoubleParam : Param
    {
        private readonly double defaultValue;

        public DoubleParam(string name, ArgSettings settings, double defaultValue)
            : this(name, settings, defaultValue, null)
        {
        }

        public DoubleParam(string name, ArgSettings settings, double defaultValue, DoubleFormatTypes formatType)
            : this(name, settings, defaultValue, Formatters.Instance.GetDoubleFormatter(formatType))
        {
        }

        public DoubleParam(string name, ArgSettings settings, double defaultValue, IDoubleFormatter formatter)
            : base(name, settings)
        {
            this.defaultValue = defaultValue;
            this.formatter = formatter;
            doubleValue = defaultValue;
        }

        private readonly IDoubleFormatter formatter;
        private double doubleValue;

        /// <summary>The formatter the value shows with (the default formatter when none was given).</summary>
        public IDoubleFormatter Formatter
        {
            get { return formatter ?? Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Default); }
        }

        public double DoubleValue
        {
            get { return doubleValue; }
            set { doubleValue = value; IsValid = true; }
        }

        /// <summary>The value shown with its unit.</summary>
        public NLSmartString ValueWithUnit
        {
            get { return Formatter.ToString(DoubleValue, false, true); }
        }

        /// <summary>The absolute value shown with its unit.</summary>
        public NLSmartString AbsoluteValueWithUnit
        {
            get { return Formatter.ToString(System.Math.Abs(DoubleValue), false, true); }
        }

        /// <summary>The absolute value shown for editing.</summary>
        public NLSmartString AbsValue
        {
            get { return Formatter.ToString(System.Math.Abs(DoubleValue), true); }
        }

        public override NLSmartString Value
        {
            get { return NLSmartString.FromFixedText(DoubleValue.ToString("R", CultureInfo.InvariantCulture)); }
        }

        /// <summary>Parses the text as the param's formatter shows it (its units); empty text leaves the param unset.</summary>
        internal override void SetText(NLSmartString text)
        {
            double value;
            try
            {
                value = Formatter.FromString(NLSmartString.SafeToString(text));
            }
            catch (NLSmartStringException e)
            {
                throw new FormatException(NLSmartString.SafeToString(e.SmartMessage), e);
            }

            if (value == NLConstants.MissingValue)
            {
                Reset();
                return;
            }

            DoubleValue = value;
        }

        internal override void Reset()
        {
            doubleValue = defaultValue;
            IsValid = false;
        }
    }

    /// <summary>A param reached through the plain type of its value.</summary>
    public interface Param<T>
    {
        T Value { get; }
    }

    public class StringParam : Param, Param<string>
    {
        private readonly NLSmartString defaultValue;
        private NLSmartString value;

        public StringParam(string name, ArgSettings settings, NLSmartString defaultValue)
            : base(name, settings)
        {
            this.defaultValue = defaultValue ?? NLSmartString.Empty;
            value = this.defaultValue;
        }

        public StringParam(string name, ArgSettings settings, string defaultValue)
            : this(name, settings, NLSmartString.FromFixedText(defaultValue ?? string.Empty))
        {
        }

        public override NLSmartString Value
        {
            get { return value; }
        }

        /// <summary>The value as plain text.</summary>
        public string StringValue
        {
            get { return NLSmartString.SafeToString(value); }
        }

        string Param<string>.Value
        {
            get { return StringValue; }
        }

        internal override void SetText(NLSmartString text)
        {
            value = text ?? NLSmartString.Empty;
            IsValid = true;
        }

        internal override void Reset()
        {
            value = defaultValue;
            IsValid = false;
        }
    }
}
