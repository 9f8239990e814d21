// Stand-in for the host application: the GeneralReportArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Data;
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class GeneralReportArgs
    {
        /// <summary>The line and tap location a line information report is about.</summary>
        public class GeneralLineInfomation
        {
            public IGCPolyline m_line;
            public NLLocation m_locTap;
        }

        /// <summary>Data key of the report type (an <see cref="eGeneralReportType"/>).</summary>
        public const string kReportType = GeneralReportWorkflowArgs.ReportTypeString;

        /// <summary>What a general report is about. The k... and short names are other names of the same kinds.</summary>
        public enum eGeneralReportType
        {
            MeasuredIssue,
            eFreePickPoint,
            eLineInfo,
            ePoint,
            eReportLocations,
            eResultUploadDetail,
            eSystemInfo,
            kIntersections,

            FreeTap = eFreePickPoint,
            Line = eLineInfo,
            kFreePickPoint = eFreePickPoint,
            kLineInfo = eLineInfo,
            kPointInfo = ePoint,
            kIssueReport = MeasuredIssue
        }
    }
}
