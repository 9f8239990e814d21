// Stand-in for the host application: Brimeto.Notelib helper classes (ticks, target heights, file names, process, settings, memory).
namespace Brimeto.Notelib
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Small system helpers.
    /// </summary>
    public static class NLHelpers
    {
        /// <summary>Milliseconds since the system started, wrapping like the Win32 tick count.</summary>
        public static uint SafeGetTickCount()
        {
            return unchecked((uint)Environment.TickCount);
        }
    }

    /// <summary>
    /// Target height and file name helpers. A slope height is measured from the ground mark to the rim of a round
    /// target of radius SlopeMeasureRadius; the vertical height is the other leg of that right triangle.
    /// </summary>
    public static class NLHelper
    {
        /// <summary>Horizontal distance (metres) from the target's centre line to the rim a slope height is measured to.</summary>
        public const double SlopeMeasureRadius = 0.1;

        /// <summary>The shortest slope height there can be: the rim resting on the mark.</summary>
        public static double GetMinSlopeHeight()
        {
            return SlopeMeasureRadius;
        }

        /// <summary>What a file name may not hold: the platform's invalid characters and those of the device's file names.</summary>
        internal static readonly char[] InvalidFileNameChars = (new string(System.IO.Path.GetInvalidFileNameChars()) + "\\/:*?\"<>|").ToCharArray();

        /// <summary>The characters of the file name that a file name may not hold, each once; empty if none.</summary>
        public static string GetInvalidFileNameChars(string fileName)
        {
            StringBuilder found = new StringBuilder();
            char[] invalid = InvalidFileNameChars;
            foreach (char c in fileName ?? string.Empty)
            {
                if (Array.IndexOf(invalid, c) >= 0 && found.ToString().IndexOf(c) < 0)
                {
                    found.Append(c);
                }
            }

            return found.ToString();
        }

        public static double ConvertSlopeToVerticalHeight(double slopeHeight)
        {
            if (NLConstants.IsMissingValue(slopeHeight))
            {
                return slopeHeight;
            }

            double squared = slopeHeight * slopeHeight - SlopeMeasureRadius * SlopeMeasureRadius;
            return squared > 0.0 ? Math.Sqrt(squared) : 0.0;
        }

        public static double ConvertVerticalToSlopeHeight(double verticalHeight)
        {
            if (NLConstants.IsMissingValue(verticalHeight))
            {
                return verticalHeight;
            }

            return Math.Sqrt(verticalHeight * verticalHeight + SlopeMeasureRadius * SlopeMeasureRadius);
        }
    }

    /// <summary>
    /// Process level calls.
    /// </summary>
    public static class NLWinAPI
    {
        public static string GetExecutableFileName()
        {
            using (Process process = Process.GetCurrentProcess())
            {
                return process.MainModule.FileName;
            }
        }
    }

    /// <summary>
    /// A settings store: values by section and key, kept in memory, and the folder the settings belong to.
    /// </summary>
    public class NLSettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string FilePath { get; set; } = string.Empty;

        /// <summary>Gives the value stored under section and key; leaves <paramref name="value"/> alone and answers false when there is none.</summary>
        public bool ReadSetting(string section, string key, ref string value)
        {
            string stored;
            if (values.TryGetValue(section + "\n" + key, out stored))
            {
                value = stored;
                return true;
            }

            return false;
        }

        public void WriteSetting(string section, string key, string value)
        {
            values[section + "\n" + key] = value;
        }
    }

    /// <summary>
    /// A snapshot of the memory use of this process.
    /// </summary>
    public class NLMemoryReport
    {
        private NLMemoryReport(string textReport)
        {
            TextReport = textReport;
        }

        public string TextReport { get; }

        /// <summary>The storage folders (the device's stores) whose use the report tells; none until set.</summary>
        public static IList<string> StorageFolders { get; } = new List<string>();

        public static NLMemoryReport CreateReport()
        {
            StringBuilder text = new StringBuilder();
            using (Process process = Process.GetCurrentProcess())
            {
                process.Refresh();
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "Working set: {0} KB", process.WorkingSet64 / 1024));
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "Private memory: {0} KB", process.PrivateMemorySize64 / 1024));
                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "Virtual memory: {0} KB", process.VirtualMemorySize64 / 1024));
            }

            text.AppendLine(string.Format(CultureInfo.InvariantCulture, "Managed heap: {0} KB", GC.GetTotalMemory(false) / 1024));
            foreach (string folder in StorageFolders)
            {
                if (!System.IO.Directory.Exists(folder))
                {
                    text.AppendLine(string.Format(CultureInfo.InvariantCulture, "Storage {0}: not found", folder));
                    continue;
                }

                long bytes = 0;
                int files = 0;
                foreach (string file in System.IO.Directory.GetFiles(folder, "*", System.IO.SearchOption.AllDirectories))
                {
                    bytes += new System.IO.FileInfo(file).Length;
                    files++;
                }

                text.AppendLine(string.Format(CultureInfo.InvariantCulture, "Storage {0}: {1} bytes in {2} files", folder, bytes, files));
            }

            return new NLMemoryReport(text.ToString());
        }
    }
}
