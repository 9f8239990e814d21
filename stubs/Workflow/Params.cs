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

        public string Name { get; }

        public ArgSettings ArgSettings { get; }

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
            BoolValue = defaultValue;
        }

        public bool BoolValue { get; internal set; }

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
            BoolValue = defaultValue;
        }
    }

    public class IntParam : Param
    {
        private readonly int defaultValue;

        public IntParam(string name, ArgSettings settings, int defaultValue)
            : base(name, settings)
        {
            this.defaultValue = defaultValue;
            IntValue = defaultValue;
        }

        public int IntValue { get; internal set; }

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
            IntValue = defaultValue;
        }
    }

    public class DoubleParam : Param
    {
        private readonly double defaultValue;

        public DoubleParam(string name, ArgSettings settings, double defaultValue)
            : this(name, settings, defaultValue, null)
        {
        }

        public DoubleParam(string name, ArgSettings settings, double defaultValue, IDoubleFormatter formatter)
            : base(name, settings)
        {
            this.defaultValue = defaultValue;
            Formatter = formatter;
            DoubleValue = defaultValue;
        }

        public IDoubleFormatter Formatter { get; }

        public double DoubleValue { get; internal set; }

        public override NLSmartString Value
        {
            get { return NLSmartString.FromFixedText(DoubleValue.ToString("R", CultureInfo.InvariantCulture)); }
        }

        internal override void SetText(NLSmartString text)
        {
            DoubleValue = double.Parse(NLSmartString.SafeToString(text).Trim(), CultureInfo.InvariantCulture);
        }

        internal override void Reset()
        {
            DoubleValue = defaultValue;
        }
    }

    public class StringParam : Param
    {
        private readonly NLSmartString defaultValue;
        private NLSmartString value;

        public StringParam(string name, ArgSettings settings, NLSmartString defaultValue)
            : base(name, settings)
        {
            this.defaultValue = defaultValue ?? NLSmartString.Empty;
            value = this.defaultValue;
        }

        public override NLSmartString Value
        {
            get { return value; }
        }

        internal override void SetText(NLSmartString text)
        {
            value = text ?? NLSmartString.Empty;
        }

        internal override void Reset()
        {
            value = defaultValue;
        }
    }
}
