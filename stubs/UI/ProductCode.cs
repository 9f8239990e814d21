// Stand-in for the host application: the internal names of the platforms the application runs on.
namespace Brimeto.SCS900.UI
{
    public static class PRODUCT_CODE
    {
        public const string PLATFORM_NAME_TDC003 = "TDC003";
    }
}
