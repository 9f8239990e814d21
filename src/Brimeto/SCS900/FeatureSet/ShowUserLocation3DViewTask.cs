using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// A task to display a 3D map centered on the current user location.
    /// This is similar to the existing Show 3D View,
    /// except it does not center the map on the average location of the reference stations.
    /// </summary>
    public class ShowUserLocation3DViewTask : Show3DViewTask
    {
        #region Constructor, InitCode, and InitMap
        /// <summary>
        /// Constructor: Display a 3D map centered on the current user location.
        /// </summary>
        /// <param name="args"></param>
        public ShowUserLocation3DViewTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Initialize the task. Attach to ongoing data streams.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();

            // GPS.
            GPSInterface.TheReceivers.NewPositionData -= UpdateReceiver;
            GPSInterface.TheReceivers.NewPositionData += UpdateReceiver;

            // Instruments.
            InstrumentsInterface.TheInstruments.NewPositionData -= UpdateTotalStation;
            InstrumentsInterface.TheInstruments.NewPositionData += UpdateTotalStation;
        }

        /// <summary>
        /// Detach from the data streams attached in OnInit.
        /// </summary>
        protected override void OnDestroy()
        {
            GPSInterface.TheReceivers.NewPositionData -= UpdateReceiver;
            InstrumentsInterface.TheInstruments.NewPositionData -= UpdateTotalStation;

            base.OnDestroy();
        }

        /// <summary>
        /// Initialize the 3D map. If the location is valid, then center the map on it.
        /// </summary>
        /// <param name="map">The map.</param>
        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);

            NLLocation location = NLLocation.GetInvalidLoc();

            // Ignore the return value - validate the location separately.
            GPSInterface.TheReceivers.GetLastMapLocation(ref location);

            if (null != location && location.IsValid() && location.IsVerticalValid())
            {
                CenterCameraOn(location);
            }
        }
        #endregion

        #region Continuous Updates
        /// <summary>
        /// Receive and distribute updates of receiver (GPS) location based on the position stream.
        /// </summary>
        /// <param name="sender">Unused - required as part of the event model.</param>
        /// <param name="args">Updated GPS positions.</param>
        private void UpdateReceiver(object sender, PositionUpdateEventArg args)
        {
            PositionUpdateEventArg positionArgs = args;

            if (null == positionArgs || null == positionArgs.LastData)
            {
                return;
            }

            CenterCameraOn(positionArgs.LastData.Location);
        }

        /// <summary>
        /// Receive and distribute updates of total station location based on the position stream.
        /// </summary>
        /// <param name="sender">Unused - required as part of the event model.</param>
        /// <param name="args">Updated total station positions.</param>
        private void UpdateTotalStation(object sender, PositionUpdateEventArg args)
        {
            PositionUpdateEventArg positionArgs = args;

            if (null == positionArgs || null == positionArgs.LastData)
            {
                return;
            }

            CenterCameraOn(positionArgs.LastData.Location);
        }
        #endregion

        #region Methods - Center camera
        /// <summary>
        /// Center the camera on the given location. Used when new position data arrives.
        /// </summary>
        /// <param name="loc">The loc.</param>
        private void CenterCameraOn(NLLocation loc)
        {
            IGCPanel3DMapControl map = CurrentMapControl as IGCPanel3DMapControl;

            if (null != map)
            {
                map.SetCurrentMapLocation(loc);
            }
        }
        #endregion
    }
}
