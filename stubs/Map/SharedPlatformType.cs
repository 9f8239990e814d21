// Stand-in for the host application: the shared library's platform names (IApplication.PlatformInternalName).
namespace CODE.PT.IL.Shared.Resources
{
    public static class PlatformType
    {
        public const string PlatformPopAndMap = "PopAndMap";
    }
}
