// Stand-in for the host application: the GNSS receiver driver.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS.Workflows.Tilt;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.Driver.GPS
{
    /// <summary>Receiver status (precisions, solution, battery).</summary>
    public class gpsRtkStatusData
    {
        public bool m_bValidData;
        public double m_dHRms;
        public double m_dVRms;
        public double m_dPdop;
        public double m_dHdop;
        public double m_dVdop;
        public int m_iBattery;
        public rtkSolutionType SolutionType;
    }

    /// <summary>Satellites tracked by the receiver.</summary>
    public class SatInfoData
    {
        public int m_iNumSatsUsedInPos;
    }

    /// <summary>Settings of a static (logged) measurement.</summary>
    public struct RTK_STATICRECORDINFO
    {
        public int iRecordInterval;
        public string sFileName;
        public string sStationName;
        public string sStationCode;
    }

    public class StatusUpdateEventArg : EventArgs
    {
        public StatusUpdateEventArg(gpsRtkStatusData data)
        {
            Data = data;
        }

        public gpsRtkStatusData Data { get; }
    }

    public class SatInfoUpdateEventArg : EventArgs
    {
        public SatInfoUpdateEventArg(SatInfoData data)
        {
            Data = data;
        }

        public SatInfoData Data { get; }
    }

    /// <summary>How the receiver gets its corrections.</summary>
    public enum CONNECTION_TYPE
    {
        CONNECTION_TYPE_RTK,
    }

    /// <summary>The antenna definitions of the receiver driver.</summary>
    public static class Antenna
    {
        /// <summary>Version of the antenna definition file; the stand-in loads none.</summary>
        public static string m_antennaFileVersion = string.Empty;
    }

    /// <summary>A paired Bluetooth device (a utility locator).</summary>
    public class BtDevice
    {
        public BtDevice(string name, ulong address)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }

        public ulong Address { get; }
    }

    /// <summary>
    /// The GNSS receiver. Not connected until <see cref="Connect"/> is called; raises its position
    /// and status events when handed a solution with <see cref="HandPosition"/>. Readings answer
    /// from the last solution handed in, else nothing.
    /// </summary>
    public class GPSInterface
    {
        private static GPSInterface s_theReceivers;

        private GpsDeviceData m_lastData;
        private NLLocation m_lastMapLocation;
        private GpsDeviceData m_lastStaticData;
        private NLLocation m_lastStaticMapLocation;
        private MEASUREMODE m_measureMode = MEASUREMODE.NONE;
        private double m_antennaHeight;
        private int m_elevationMask;
        private bool m_connected;
        private readonly List<BtDevice> m_utilityLocators = new List<BtDevice>();

        public enum INSstate
        {
            INS_UNKNOWN,
            InsNotPresentOrNotEnabled,
        }

        public delegate void NewPositionDataDelegate(object sender, PositionUpdateEventArg e);
        public delegate void NewStatusDataDelegate(object sender, StatusUpdateEventArg e);
        public delegate void NewSatInfoDelegate(object sender, SatInfoUpdateEventArg e);
        public delegate void NewRadioDetectionDataDelegate(object sender, RadioDetectionEventArg e);
        public delegate void PowerLowWarningAction(ref bool bMsgShown);

        public event NewPositionDataDelegate NewPositionData;
        public event NewStatusDataDelegate NewStatusData;
        public event NewSatInfoDelegate NewSatInfo;
        public event NewRadioDetectionDataDelegate NewRadioDetectionData;

        /// <summary>The one receiver driver of the application.</summary>
        public static GPSInterface TheReceivers
        {
            get { return s_theReceivers ?? (s_theReceivers = new GPSInterface()); }
        }

        // ---- Stand-in controls: how a test or the start drives the receiver. ----

        /// <summary>The antenna the receiver reports (a test sets it; empty until then).</summary>
        public GpsAPIWrapper.RTK_ANTENNAINFO Antenna { get; set; }

        /// <summary>The rover antenna height the receiver was last sent (SetRoverAntennaHeight).</summary>
        public double RoverAntennaHeight => m_antennaHeight;

        public void GetAntenna(bool fromReceiver, out GpsAPIWrapper.RTK_ANTENNAINFO antenna)
        {
            antenna = Antenna;
        }

        /// <summary>Fills in the antenna's parameters (its radius) for the measure-to method asked.</summary>
        public void GetAntennaParameters(ref GpsAPIWrapper.RTK_ANTENNAINFO antenna)
        {
            antenna.dRadius = Antenna.dRadius;
        }

        /// <summary>Connects the stand-in receiver.</summary>
        public void Connect(GPSCorrectionTypes correctionType = GPSCorrectionTypes.CT_NONE)
        {
            m_connected = true;
            CurrentCorrectionType = correctionType;
        }

        /// <summary>
        /// Hands the receiver a solution and its grid location: it becomes the last position
        /// (and the last static one when measuring static, or when <paramref name="standing"/>: the
        /// receiver stands still there, so a static measurement gives this position) and the status,
        /// satellite and position events are raised.
        /// </summary>
        public void HandPosition(gpsRawData solution, NLLocation mapLocation, bool standing = false)
        {
            if (solution == null)
            {
                return;
            }
            var data = new GpsDeviceData(solution);
            m_lastData = data;
            m_lastMapLocation = mapLocation;
            if (standing || m_measureMode == MEASUREMODE.MODE_STATIC || m_measureMode == MEASUREMODE.STATIC)
            {
                m_lastStaticData = data;
                m_lastStaticMapLocation = mapLocation;
            }
            var status = new gpsRtkStatusData
            {
                m_bValidData = solution.m_bValidData,
                m_dHRms = solution.m_dHRms,
                m_dVRms = solution.m_dVRms,
                m_dPdop = solution.m_dPdop,
                m_dHdop = solution.m_dHdop,
                m_dVdop = solution.m_dVdop,
                SolutionType = solution.SolutionType,
            };
            NewStatusData?.Invoke(this, new StatusUpdateEventArg(status));
            NewSatInfo?.Invoke(this, new SatInfoUpdateEventArg(new SatInfoData { m_iNumSatsUsedInPos = solution.m_iNumSatsUsedInPos }));
            var position = new Position(mapLocation, data);
            NewPositionData?.Invoke(this, new PositionUpdateEventArg(position, position, mapLocation));
        }

        /// <summary>Hands in a reading of a utility locator.</summary>
        public void HandRadioDetection(RadioDetectionEventArg reading)
        {
            NewRadioDetectionData?.Invoke(this, reading);
        }

        // ---- State ----

        public bool IsFakeGPS => false;

        public bool UsingBaseAnywhere => false;

        public GPSCorrectionTypes CurrentCorrectionType { get; private set; } = GPSCorrectionTypes.CT_NONE;

        public GnssSensorTiltState TiltState { get; } = new GnssSensorTiltState();

        public bool IsReceiverConnected()
        {
            return m_connected;
        }

        public bool IsConnectedToReceiver()
        {
            return m_connected;
        }

        public bool IsUsingNmea()
        {
            return false;
        }

        public bool IsCurrentReceiverRocky()
        {
            return false;
        }

        public bool IsCurrentReceiverTennisball()
        {
            return false;
        }

        public bool DoesReceiverSupportElectronicBubble()
        {
            return false;
        }

        public bool DoesReceiverSupportRTXAndxFill()
        {
            return false;
        }

        public bool HasDynamicTiltOption()
        {
            return false;
        }

        public bool IsTiltValueInTolerance()
        {
            return true;
        }

        public INSstate INSenabled()
        {
            return INSstate.InsNotPresentOrNotEnabled;
        }

        public MEASUREMODE currentMeasureMode()
        {
            return m_measureMode;
        }

        public bool IsRadioConnectionInError()
        {
            return false;
        }

        public bool IsVrsConnectionInError()
        {
            return false;
        }

        public bool IsWAASConnectionInError()
        {
            return false;
        }

        public bool IsOmnistarConnectionInError()
        {
            return false;
        }

        public bool IsWiFiConnectionInError()
        {
            return false;
        }

        public bool IsRtxInWetArea()
        {
            return false;
        }

        public bool NonGpsSVsEnabled()
        {
            return false;
        }

        public void EnableNonGpsSvs(bool enable)
        {
        }

        // ---- Positions ----

        /// <summary>The last grid location handed in (false when none).</summary>
        public bool GetLastMapLocation(ref NLLocation location)
        {
            if (m_lastMapLocation == null)
            {
                return false;
            }
            location = m_lastMapLocation;
            return true;
        }

        public bool GetLastRawPosition(out IDeviceData data)
        {
            data = m_lastData;
            return data != null;
        }

        public bool GetLastStaticMapLocation(ref NLLocation location)
        {
            if (m_lastStaticMapLocation == null)
            {
                return false;
            }
            location = m_lastStaticMapLocation;
            return true;
        }

        public bool GetLastStaticRawPosition(out IDeviceData data)
        {
            data = m_lastStaticData;
            return data != null;
        }

        public bool GetBasePositionFromRover(out NLGeodeticLocation location)
        {
            location = new NLGeodeticLocation();
            return false;
        }

        public void UpdateMouseClickedPosition(NLLocation location)
        {
        }

        public void SetRoverAntennaHeight(double height, MEASUREMODE mode)
        {
            m_antennaHeight = height;
            m_measureMode = mode;
        }

        /// <summary>The precision kind stored with a point measured with a solution type.</summary>
        public jobPrecisionType GetPrecisionType(rtkSolutionType solutionType)
        {
            switch (solutionType)
            {
                case rtkSolutionType.rtkFixed:
                case rtkSolutionType.RTK_SOLUTION_RTK:
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_RTK:
                    return jobPrecisionType.jobPrecisionType_RTKFixed;
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_FLOAT:
                case rtkSolutionType.RTK_SOLUTION_OMNISTAR_FLOAT_CONV:
                    return jobPrecisionType.jobPrecisionType_RTKFloat;
                default:
                    return jobPrecisionType.Unknown;
            }
        }

        public string GetPrecisionTypeName(jobPrecisionType precisionType)
        {
            return precisionType.ToString();
        }

        /// <summary>Latitude of the test position: that of the last solution handed in, else missing.</summary>
        public static double TESTLAT()
        {
            gpsRawData data = TheReceivers.m_lastData?.GPSData;
            return data != null ? data.m_dLat : -9.99e+27;
        }

        public static double TESTLNG()
        {
            gpsRawData data = TheReceivers.m_lastData?.GPSData;
            return data != null ? data.m_dLng : -9.99e+27;
        }

        public static double TESTHT()
        {
            gpsRawData data = TheReceivers.m_lastData?.GPSData;
            return data != null ? data.m_dHt : -9.99e+27;
        }

        public NLSmartString GetMeasureMethodName(int method)
        {
            return NLSmartString.FromFixedText(method.ToString());
        }

        /// <summary>Direction from one location to another: azimuth (degrees) and distance.</summary>
        public NLSmartString GetGpsDirectionText(NLLocation source, NLLocation target, bool northEast)
        {
            if (NLLocation.IsNullOrInvalid(source) || NLLocation.IsNullOrInvalid(target))
            {
                return NLSmartString.FromFixedText(string.Empty);
            }
            double dx = target.x - source.x;
            double dy = target.y - source.y;
            if (northEast)
            {
                return NLSmartString.FromFixedText(string.Format("N {0:F3} E {1:F3}", dy, dx));
            }
            double azimuth = Math.Atan2(dx, dy) * 180.0 / Math.PI;
            if (azimuth < 0.0)
            {
                azimuth += 360.0;
            }
            return NLSmartString.FromFixedText(string.Format("{0:F4}° {1:F3}", azimuth, Math.Sqrt(dx * dx + dy * dy)));
        }

        /// <summary>Elevation mask (whole degrees).</summary>
        public int GetElevationMask()
        {
            return m_elevationMask;
        }

        public void ChangeReceiverElevationMask(int mask)
        {
            m_elevationMask = mask;
        }

        /// <summary>The horizontal and vertical precision tolerances last sent to the receiver (0 until sent).</summary>
        public double HorizontalPrecisionTolerance { get; private set; }

        public double VerticalPrecisionTolerance { get; private set; }

        public void SetPrecisionTolerances(double horizontal, double vertical)
        {
            HorizontalPrecisionTolerance = horizontal;
            VerticalPrecisionTolerance = vertical;
        }

        public void SetDitherForSPS985L(bool on)
        {
        }

        // ---- Static measurement ----

        public bool StartStaticMeasurement(bool logData, RTK_STATICRECORDINFO recordInfo)
        {
            return false;
        }

        public bool RecordStaticMeasurement()
        {
            return false;
        }

        public bool EndStaticMeasurement(bool logData)
        {
            return false;
        }

        // ---- Connection and warnings ----

        /// <summary>Disconnects; the static measurement of the session goes with it.</summary>
        public void DisconnectGps()
        {
            m_connected = false;
            m_lastStaticData = null;
        }

        public void DisconnectGps(bool stoppedFeature)
        {
            m_connected = false;
            m_lastStaticData = null;
        }

        public void PowerDownDevice()
        {
        }

        public void SetGpsLogFile(string fileName)
        {
        }

        public void EnablePowerLowWarningAction(bool enable)
        {
        }

        public void EnableConnectionLostAction(bool enable)
        {
        }

        public void SetPowerLowWarningAction(PowerLowWarningAction action)
        {
        }

        public void SetConnectionLostAction(Action action)
        {
        }

        public void SetConnectionRecoveredAction(Action action)
        {
        }

        public void SetNewBaseAction(Action<string> action)
        {
        }

        public void SetXFillActivatedAction(Action action)
        {
        }

        public void SetXFillDeactivatedAction(Action action)
        {
        }

        public void SetRtxDryAction(Action action)
        {
        }

        public void SetRtxWetAction(Action action)
        {
        }

        // ---- Utility locator ----

        public bool IsConnectedToUtilityLocator()
        {
            return false;
        }

        public bool ConnectToUtilityLocator(ulong deviceAddress, EventWaitHandle resetEvent)
        {
            return false;
        }

        public void DisconnectUtilityLocator()
        {
        }

        /// <summary>
        /// Remembers a paired utility locator (address as hex digits, colons allowed); a name
        /// already in the list gets the new address.
        /// </summary>
        public void SaveUtilityLocatorToList(string name, string address)
        {
            ulong value;
            string digits = (address ?? string.Empty).Replace(":", string.Empty).Replace("-", string.Empty);
            if (!ulong.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                value = 0;
            }
            m_utilityLocators.RemoveAll(device => device.Name == name);
            m_utilityLocators.Add(new BtDevice(name, value));
        }

        /// <summary>Fills the list with the utility locators saved so far.</summary>
        public void LoadBtUtilityLocatorList(ref List<BtDevice> devices)
        {
            if (devices == null)
            {
                devices = new List<BtDevice>();
            }
            devices.AddRange(m_utilityLocators);
        }
    }
}
