using System;
using System.Collections.Generic;
using Brimeto.Notelib;

using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Resources;

/// <summary>
/// Edits a double attribute through one text field, validating the entry against its min/max limits
/// before storing it.
/// </summary>
class DoubleAttributeControl : AttributeControl
{
    protected IGCEditableTextControl TextControl;

    protected NLSmartString FormatDouble(double _dValue, int _nPrecision)
    {
        // Use doubleformatter with flag TYPE_NO_THOUSANDS_SEPARATORS
        IDoubleFormatter _doubleformatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TYPE_NO_THOUSANDS_SEPARATORS);
        // Formatting without thousands separators keeps the displayed text parseable by the same
        // formatter in ApplyValue.
        return _doubleformatter.ToString(_dValue, _nPrecision);
    }

    public DoubleAttributeControl(
        IGCUIFactory _ufUIFactory,
        FXLAttribute _uValue
        )
        : base(_ufUIFactory, _uValue)
    {
        FXLDoubleAttribute _foDouble = (FXLDoubleAttribute)DataAttribute;
        TextControl = _ufUIFactory.CreateEditableTextControl( true );
        
        TextControl.LabelText = NLSmartString.FromFixedText( _uValue.m_sName );
        TextControl.ValueWidthType = UIControlWidthType.NARROW;

        if ( _foDouble.IsUserValueAvailable() )
        {
            TextControl.ValueText = FormatDouble(_foDouble.GetUserValue(), _foDouble.m_nPrecision);
        }
        else
        {
            int _tempPrecision = _foDouble.m_nPrecision;
            // A negative precision means none has been taken from user input yet, so the default
            // precision is used for the default value.
            if (_tempPrecision < 0)
                _tempPrecision = _foDouble.m_nDefaultPrecision;

            // An empty default leaves the field blank instead of formatting a placeholder number.
            if (!_foDouble.IsDefaultValueEmpty())
                TextControl.ValueText = FormatDouble(_foDouble.m_dDefaultValue, _tempPrecision);
        }
    }

    public override IEnumerable<IGCUIControl> GetUIControls()
    {
        yield return TextControl;
    }

    public override bool ApplyValue(out NLSmartString _nlsError)
    {            
        // Start off assuming no error
        _nlsError = NLSmartString.Empty;

        // Grab a pointer to the double attribute
        FXLDoubleAttribute foDouble = (FXLDoubleAttribute)DataAttribute;

        IDoubleFormatter _doubleformatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.TYPE_NO_THOUSANDS_SEPARATORS);
        string _sText = TextControl.ValueText.ToString();

        double _dValue;
        // Check if value entered by the user is a double
        try
        {
            _dValue = _doubleformatter.FromString(_sText);
        }
        catch
        {
            // A parse failure is mapped to the value IsMissingValue is checked against below, so
            // unparseable text takes the same invalid-number path.
            _dValue = NLConstants.MissingValue;
        }

        if ( NLConstants.IsMissingValue(_dValue) )
        {
            _nlsError = SCS900Strings.Err_InvalidNumber;
            // Invalid text also clears any stored user value, unlike the range failure below,
            // which leaves the old value in place.
            DataAttribute.DeleteUserValue();
            return false;
        }

        // Validate the value limits
        if ( (foDouble.HasValuelimit()) &&
                ( (_dValue < foDouble.m_dMinValue) ||
                  (_dValue > foDouble.m_dMaxValue)
                )
            )
        {
            _nlsError = SCS900Strings.Err_ValueOutsideMinMaxRangeFormat(NLSmartString.From(foDouble.m_dMinValue), NLSmartString.From(foDouble.m_dMaxValue));
            return false;
        }

        // Value is good.
        foDouble.SetUserValue(_dValue);

        // Take the precision from the entered text if none is set yet.
        if ( foDouble.m_nPrecision < 0 )
        {
            // Number of decimals will be just after the decimal.
            int nDecimalPos = _sText.IndexOfAny( new char[] { '.', ',' } );
            // Text with no decimal point stores precision 0, so a whole number keeps showing
            // without decimals.
            if ( nDecimalPos < 0 )
            {
                foDouble.m_nPrecision = 0;
            }
            else
            {
                // Count of characters after the first '.' or ',', e.g. "12.345" has the point at index 2,
                // so 6 - 2 - 1 = 3 decimals.
                foDouble.m_nPrecision = ( _sText.Length - nDecimalPos ) - 1;
            }
        }

        return true;
    }

}
