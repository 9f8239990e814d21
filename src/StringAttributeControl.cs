/*
 * Binds a string attribute to an editable text field. The constructor labels the field with the
 * attribute's name and fills it with the user value, or with the default when there is none.
 * ApplyValue checks the entered text's length and then stores it as the user value.
 */
using System.Collections.Generic;
using Brimeto.Notelib;

using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;

class StringAttributeControl : AttributeControl
{
    protected IGCEditableTextControl TextControl;

    public StringAttributeControl(
        IGCUIFactory _ufUIFactory,
        FXLAttribute _uValue
        )
        : base(_ufUIFactory, _uValue)
    {
        // The cast throws if the attribute is not a string attribute.
        FXLStringAttribute _foAttribute     = (FXLStringAttribute)DataAttribute;

        TextControl = UIFactory.CreateEditableTextControl();
        TextControl.LabelText                = NLSmartString.FromFixedText( _uValue.m_sName );
        TextControl.ValueWidthType           = UIControlWidthType.NARROW;

        if ( _foAttribute.IsUserValueAvailable() )
        {
            TextControl.ValueText            = (NLSmartString)NLSmartString.FromFixedText( _foAttribute.GetUserValue() );
        }
        else
        {
             TextControl.ValueText           = (NLSmartString)NLSmartString.FromFixedText( _foAttribute.m_sDefault );
        }            
    }

    public override IEnumerable<IGCUIControl> GetUIControls()
    {
        yield return TextControl;
    }

    public override bool ApplyValue(out NLSmartString _nlsError)
    {            
        FXLStringAttribute foAttribute  = (FXLStringAttribute)DataAttribute;

        // Start off assuming no error
        _nlsError = NLSmartString.Empty;

        // A negative maximum means no limit. For example, with a maximum of 5, "abcdef" (6
        // characters) is rejected and the stored user value stays unchanged.
        if ( (foAttribute.m_nMaxLength >= 0) &&
             ((TextControl.ValueText.ToString().Length) > foAttribute.m_nMaxLength) )
        {
            _nlsError = SCS900Strings.Err_TextLongerThanMaxFormat(NLSmartString.From(foAttribute.m_nMaxLength));
            return false;
        }       

        // Value is good.
        foAttribute.SetUserValue(TextControl.ValueText.ToString());
        
        return true;
    }
}
