// Stand-in for the host application: the event services client (the office link that receives the position and reports its status).
using System;

namespace Brimeto.SCS900.Data.DataManagement
{
    public enum EventServiceStatuses
    {
        NotConnected,
        Connected,
    }

    /// <summary>A position sent to the event services: time, latitude and longitude in degrees, height.</summary>
    public struct EventServicePosition
    {
        public DateTime Time;
        public double Latitude;
        public double Longitude;
        public double Height;

        public static EventServicePosition CreatePostion(DateTime time, double latitude, double longitude, double height)
        {
            return new EventServicePosition { Time = time, Latitude = latitude, Longitude = longitude, Height = height };
        }
    }

    /// <summary>The event services client; the application registers one in its service container when it has one.</summary>
    public interface IEventServicesClient
    {
        EventServicePosition? CurrentPosition { get; set; }

        EventServiceStatuses Status { get; }

        /// <summary>How many transfers in a row have failed.</summary>
        int SuccessiveFailedAttemptsCount { get; }

        event Action<IEventServicesClient> StatusChanged;
    }
}
