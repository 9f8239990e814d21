/*
 * Declares workflow arguments that hold item lists for a first and a second top bar in each survey
 * workflow, each list stored as a string parameter. The static constructor runs first. It builds
 * one ArgSettings over the site settings, then creates each StringParam with a name and a default
 * string that TopbarConfigurationHelper.WriteTopbarSettings makes from a private TopbarItems
 * array. Each instance constructor registers the StringParam data type under the two setting keys
 * and adds the same sixteen static StringParam objects to that instance.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Settings;

namespace Brimeto.SCS900.FeatureSet
{
    public class TopbarSettingsArg : BaseWorkflowArgs
    {
        /// <summary>
        /// Key for the first top bar. The ArgSettings built in the static constructor uses this key
        /// for all sixteen parameters, and the instance constructor registers the StringParam data
        /// type under it.
        /// </summary>
        public const string TopbarSetting1 = "TopbarSetting1";
        /// <summary>
        /// Key for the second top bar. In this class it is used only for the data-type registration
        /// in the instance constructor and is never passed to an ArgSettings.
        /// </summary>
        public const string TopbarSetting2 = "TopbarSetting2";
        /// <summary>
        /// FIRSTTOPBAR and FIRST_TOPBAR_ARG have the same value as TopbarSetting1, and SECONDTOPBAR
        /// and SECOND_TOPBAR_ARG have the same value as TopbarSetting2, so changing either key
        /// string changes each of its aliases with it.
        /// </summary>
        public const string FIRSTTOPBAR = TopbarSetting1;
        public const string SECONDTOPBAR = TopbarSetting2;
        public const string FIRST_TOPBAR_ARG = TopbarSetting1;
        public const string SECOND_TOPBAR_ARG = TopbarSetting2;
        public const string CONFIGURE_TOPBARS_MODE_NAME = "ConfigureTopbarsModeName";
         
        /// <summary>
        /// Static parameters, one first and second pair per workflow. They stay null until the
        /// static constructor runs, and the runtime runs it before any instance is built or any
        /// static member is used.
        /// </summary>
        public static StringParam MeasureFirstTopbar;
        public static StringParam MeasureSecondTopbar;
        public static StringParam MeasureControlPointFirstTopbar;
        public static StringParam MeasureControlPointSecondTopbar;
        public static StringParam CheckPointFirstTopbar;
        public static StringParam CheckPointSecondTopbar;
        public static StringParam CheckLineFirstTopbar;
        public static StringParam CheckLineSecondTopbar;
        public static StringParam StakeoutSurfaceFirstTopbar;
        public static StringParam StakeoutSurfaceSecondTopbar;
        public static StringParam StakeoutPointFirstTopbar;
        public static StringParam StakeoutPointSecondTopbar;
        public static StringParam StakeoutLineFirstTopbar;
        public static StringParam StakeoutLineSecondTopbar;
        public static StringParam StakeoutRoadFirstTopbar;
        public static StringParam StakeoutRoadSecondTopbar;

        /// <summary>
        /// Default item lists passed to WriteTopbarSettings. The runtime runs these static field
        /// initializers before the static constructor body, so the arrays are filled by the time it
        /// reads them. Each array's element order is passed to WriteTopbarSettings unchanged.
        /// </summary>
        private static TopbarConfigurationHelper.TopbarItems[] optionsProfileFirst =
        { 
            TopbarConfigurationHelper.TopbarItems.antennaHeight,
            TopbarConfigurationHelper.TopbarItems.cut1, 
            TopbarConfigurationHelper.TopbarItems.dsnElv1 
        };

        private static TopbarConfigurationHelper.TopbarItems[] optionsProfileSecond =
        { 
            TopbarConfigurationHelper.TopbarItems.X, 
            TopbarConfigurationHelper.TopbarItems.Y 
        };

        /// <summary>
        /// Holds the same four items as optionsCheckPointFirst and optionsStakeoutSurfaceFirst, but
        /// as its own array, so editing one workflow's defaults leaves the others alone.
        /// </summary>
        private static TopbarConfigurationHelper.TopbarItems[] optionsControlPointFirst =
        { 
            TopbarConfigurationHelper.TopbarItems.antennaHeight, 
            TopbarConfigurationHelper.TopbarItems.X, 
            TopbarConfigurationHelper.TopbarItems.Y,
            TopbarConfigurationHelper.TopbarItems.Z 
        };

        private static TopbarConfigurationHelper.TopbarItems[] optionsControlPointSecond =
        { 
            TopbarConfigurationHelper.TopbarItems.X, 
            TopbarConfigurationHelper.TopbarItems.Y, 
            TopbarConfigurationHelper.TopbarItems.Z 
        };

        private static TopbarConfigurationHelper.TopbarItems[] optionsCheckPointFirst =
        { 
            TopbarConfigurationHelper.TopbarItems.antennaHeight,
            TopbarConfigurationHelper.TopbarItems.X, 
            TopbarConfigurationHelper.TopbarItems.Y,
            TopbarConfigurationHelper.TopbarItems.Z 
        };

        /// <summary>
        /// Holds the same three items as optionsCheckLineSecond, kept separate for the same reason.
        /// </summary>
        private static TopbarConfigurationHelper.TopbarItems[] optionsCheckPointSecond =
        { 
            TopbarConfigurationHelper.TopbarItems.GradeOffset, 
            TopbarConfigurationHelper.TopbarItems.ahead, 
            TopbarConfigurationHelper.TopbarItems.inward 
        };

        /// <summary>
        /// Holds the same items as optionsProfileFirst and optionsStakeoutLineSecond, so all three
        /// defaults get identical WriteTopbarSettings input while each can be edited independently.
        /// </summary>
        private static TopbarConfigurationHelper.TopbarItems[] optionsCheckLineFirst =
        { 
            TopbarConfigurationHelper.TopbarItems.antennaHeight,
            TopbarConfigurationHelper.TopbarItems.cut1, 
            TopbarConfigurationHelper.TopbarItems.dsnElv1 
        };

        private static TopbarConfigurationHelper.TopbarItems[] optionsCheckLineSecond =
        { 
            TopbarConfigurationHelper.TopbarItems.GradeOffset, 
            TopbarConfigurationHelper.TopbarItems.ahead, 
            TopbarConfigurationHelper.TopbarItems.inward 
        };

        private static TopbarConfigurationHelper.TopbarItems[] optionsStakeoutSurfaceFirst =
        { 
            TopbarConfigurationHelper.TopbarItems.antennaHeight,
            TopbarConfigurationHelper.TopbarItems.X,
            TopbarConfigurationHelper.TopbarItems.Y,
            TopbarConfigurationHelper.TopbarItems.Z 
        };

        /// <summary>
        /// This array and optionsStakeoutPointSecond are the longest lists, with seven items each.
        /// Both end with SlopeDistance, lat, lng and Height.
        /// </summary>
        private static TopbarConfigurationHelper.TopbarItems[] optionsStakeoutSurfaceSecond =
        { 
            TopbarConfigurationHelper.TopbarItems.X,
            TopbarConfigurationHelper.TopbarItems.Y,
            TopbarConfigurationHelper.TopbarItems.Z,
            TopbarConfigurationHelper.TopbarItems.SlopeDistance,
            TopbarConfigurationHelper.TopbarItems.lat,
            TopbarConfigurationHelper.TopbarItems.lng,
            TopbarConfigurationHelper.TopbarItems.Height 
        };

        private static TopbarConfigurationHelper.TopbarItems[] optionsStakeoutPointFirst =
        { 
            TopbarConfigurationHelper.TopbarItems.GradeOffset, 
            TopbarConfigurationHelper.TopbarItems.DeltaY, 
            TopbarConfigurationHelper.TopbarItems.DeltaX 
        };

        private static TopbarConfigurationHelper.TopbarItems[] optionsStakeoutPointSecond =
        { 
            TopbarConfigurationHelper.TopbarItems.antennaHeight,
            TopbarConfigurationHelper.TopbarItems.VerticalOffset,
            TopbarConfigurationHelper.TopbarItems.HorizontalOffset,
            TopbarConfigurationHelper.TopbarItems.SlopeDistance, 
            TopbarConfigurationHelper.TopbarItems.lat,
            TopbarConfigurationHelper.TopbarItems.lng,
            TopbarConfigurationHelper.TopbarItems.Height 
        };

        /// <summary>
        /// Also supplies the default for StakeoutRoadFirstTopbar, so a change here alters the
        /// default of both the line and the road first top bar.
        /// </summary>
        private static TopbarConfigurationHelper.TopbarItems[] optionsStakeoutLineFirst =
        { 
            TopbarConfigurationHelper.TopbarItems.GradeOffset, 
            TopbarConfigurationHelper.TopbarItems.ahead, 
            TopbarConfigurationHelper.TopbarItems.inward,
            TopbarConfigurationHelper.TopbarItems.measuredSta,
            TopbarConfigurationHelper.TopbarItems.measuredOffset 
        };

        private static TopbarConfigurationHelper.TopbarItems[] optionsStakeoutLineSecond =
        { 
            TopbarConfigurationHelper.TopbarItems.antennaHeight,
            TopbarConfigurationHelper.TopbarItems.cut1, 
            TopbarConfigurationHelper.TopbarItems.dsnElv1 
        };

        /// <summary>
        /// There is no separate array for the road first top bar. This one is the three line-second
        /// items followed by the two dualRoad items.
        /// </summary>
        private static TopbarConfigurationHelper.TopbarItems[] optionsStakeoutRoadSecond =
        { 
            TopbarConfigurationHelper.TopbarItems.antennaHeight,
            TopbarConfigurationHelper.TopbarItems.cut1, 
            TopbarConfigurationHelper.TopbarItems.dsnElv1,
            TopbarConfigurationHelper.TopbarItems.dualRoadFeatureSegCut,
            TopbarConfigurationHelper.TopbarItems.dualRoadFeatureSegDsnElv
        };

        /// <summary>
        /// Registers the StringParam data type for a key before adding parameters. TopbarSetting1
        /// is registered before MeasureFirstTopbar, and TopbarSetting2 is registered before
        /// MeasureSecondTopbar and the fourteen parameters after it.
        /// </summary>
        public TopbarSettingsArg()
        {
            this.AddDataType(TopbarSetting1, typeof(StringParam));
            this.AddParam(MeasureFirstTopbar);
            this.AddDataType(TopbarSetting2, typeof(StringParam));
            this.AddParam(MeasureSecondTopbar);
            // The remaining fourteen parameters are added with no further AddDataType calls, in
            // first-then-second order for each workflow.
            this.AddParam(MeasureControlPointFirstTopbar);
            this.AddParam(MeasureControlPointSecondTopbar);
            this.AddParam(CheckPointFirstTopbar);
            this.AddParam(CheckPointSecondTopbar);
            this.AddParam(CheckLineFirstTopbar);
            this.AddParam(CheckLineSecondTopbar);
            this.AddParam(StakeoutSurfaceFirstTopbar);
            this.AddParam(StakeoutSurfaceSecondTopbar);
            this.AddParam(StakeoutPointFirstTopbar);
            this.AddParam(StakeoutPointSecondTopbar);
            this.AddParam(StakeoutLineFirstTopbar);
            this.AddParam(StakeoutLineSecondTopbar);
            this.AddParam(StakeoutRoadFirstTopbar);
            this.AddParam(StakeoutRoadSecondTopbar);
        }

        /// <summary>
        /// Runs once for the type, before the first instance constructor, so every instance adds
        /// parameters that already exist with their defaults set.
        /// </summary>
        static TopbarSettingsArg()
        {
            // A single-element array, so the ArgSettings is built over AllSiteSettings.Instance as
            // its only settings source.
            ISettings[] siteSetting = new ISettings[] { AllSiteSettings.Instance };
            // One ArgSettings keyed on TopbarSetting1 is shared by all sixteen parameters,
            // including the second-top-bar ones. The parameters differ only in the name and
            // default passed to StringParam.
            ArgSettings ArgSetting = new ArgSettings(siteSetting, TopbarSettingsArg.TopbarSetting1);

        	// Each default is the string WriteTopbarSettings returns for the matching array. For
        	// example, MeasureFirstTopbar gets the string for antennaHeight, cut1 and dsnElv1,
        	// which is the same input that CheckLineFirstTopbar and StakeoutLineSecondTopbar
        	// receive.
        	MeasureFirstTopbar = new StringParam("MeasureFirstTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsProfileFirst));
            MeasureSecondTopbar = new StringParam("MeasureSecondTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsProfileSecond));
            MeasureControlPointFirstTopbar = new StringParam("MeasureControlPointFirstTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsControlPointFirst));
            MeasureControlPointSecondTopbar = new StringParam("MeasureControlPointSecondTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsControlPointSecond));
            CheckPointFirstTopbar = new StringParam("CheckPointFirstTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsCheckPointFirst));
        	CheckPointSecondTopbar = new StringParam("CheckPointSecondTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsCheckPointSecond));
            CheckLineFirstTopbar = new StringParam("CheckLineFirstTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsCheckLineFirst));
            CheckLineSecondTopbar = new StringParam("CheckLineSecondTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsCheckLineSecond));
            StakeoutSurfaceFirstTopbar = new StringParam("StakeoutSurfaceFirstTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsStakeoutSurfaceFirst));
            // StakeoutSurfaceSecondTopbar and StakeoutPointSecondTopbar get the seven-item
            // defaults. All other defaults are built from lists of two to five items.
            StakeoutSurfaceSecondTopbar = new StringParam("StakeoutSurfaceSecondTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsStakeoutSurfaceSecond));
            StakeoutPointFirstTopbar = new StringParam("StakeoutPointFirstTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsStakeoutPointFirst));
            StakeoutPointSecondTopbar = new StringParam("StakeoutPointSecondTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsStakeoutPointSecond));
            StakeoutLineFirstTopbar = new StringParam("StakeoutLineFirstTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsStakeoutLineFirst));
            StakeoutLineSecondTopbar = new StringParam("StakeoutLineSecondTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsStakeoutLineSecond));
            //StakeoutRoadFirstTopbar and StakeoutLineFirstTopbar have the same options and defaults
            StakeoutRoadFirstTopbar = new StringParam("StakeoutRoadFirstTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsStakeoutLineFirst));
            // Uses the five-item road array, the only list that contains dualRoadFeatureSegCut and
            // dualRoadFeatureSegDsnElv.
            StakeoutRoadSecondTopbar = new StringParam("StakeoutRoadSecondTopbar", ArgSetting, TopbarConfigurationHelper.Instance.WriteTopbarSettings(optionsStakeoutRoadSecond));
        }
    }
}
