/*
 * Declares the argument set for a line stakeout settings workflow, with string keys, three static
 * parameters and a constructor that registers them alongside typed data slots on the base
 * arguments. Because the parameters are static fields, every instance's constructor passes the
 * same parameter objects to AddParam.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Drivers;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Stakeout line settings workflow argument
    /// </summary>
    public class StakeoutLineSettingWorkflowArgs : BaseWorkflowArgs
    {
        #region  Constant
        /// <summary>
        /// Stakeout work flow argument Name Constants
        /// </summary>
        public const string STAKEOUT_LINE = "StakeoutLine";
        public const string STAKEOUT_POLYLINE = "StakeoutPolyLine";
        /// <summary>
        /// This key names the station parameter, and its text differs from the constant's name.
        /// </summary>
        public const string SELECTED_STATION = "StakeoutStation";
        public const string SELECTED_POINT = "StakeoutPoint";
        public const string USE_OFFSET_POINTS_FOR_IN_CORNER = "UseOffsetPointsForInCorner";
        /// <summary>
        /// These two keys feed the static BoolParam fields below, with defaults of true and false.
        /// </summary>
        public const string STAKEOUT_FEATURE = "StakeoutFeature";
        public const string LINE_SETTINGS_SET = "LineSettingsSet";

        #endregion

        #region Static Members
        /// <summary>
        /// Parameter for station
        /// </summary>
        public static DoubleParam SelectedStation = new DoubleParam(StakeoutLineSettingWorkflowArgs.SELECTED_STATION, null, 0, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station));

        /// <summary>
        /// Parameter for the feature
        /// </summary>
        public static BoolParam StakeoutFeature = new BoolParam(StakeoutLineSettingWorkflowArgs.STAKEOUT_FEATURE, null, true);

        /// <summary>
        /// Parameter of line settings set
        /// </summary>
        public static BoolParam LineSettinsSet = new BoolParam(StakeoutLineSettingWorkflowArgs.LINE_SETTINGS_SET, null, false);

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor of StakeoutLineSettingWorkflowArgs
        /// </summary>
        public StakeoutLineSettingWorkflowArgs()
        {
            // The station parameter starts at 0 and is formatted with the station formatter.
            this.AddParam(StakeoutLineSettingWorkflowArgs.SelectedStation);
            // The line can be supplied as an IGCAlignment or as an IGCPolyline, each under its own
            // key.
            this.AddDataType(STAKEOUT_LINE, typeof(IGCAlignment));
            this.AddDataType(SELECTED_POINT, typeof(StationPoint));
            this.AddDataType(STAKEOUT_POLYLINE, typeof(IGCPolyline));
            // Unlike the other data slots, this bool slot is registered with an extra true
            // argument.
            this.AddDataType(USE_OFFSET_POINTS_FOR_IN_CORNER, typeof(bool), true);
            this.AddParam(StakeoutLineSettingWorkflowArgs.StakeoutFeature);
            this.AddParam(StakeoutLineSettingWorkflowArgs.LineSettinsSet);
        }
        #endregion

    }

}
