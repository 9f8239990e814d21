// Stand-in for the host application: the tilt sensor of a GNSS receiver and its on-screen bubble.
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.Driver.GPS.Workflows.Tilt
{
    /// <summary>Tilt state of a GNSS receiver with a tilt sensor.</summary>
    public class GnssSensorTiltState
    {
        /// <summary>An angle in radians as decimal degrees (with the degree sign when showUnits).</summary>
        public static NLSmartString RadToDecimalAngle(double radians, bool forEdit, bool showUnits)
        {
            if (NLConstants.IsMissingValue(radians))
            {
                return NLSmartString.FromFixedText(string.Empty);
            }
            double degrees = radians * 180.0 / Math.PI;
            string text = degrees.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            return NLSmartString.FromFixedText(showUnits ? text + "°" : text);
        }
    }

    /// <summary>Links a receiver's tilt state to a tilt bubble on screen; tells when the bubble is tapped.</summary>
    public class GnssTiltUIPassthrough : IDisposable
    {
        public delegate void MouseUpCallBack();

        /// <summary>Called when the bubble is tapped.</summary>
        public MouseUpCallBack OnMouseUpCallBack;

        private GnssSensorTiltState m_tiltState;
        private IGCTiltBubbleDrawOperation m_bubble;

        public GnssTiltUIPassthrough(GnssSensorTiltState tiltState, IGCTiltBubbleDrawOperation bubble)
        {
            m_tiltState = tiltState;
            m_bubble = bubble;
        }

        public void Dispose()
        {
            m_tiltState = null;
            m_bubble = null;
            OnMouseUpCallBack = null;
        }
    }
}
