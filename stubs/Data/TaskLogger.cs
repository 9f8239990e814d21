// Stand-in for the host application: the task log of the job (sections of text kept in memory).
namespace Brimeto.SCS900.Data.DataManagement
{
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.Notelib.Units;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// The job's task log: every section started is kept, with what was written into it.
    /// </summary>
    public class GCTaskLogger
    {
        private readonly List<GCTaskSection> sections = new List<GCTaskSection>();

        public IList<GCTaskSection> Sections
        {
            get { return sections; }
        }

        public IGCTaskSection StartSection(NLSmartString title, LoggerFlags flags)
        {
            var section = new GCTaskSection(title, flags);
            sections.Add(section);
            return section;
        }
    }

    /// <summary>
    /// One section of the task log: its title and lines.
    /// </summary>
    public class GCTaskSection : IGCTaskSection
    {
        private readonly List<string> lines = new List<string>();

        public GCTaskSection(NLSmartString title, LoggerFlags flags)
        {
            Title = title;
            Flags = flags;
        }

        public NLSmartString Title { get; }

        public LoggerFlags Flags { get; }

        public bool IsSaved { get; private set; }

        public IList<string> Lines
        {
            get { return lines; }
        }

        public CoordinateOrders CoordinateOrder { get; set; }

        public void AddLLH(NLGeodeticLocation location)
        {
            lines.Add(location == null ? string.Empty : location.ToString());
        }

        public void AddNEZ(NLLocation location)
        {
            lines.Add(FormatNez(location));
        }

        public void AddNEZ(NLSmartString label, NLLocation location)
        {
            lines.Add(label + ": " + FormatNez(location));
        }

        public void AddReportGroupItem(ReportGroupItem item)
        {
            lines.Add(item == null ? string.Empty : item.ToString());
        }

        public void AddSingleDistance(NLSmartString label, double distance, bool showUnits)
        {
            lines.Add(label + ": " + distance.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void AddText(NLSmartString label, NLSmartString text)
        {
            lines.Add(label + ": " + text);
        }

        public void Save()
        {
            IsSaved = true;
        }

        private static string FormatNez(NLLocation location)
        {
            if (location == null)
            {
                return string.Empty;
            }

            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "N {0} E {1} Z {2}", location.y, location.x, location.z);
        }
    }
}
