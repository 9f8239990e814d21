/*
 * Lets a plain NLSmartString be passed wherever an INLFormattableSmartString is expected, because
 * both the interface call and ToString return Value.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;

class FormattableText : INLFormattableSmartString
{
    public string Text;
    public NLSmartString Value;

    public FormattableText()
    {
    }

    #region INLFormattableSmartString Members

    NLSmartString INLFormattableSmartString.ToSmartString()
    {
        return Value;
    }

    #endregion

    public override string ToString()
    {
        return Value.ToString();
    }
}
