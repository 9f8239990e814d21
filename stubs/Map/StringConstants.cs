// Stand-in for the host application: argument keys shared by the check workflows.
namespace Brimeto.SCS900.Framework.Util
{
    public static class StringConstants
    {
        public const string str_ShowAdditionalOffsets = "StringConstants.str_ShowAdditionalOffsets";
        public const string str_InspectionResultsKey = "StringConstants.str_InspectionResultsKey";
    }
}
