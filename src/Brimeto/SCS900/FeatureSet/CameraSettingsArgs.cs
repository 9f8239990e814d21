/*
 * Holds camera options for a workflow step: seven parameters persisted in the "Camera" group of
 * site settings, plus per-instance data entries that describe what one camera supports. The
 * constructor registers both kinds with the base workflow args, and InitFromCamera then queries a
 * camera and fills the data entries. The Show* properties are read from those entries, so a
 * settings screen can hide controls for features the camera lacks. Before InitFromCamera runs,
 * flash and white balance report visible, while brightness, contrast, saturation and resolution
 * report hidden because their entries start null.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class CameraSettingsArgs: BaseWorkflowArgs
    {      
        /// <summary>
        /// Marker values taken from the two ends of the int range. Brightness, Contrast and
        /// Saturation default to USE_DEFAULT, and WhiteBalance defaults to USE_AUTO. These fields
        /// are not readonly, but reassigning them later does not change the defaults of params that
        /// were already constructed.
        /// </summary>
        public static int USE_DEFAULT = Int32.MinValue;
        public static int USE_AUTO = Int32.MaxValue;
        public static readonly int DEFAULT_RESOLUTION_X = 640;
        public static readonly int DEFAULT_RESOLUTION_Y = 480;

        /// <summary>
        /// Keys for the per-instance data entries registered in the constructor; each property
        /// below reads and writes its entry through GetData/SetData using its key.
        /// </summary>
        private string SHOW_FLASH_SETTINGS_DATATYPE = "CameraSettingsArgs.ShowFlashSettings";
        private string BRIGHTNESS_RANGE_DATATYPE = "CameraSettingsArgs.BrightnessRange";
        private string CONTRAST_RANGE_DATATYPE = "CameraSettingsArgs.ContrastRange";
        private string SATURATION_RANGE_DATATYPE = "CameraSettingsArgs.SaturationRange";
        private string SHOW_WHITE_BALANCE_SETTINGS_DATATYPE = "CameraSettingsArgs.ShowWhiteBalanceSettings";
        private string RESOLUTION_VALUES_DATATYPE = "CameraSettingsArgs.ResolutionValues";
        private string DEFAULT_RESOLUTION_DATATYPE = "CameraSettingsArgs.DefaultResolution";
        private string CAMERA_DATATYPE = "FrmCameraSettings.Camera";
#pragma warning disable 168, 219
        /// <summary>
        /// Static initializers run in textual order, so SETTINGS must stay above the params that
        /// take it, or they would receive null. Every instance adds these same static param
        /// objects.
        /// </summary>
        private static ArgSettings SETTINGS = new ArgSettings(new ISettings[] { SiteSettings.Instance }, "Camera");
        public static BoolParam FlashEnabled = new BoolParam("FlashEnabled", SETTINGS, false);
        public static IntParam Brightness = new IntParam("Brightness", SETTINGS, USE_DEFAULT);
        public static IntParam Contrast = new IntParam("Contrast", SETTINGS, USE_DEFAULT);
        public static IntParam Saturation = new IntParam("Saturation", SETTINGS, USE_DEFAULT);
        public static IntParam WhiteBalance = new IntParam("WhiteBalance", SETTINGS, USE_AUTO);
        public static IntParam ResolutionX = new IntParam("ResolutionX", SETTINGS, DEFAULT_RESOLUTION_X);
        public static IntParam ResolutionY = new IntParam("ResolutionY", SETTINGS, DEFAULT_RESOLUTION_Y);
#pragma warning restore 168, 219

        public bool ShowFlashSettings
        {
            // The cast unboxes the stored value and depends on the entry holding a bool, which the
            // constructor's default of true supplies.
            get { return (bool) GetData(SHOW_FLASH_SETTINGS_DATATYPE); }
            set { SetData(SHOW_FLASH_SETTINGS_DATATYPE, value); }
        }


        public bool ShowBrightnessSettings
        {
            // True only once a non-null range has been stored; the entry is registered with null.
            get { return BrightnessRange != null; }
        }

        public CameraVideoPropertyRange BrightnessRange
        {
            get { return (CameraVideoPropertyRange) GetData(BRIGHTNESS_RANGE_DATATYPE); }
            set { SetData(BRIGHTNESS_RANGE_DATATYPE, value); }
        }


        public bool ShowContrastSettings
        {
            get { return ContrastRange != null; }
        }

        public CameraVideoPropertyRange ContrastRange
        {
            get { return (CameraVideoPropertyRange) GetData(CONTRAST_RANGE_DATATYPE); }
            set { SetData(CONTRAST_RANGE_DATATYPE, value); }
        }


        public bool ShowSaturationSettings
        {
            get { return SaturationRange != null; }
        }

        public CameraVideoPropertyRange SaturationRange
        {
            get { return (CameraVideoPropertyRange) GetData(SATURATION_RANGE_DATATYPE); }
            set { SetData(SATURATION_RANGE_DATATYPE, value); }
        }


        public bool ShowWhiteBalanceSettings
        {
            get { return (bool) GetData(SHOW_WHITE_BALANCE_SETTINGS_DATATYPE); }
            set { SetData(SHOW_WHITE_BALANCE_SETTINGS_DATATYPE, value); }
        }


        public bool ShowResolutionSettings
        {
            // Requires a non-null list with at least one item, so an empty list hides the
            // resolution choices just as null does.
            get { return (ResolutionValues != null && ResolutionValues.Count > 0); }
        }

        public List<CameraResolution> ResolutionValues
        {
            get { return (List<CameraResolution>) GetData(RESOLUTION_VALUES_DATATYPE); }
            set { SetData(RESOLUTION_VALUES_DATATYPE, value); }
        }

        public CameraResolution DefaultResolution
        {
            get { return (CameraResolution) GetData(DEFAULT_RESOLUTION_DATATYPE); }
            set { SetData(DEFAULT_RESOLUTION_DATATYPE, value); }
        }

        /// <summary>
        /// Registers the shared params and the data entries; the defaults given here are what the
        /// Show* properties report until InitFromCamera overwrites them.
        /// </summary>
        public CameraSettingsArgs()
        {

            AddParam(FlashEnabled);
            AddParam(Brightness);
            AddParam(Contrast);
            AddParam(Saturation);
            AddParam(WhiteBalance);
            AddParam(ResolutionX);
            AddParam(ResolutionY);
            AddDataType(SHOW_FLASH_SETTINGS_DATATYPE, typeof (bool), (object) true);
            AddDataType(SHOW_WHITE_BALANCE_SETTINGS_DATATYPE, typeof (bool), (object) true);
            AddDataType(BRIGHTNESS_RANGE_DATATYPE, typeof (CameraVideoPropertyRange), null);
            AddDataType(CONTRAST_RANGE_DATATYPE, typeof (CameraVideoPropertyRange), null);
            AddDataType(SATURATION_RANGE_DATATYPE, typeof (CameraVideoPropertyRange), null);
            AddDataType(RESOLUTION_VALUES_DATATYPE, typeof (List<CameraResolution>), null);
            // Starts at 640x480, built from the same constants that default the ResolutionX and
            // ResolutionY params.
            AddDataType(DEFAULT_RESOLUTION_DATATYPE, typeof (CameraResolution), new CameraResolution(DEFAULT_RESOLUTION_X, DEFAULT_RESOLUTION_Y));
            // The camera entry is registered with its type only, and no property in this class
            // reads or writes it.
            AddDataType(CAMERA_DATATYPE, typeof(IGCCamera));
        }

        public void InitFromCamera(IGCCamera camera)
        {
            // The availability checks replace the constructor defaults of true for flash and white
            // balance.
            ShowFlashSettings = camera.IsCameraPropertyAvailable(CameraPropertyId.Flash);
            ShowWhiteBalanceSettings = camera.IsVideoPropertyAvailable(CameraVideoPropertyId.WhiteBalance);

            List<CameraResolution> resolutions;
            CameraResolution defaultResolution;
            camera.GetAvailableResolutions(out resolutions, out defaultResolution);
            ResolutionValues = resolutions;
            // DefaultResolution is set from the class constants (640x480); the defaultResolution
            // out value stays in the local variable.
            DefaultResolution = new CameraResolution(DEFAULT_RESOLUTION_X, DEFAULT_RESOLUTION_Y);

            // Each range is stored exactly as returned, so a null range hides its control through
            // the matching Show* property.
            BrightnessRange = camera.GetVideoPropertyRange(CameraVideoPropertyId.Brightness);
            ContrastRange = camera.GetVideoPropertyRange(CameraVideoPropertyId.Contrast);
            SaturationRange = camera.GetVideoPropertyRange(CameraVideoPropertyId.Saturation);
        }
    }
}
