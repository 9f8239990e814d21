/*
 * Holds the shared state of the measure features: map draw operations for the rover location and
 * the total-station icon, an optional tilt-bubble overlay, and events through which the parent UI
 * can follow instrument and GPS changes. Activate builds new draw operations from the last known
 * locations and subscribes device events. Coming from one particular previous feature, it also
 * reconnects GPS or initializes the total station. Device callbacks hand their UI work to the
 * active form with BeginInvoke, where message boxes are shown or dismissed. Subclasses supply the
 * measurement itself through DoMeasure.
 */
using System;
using System.Runtime.CompilerServices;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.DataModel;
using Brimeto.SCS900.Framework.DataModel.Alignments;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Utilities.Logging;
using Brimeto.SCS900.Framework.Plugins;
using Brimeto.SCS900.Framework.WorkflowMessages;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS.Workflows.Tilt;

namespace Brimeto.SCS900.FeatureSet
{
	public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
	{
		/// <summary>
		/// Created in Activate; OnInstrumentConnectionLost writes to it, so the device callbacks
		/// expect Activate to have run first.
		/// </summary>
		private LocationDrawOperations	  drawOperations;
		private TsIconDrawOperations 	  tsDrawOps;
		/// <summary>
		/// Records which map the tilt bubble was added to: set by AddTiltBubble and reset to None
		/// by RemoveTiltBubble.
		/// </summary>
		private MeasureViewMode			  viewState;
		private int						flashState = -1;
		private int						avoidanceZoneState = -1;
		private bool					handleGpsUpdates = true;

		protected double				m_dLastGoodElevation = NLConstants.MissingValue;

		protected bool					m_bBadElevation = false;
		/// <summary>
		/// Static, so the mode is shared by every measure feature instance; Activate passes it to
		/// the mode item and the new location draw operation, and MeasureMode returns it.
		/// </summary>
		protected static MEASUREMODE	m_measureMode;
		/// <summary>
		/// Static last rover location, handed to each new LocationDrawOperations in Activate so the
		/// drawn position carries over between feature instances.
		/// </summary>
		protected static NLLocation		m_LastActiveLocation;
		private static NLLocation		defaultLocation;
		private static uint				lastDetectionTick;

		public BaseInstrumentMeasurement m_InstrumentMeasurement = new BaseInstrumentMeasurement();

		/// <summary>
		/// Tick count captured when the instance is constructed.
		/// </summary>
		private uint					creationTickCount = NLHelpers.SafeGetTickCount();

		protected NLManualResetEvent	m_ThreadStopEvent = new NLManualResetEvent(false);
		/// <summary>
		/// Static last total-station location; Activate hands it both to the new
		/// TsIconDrawOperations and to the plan map.
		/// </summary>
		protected static NLLocation		m_LastActiveTsLocation;
		protected bool					m_bIsFirstShot = true;

		private Action												instrumentConnectionChanged;
		private Action												edmModeChanged;
		private Action												trackLightChanged;
		private Action												prismLockedHandlers;
		private Action												autoLockHandlers;
		private Action												targetModeChanged;
		private Action												connectionStateChanged;
		private Action												instrumentConnectionFoundHandlers;
		private Action												onNewShotCallback;
		private Action												havaHandlers;
		private Action												onNewSdCallback;
		private Action<bool>										hasTiltDataHandlers;
		private Action<double, double>								levelingDataReceived;
		private Action<bool>										gpsStateChanged;

		/// <summary>
		/// Call for instument and gps events, to let parent UI handle them
		/// </summary>
		public event Action NewLaserPointerState
		{
			// Synchronized on an instance accessor locks on this object, so adding and removing
			// handlers from different threads is serialized. This event stores its handlers in
			// instrumentConnectionChanged.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { instrumentConnectionChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { instrumentConnectionChanged -= value; }
		}
		public event Action NewEdmMode
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { edmModeChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { edmModeChanged -= value; }
		}
		public event Action NewTrackLight
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { trackLightChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { trackLightChanged -= value; }
		}
		public event Action NewPrismLockedState
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { prismLockedHandlers += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { prismLockedHandlers -= value; }
		}
		public event Action NewAutoLockState
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { autoLockHandlers += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { autoLockHandlers -= value; }
		}
		public event Action NewTargetMode
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { targetModeChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { targetModeChanged -= value; }
		}
		public event Action NewInstrumentConnectionState
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { connectionStateChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { connectionStateChanged -= value; }
		}
		public event Action NewInstrumentConnectionFound
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { instrumentConnectionFoundHandlers += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { instrumentConnectionFoundHandlers -= value; }
		}
		public event Action NewShotData
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onNewShotCallback += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onNewShotCallback -= value; }
		}
		public event Action NewHAVA
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { havaHandlers += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { havaHandlers -= value; }
		}
		public event Action NewSD
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onNewSdCallback += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onNewSdCallback -= value; }
		}
		public event Action<bool> NewHasTiltData
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { hasTiltDataHandlers += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { hasTiltDataHandlers -= value; }
		}
		public event Action<double, double> NewLevellingData
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { levelingDataReceived += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { levelingDataReceived -= value; }
		}
		/// <summary>
		/// This event stores its handlers in the gpsStateChanged field.
		/// </summary>
		public event Action<bool> TsLockChangedAction
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { gpsStateChanged += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { gpsStateChanged -= value; }
		}
	
		public Brimeto.SCS900.Framework.Data.IGCPoint				m_referencePoint;

		private	 IGCBitmapButtonControl								cancelButton;
		private	 IGCBitmapButtonControl								measureButton;
		private  string												lastPointName;
		private  string												lastLinePointName;
		private  bool												autoMeasureEnabled;
		private  static bool										autoMeasureRunning;
		private  NLLocation											lastAutoMeasureLocation;
		protected bool													m_StoppedTracking;
        protected bool                                                    m_bIsDualMeasurement;

		/// <summary>
		/// Action delegates for monitoring loss of instrument and GPS communications
		/// </summary>
		public	 Action												TsConnectionLostAction;
		public	 Action												GPSConnectionLostAction;
		private	 bool												ignoreTargetLost;
		private gpsRtkStatusData										gpsRtkStatus;
		private static uint												lastElevationTick;
		private static bool												isInvokePending;
		private static bool												isBaseCheckEnabled;
		private static bool												isOutOfLevelShown;
		private int														refreshCount;
		private MEASUREMODE												savedMeasureMode;

        public Brimeto.SCS900.Framework.Data.JOB_UTILITY_LOCATOR_DATA m_utilityLocatorData = null;

        private IFloatingMessageBox										floatingMessageBox;
        private IFloatingMessageBox										instrumentLowPowerBox;
        private IFloatingMessageBox										gpsConnectionBox;
        private IFloatingMessageBox										gpsLowPowerBox;
        private IFloatingMessageBox										activeFileBox;
        private IFloatingMessageBox										avoidanceZoneBox;
        private IFloatingMessageBox										gpsRecoveredBox;
        private IFloatingMessageBox										floatingMessageBox2;

        private bool													isTiltAttached;
        private bool													connectionBusy;

        private IGCTiltBubbleDrawOperation				tiltBubbleDrawOp;
        private GnssTiltUIPassthrough					tiltPassthrough;

		/// <summary>
		/// Implemented by each concrete measure feature to take the measurement; the two flags are
		/// passed through as given by the caller.
		/// </summary>
		protected abstract bool DoMeasure(bool bManualClick, bool bAdvanceToNext);

		protected LocationDrawOperations DrawOperation
		{
			get
			{
				return drawOperations;
			}
		}
		protected TsIconDrawOperations TsDrawOperation
		{
			get
			{
				return tsDrawOps;
			}
		}
		/// <summary>
		/// A non-null value means the bubble overlay exists; RefreshTiltBubble creates and disposes
		/// it.
		/// </summary>
		private IGCTiltBubbleDrawOperation TiltBubbleOperation
		{
			get
			{
				return tiltBubbleDrawOp;
			}
			set
			{
			    tiltBubbleDrawOp = value;
			}
		}
		/// <summary>
		/// RefreshTiltBubble treats a non-null value as "bubble already wired to the map and tilt
		/// state" and then returns early.
		/// </summary>
		private GnssTiltUIPassthrough TiltPassthrough
		{
			get
			{
				return tiltPassthrough;
			}
			set
			{
				tiltPassthrough = value;
			}
		}
        /// <summary>
        /// Defaults to true; a subclass overrides it to return a different value.
        /// </summary>
        protected virtual bool ShouldHandleGpsUpdate { get { return true; } }

		public MEASUREMODE MeasureMode
		{
			get
			{
				return m_measureMode;
			}
		}

        public BaseMeasureFeature()
		{
		}

		/// <summary>
		/// The rover drawing is added before the total-station icon; RemoveLocationDrawOperations
		/// removes them in the reverse order.
		/// </summary>
		protected void AddLocationDrawOperations(IGCMapFrame mapFrame)
		{
			// add the drawings
			mapFrame.AddDrawingOperations(DrawOperation);
			mapFrame.AddDrawingOperations(TsDrawOperation);
		}

		protected void RemoveLocationDrawOperations(IGCMapFrame mapFrame)
		{
			// remove the drawings
			mapFrame.RemoveDrawingOperations(TsDrawOperation);
			mapFrame.RemoveDrawingOperations(DrawOperation);
		}

        public void IgnoreTargetLost(bool bIgnore)
        {
            ignoreTargetLost = bIgnore;
        }

		/// <summary>
		/// Activate runs when this is first made the current feature
		/// </summary>
		/// <param name="pPreviousMode">The Feature that was active prior to making this feature active</param>
		public override bool Activate(IFeature pPreviousMode)
		{
			// If base activation fails, nothing below runs and false is returned.
			if (!base.Activate(pPreviousMode))
				return false;

			// Drops the reference to any floating message box held from an earlier activation.
			floatingMessageBox = null;

			// The second argument is true when no instrument is connected.
			m_ModeItem.SetMeasureMode(m_measureMode, !IsInstrumentConnected());

            // The last constructor argument is true exactly when there is no instrument
            // connection.
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
                drawOperations = new LocationDrawOperations(m_LastActiveLocation, m_measureMode, false);
            else
                drawOperations = new LocationDrawOperations(m_LastActiveLocation, m_measureMode, true);

            tsDrawOps = new TsIconDrawOperations(m_LastActiveTsLocation, m_UIFactory);

			IGCAlignmentBasedMap planMap = MapManager.GetPlanMap();
			NLLocation tsLocation = m_LastActiveTsLocation;
			planMap.SetCurrentTSLocation(tsLocation);
            // On failure, Activate returns false with the draw operations and the plan map's
            // total-station location already set; these are not undone here.
            if (!SubscribeDeviceEvents())
                return false;

			SetAlignmentOnMap();

			//make sure last used location is updated with current position when switching back to our drawing
			UpdateTempObjects(NLLocation.GetInvalidLoc());

			// Runs only when the previous feature is FeatureVariantFortyThree, a job is open and
			// the stored last connection is valid. A true value reconnects GPS. A false value
			// initializes the total station, but only if its initialization reported success.
			if (pPreviousMode is FeatureVariantFortyThree
                && HasJobOpen() && ConnectGPSArgs.LastConnectionGps.IsValid)
            {
				if (ConnectGPSArgs.LastConnectionGps.BoolValue)
				{
					ConnectToGps(true, false);
				}
				else if (InstrumentsInterface.TheInstruments.TsInitializationSuccessful())
				{
					InitializeTotalStation();
				}
			}

            // Brings the tilt bubble in line with the current ShowEbubble option before the
            // display is redrawn.
            RefreshTiltBubble();
            m_mainForm.RefreshDisplay();
            return true;
		}
        /// <summary>
        /// With ShowEbubble on and no bubble yet, one is created only if the receiver supports an
        /// electronic bubble. With it off, an existing bubble is detached, removed from both maps,
        /// disposed and its tilt callback released. Example: option on, supported receiver, first
        /// call creates the bubble, attaches it to the current frame, adds it to a map and builds
        /// the passthrough; a second call finds both set and returns without adding it again.
        /// </summary>
        private void RefreshTiltBubble()
        {
            if (MapOptionArgs.ShowEbubble.BoolValue)
            {
                if (TiltBubbleOperation == null)
                {
                    if (GPSInterface.TheReceivers.DoesReceiverSupportElectronicBubble() == true)
                    {
                        TiltBubbleOperation = UIFactory.CreateTiltBubbleDrawOperation();
                    }
                }
            }
            else
            {
                if (TiltBubbleOperation != null)
                {
                    // The map frame is cleared before the bubble is removed and disposed.
                    TiltBubbleOperation.CurrentMapFrame = null;
                    RemoveTiltBubble();
                    TiltBubbleOperation.Dispose();
                    TiltBubbleOperation = null;
                    ReleaseTiltCallback();
                }
            }

			// Nothing to wire when the option is off or the receiver has no electronic bubble.
			if (TiltBubbleOperation == null)
				return;

			if (TiltPassthrough != null)
				return;

			TiltBubbleOperation.CurrentMapFrame = CurrentMapFrame();
			AddTiltBubble();
			// The passthrough links the receivers' tilt state to the bubble, and its mouse-up
			// callback starts the stockpile workflow.
			TiltPassthrough = new GnssTiltUIPassthrough(GPSInterface.TheReceivers.TiltState, TiltBubbleOperation);
			TiltPassthrough.OnMouseUpCallBack += CallBackMouseUp;
        }
        /// <summary>
        /// Removes the bubble from both the cross-section and plan maps, whichever it was added to,
        /// then marks no view.
        /// </summary>
        private void RemoveTiltBubble()
        {
            MapManager.GetXSectionMap().RemoveDrawingOperations(TiltBubbleOperation);
            MapManager.GetPlanMap().RemoveDrawingOperations(TiltBubbleOperation);
            viewState = MeasureViewMode.None;
        }
        private void AddTiltBubble()
        {
            // COGO, filtered COGO and single point height features never show the bubble, and
            // viewState is left unchanged for them.
            FEATURE_TYPE featureType = FeatureID;
            switch (featureType)
            {
                case FEATURE_TYPE.TYPE_FILTERED_COGO:
                case FEATURE_TYPE.TYPE_COGO:
                case FEATURE_TYPE.TYPE_SINGLE_POINT_HEIGHT: return;
            }
            // The current view decides which single map receives the bubble.
            if (IsInXSView)
            {
                MapManager.GetXSectionMap().AddDrawingOperations(TiltBubbleOperation);
                viewState = MeasureViewMode.CrossSection;
            }
            else
            {
                MapManager.GetPlanMap().AddDrawingOperations(TiltBubbleOperation);
                viewState = MeasureViewMode.Plan;
            }
        }
        /// <summary>
        /// Called through the tilt passthrough when the bubble gets a mouse-up.
        /// </summary>
        public void CallBackMouseUp()
        {
            RunStockpileSurveyWorkflow();
        }
        /// <summary>
        /// Reports through bMsgShown whether the warning was queued. It is false when a wait box or
        /// message box is already showing, and then nothing is displayed. BeginInvoke only queues
        /// the warning on the active form's thread and returns before it appears.
        /// </summary>
        protected void onInstrumentPowerLowWarning(ref bool bMsgShown)
        {
            if (m_UIFactory.IsShowingWaitMessageBox())
            {
                bMsgShown = false;
                return;
            }

            if (m_UIFactory.IsShowingMessageBox())
            {
                bMsgShown = false;
                return;
            }

            bMsgShown = true;
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(ShowInstrumentBatteryWarning));
        }
        protected void onInstrumentRadioPowerLowWarning()
        {
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(ShowRadioBatteryWarning));
        }
        /// <summary>
        /// Suppressed while the level window is open or while an out-of-level message is flagged as
        /// shown.
        /// </summary>
        protected void OnInstrumentLevelOffWarning()
        {
            if (GlobalData.IsInLevelWindow)
                return;

            if (isOutOfLevelShown)
                return;

            m_UIFactory.GetActiveForm().BeginInvoke(new Action(ShowOutOfLevelMessage));
        }
        /// <summary>
        /// The notice is queued for the UI thread, but the rover location is invalidated at once on
        /// the calling thread, so the drawing stops showing a stale position.
        /// </summary>
        protected void OnInstrumentConnectionLost()
        {
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(RaiseTsConnectionLost));

            drawOperations.CurrentLocation = NLLocation.GetInvalidLoc();
        }
        protected void OnInstrumentConnectionRestored()
        {
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(DismissTsConnectionBox));
        }
        /// <summary>
        /// Same rules as the instrument battery warning: bMsgShown is false and nothing is queued
        /// while another box is showing.
        /// </summary>
        protected void onGPSPowerLowWarning(ref bool bMsgShown)
        {
            if (m_UIFactory.IsShowingWaitMessageBox())
            {
                bMsgShown = false;
                return;
            }

            if (m_UIFactory.IsShowingMessageBox())
            {
                bMsgShown = false;
                return;
            }

            bMsgShown = true;
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(ShowGpsBatteryWarning));
        }
        /// <summary>
        /// Paired with onGPSConnectionRecovered, which dismisses the box this one raises.
        /// </summary>
        protected void onGPSConnectionLost()
        {
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(RaiseGpsConnectionLost));
        }
        protected void onGPSConnectionRecovered()
        {
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(DismissGpsConnectionBox));
        }
        /// <summary>
        /// Activation shows the box and OnGpsXFillDeactivated dismisses it, each queued on the
        /// active form.
        /// </summary>
        protected void OnGpsXFillActivated()
        {
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(ShowActiveFileBox));
        }
        protected void OnGpsXFillDeactivated()
        {
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(DismissActiveFileBox));
        }
        /// <summary>
        /// Paired with OnGpsRtxDry: the land use box is shown on one event and dismissed on the
        /// other.
        /// </summary>
        protected void OnGpsRtxWet()
        {
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(ShowLandUseBox));
        }
        protected void OnGpsRtxDry()
        {
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(DismissLandUseBox));
        }
        /// <summary>
        /// Opens a section marked for the session logger, adds one group with the received base
        /// name, latitude, longitude and height, then saves it. The values are read from
        /// ConnectGPSArgs at the moment this runs.
        /// </summary>
        protected void LogNewBaseInfo()
		{
			// log in new session log
			ReportGroupItem grpItem;
			Brimeto.SCS900.Framework.Data.IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_NewBase, Brimeto.SCS900.Framework.Data.LoggerFlags.LogToSessionLogger);

			grpItem = new ReportGroupItem(0, null, null);
			grpItem.AddItem(SCS900Strings.Lbl_BaseName, ConnectGPSArgs.ReceivedBaseName.Value);
			grpItem.AddItem(SCS900Strings.Log_BaseLatitude, ConnectGPSArgs.ReceivedBaseLatitude.Value);
			grpItem.AddItem(SCS900Strings.Log_BaseLongitude, ConnectGPSArgs.ReceivedBaseLongitude.Value);
			grpItem.AddItem(SCS900Strings.Log_BaseHeight, ConnectGPSArgs.ReceivedBaseHeight.Value);

			section.AddReportGroupItem(grpItem);

			section.Save();
		}
		/// <summary>
		/// Logging is deferred to the active form's thread, so the base details written are those
		/// held in ConnectGPSArgs when the queued delegate runs.
		/// </summary>
		protected void OnNewGpsBaseDetected(string sNewBase)
		{
			// log the new Base name 
            m_UIFactory.GetActiveForm().BeginInvoke(new Action(delegate()
		    {
				LogNewBaseInfo();
		    }));
		}
    }
}
