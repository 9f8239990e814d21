// Stand-in for the host application: Brimeto.SCS900.Framework.Utilities, keyed entry lists.
namespace Brimeto.SCS900.Framework.Utilities
{
    using System.Collections.Generic;
    using Brimeto.Notelib;

    /// <summary>An entry: a key, the text shown for it, and any further values.</summary>
    public class EntryItem<T> : INLFormattableSmartString
    {
        private readonly NLSmartString text;

        public EntryItem(T key, NLSmartString text, params object[] values)
        {
            Key = key;
            this.text = text ?? NLSmartString.Empty;
            Values = new List<object>(values ?? new object[0]);
        }

        public T Key { get; }

        public List<object> Values { get; }

        public NLSmartString ToSmartString()
        {
            return text;
        }

        public override string ToString()
        {
            return text.ToString();
        }
    }

    /// <summary>A list of entries, found by key or by position.</summary>
    public class EntryItemList<T> : List<EntryItem<T>>
    {
        public void Add(T key, NLSmartString text, params object[] values)
        {
            Add(new EntryItem<T>(key, text, values));
        }

        public void AddToTop(T key, NLSmartString text, params object[] values)
        {
            Insert(0, new EntryItem<T>(key, text, values));
        }

        /// <summary>The first entry with this key, or null.</summary>
        public EntryItem<T> GetByKey(T key)
        {
            return Find(e => EqualityComparer<T>.Default.Equals(e.Key, key));
        }

        public EntryItem<T> GetByIndex(int index)
        {
            return this[index];
        }
    }
}

namespace Brimeto.SCS900.Framework.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Workflow;

    /// <summary>How a component's version compares with the versions this application supports.</summary>
    public enum VersionCompare
    {
        Same,
        VersionLessThan,
        VersionGreaterThan,
        Unsupported,
    }

    /// <summary>Whether the version warning is forced on (the masked bits equal <see cref="DisplayVersionWarning"/>).</summary>
    [System.Flags]
    public enum DisplayVersionWarningFlags
    {
        None = 0,
        DisplayVersionWarning = 1,
        DisplayVersionWarningMask = 1,
    }

    /// <summary>One entry of the version list: a name, a description and its parts.</summary>
    public class ComponentItem
    {
        public ComponentItem(NLSmartString name, NLSmartString description)
        {
            Name = name;
            Description = description;
        }

        public NLSmartString Name { get; }

        public NLSmartString Description { get; }

        public List<ComponentItem> SubComponents { get; } = new List<ComponentItem>();

        public bool HasSubComponents
        {
            get { return SubComponents.Count > 0; }
        }

        public NLSmartString GetDescription()
        {
            return Description;
        }
    }

    /// <summary>An entry that only informs; it may be in an error state.</summary>
    public class InfoComponentItem : ComponentItem
    {
        public InfoComponentItem(NLSmartString name, NLSmartString description, bool inErrorState)
            : base(name, description)
        {
            InErrorState = inErrorState;
        }

        public bool InErrorState { get; }
    }

    /// <summary>An entry with a version: the one installed and the latest one supported.</summary>
    public class VersionedComponentItem : ComponentItem
    {
        public VersionedComponentItem(NLSmartString name, NLSmartString versionName, string currentVersion, string latestSupportedVersion, VersionCompare versionState)
            : base(name, versionName)
        {
            VersionName = versionName;
            CurrentVersion = currentVersion;
            LatestSupportedVersion = latestSupportedVersion;
            VersionState = versionState;
        }

        public NLSmartString VersionName { get; }

        public string CurrentVersion { get; }

        public string LatestSupportedVersion { get; }

        public VersionCompare VersionState { get; }

        /// <summary>Reads "major.minor.build.revision" (up to four numbers; a part that is no number counts as 0).</summary>
        public static Version VersionFromString(string text)
        {
            int[] parts = new int[4];
            string[] fields = (text ?? string.Empty).Trim().Split('.');
            for (int i = 0; i < fields.Length && i < parts.Length; i++)
            {
                string digits = new string(fields[i].Trim().TakeWhile(char.IsDigit).ToArray());
                int number;
                parts[i] = int.TryParse(digits, out number) ? number : 0;
            }

            return new Version(parts[0], parts[1], parts[2], parts[3]);
        }

        /// <summary>How <paramref name="version"/> stands against <paramref name="reference"/>.</summary>
        public static VersionCompare CompareVersions(Version version, Version reference)
        {
            int c = version.CompareTo(reference);
            if (c == 0)
            {
                return VersionCompare.Same;
            }

            return c < 0 ? VersionCompare.VersionLessThan : VersionCompare.VersionGreaterThan;
        }
    }

    /// <summary>Something that lists its components for the version page.</summary>
    public interface IComponentObject
    {
        void GetComponentItems(List<ComponentItem> items);
    }

    /// <summary>Keeps the components that show in the version page.</summary>
    public interface IComponentController
    {
        List<IComponentObject> Components { get; }

        void RegisterComponent(IComponentObject component);

        void UnregisterComponent(IComponentObject component);
    }

    /// <summary>Names the application gives to its own map objects.</summary>
    public static class GeneralSettings
    {
        /// <summary>The name of the alignment drawn while a road template is edited.</summary>
        public const string RoadTemplateAlignmentName = nameof(RoadTemplateAlignmentName);
    }

    /// <summary>The machine measure-up settings (values kept in memory).</summary>
    public static class MeasureupSettings
    {
        /// <summary>The argument key under which the selected measure-up item is handed to a workflow.</summary>
        public const string SettingValue = "MeasureupSettings.SettingValue";

        public static readonly IntParam Machine = new IntParam("MeasureupSettings.Machine", null, 0);

        public static readonly IntParam Curb_n_Gutter_Counter_ID = new IntParam("MeasureupSettings.Curb_n_Gutter_Counter_ID", null, 0);
    }

    /// <summary>The machine measure-up settings workflow, as a task keeps a reference to it.</summary>
    public class MeasurementSettingWorkflow
    {
    }
}
