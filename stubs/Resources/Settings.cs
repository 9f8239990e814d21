// Stand-in for the host application: Brimeto.SCS900.Framework.Settings, the settings stores and the camera's events.
namespace Brimeto.SCS900.Framework.Settings
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>A store of settings, by group and key.</summary>
    public interface ISettings
    {
        bool ReadSetting(string group, string key, ref string value);

        void WriteSetting(string group, string key, string value);
    }

    /// <summary>Settings kept in memory, by group and key.</summary>
    public abstract class SettingsStore : ISettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>Gives the value stored under group and key; leaves <paramref name="value"/> alone and answers false when there is none.</summary>
        public bool ReadSetting(string group, string key, ref string value)
        {
            string stored;
            if (values.TryGetValue(group + "\n" + key, out stored))
            {
                value = stored;
                return true;
            }

            return false;
        }

        public void WriteSetting(string group, string key, string value)
        {
            values[group + "\n" + key] = value;
        }
    }

    /// <summary>The settings of the open site; its files live in <see cref="FilePath"/>.</summary>
    public sealed class SiteSettings : SettingsStore
    {
        public static SiteSettings Instance { get; } = new SiteSettings();

        public string FilePath { get; set; } = string.Empty;
    }

    /// <summary>The settings shared by all sites of the project.</summary>
    public sealed class AllSiteSettings : SettingsStore
    {
        public static AllSiteSettings Instance { get; } = new AllSiteSettings();

        /// <summary>The folder of the open project.</summary>
        public static string ProjectPath { get; set; } = string.Empty;
    }

    /// <summary>The settings of the open work order; photos go to <see cref="MediaPath"/>.</summary>
    public sealed class WOSettings : SettingsStore
    {
        public static WOSettings Instance { get; } = new WOSettings();

        public string MediaPath { get; set; } = string.Empty;

        /// <summary>The first name "Photo_N.jpg" (N from 1) with no file of that name in <see cref="MediaPath"/>.</summary>
        public string GetNextAvailableWOPhotoName()
        {
            for (int n = 1; ; n++)
            {
                string name = "Photo_" + n + ".jpg";
                if (string.IsNullOrEmpty(MediaPath) || !File.Exists(Path.Combine(MediaPath, name)))
                {
                    return name;
                }
            }
        }
    }

    /// <summary>The video properties of a camera.</summary>
    public enum CameraVideoPropertyId
    {
        Brightness,
        Contrast,
        Saturation,
        WhiteBalance,
    }

    /// <summary>A picture was taken and stored in <see cref="Filename"/>.</summary>
    public class CameraSnappedEventArgs : EventArgs
    {
        public CameraSnappedEventArgs(string filename)
        {
            Filename = filename;
        }

        public string Filename { get; }
    }

    /// <summary>Taking a picture failed.</summary>
    public class CameraSnapFailedEventArgs : EventArgs
    {
        public CameraSnapFailedEventArgs(ErrorCodes errorCode)
        {
            ErrorCode = errorCode;
        }

        public enum ErrorCodes
        {
            Unknown = 0,
            NoSpace = 1,
        }

        public ErrorCodes ErrorCode { get; }
    }
}
