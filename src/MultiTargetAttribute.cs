/*
 * Can mark an assembly, type, member or parameter, and may be applied more than once to the same
 * target. Each instance keeps three flags and a label, which map onto fields with different names:
 * Enabled uses showNameIfEmpty, Visible uses overrideName and Searchable uses
 * autoToggleVisibility. Properties not named in the attribute usage keep their constructor
 * defaults.
 */
using System;
using System.Runtime.InteropServices;

[
    AttributeUsage(
        AttributeTargets.Assembly |
        AttributeTargets.Class | AttributeTargets.Interface | 
        AttributeTargets.Struct | AttributeTargets.Enum | 
        AttributeTargets.Delegate | AttributeTargets.Event |
        AttributeTargets.Method | AttributeTargets.Field |
        AttributeTargets.Property | AttributeTargets.Parameter,
        AllowMultiple = true, Inherited = false),
    ComVisible(true)
]
sealed internal class MultiTargetAttribute : System.Attribute
{
    #region Private Fields

    private bool showNameIfEmpty;
    private bool overrideName;
    private string overrideNameString;
    private bool autoToggleVisibility;

    #endregion

    #region Construction

    /// <summary>
    /// All three flags start true and Label starts as String.Empty, so reading Label before it is
    /// set never gives null.
    /// </summary>
    public MultiTargetAttribute()
    {
        this.showNameIfEmpty = true;
        this.overrideName = true;
        this.overrideNameString = String.Empty;
        this.autoToggleVisibility = true;
    }

    #endregion

    public bool Enabled
    {
        get
        {
            return this.showNameIfEmpty;
        }

        set
        {
            this.showNameIfEmpty = value;
        }
    }

    public bool Visible
    {
        get
        {
            return this.overrideName;
        }

        set
        {
            this.overrideName = value;
        }
    }

    public String Label
    {
        get
        {
            return this.overrideNameString;
        }

        set
        {
            this.overrideNameString = value;
        }
    }

    public bool Searchable
    {
        get { return autoToggleVisibility; }
        set { autoToggleVisibility = value; }
    }
}
