using System.Collections.Generic;

using Brimeto.Notelib;

using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;

/// <summary>
/// Base for one settings-panel control bound to a single attribute; subclasses supply the UI
/// controls and validation.
/// </summary>
internal class AttributeControl
{
// inherited member variables
    protected FXLAttribute                          DataAttribute;
    protected IGCUIFactory                          UIFactory;

// base member function
    public AttributeControl(
        IGCUIFactory _ufUIFactory,
        FXLAttribute _foAttribute
        )
    {
        DataAttribute               = _foAttribute;
        UIFactory                   = _ufUIFactory;
    }

    public FXLAttribute GetDataAttribute()
    {
        return DataAttribute;
    }

//virtual member functions
    public virtual IEnumerable<IGCUIControl>  GetUIControls()
    {
        yield break;
    }

    /// <summary>
    /// Returns false with an error message to reject the entry; the base accepts everything.
    /// </summary>
    public virtual bool ApplyValue(out NLSmartString _nlsError)
    {
        _nlsError = NLSmartString.Empty;
        return true;
    }

    public virtual void Refresh()
    {
    }

    /// <summary>
    /// The UI controls of the entry: those of GetUIControls unless a subclass lists its own.
    /// </summary>
    public virtual IEnumerable<IGCUIControl>  GetControls()
    {
        return GetUIControls();
    }

    /// <summary>
    /// Checks the entry and, when it is valid, keeps its value in the attribute (ApplyValue).
    /// </summary>
    public virtual bool IsValueValid(out NLSmartString _nlsError)
    {
        return ApplyValue(out _nlsError);
    }
}
