// Stand-in for the host application: the report documents (RTF) made from a feature code's attribute values.
namespace Brimeto.SCS900.Data.RTF
{
    using System.IO;
    using System.Reflection;
    using System.Text;
    using Brimeto.SCS900.Framework.Application;
    using Brimeto.SCS900.Framework.Data;

    public static class RTFDocument
    {
        /// <summary>The supervisor report templates the job holds, by name (none until a test puts some in).</summary>
        public static System.Collections.Generic.Dictionary<string, FxlCode> SupervisorReports { get; } =
            new System.Collections.Generic.Dictionary<string, FxlCode>();

        public static System.Collections.Generic.List<string> SupervisorReportNames
        {
            get { return new System.Collections.Generic.List<string>(SupervisorReports.Keys); }
        }

        /// <summary>A blank record of the named template's code, or null when there is no such template.</summary>
        public static FxlCodeAttribute GetCodeAttribute(string reportName)
        {
            return reportName != null && SupervisorReports.TryGetValue(reportName, out FxlCode code) ? new FxlCodeAttribute(code) : null;
        }

        /// <summary>
        /// Writes a plain RTF report of the code and its entered attribute values to
        /// &lt;directory&gt;/&lt;code&gt;.rtf. False when the directory does not exist.
        /// </summary>
        public static bool CreateReport(string directory, FxlCodeAttribute code, IApplication application)
        {
            if (code == null || !Directory.Exists(directory))
            {
                return false;
            }

            string codeName = code.GetCodeName()?.ToString() ?? string.Empty;
            var text = new StringBuilder("{\\rtf1\\ansi ").Append(Escape(codeName)).Append("\\par\n");
            for (int i = 0; i < code.GetAttributeCount(); i++)
            {
                code.GetAttribute(i, out FXLAttribute attribute);
                MethodInfo getValue = attribute.GetType().GetMethod("GetUserValue", System.Type.EmptyTypes);
                object value = attribute.IsUserValueAvailable() && getValue != null ? getValue.Invoke(attribute, null) : null;
                text.Append(Escape(attribute.m_sName)).Append(": ").Append(Escape(value?.ToString() ?? string.Empty)).Append("\\par\n");
            }

            text.Append('}');
            File.WriteAllText(Path.Combine(directory, (codeName.Length == 0 ? "Report" : codeName) + ".rtf"), text.ToString());
            return true;
        }

        private static string Escape(string text)
        {
            return (text ?? string.Empty).Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}");
        }
    }
}
