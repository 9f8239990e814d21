// Stand-in for the host application: the args keys of the entry (height) workflows.
namespace Brimeto.SCS900.Framework.Workflow
{
    public static class ENTER_MODEL_KEYS
    {
        /// <summary>The measure mode the height is entered for (MEASUREMODE).</summary>
        public const string MEASUREMODE = "ENTER_MODEL_KEYS.MEASUREMODE";
    }
}
