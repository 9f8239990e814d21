// Stand-in for the host application: the total station (instrument) driver.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Driver.Instrument
{
    /// <summary>An instrument connection and its on/off notifications.</summary>
    public class InstrumentConnection
    {
        public delegate void NewOnOffEventHandler(object sender, OnOffEventsArg args);

        public InstrumentConnection(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>Carries an on/off state (prism locked, autolock, laser, tilt data...).</summary>
        public class OnOffEventsArg : EventArgs
        {
            public OnOffEventsArg(bool on)
            {
                On = on;
            }

            public bool On { get; }
        }
    }

    /// <summary>The instrument driver as a whole; only <see cref="InstrumentsInterface"/> implements it.</summary>
    public interface IInstruments
    {
        bool ConnectedToInstrument { get; }

        bool MeasureAngles(out double horizontalAngle, out double verticalAngle, bool wait);
    }

    /// <summary>Native structures and calls of the instrument driver.</summary>
    public static class InstrumentAPIWrapper
    {
        public enum COLLIMATIONTYPE
        {
            COLLIMATION_HORIZONTALANGLE,
            TRACKER,
        }

        /// <summary>The radio network of a machine-control instrument.</summary>
        public struct RADIONETWORKLIST
        {
            public int iNetworkID;
            public int iNumOfChannels;
            public int[] iChannelList;
        }

        /// <summary>No connection radio is attached to the stand-in (the instrument keeps its own radio settings): nothing is set.</summary>
        public static bool SetRadioConnectSettings(bool enable, int channel, int networkId)
        {
            return false;
        }
    }

    /// <summary>
    /// The total station. Not connected until <see cref="Connect"/> is called; no capability until
    /// <see cref="SetCapability"/>; raises its angle, shot and position events when handed a shot
    /// with <see cref="HandShot"/>. Readings answer from what was handed in, else a missing value.
    /// </summary>
    public class InstrumentsInterface : IInstruments
    {
        private const double Missing = -9.99e+27;

        private static InstrumentsInterface s_theInstruments;

        private readonly HashSet<InstrumentCapabilities> m_capabilities = new HashSet<InstrumentCapabilities>();
        private TSShotData m_lastShot;
        private NLLocation m_lastShotLocation;
        private IDeviceData m_lastShotData;
        private double m_pressure = Missing;
        private double m_orientation;
        private int m_ppm;
        private bool m_autolock;
        private bool m_lockedOnTarget;
        private bool m_laserOn;
        private bool m_compensatorOn = true;
        private bool m_dr;
        private TrackLight m_trackLight = TrackLight.Off;
        private PrismTypes m_prismType = PrismTypes.UNDEFINED;
        private PrismModes m_prismMode = PrismModes.Neither;
        private double m_prismConstant;
        private string m_instrumentId = string.Empty;
        private string m_lastError = string.Empty;
        private TsSetupHelper m_setupHelper;
        private NLLocation m_backsight;
        private string m_stationName = string.Empty;
        private string m_backsightName = string.Empty;

        public enum EdmModes
        {
            EDM_MODE_NONE,
            Standard,
            edmStandard = Standard,
            EdmModePrism = Standard,
            DR,
            MODE_DR = DR,
            EDM_REFLECTORLESS = DR,
            EdmModeReflectorLess = DR,
            tmbEdmTracking,
            Track = tmbEdmTracking,
            Eglt,
            ONE_SHOT,
            ShotNavigation,
            TldDistanceTimingTable,
        }

        public enum TrackLight
        {
            Off,
            On,
            High,
        }

        public enum PrismModes
        {
            Neither,
            AllTimes,
            CheckSetPrism,
            ExternalDevice,
            LostLock_DelayAlarmOff,
            ManualMode,
            Reflector,
            Searching,
            SearchingMeasuring,
        }

        public enum InstrumentModelGroups
        {
            Unknown,
            IM5T,
            Ms60,
            Ts50,
            Ts60,
        }

        [Flags]
        public enum NativeExecutionState : uint
        {
            ES_SYSTEM_REQUIRED = 0x00000001,
            ES_CONTINUOUS = 0x80000000,
        }

        public delegate void NewPositionDataDelegate(object sender, PositionUpdateEventArg e);
        public delegate void NewAutoLockStateDelegate(object sender, InstrumentConnection.OnOffEventsArg e);
        public delegate void NewLaserPointerStateDelegate(object sender, InstrumentConnection.OnOffEventsArg e);
        public delegate void NewHADelegate(object sender, DoubleValueEventArg e);
        public delegate void NewVADelegate(object sender, DoubleValueEventArg e);
        public delegate void NewSDDelegate(object sender, DoubleValueEventArg e);
        public delegate void NewShotDataDelegate(object sender, NewShotDataEventArgs e);
        public delegate void NewEdmModeDelegate(object sender, NewEdmModeEventArgs e);
        public delegate void NewTrackLightDelegate(object sender, NewTrackLightEventArgs e);
        public delegate void NewTargetModeDelegate(object sender, NewTargetModeEventArgs e);
        public delegate void LevelingDataDelegate(object sender, LevelingDataEventArgs e);
        public delegate void InstrumentConnectionStateHandler(object sender, InstrumentConnectionStateEventArgs e);
        public delegate void InstrumentConnectionEventHandler(object sender, InstrumentConnectionEventArgs e);
        public delegate void PowerLowWarningAction(ref bool bMsgShown);

        public event NewPositionDataDelegate NewPositionData;
        public event InstrumentConnection.NewOnOffEventHandler NewPrismLockedState;
        public event InstrumentConnection.NewOnOffEventHandler NewHasTiltData;
        public event NewAutoLockStateDelegate NewAutoLockState;
        public event NewLaserPointerStateDelegate NewLaserPointerState;
        public event NewHADelegate NewHA;
        public event NewVADelegate NewVA;
        public event NewSDDelegate NewSD;
        public event NewShotDataDelegate NewShotData;
        public event NewEdmModeDelegate NewEdmMode;
        public event NewTrackLightDelegate NewTrackLight;
        public event NewTargetModeDelegate NewTargetMode;
        public event LevelingDataDelegate LevelingData;
        public event InstrumentConnectionStateHandler NewInstrumentConnectionState;
        public event InstrumentConnectionEventHandler NewInstrumentConnectionFound;

        /// <summary>The one instrument driver of the application.</summary>
        public static InstrumentsInterface TheInstruments
        {
            get { return s_theInstruments ?? (s_theInstruments = new InstrumentsInterface()); }
        }

        private static uint s_executionState;

        /// <summary>Keeps the device awake: records the flags and answers the previous ones.</summary>
        public static uint SetThreadExecutionState(uint esFlags)
        {
            // This stub only keeps the flags in a static field and returns the flags kept before,
            // which start at 0, so the device's power state never changes. The Windows function of
            // the same name, whose ES_ flag values the NativeExecutionState enum repeats, does
            // change it: it keeps the system or display from sleeping, returns the previous state,
            // and returns 0 when it fails.
            uint previous = s_executionState;
            s_executionState = esFlags;
            return previous;
        }

        // ---- Stand-in controls: how a test or the start drives the instrument. ----

        /// <summary>Connects the stand-in instrument (and raises the connection events).</summary>
        public void Connect(string name = "Instrument", bool emulator = false)
        {
            ConnectedToInstrument = true;
            ConnectedToEmulator = emulator;
            m_instrumentId = name ?? string.Empty;
            var connection = new InstrumentConnection(m_instrumentId);
            NewInstrumentConnectionFound?.Invoke(this, new InstrumentConnectionEventArgs(connection));
            NewInstrumentConnectionState?.Invoke(this, new InstrumentConnectionStateEventArgs(true));
        }

        /// <summary>Disconnects the stand-in instrument.</summary>
        public void Disconnect()
        {
            DisconnectFromInstrument(false, false);
        }

        /// <summary>Sets what <see cref="IsInstrumentCapable"/> answers for a capability.</summary>
        public void SetCapability(InstrumentCapabilities capability, bool capable)
        {
            if (capable)
            {
                m_capabilities.Add(capability);
            }
            else
            {
                m_capabilities.Remove(capability);
            }
        }

        /// <summary>Sets the station the instrument stands on; the setup becomes valid.</summary>
        public void SetStation(NLLocation location)
        {
            CurrentStation = new StationRecord(location);
            StationSetupValid = location != null;
        }

        /// <summary>Sets the pressure the instrument's sensor reads (the unit the caller uses).</summary>
        public void SetPressureReading(double pressure)
        {
            m_pressure = pressure;
        }

        /// <summary>
        /// Hands the instrument a shot (angles in radians, distances in metres): it becomes the
        /// last shot and the angle, distance, shot and position events are raised.
        /// </summary>
        public void HandShot(TSShotData shot)
        {
            if (shot == null)
            {
                return;
            }
            ComputeHdVd(ref shot);
            if (shot.m_shotTimeInUTC == DateTime.MinValue)
            {
                shot.m_shotTimeInUTC = DateTime.UtcNow;
                shot.m_shotTimeTickCount = unchecked((uint)Environment.TickCount);
            }
            m_lastShot = shot;
            m_faceShots[Face(shot)] = shot;
            m_lastShotData = new TsDeviceData(shot);
            NLLocation location;
            m_lastShotLocation = ShotToStationLocation(shot, out location) ? location : null;

            NewHA?.Invoke(this, new DoubleValueEventArg(shot.m_dAngleRight));
            NewVA?.Invoke(this, new DoubleValueEventArg(shot.m_dZenithAngle));
            if (!shot.m_bAngleOnly)
            {
                NewSD?.Invoke(this, new DoubleValueEventArg(shot.m_dSlopeDistance));
            }
            NewShotData?.Invoke(this, new NewShotDataEventArgs(shot));
            if (m_lastShotLocation != null)
            {
                var position = new Position(m_lastShotLocation, m_lastShotData);
                NewPositionData?.Invoke(this, new PositionUpdateEventArg(position, position, m_lastShotLocation));
            }
        }

        /// <summary>Sets the prism lock state and raises <see cref="NewPrismLockedState"/>.</summary>
        public void SetLockedOnTarget(bool locked)
        {
            m_lockedOnTarget = locked;
            NewPrismLockedState?.Invoke(this, new InstrumentConnection.OnOffEventsArg(locked));
        }

        /// <summary>Hands the instrument a levelling reading (trunnion and sighting tilt, radians).</summary>
        public void HandLevelingData(double trunnion, double sighting)
        {
            m_tiltTrunnion = trunnion;
            m_tiltSighting = sighting;
            LevelingData?.Invoke(this, new LevelingDataEventArgs(trunnion, sighting));
        }

        private double m_tiltTrunnion = Missing;
        private double m_tiltSighting = Missing;

        /// <summary>The shot last handed in face one [0] and face two [1] (zenith angle above 180°).</summary>
        private readonly TSShotData[] m_faceShots = new TSShotData[2];

        private static int Face(TSShotData shot)
        {
            return shot.m_dZenithAngle > Math.PI ? 1 : 0;
        }

        // ---- State ----

        public bool ConnectedToInstrument { get; private set; }

        /// <summary>The commands sent to the instrument (turns, searches, targets, shots), in order.</summary>
        public List<string> SentCommands { get; } = new List<string>();

        private void Sent(string format, params object[] args)
        {
            SentCommands.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args));
        }

        public bool ConnectedToEmulator { get; private set; }

        public bool StationSetupValid { get; private set; }

        public StationRecord CurrentStation { get; private set; } = new StationRecord(null);

        /// <summary>Height of the instrument (metres).</summary>
        public double HI { get; set; }

        /// <summary>Height of the target (metres).</summary>
        public double HR { get; set; }

        /// <summary>Offset applied to DR shots (metres).</summary>
        public double TSDROFFSET { get; private set; }

        public bool HasServo => ConnectedToInstrument && IsInstrumentCapable(InstrumentCapabilities.Autolock);

        public bool IsInDRMode => m_dr;

        public bool IsLaserOn => m_laserOn;

        public bool IsHiltiPOSInstrument => false;

        public EdmModes ShotEdmMode { get; private set; } = EdmModes.Standard;

        public MEASUREMODE CurrentMeasureMode { get; private set; } = MEASUREMODE.NONE;

        public TSShotData LastTakenShotData => m_lastShot;

        public IDeviceData LastNewShotData => m_lastShotData;

        public double LastTakenHAngle => m_lastShot != null ? m_lastShot.m_dAngleRight : Missing;

        public double LastTakenVAngle => m_lastShot != null ? m_lastShot.m_dZenithAngle : Missing;

        public NLLocation LastShotLocation => m_lastShotLocation ?? NLLocation.GetInvalidLoc();

        /// <summary>The application the driver runs in (the start or a test gives it; else the one the UI runs in).</summary>
        public IApplication Application
        {
            get { return application ?? Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.UIFactory?.Application; }
            set { application = value; }
        }

        private IApplication application;

        /// <summary>The connection state the status bar shows.</summary>
        public TSStatusMode GetTsStatusMode()
        {
            return ConnectedToInstrument ? TSStatusMode.TSConnected : TSStatusMode.TSNotConnected;
        }

        public bool IsInstrumentCapable(InstrumentCapabilities capability)
        {
            return m_capabilities.Contains(capability);
        }

        public bool IsManualConnection()
        {
            return false;
        }

        public bool IsConnectionLost()
        {
            return false;
        }

        public bool IsInRemoteMode()
        {
            return ConnectedToInstrument && HasServo;
        }

        public bool TsInitializationSuccessful()
        {
            return ConnectedToInstrument;
        }

        public bool IsBrimetoSSeriesInstrument()
        {
            return false;
        }

        public bool IsInstrumentMC()
        {
            return false;
        }

        public bool IsInstrumentMC_OEM()
        {
            return false;
        }

        public bool ShouldUseMultiPointsScan()
        {
            return false;
        }

        public bool ShouldSetFreezingMode()
        {
            return false;
        }

        public bool SupportsTracklightHighMode()
        {
            return false;
        }

        public bool SupportsTiltableHolder(PrismTypes prismType)
        {
            return prismType == PrismTypes.ptCustomTiltable;
        }

        public bool IsPrismWithID(PrismTypes prismType)
        {
            return false;
        }

        public bool IsTargetIdLocked()
        {
            return false;
        }

        public bool IsSupportedMeasureMode(MEASUREMODE mode)
        {
            return ConnectedToInstrument;
        }

        public bool GetDualEdmEchoDetectedFlag()
        {
            return false;
        }

        public int GetScanPointsMaxSetupPointCount()
        {
            return 0;
        }

        public InstrumentModelGroups GetInstrumentModelGroup()
        {
            return InstrumentModelGroups.Unknown;
        }

        public string GetInstrumentName()
        {
            return ConnectedToInstrument ? m_instrumentId : string.Empty;
        }

        public string GetInstrumentId()
        {
            return m_instrumentId;
        }

        public bool SetInstrumentId(string id)
        {
            m_instrumentId = id ?? string.Empty;
            return ConnectedToInstrument;
        }

        public string GetFirmwareVersion()
        {
            return string.Empty;
        }

        public NLSmartString GetLastTsErrorMsg()
        {
            return NLSmartString.FromFixedText(m_lastError);
        }

        // ---- Connection ----

        public void InitializeConnection(InstrumentConnection connection)
        {
        }

        public void DisconnectFromInstrument(bool autoConnect, bool notify)
        {
            bool was = ConnectedToInstrument;
            ConnectedToInstrument = false;
            ConnectedToEmulator = false;
            if (was)
            {
                NewInstrumentConnectionState?.Invoke(this, new InstrumentConnectionStateEventArgs(false));
            }
        }

        public void SetPowerLowWarningAction(PowerLowWarningAction action)
        {
        }

        public void SetRadioPowerLowWarningAction(System.Action action)
        {
        }

        public void SetLevelOffWarningAction(System.Action action)
        {
        }

        public void SetConnectionLostAction(System.Action action)
        {
        }

        public void SetConnectionRestoredAction(System.Action action)
        {
        }

        /// <summary>The instrument is readied for machine control (sent as a command); a connected instrument takes it.</summary>
        public bool SetupForMachineControl()
        {
            Sent("SetupForMachineControl");
            return ConnectedToInstrument;
        }

        /// <summary>The instrument goes into machine control mode (sent as a command); a connected instrument takes it.</summary>
        public bool SetMCMode()
        {
            Sent("SetMCMode");
            return ConnectedToInstrument;
        }

        // ---- Measuring ----

        /// <summary>The last shot handed in, when connected.</summary>
        public bool TakeShot(out TSShotData shot)
        {
            Sent("TakeShot");
            shot = ConnectedToInstrument ? m_lastShot : null;
            return shot != null;
        }

        public bool TakeShot(out TSShotData shot, WaitHandle cancelled)
        {
            return TakeShot(out shot);
        }

        /// <summary>Takes the next of the scan shots handed in (<see cref="HandScanShots"/>); none left, no shot.</summary>
        public bool TakeDRScanningShot(ref TSShotData shotData)
        {
            TSShotData shot;
            if (!ConnectedToInstrument || !m_scanShots.TryDequeue(out shot))
            {
                return false;
            }
            ComputeHdVd(ref shot);
            shot.m_shotTimeInUTC = DateTime.UtcNow.AddTicks(m_scanShots.Count + 1);
            m_lastShot = shotData = shot;
            return true;
        }

        /// <summary>Hands the instrument the shots it measures, one a scanning shot, in order.</summary>
        public void HandScanShots(params TSShotData[] shots)
        {
            foreach (TSShotData shot in shots)
            {
                m_scanShots.Enqueue(shot);
            }
        }

        private readonly System.Collections.Concurrent.ConcurrentQueue<TSShotData> m_scanShots = new System.Collections.Concurrent.ConcurrentQueue<TSShotData>();

        public bool TakeDRScanPoints(double predictedDistance, List<ScanPointShot> shots, Func<ScanPointShotResult, bool> onResult, WaitHandle stop)
        {
            return false;
        }

        public bool GetLastShot(ref TSShotData shotData, bool valid, bool wait)
        {
            if (m_lastShot == null)
            {
                return false;
            }
            shotData = m_lastShot;
            return true;
        }

        public void GetLastTakenShotPositionData(out IPosition position, out NLLocation location)
        {
            location = m_lastShotLocation ?? NLLocation.GetInvalidLoc();
            position = m_lastShotData != null ? new Position(location, m_lastShotData) : null;
        }

        /// <summary>Angles of the last shot (radians), when connected.</summary>
        public bool MeasureAngles(out double horizontalAngle, out double verticalAngle, bool wait = true)
        {
            if (!ConnectedToInstrument || m_lastShot == null)
            {
                horizontalAngle = Missing;
                verticalAngle = Missing;
                return false;
            }
            horizontalAngle = m_lastShot.m_dAngleRight;
            verticalAngle = m_lastShot.m_dZenithAngle;
            return true;
        }

        public void RefreshHAVA()
        {
            if (m_lastShot != null)
            {
                NewHA?.Invoke(this, new DoubleValueEventArg(m_lastShot.m_dAngleRight));
                NewVA?.Invoke(this, new DoubleValueEventArg(m_lastShot.m_dZenithAngle));
            }
        }

        public void ResetHAVA()
        {
            m_lastShot = null;
            m_faceShots[0] = m_faceShots[1] = null;
            m_lastShotData = null;
            m_lastShotLocation = null;
        }

        public bool SetInstrumentMode(MEASUREMODE mode)
        {
            CurrentMeasureMode = mode;
            return ConnectedToInstrument;
        }

        public bool SetInstrumentMode(MEASUREMODE mode, double drOffset)
        {
            TSDROFFSET = drOffset;
            return SetInstrumentMode(mode);
        }

        public void SetTsDrOffset(double offset)
        {
            TSDROFFSET = offset;
        }

        public bool SetDRSettings(double minDistance, double maxDistance, double standardDeviation)
        {
            return ConnectedToInstrument;
        }

        public bool SetShotEdmMode(EdmModes mode)
        {
            ShotEdmMode = mode;
            return ConnectedToInstrument;
        }

        public bool SetEdmMode(EdmModes mode, bool shotMode, bool notify)
        {
            if (shotMode)
            {
                ShotEdmMode = mode;
            }
            if (notify)
            {
                NewEdmMode?.Invoke(this, new NewEdmModeEventArgs(mode));
            }
            return ConnectedToInstrument;
        }

        public bool GetEdmMode(out EdmModes mode)
        {
            mode = ShotEdmMode;
            return ConnectedToInstrument;
        }

        public bool SetDRMode(bool on)
        {
            if (!ConnectedToInstrument)
            {
                return false;
            }
            m_dr = on;
            return true;
        }

        public bool GetDRState(out bool on)
        {
            on = m_dr;
            return ConnectedToInstrument;
        }

        public void SetWeakSignalMode(bool on)
        {
        }

        public void SetActivePlusFreezingMode(bool on)
        {
        }

        public bool EnableScanPointsMode(bool on)
        {
            return false;
        }

        public void SetATSMeasureAndUpdateRate()
        {
        }

        /// <summary>The instrument keeps the search window (sent as a command); a connected instrument takes it.</summary>
        public bool SetSearchWindow(double leftHA, double rightHA, double topVA, double bottomVA)
        {
            Sent("SearchWindow {0:F6} {1:F6} {2:F6} {3:F6}", leftHA, rightHA, topVA, bottomVA);
            return ConnectedToInstrument;
        }

        /// <summary>No search can run on the stand-in: no operation starts.</summary>
        public InstrumentOperation SearchAsync(double horizontalRange, double verticalRange, bool lockOnFound, uint timeout)
        {
            Sent("Search {0:F6} {1:F6} {2}", horizontalRange, verticalRange, timeout);
            return ConnectedToInstrument && HasServo ? new InstrumentOperation(true, m_lockedOnTarget) : null;
        }

        /// <summary>A joystick turn runs until it is cancelled.</summary>
        public InstrumentOperation JoystickTurnAsync(double x, double y, double z)
        {
            Sent("JoystickTurn {0} {1} {2}", x, y, z);
            return ConnectedToInstrument ? new InstrumentOperation(false, false) : null;
        }

        public InstrumentOperation StartLevellingData()
        {
            return null;
        }

        public void SetManualLevelData(double trunnion, double sighting)
        {
            HandLevelingData(trunnion, sighting);
        }

        public bool GetCurrentTiltData(out double trunnion, out double sighting)
        {
            trunnion = m_tiltTrunnion;
            sighting = m_tiltSighting;
            return m_tiltTrunnion != Missing;
        }

        public void StopTrackingMode()
        {
        }

        public void ResumeTrackingMode()
        {
        }

        public bool TurnTo(double horizontalAngle, double verticalAngle)
        {
            return TurnTo(horizontalAngle, verticalAngle, false);
        }

        public bool TurnTo(double horizontalAngle, double verticalAngle, bool wait)
        {
            Sent("TurnTo {0:F6} {1:F6}", horizontalAngle, verticalAngle);
            return ConnectedToInstrument && HasServo;
        }

        public bool TurnToLocation(NLLocation location)
        {
            return location != null && TurnTo(ComputeHAToDesign(location), ComputeVAToDesign(location), false);
        }

        /// <summary>A servo instrument turns to the other face: it then reads the shot last handed in that face (none handed: it reads as before).</summary>
        public void Flip()
        {
            Sent("Flip");
            if (HasServo && m_lastShot != null && m_faceShots[1 - Face(m_lastShot)] != null)
            {
                HandShot(m_faceShots[1 - Face(m_lastShot)]);
            }
        }

        public void SetInstrumentInFace1()
        {
            if (m_lastShot != null && Face(m_lastShot) == 1)
            {
                Flip();
            }
        }

        // ---- Target, autolock, lights ----

        public bool SetAutolock(bool on)
        {
            m_autolock = on;
            NewAutoLockState?.Invoke(this, new InstrumentConnection.OnOffEventsArg(on));
            return ConnectedToInstrument;
        }

        public bool IsAutolockOn()
        {
            return m_autolock;
        }

        public bool IsLockedOnTarget()
        {
            return m_lockedOnTarget;
        }

        public void SetFakeTsTargetLocked(bool locked)
        {
            SetLockedOnTarget(locked);
        }

        public bool GetPrismSignalState(out bool locked)
        {
            locked = m_lockedOnTarget;
            return ConnectedToInstrument;
        }

        public bool SetLaserPointerState(bool on)
        {
            if (!ConnectedToInstrument)
            {
                return false;
            }
            m_laserOn = on;
            NewLaserPointerState?.Invoke(this, new InstrumentConnection.OnOffEventsArg(on));
            return true;
        }

        public bool GetLaserPointerState(out bool on)
        {
            on = m_laserOn;
            return ConnectedToInstrument;
        }

        public bool SetLaserPlummetState(uint state)
        {
            return false;
        }

        public bool SetTracklightState(TrackLight trackLight)
        {
            if (!ConnectedToInstrument)
            {
                return false;
            }
            m_trackLight = trackLight;
            NewTrackLight?.Invoke(this, new NewTrackLightEventArgs(trackLight));
            return true;
        }

        public bool GetTracklightState(out TrackLight trackLight)
        {
            trackLight = m_trackLight;
            return ConnectedToInstrument;
        }

        public bool SetCompensatorState(bool on)
        {
            m_compensatorOn = on;
            return ConnectedToInstrument;
        }

        public bool GetCompensatorState(out bool on)
        {
            on = m_compensatorOn;
            return ConnectedToInstrument;
        }

        public PrismTypes GetCurrentPrismType()
        {
            return m_prismType;
        }

        public void SetCurrentPrismType(PrismTypes prismType)
        {
            m_prismType = prismType;
        }

        public PrismModes GetCurrentPrismMode()
        {
            return m_prismMode;
        }

        public void SetCurrentPrismMode(PrismModes mode)
        {
            m_prismMode = mode;
            NewTargetMode?.Invoke(this, new NewTargetModeEventArgs(mode));
        }

        public NLSmartString GetPrismName(PrismTypes prismType)
        {
            return NLSmartString.FromFixedText(prismType.ToString());
        }

        /// <summary>The prism constant set on the instrument (metres).</summary>
        public double GetPrismConstant(PrismTypes prismType)
        {
            return m_prismConstant;
        }

        public bool SetInstrumentPrismConstant(double constant)
        {
            m_prismConstant = constant;
            return ConnectedToInstrument;
        }

        public void GetAvailablePrismIds(PrismTypes prismType, List<int> ids)
        {
        }

        public bool SetTargetId(int id, PrismModes mode)
        {
            Sent("SetTargetId {0} {1}", id, mode);
            return ConnectedToInstrument;
        }

        public bool ScanTrackerChannel(ref int targetId)
        {
            return false;
        }

        public bool GetReticlePercentage(out int percent)
        {
            percent = 0;
            return false;
        }

        public bool SetReticlePercentage(int percent)
        {
            return false;
        }

        // ---- Radio ----

        /// <summary>The radio channel and station address set on the instrument (none until set).</summary>
        private int[] m_radioSettings;

        /// <summary>The radio network list set on the instrument (none until set).</summary>
        private InstrumentAPIWrapper.RADIONETWORKLIST? m_radioNetworkList;

        /// <summary>The radio settings last set on the connected instrument; none set, nothing.</summary>
        public bool GetRadioSettingsOnInst(out int channel, out int stationAddress)
        {
            bool known = ConnectedToInstrument && m_radioSettings != null;
            channel = known ? m_radioSettings[0] : 0;
            stationAddress = known ? m_radioSettings[1] : 0;
            return known;
        }

        /// <summary>A connected instrument keeps the radio settings.</summary>
        public bool SetRadioSettings(int channel, int stationAddress)
        {
            if (ConnectedToInstrument)
            {
                m_radioSettings = new[] { channel, stationAddress };
            }
            return ConnectedToInstrument;
        }

        /// <summary>The radio network list last set on the connected instrument; none set, no channels.</summary>
        public bool GetRadioNetworkList(ref InstrumentAPIWrapper.RADIONETWORKLIST list)
        {
            if (!ConnectedToInstrument || m_radioNetworkList == null)
            {
                list.iNumOfChannels = 0;
                return false;
            }
            list.iNetworkID = m_radioNetworkList.Value.iNetworkID;
            list.iNumOfChannels = m_radioNetworkList.Value.iNumOfChannels;
            list.iChannelList = (int[])m_radioNetworkList.Value.iChannelList.Clone();
            return true;
        }

        /// <summary>A connected instrument keeps the radio network list.</summary>
        public bool SetRadioNetworkList(InstrumentAPIWrapper.RADIONETWORKLIST list)
        {
            if (ConnectedToInstrument)
            {
                list.iChannelList = (int[])list.iChannelList.Clone();
                m_radioNetworkList = list;
            }
            return ConnectedToInstrument;
        }

        public bool OpenRawDataOutputPort()
        {
            return false;
        }

        public void CloseRawDataOutputPort()
        {
        }

        public void OutputCnCDataStream(double horizontalAngle, double zenithAngle, double slopeDistance)
        {
        }

        public void OutputXYZDataStream(double x, double y, double z)
        {
        }

        // ---- Atmosphere and scale ----

        /// <summary>The pressure the instrument read, else a missing value (-9.99e+27).</summary>
        public double GetPressure()
        {
            return m_pressure;
        }

        /// <summary>
        /// Atmospheric correction (ppm) for dry air, reference 12 °C and 1013.25 hPa:
        /// ppm = 286.34 - 0.29525 * p / (1 + t / 273.15), t in °C, p in hPa (mbar).
        /// </summary>
        /// <summary>
        /// The atmospheric correction in ppm for a temperature and pressure given in the
        /// current display units (Formatters): ppm = 286.34 - 0.29525 p / (1 + t / 273.15),
        /// t in degrees Celsius, p in hPa (0 ppm at 12 C and 1013.25 hPa).
        /// </summary>
        public bool CalculatePPM(double temperature, double pressure, out double ppm)
        {
            if (Formatters.Instance.TemperatureUnit == TemperatureUnits.Fahrenheit)
            {
                temperature = (temperature - 32.0) * 5.0 / 9.0;
            }

            if (Formatters.Instance.PressureUnit == PressureUnits.inHg)
            {
                pressure *= 33.8638866667;
            }

            double factor = 1.0 + temperature / 273.15;
            if (factor <= 0.0 || pressure <= 0.0 || double.IsNaN(temperature) || double.IsNaN(pressure))
            {
                ppm = 0.0;
                return false;
            }
            ppm = 286.34 - 0.29525 * pressure / factor;
            return true;
        }

        public bool SetPPM(int ppm)
        {
            m_ppm = ppm;
            return ConnectedToInstrument;
        }

        /// <summary>The scale factor set from the projection; 1 until one is set.</summary>
        public double GetScaleFactor()
        {
            return m_scaleFactor;
        }

        public double GetMSLScaleFactor()
        {
            return 1.0;
        }

        private double m_scaleFactor = 1.0;
        private double m_savedScaleFactor = 1.0;

        public void GenerateTsScaleFactorFromProjection(NLLocation station)
        {
        }

        public void SaveCurrentTsScaleFactorFromProjectionValue()
        {
            m_savedScaleFactor = m_scaleFactor;
        }

        public void ResetCurrentTsScaleFactorFromProjectionValue()
        {
            m_scaleFactor = m_savedScaleFactor;
        }

        // ---- Station setup ----

        public TsSetupHelper GetTsSetupHelper()
        {
            return m_setupHelper;
        }

        public void InitializeTsSetupHeper(bool resection)
        {
            m_setupHelper = new TsSetupHelper(resection);
        }

        public void InvalidateStationSetup()
        {
            StationSetupValid = false;
        }

        public void ResetStationData()
        {
            CurrentStation = new StationRecord(null);
            StationSetupValid = false;
            m_backsight = null;
        }

        public NLLocation GetCurrentStationLocation()
        {
            return CurrentStation.Location;
        }

        public bool ReadStationSetupFromInstrument()
        {
            return false;
        }

        public void GetCurrentInstrumentPt(out NLLocation location, out string pointName)
        {
            location = CurrentStation.Location;
            pointName = m_stationName;
        }

        public void GetCurrentStationAndBacksight(out NLLocation station, out NLLocation backsight, out string stationName, out string backsightName)
        {
            station = CurrentStation.Location;
            backsight = m_backsight ?? NLLocation.GetInvalidLoc();
            stationName = m_stationName;
            backsightName = m_backsightName;
        }

        public void SetStationAndBacksight(NLLocation station, NLLocation backsight, string stationName, string backsightName)
        {
            SetStation(station);
            m_backsight = backsight;
            m_stationName = stationName ?? string.Empty;
            m_backsightName = backsightName ?? string.Empty;
            if (station != null && backsight != null && m_lastShot != null)
            {
                SetHAToBacksight(CurrentStation, m_lastShot.m_dAngleRight, false);
            }
        }

        /// <summary>
        /// Orients the circle: the horizontal angle read towards the backsight becomes its azimuth.
        /// A missing angle keeps the orientation.
        /// </summary>
        public bool SetHAToBacksight(StationRecord station, double horizontalAngle, bool wait)
        {
            if (station == null || m_backsight == null || horizontalAngle == Missing)
            {
                return false;
            }
            double azimuth = Math.Atan2(m_backsight.x - station.Location.x, m_backsight.y - station.Location.y);
            m_orientation = Mod2PI(azimuth - horizontalAngle);
            return true;
        }

        /// <summary>Sets the circle so the current reading becomes <paramref name="newHA"/>.</summary>
        public bool SetInstrumentCircle(double newHA, double oldHA)
        {
            m_orientation = Mod2PI(m_orientation + oldHA - newHA);
            return ConnectedToInstrument;
        }

        public void SetAtStationData(jobPointRecType recordType, jobPointSubType subType, string name, string code, NLLocation location, TsDeviceData data)
        {
            SetStation(location);
            m_stationName = name ?? string.Empty;
        }

        public void AddBacksightStationData(jobPointRecType recordType, jobPointSubType subType, string name, string code, NLLocation station, NLLocation target, TsDeviceData data, double targetHeight, List<TsRepShotData> repeats, ShotPrismInfo prismInfo, double drOffset)
        {
            m_backsight = target;
            m_backsightName = name ?? string.Empty;
        }

        /// <summary>The control points of the station setup; the stand-in holds none.</summary>
        public List<NLLocation> GetControlPoints()
        {
            return new List<NLLocation>();
        }

        // ---- Collimation and calibration ----

        private InstrumentAPIWrapper.COLLIMATIONTYPE m_collimationType;
        private List<TSShotData>[] m_collimationShots;
        private double[] m_collimationResult;
        private readonly Dictionary<InstrumentAPIWrapper.COLLIMATIONTYPE, double[]> m_collimationErrors = new Dictionary<InstrumentAPIWrapper.COLLIMATIONTYPE, double[]>();

        /// <summary>A connected instrument starts collecting the face one and face two readings of a collimation.</summary>
        public bool StartCollimation(InstrumentAPIWrapper.COLLIMATIONTYPE type)
        {
            if (!ConnectedToInstrument)
            {
                return false;
            }
            m_collimationType = type;
            m_collimationShots = new[] { new List<TSShotData>(), new List<TSShotData>() };
            m_collimationResult = null;
            return true;
        }

        /// <summary>Takes the current reading (the last shot handed in) as an observation of the face it is in.</summary>
        public bool MeasureCollimationC1()
        {
            if (!ConnectedToInstrument || m_collimationShots == null || m_lastShot == null || m_lastShot.m_dZenithAngle == Missing)
            {
                return false;
            }
            m_collimationShots[Face(m_lastShot)].Add(m_lastShot);
            return true;
        }

        public bool MeasureCollimationC2()
        {
            return MeasureCollimationC1();
        }

        /// <summary>
        /// From the mean face one and face two readings: horizontal collimation (HA1 - (HA2 - 180°)) / 2,
        /// vertical index error (VA1 + VA2 - 360°) / 2 (radians). No third error is computed. False
        /// without a reading in each face.
        /// </summary>
        public bool FinishCollimation(out double horizontalError, out double verticalError, out double extraError)
        {
            horizontalError = Missing;
            verticalError = Missing;
            extraError = Missing;
            if (m_collimationShots == null || m_collimationShots[0].Count == 0 || m_collimationShots[1].Count == 0)
            {
                return false;
            }
            double ha1 = MeanDirection(m_collimationShots[0]), ha2 = MeanDirection(m_collimationShots[1]);
            double va1 = m_collimationShots[0].Average(shot => shot.m_dZenithAngle), va2 = m_collimationShots[1].Average(shot => shot.m_dZenithAngle);
            horizontalError = Math.IEEERemainder(ha1 - (ha2 - Math.PI), 2.0 * Math.PI) / 2.0;
            verticalError = (va1 + va2 - 2.0 * Math.PI) / 2.0;
            m_collimationResult = new[] { horizontalError, verticalError };
            return true;
        }

        private static double MeanDirection(List<TSShotData> shots)
        {
            return Math.Atan2(shots.Sum(shot => Math.Sin(shot.m_dAngleRight)), shots.Sum(shot => Math.Cos(shot.m_dAngleRight)));
        }

        public void CancelCollimationProcess()
        {
            m_collimationShots = null;
            m_collimationResult = null;
        }

        /// <summary>The finished collimation's errors become the instrument's errors of that kind.</summary>
        public void StoreCollimationResults()
        {
            if (m_collimationResult != null)
            {
                m_collimationErrors[m_collimationType] = m_collimationResult;
            }
            CancelCollimationProcess();
        }

        public bool GetCurrentCollimationErrorH(ref double error)
        {
            return GetStoredCollimationError(0, ref error);
        }

        public bool GetCurrentCollimationErrorV(ref double error)
        {
            return GetStoredCollimationError(1, ref error);
        }

        /// <summary>The stored horizontal [0] or vertical [1] error of the running collimation's kind; false (error untouched) when none was stored.</summary>
        private bool GetStoredCollimationError(int index, ref double error)
        {
            double[] stored;
            if (!m_collimationErrors.TryGetValue(m_collimationType, out stored))
            {
                return false;
            }
            error = stored[index];
            return true;
        }

        /// <summary>A connected instrument with its compensator on balances on its tilt reading.</summary>
        public bool StartCompensatorCalibration()
        {
            return ConnectedToInstrument && m_compensatorOn && m_tiltTrunnion != Missing;
        }

        /// <summary>Finding the tilt offset turns the instrument through both faces: it needs a servo and a tilt reading.</summary>
        public bool StartFindTiltOffset()
        {
            Sent("FindTiltOffset");
            return HasServo && m_tiltTrunnion != Missing;
        }

        // ---- Computations ----

        /// <summary>Fills the horizontal and vertical distances from the slope distance and zenith angle.</summary>
        public void ComputeHdVd(ref TSShotData shot)
        {
            if (shot == null)
            {
                return;
            }
            if (shot.m_dAngleRight == Missing)
            {
                shot.m_dAngleRight = shot.m_dRawAngleRight;
            }
            if (shot.m_dZenithAngle == Missing)
            {
                shot.m_dZenithAngle = shot.m_dRawZenithAngle;
            }
            if (shot.m_dSlopeDistance == Missing)
            {
                shot.m_dSlopeDistance = shot.m_dRawSlopeDistance;
            }
            if (shot.m_dSlopeDistance == Missing || shot.m_dZenithAngle == Missing)
            {
                return;
            }
            shot.m_dHorizontalDistance = shot.m_dSlopeDistance * Math.Sin(shot.m_dZenithAngle);
            shot.m_dVerticalDistance = shot.m_dSlopeDistance * Math.Cos(shot.m_dZenithAngle);
            if (shot.m_dRawSlopeDistance != Missing && shot.m_dRawZenithAngle != Missing)
            {
                shot.m_dRawHorizontalDistance = shot.m_dRawSlopeDistance * Math.Sin(shot.m_dRawZenithAngle);
                shot.m_dRawVerticalDistance = shot.m_dRawSlopeDistance * Math.Cos(shot.m_dRawZenithAngle);
            }
        }

        /// <summary>The grid location a shot hits from the current station (false without a station or a distance).</summary>
        public bool ShotToStationLocation(TSShotData shot, out NLLocation location)
        {
            location = NLLocation.GetInvalidLoc();
            if (!StationSetupValid || CurrentStation.Location == null || shot == null || shot.m_bAngleOnly)
            {
                return false;
            }
            NLLocation result = CalculateNextPtFromShot(CurrentStation.Location, shot);
            if (result == null)
            {
                return false;
            }
            location = result;
            return true;
        }

        public NLLocation CalculateNextPtFromShot(NLLocation station, TSShotData shot)
        {
            return CalculateNextPtFromShot(station, shot, HR, HI);
        }

        /// <summary>
        /// Station + shot: north/east along the azimuth by the horizontal distance, elevation
        /// station + HI + vertical distance - HR. Invalid when the shot has no distance.
        /// </summary>
        public NLLocation CalculateNextPtFromShot(NLLocation station, TSShotData shot, double targetHeight, double instrumentHeight)
        {
            if (station == null || shot == null)
            {
                return NLLocation.GetInvalidLoc();
            }
            TSShotData s = shot;
            ComputeHdVd(ref s);
            if (s.m_dHorizontalDistance == Missing || s.m_dAngleRight == Missing)
            {
                return NLLocation.GetInvalidLoc();
            }
            double azimuth = ConvertHAToAzimuth(s.m_dAngleRight);
            double x = station.x + s.m_dHorizontalDistance * Math.Sin(azimuth);
            double y = station.y + s.m_dHorizontalDistance * Math.Cos(azimuth);
            double z = station.z + instrumentHeight + s.m_dVerticalDistance - targetHeight;
            return new NLLocation(x, y, z);
        }

        /// <summary>Azimuth (radians, clockwise from grid north) of a horizontal circle reading.</summary>
        public double ConvertHAToAzimuth(double horizontalAngle)
        {
            return Mod2PI(horizontalAngle + m_orientation);
        }

        public double ConvertAzimuthToHA(double azimuth)
        {
            return Mod2PI(azimuth - m_orientation);
        }

        /// <summary>Horizontal circle reading towards a location from the current station.</summary>
        public double ComputeHAToDesign(NLLocation location)
        {
            NLLocation station = CurrentStation.Location;
            if (station == null || location == null)
            {
                return Missing;
            }
            double azimuth = Math.Atan2(location.x - station.x, location.y - station.y);
            return ConvertAzimuthToHA(azimuth);
        }

        /// <summary>Zenith angle towards a location from the instrument's axis (station + HI), target height HR.</summary>
        public double ComputeVAToDesign(NLLocation location)
        {
            NLLocation station = CurrentStation.Location;
            if (station == null || location == null)
            {
                return Missing;
            }
            double dx = location.x - station.x;
            double dy = location.y - station.y;
            double dz = (location.z + HR) - (station.z + HI);
            return Math.Atan2(Math.Sqrt(dx * dx + dy * dy), dz);
        }

        /// <summary>Horizontal and vertical differences between a design and a measured location.</summary>
        public void ComputeRms(NLLocation design, NLLocation measured, out double horizontal, out double vertical)
        {
            if (design == null || measured == null)
            {
                horizontal = Missing;
                vertical = Missing;
                return;
            }
            double dx = measured.x - design.x;
            double dy = measured.y - design.y;
            horizontal = Math.Sqrt(dx * dx + dy * dy);
            vertical = Math.Abs(measured.z - design.z);
        }

        /// <summary>Direction from one location to another: the horizontal circle reading and the distance.</summary>
        public NLSmartString GetTSDirectionText(NLLocation source, NLLocation target)
        {
            if (NLLocation.IsNullOrInvalid(source) || NLLocation.IsNullOrInvalid(target))
            {
                return NLSmartString.FromFixedText(string.Empty);
            }
            double dx = target.x - source.x;
            double dy = target.y - source.y;
            double ha = ConvertAzimuthToHA(Math.Atan2(dx, dy)) * 180.0 / Math.PI;
            double distance = Math.Sqrt(dx * dx + dy * dy);
            return NLSmartString.FromFixedText(string.Format("{0:F4}° {1:F3}", ha, distance));
        }

        public void UpdateMouseClickedPosition(NLLocation location)
        {
        }

        private static double Mod2PI(double angle)
        {
            double twoPi = 2.0 * Math.PI;
            angle %= twoPi;
            return angle < 0.0 ? angle + twoPi : angle;
        }

        // ---- Nested types ----

        /// <summary>The station the instrument is set up on.</summary>
        public class StationRecord
        {
            public StationRecord(NLLocation location)
            {
                Location = location;
            }

            public NLLocation Location { get; }

            public override string ToString()
            {
                return Location == null ? string.Empty : string.Format("{0:F3}, {1:F3}, {2:F3}", Location.y, Location.x, Location.z);
            }
        }

        /// <summary>A running instrument operation (search, joystick turn, levelling).</summary>
        public class InstrumentOperation : IDisposable
        {
            private bool m_finished;
            private readonly bool m_found;

            public InstrumentOperation()
            {
            }

            /// <summary>An operation already finished (a search that found the target or not), or running.</summary>
            public InstrumentOperation(bool finished, bool found)
            {
                m_finished = finished;
                m_found = found;
            }

            public bool IsFinished()
            {
                return m_finished;
            }

            /// <summary>A search finds the target when the instrument was locked on one.</summary>
            public bool IsSearchTargetFound()
            {
                return m_found;
            }

            public void Cancel()
            {
                m_finished = true;
            }

            public void Dispose()
            {
            }
        }

        /// <summary>One point of a scan: where to point.</summary>
        public class ScanPointShot
        {
            public double dHA;
            public double dVA;
        }

        /// <summary>The result of one scan point.</summary>
        public class ScanPointShotResult
        {
            public int iIndex;
            public TSShotData shotData;
            public NLLocation shotMapLoc;
        }

        /// <summary>The shots of a station setup (resection or known point).</summary>
        public class TsSetupHelper
        {
            private readonly List<ResectionShot> m_shots = new List<ResectionShot>();
            private readonly List<string> m_names = new List<string>();
            private NLLocation m_instrumentLoc;
            private double m_instrumentHeight;

            public TsSetupHelper(bool resection)
            {
                IsResection = resection;
            }

            public bool IsResection { get; }

            public NLLocation ResectionLocation => m_instrumentLoc ?? NLLocation.GetInvalidLoc();

            public NLLocation GetInstrumentLoc()
            {
                return m_instrumentLoc ?? NLLocation.GetInvalidLoc();
            }

            public void SetInstrumentLoc(NLLocation location)
            {
                m_instrumentLoc = location;
            }

            public void SetInstHeight(double height)
            {
                m_instrumentHeight = height;
            }

            public int GetShotCount()
            {
                return m_shots.Count;
            }

            public int GetShotUsed()
            {
                return m_shots.FindAll(shot => shot.UseInCalc).Count;
            }

            public ResectionShot GetShotAt(int index)
            {
                return index >= 0 && index < m_shots.Count ? m_shots[index] : null;
            }

            public string GetShotNameAt(int index)
            {
                return index >= 0 && index < m_names.Count ? m_names[index] : string.Empty;
            }
        }

        public class DoubleValueEventArg : EventArgs
        {
            public DoubleValueEventArg(double value)
            {
                Value = value;
            }

            public double Value { get; }
        }

        public class NewShotDataEventArgs : EventArgs
        {
            public NewShotDataEventArgs(TSShotData shotData)
            {
                ShotData = shotData;
            }

            public TSShotData ShotData { get; }
        }

        public class NewEdmModeEventArgs : EventArgs
        {
            public NewEdmModeEventArgs(EdmModes edmMode)
            {
                EdmMode = edmMode;
            }

            public EdmModes EdmMode { get; }
        }

        public class NewTrackLightEventArgs : EventArgs
        {
            public NewTrackLightEventArgs(TrackLight trackLight)
            {
                TrackLight = trackLight;
            }

            public TrackLight TrackLight { get; }
        }

        public class NewTargetModeEventArgs : EventArgs
        {
            public NewTargetModeEventArgs(PrismModes prismMode)
            {
                PrismMode = prismMode;
            }

            public PrismModes PrismMode { get; }
        }

        public class LevelingDataEventArgs : EventArgs
        {
            public LevelingDataEventArgs(double trunnion, double sighting)
            {
                Trunnion = trunnion;
                Sighting = sighting;
            }

            public double Trunnion { get; }

            public double Sighting { get; }
        }

        public class InstrumentConnectionStateEventArgs : EventArgs
        {
            public InstrumentConnectionStateEventArgs(bool connected)
            {
                Connected = connected;
            }

            public bool Connected { get; }
        }

        public class InstrumentConnectionEventArgs : EventArgs
        {
            public InstrumentConnectionEventArgs(InstrumentConnection connection)
            {
                Connection = connection;
            }

            public InstrumentConnection Connection { get; }
        }
    }
}
