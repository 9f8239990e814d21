// Stand-in for the host application: the names the top (information) bars and their configuration use.
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.UI
{
    public static class Topbar
    {
        /// <summary>The args data holding the StringParam of the first and second bar (what features hand the configuration).</summary>
        public const string TOPBAR_STR1ARG = WorkflowParameterNames.TOPBAR1;
        public const string TOPBAR_STR2ARG = WorkflowParameterNames.TOPBAR2;

        /// <summary>The columns of a bar's configuration table.</summary>
        public const string KEY_SHOW_IN_INFOBAR_LIST = "ShowInInfobarList";
        public const string KEY_VALUE = "Value";
        public const string KEY_ENABLED = "Enabled";
    }
}
