// Stand-in for the host application: Brimeto.SCS900.Framework.Converter validators of typed text.
namespace Brimeto.SCS900.Framework.Converter
{
    using System;
    using System.Globalization;

    /// <summary>What a typed real value must be.</summary>
    [Flags]
    public enum DoubleValidateTypes
    {
        /// <summary>Any number.</summary>
        AllowAnyValue = 0,

        /// <summary>A horizontal distance in the job's unit.</summary>
        HOrzDistance = 1,

        /// <summary>A vertical distance in the job's unit.</summary>
        VVertDistance = 2,
    }

    /// <summary>Checks a typed text.</summary>
    public interface IDataValidation
    {
        bool Validate(string text);
    }

    /// <summary>The host's validators of typed text.</summary>
    public sealed class Validators
    {
        private Validators()
        {
        }

        public static Validators Instance { get; } = new Validators();

        public IDataValidation GetDoubleValidator(DoubleValidateTypes types)
        {
            return new DoubleValidation(types);
        }

        private sealed class DoubleValidation : IDataValidation
        {
            private readonly DoubleValidateTypes types;

            public DoubleValidation(DoubleValidateTypes types)
            {
                this.types = types;
            }

            public bool Validate(string text)
            {
                double value;
                if (types == DoubleValidateTypes.AllowAnyValue)
                {
                    return double.TryParse((text ?? string.Empty).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
                }

                return DoubleFormatter.TryParseDistance(text, out value);
            }
        }
    }
}

namespace Brimeto.SCS900.Framework.Converter
{
    /// <summary>Raised when a text typed by the user is not a valid value.</summary>
    public class FormatInvalidValueException : System.FormatException
    {
        public FormatInvalidValueException()
            : base(Brimeto.Notelib.NLSmartString.SafeToString(Brimeto.SCS900.Resources.SCS900Strings.Err_NotAValidValue))
        {
        }
    }
}
