// Stand-in for the host application: the application's global constants.
namespace Brimeto.SCS900
{
    public static class GlobalConstants
    {
        public const string KEY_MAP = "GlobalConstants.KEY_MAP";
        public const string KEY_PROPAGATION_ALIGNMENT_POINTS = "GlobalConstants.KEY_PROPAGATION_ALIGNMENT_POINTS";
        public const string KEY_SHOULD_EDIT_ALIGNMENT_BASED_POINTS = "GlobalConstants.KEY_SHOULD_EDIT_ALIGNMENT_BASED_POINTS";
        public const string KEY_DISABLE_ACTIONLINE_OPTION = "GlobalConstants.KEY_DISABLE_ACTIONLINE_OPTION";
        public const string CHECK_POINT_SUFFIX = "_CHK";
        public const string CHECK_DESIGN_POINT_SUFFIX = "_DES";
    }
}
