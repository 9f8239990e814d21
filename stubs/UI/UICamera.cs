// Stand-in for the host application: the camera, its settings values and the camera control of the host UI.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Settings;

namespace Brimeto.SCS900.UI
{
    /// <summary>A picture size in pixels.</summary>
    public class CameraResolution
    {
        public CameraResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public override bool Equals(object obj)
        {
            return obj is CameraResolution other && other.Width == Width && other.Height == Height;
        }

        public override int GetHashCode()
        {
            return (Width * 397) ^ Height;
        }

        public override string ToString()
        {
            return Width.ToString(CultureInfo.InvariantCulture) + " x " + Height.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The value of a video property: a number, or the camera's automatic or default setting.</summary>
    public class CameraVideoProperty
    {
        public CameraVideoProperty(int value, bool useAuto, bool useDefault)
        {
            Value = value;
            UseAuto = useAuto;
            UseDefault = useDefault;
        }

        public int Value { get; }

        public bool UseAuto { get; }

        public bool UseDefault { get; }
    }

    /// <summary>The values a video property of a camera can take.</summary>
    public class CameraVideoPropertyRange
    {
        public CameraVideoPropertyRange(IEnumerable<int> values, int defaultValue, bool supportsAutoMode)
        {
            Values = new List<int>(values);
            DefaultValue = defaultValue;
            SupportsAutoMode = supportsAutoMode;
        }

        public List<int> Values { get; }

        public int DefaultValue { get; }

        public bool SupportsAutoMode { get; }
    }

    /// <summary>Texts for camera settings in choice lists.</summary>
    public static class CameraHelper
    {
        /// <summary>The white balance values offered besides automatic: the stand-in knows none.</summary>
        public static readonly int[] KnownWhiteBalanceValues = new int[0];

        /// <summary>A resolution as an entry of a choice list.</summary>
        public class ResolutionFormatter : INLFormattableSmartString
        {
            private readonly bool portrait;

            public ResolutionFormatter(bool portrait, CameraResolution value)
            {
                this.portrait = portrait;
                Value = value;
            }

            public CameraResolution Value { get; }

            public NLSmartString ToSmartString()
            {
                int w = portrait ? Value.Height : Value.Width;
                int h = portrait ? Value.Width : Value.Height;
                return NLSmartString.FromFixedText(w.ToString(CultureInfo.InvariantCulture) + " x " + h.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>A white balance as an entry of a choice list.</summary>
        public class WhiteBalanceFormatter : INLFormattableSmartString
        {
            public WhiteBalanceFormatter(CameraVideoProperty value)
            {
                Value = value;
            }

            public CameraVideoProperty Value { get; }

            public NLSmartString ToSmartString()
            {
                return Value.UseAuto ? NLSmartString.FromFixedText("Auto") : NLSmartString.FromFixedText(Value.Value.ToString(CultureInfo.InvariantCulture) + " K");
            }
        }
    }

    /// <summary>A camera of the device.</summary>
    public interface IGCCamera
    {
        bool IsCameraPropertyAvailable(CameraPropertyId id);

        bool IsVideoPropertyAvailable(CameraVideoPropertyId id);

        void GetAvailableResolutions(out List<CameraResolution> resolutions, out CameraResolution defaultResolution);

        CameraVideoPropertyRange GetVideoPropertyRange(CameraVideoPropertyId id);

        void ChangeVideoProperty(CameraVideoPropertyId id, CameraVideoProperty value);

        void ChangeFlash(bool enabled);

        void ChangeResolution(CameraResolution resolution, bool portrait);

        void StartStream();

        void StopStream();
    }

    /// <summary>The live picture of the camera and the snapshot taken.</summary>
    public interface IGCCameraControl : IGCUIControl
    {
        IGCCamera Camera { get; }

        bool IsInSnapshotPreviewMode { get; }

        event EventHandler<CameraSnappedEventArgs> PictureTaken;

        event EventHandler<CameraSnapFailedEventArgs> TakingPictureFailed;

        bool StartTakingPicture(string fileName, ImageFormat format, out bool pictureTaken);

        void EnterPreviewMode(string fileName);

        void ExitSnapshotPreviewMode();
    }

    /// <summary>
    /// A device without a camera: it offers no property, no resolution and no picture, and keeps
    /// what it is told.
    /// </summary>
    public class GCCamera : IGCCamera
    {
        public Dictionary<CameraVideoPropertyId, CameraVideoProperty> VideoProperties { get; } = new Dictionary<CameraVideoPropertyId, CameraVideoProperty>();

        public bool Flash { get; private set; }

        public CameraResolution Resolution { get; private set; }

        public bool Streaming { get; private set; }

        public bool IsCameraPropertyAvailable(CameraPropertyId id)
        {
            return false;
        }

        public bool IsVideoPropertyAvailable(CameraVideoPropertyId id)
        {
            return false;
        }

        public void GetAvailableResolutions(out List<CameraResolution> resolutions, out CameraResolution defaultResolution)
        {
            resolutions = new List<CameraResolution>();
            defaultResolution = null;
        }

        public CameraVideoPropertyRange GetVideoPropertyRange(CameraVideoPropertyId id)
        {
            return null;
        }

        public void ChangeVideoProperty(CameraVideoPropertyId id, CameraVideoProperty value)
        {
            VideoProperties[id] = value;
        }

        public void ChangeFlash(bool enabled)
        {
            Flash = enabled;
        }

        public void ChangeResolution(CameraResolution resolution, bool portrait)
        {
            Resolution = resolution;
        }

        public void StartStream()
        {
            Streaming = true;
        }

        public void StopStream()
        {
            Streaming = false;
        }
    }

    /// <summary>The camera control: with no camera, taking a picture fails.</summary>
    public class GCCameraControl : HeadlessControl, IGCCameraControl
    {
        public IGCCamera Camera { get; } = new GCCamera();

        public bool IsInSnapshotPreviewMode { get; private set; }

        public string PreviewFile { get; private set; }

        public event EventHandler<CameraSnappedEventArgs> PictureTaken;

        public event EventHandler<CameraSnapFailedEventArgs> TakingPictureFailed;

        public override string Display
        {
            get { return IsInSnapshotPreviewMode ? "[preview " + PreviewFile + "]" : "[camera]"; }
        }

        /// <summary>There is no camera: nothing is taken.</summary>
        public bool StartTakingPicture(string fileName, ImageFormat format, out bool pictureTaken)
        {
            pictureTaken = false;
            return false;
        }

        public void EnterPreviewMode(string fileName)
        {
            IsInSnapshotPreviewMode = true;
            PreviewFile = fileName;
        }

        public void ExitSnapshotPreviewMode()
        {
            IsInSnapshotPreviewMode = false;
            PreviewFile = null;
        }

        /// <summary>A picture handed in by a test, as the camera would report it.</summary>
        public void UserPictureTaken(string fileName)
        {
            PictureTaken?.Invoke(this, new CameraSnappedEventArgs(fileName));
        }

        /// <summary>A failure handed in by a test, as the camera would report it.</summary>
        public void UserPictureFailed(CameraSnapFailedEventArgs.ErrorCodes code)
        {
            TakingPictureFailed?.Invoke(this, new CameraSnapFailedEventArgs(code));
        }
    }
}
