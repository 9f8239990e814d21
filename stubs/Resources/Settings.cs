// Stand-in for the host application: Brimeto.SCS900.Framework.Settings, the settings stores and the camera's events.
namespace Brimeto.SCS900.Framework.Settings
{
    using System;
    using System.IO;
    using Brimeto.Notelib;

    /// <summary>A store of settings, by group and key.</summary>
    public interface ISettings
    {
        bool ReadSetting(string group, string key, ref string value);

        void WriteSetting(string group, string key, string value);
    }

    /// <summary>The settings of the open site; its files live in <see cref="FilePath"/>.</summary>
    public sealed class SiteSettings : NLSettings, ISettings
    {
        public static SiteSettings Instance { get; } = new SiteSettings();
    }

    /// <summary>The settings shared by all sites of the project.</summary>
    public sealed class AllSiteSettings : NLSettings, ISettings
    {
        public static AllSiteSettings Instance { get; } = new AllSiteSettings();

        /// <summary>The folder of the open project.</summary>
        public static string ProjectPath { get; set; } = string.Empty;
    }

    /// <summary>The settings of the open work order; photos go to <see cref="MediaPath"/>.</summary>
    public sealed class WOSettings : NLSettings, ISettings
    {
        public static WOSettings Instance { get; } = new WOSettings();

        public string MediaPath { get; set; } = string.Empty;

        /// <summary>The path in <see cref="MediaPath"/> of the first name "Photo_N.jpg" (N from 1) with no file there.</summary>
        public string GetNextAvailableWOPhotoName()
        {
            for (int n = 1; ; n++)
            {
                string name = "Photo_" + n + ".jpg";
                if (string.IsNullOrEmpty(MediaPath) || !File.Exists(Path.Combine(MediaPath, name)))
                {
                    return Path.Combine(MediaPath, name);
                }
            }
        }
    }

    /// <summary>The properties of a camera besides its video properties.</summary>
    public enum CameraPropertyId
    {
        Flash,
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
