// Stand-in for the host application: positions and the raw device data behind them.
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Messaging;

namespace Brimeto.SCS900.Framework.Position
{
    /// <summary>Raw data of a measuring device (GNSS receiver or instrument).</summary>
    public interface IDeviceData
    {
        DeviceDataType GetDataType();
    }

    /// <summary>A position: a map location and the device data it came from.</summary>
    public interface IPosition
    {
        NLLocation Location { get; }

        /// <summary>The device data of the given kind, or null.</summary>
        IDeviceData GetDeviceData(DeviceDataType type);
    }

    /// <summary>Plain position: a location and the device data it holds.</summary>
    public class Position : IPosition
    {
        private readonly IDeviceData m_data;

        public Position(NLLocation location, IDeviceData data)
        {
            Location = location;
            m_data = data;
        }

        public NLLocation Location { get; }

        public IDeviceData GetDeviceData(DeviceDataType type)
        {
            if (m_data == null)
            {
                return null;
            }
            return m_data.GetDataType() == type ? m_data : null;
        }
    }

    /// <summary>A GNSS solution (geodetic position, precisions, solution type).</summary>
    public class gpsRawData
    {
        public bool m_bValidData;
        public double m_dLat;
        public double m_dLng;
        public double m_dHt;
        public double m_dHRms;
        public double m_dVRms;
        public double m_dPdop;
        public double m_dHdop;
        public double m_dVdop;
        public float m_fSigmaE;
        public float m_fSigmaN;
        public float m_fSigmaU;
        public double m_dSpeed;
        public int m_iNumSatsUsedInPos;
        public rtkSolutionType SolutionType;

        public gpsRawData()
        {
        }

        /// <summary>A valid solution at the given latitude, longitude and height.</summary>
        public gpsRawData(double lat, double lng, double ht)
        {
            m_dLat = lat;
            m_dLng = lng;
            m_dHt = ht;
            m_bValidData = true;
        }

        public static NLSmartString GetSolutionType(rtkSolutionType solutionType)
        {
            return NLSmartString.FromFixedText(solutionType.ToString());
        }
    }

    /// <summary>Device data of a GNSS receiver.</summary>
    public class GpsDeviceData : IDeviceData
    {
        public GpsDeviceData(gpsRawData data)
        {
            GPSData = data ?? new gpsRawData();
        }

        public gpsRawData GPSData { get; }

        public DeviceDataType GetDataType()
        {
            return DeviceDataType.GPS;
        }
    }

    /// <summary>One total station shot: angles (radians) and distances (metres).</summary>
    public class TSShotData
    {
        public bool m_bValidData;
        public bool m_bAngleOnly;
        public bool m_bIsInDRMode;
        public double m_dRawAngleRight;
        public double m_dRawZenithAngle;
        public double m_dRawSlopeDistance;
        public double m_dRawHorizontalDistance;
        public double m_dRawVerticalDistance;
        public double m_dAngleRight;
        public double m_dZenithAngle;
        public double m_dSlopeDistance;
        public double m_dHorizontalDistance;
        public double m_dVerticalDistance;
        public DateTime m_shotTimeInUTC;
        public uint m_shotTimeTickCount;

        public TSShotData()
        {
            Invalidate();
        }

        /// <summary>Marks the shot as holding no measurement.</summary>
        public void Invalidate()
        {
            const double missing = -9.99e+27;
            m_bValidData = false;
            m_bAngleOnly = false;
            m_bIsInDRMode = false;
            m_dRawAngleRight = missing;
            m_dRawZenithAngle = missing;
            m_dRawSlopeDistance = missing;
            m_dRawHorizontalDistance = missing;
            m_dRawVerticalDistance = missing;
            m_dAngleRight = missing;
            m_dZenithAngle = missing;
            m_dSlopeDistance = missing;
            m_dHorizontalDistance = missing;
            m_dVerticalDistance = missing;
            m_shotTimeInUTC = DateTime.MinValue;
            m_shotTimeTickCount = 0;
        }
    }

    /// <summary>One of the repeated shots of a measurement.</summary>
    public class TsRepShotData
    {
    }

    /// <summary>Device data of a total station: the shot (and its repetitions).</summary>
    public class TsDeviceData : IDeviceData
    {
        public TsDeviceData(TSShotData shotData)
            : this(shotData, null)
        {
        }

        public TsDeviceData(TSShotData shotData, List<TsRepShotData> repeatedShots)
        {
            ShotData = shotData;
            RepeatedShots = repeatedShots;
        }

        public TSShotData ShotData { get; }

        public List<TsRepShotData> RepeatedShots { get; }

        public DeviceDataType GetDataType()
        {
            return DeviceDataType.TS;
        }
    }

    /// <summary>A position update handed to a feature as a message.</summary>
    public interface IPositionUpdateArgs : IGenericArgs
    {
        IPosition Data { get; }

        IPosition LastData { get; }

        NLLocation NewLoc { get; }
    }

    /// <summary>Raised with each new position of a receiver or an instrument.</summary>
    public class PositionUpdateEventArg : EventArgs, IPositionUpdateArgs
    {
        public PositionUpdateEventArg(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            Data = data;
            LastData = lastData;
            NewLoc = newLoc;
        }

        public IPosition Data { get; }

        public IPosition LastData { get; }

        public NLLocation NewLoc { get; }

        public FEATURE_MSG_ID MsgID => FEATURE_MSG_ID.POSITION_UPDATE;
    }

    /// <summary>Raised when the mouse (the tap) moves over the map.</summary>
    public class MousePositionUpdateEventArgs : EventArgs
    {
        public MousePositionUpdateEventArgs(System.Drawing.Point mousePoint, NLLocation mouseLocation)
        {
            MousePoint = mousePoint;
            MouseLocation = mouseLocation;
        }

        public System.Drawing.Point MousePoint { get; }

        public NLLocation MouseLocation { get; }
    }

    /// <summary>Data read from a utility locator.</summary>
    public class RadioDetectionEventArg : EventArgs
    {
        public RadioDetectionEventArg(string radioData)
        {
            RadioData = radioData;
        }

        public string RadioData { get; }

        public string ErrorMsg { get; set; }

        public string Depth { get; set; }

        public string FrequencyInHz { get; set; }

        public string LocateCurrent { get; set; }

        public string FaultFindSignal { get; set; }

        public string Phase { get; set; }

        public string SignalStrength { get; set; }

        public string Gain { get; set; }

        public string CurrentDirection { get; set; }

        public string Mode { get; set; }

        public string FileIndex { get; set; }
    }

    /// <summary>A machine in the instrument's radio network.</summary>
    public class RadioNetworkNode
    {
        private readonly string m_name;
        private readonly int m_network;

        public RadioNetworkNode(string name, int network)
        {
            m_name = name;
            m_network = network;
        }

        public int GetNetwork()
        {
            return m_network;
        }

        public string GetName()
        {
            return m_name;
        }

        public override bool Equals(object obj)
        {
            return obj is RadioNetworkNode other && other.m_network == m_network && other.m_name == m_name;
        }

        public override int GetHashCode()
        {
            return m_network ^ (m_name?.GetHashCode() ?? 0);
        }
    }
}
