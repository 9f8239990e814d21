/*
 * Marks a class, once and without inheritance, with a fixed Required flag and a settable Enabled
 * flag. The constructor fixes Required, and Enabled starts true until it is set.
 */
using System;

using System.Runtime.InteropServices;

[
    System.AttributeUsage(
        System.AttributeTargets.Class,
        AllowMultiple = false, Inherited = false),
    ComVisible(true)
]
sealed class ClassTargetAttribute : System.Attribute
{
    #region Private Fields

    private System.Boolean render;
    private bool supporterMode;

    #endregion

    #region Construction

    /// <summary>
    /// Enabled is always true right after construction, whatever value is passed in.
    /// </summary>
    public ClassTargetAttribute(System.Boolean render)
    {
        this.render = render;
        this.supporterMode = true;
    }

    #endregion
    #region Public Properties

    /// <summary>
    /// Read-only, so its value can only be given as the constructor argument.
    /// </summary>
    public System.Boolean Required
    {
        get
        {
            return this.render;
        }
    }

    public bool Enabled
    {
        get
        {
            return this.supporterMode;
        }

        set
        {
            this.supporterMode = value;
        }
    }

    #endregion
}
