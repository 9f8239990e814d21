// Stand-in for the host application: data keys of the report and photo workflows.
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ArgLabels
    {
        /// <summary>The report type (a <see cref="GeneralReportArgs.eGeneralReportType"/>).</summary>
        public const string REPORT_GENERAL_ARG_TYPE = GeneralReportWorkflowArgs.ReportTypeString;

        /// <summary>What the report is about: a point, a location or a <see cref="GeneralReportArgs.GeneralLineInfomation"/>.</summary>
        public const string GENERAL_POINT_ARG_POINT = GeneralReportWorkflowArgs.InfomationObjectString;

        public const string PHOTO_ARG_FILE_PATH = "ArgLabels.PHOTO_ARG_FILE_PATH";
        public const string PHOTO_ARG_FILE_NAME = "ArgLabels.PHOTO_ARG_FILE_NAME";
        public const string PHOTO_ARG_VIEW_ONLY = "ArgLabels.PHOTO_ARG_VIEW_ONLY";
    }
}
