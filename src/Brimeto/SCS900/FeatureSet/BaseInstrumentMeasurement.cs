/*
 * Holds the latest angles and distances from an instrument shot, with NLDefines.none marking any
 * value that is not set. Angles arrive through SetRawHA and SetRawVA or through SetShot. A slope
 * distance then has the shared instrument object compute the horizontal and vertical distances
 * with ComputeHdVd. Every distance getter goes through GetSD, so the derived distances expire
 * whenever the slope distance does.
 */
using System;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet
{
    #region Public types

    public class BaseInstrumentMeasurement
    {
        #region Public methods

        public void Initialize()
        {
            // A zero tick switches off the staleness check in GetSD until a new distance is
            // stored.
            m_iLastSDTick = 0;
            m_dRawHA = NLDefines.none;
            m_dRawVA = NLDefines.none;
            m_dSD = NLDefines.none;
            m_dHD = NLDefines.none;
            m_dVD = NLDefines.none;
            m_dRawHD = NLDefines.none;
            m_dRawVD = NLDefines.none;
        }

        public BaseInstrumentMeasurement() 
        {
        }

        public void SetRawHA(double dValue)
        {
            m_dRawHA = dValue;
        }

        public double GetRawHA()
        {
            return m_dRawHA;
        }

        public void SetRawVA(double dValue)
        {
            m_dRawVA = dValue;
        }

        public double GetRawVA()
        {
            return m_dRawVA;
        }

        public void SetSD(double dValue)
        {
            m_dSD = dValue;
            // The time is stamped before the angle check, so the staleness rule in GetSD still
            // applies when no HD or VD can be computed.
            m_iLastSDTick = NLHelpers.SafeGetTickCount();

            // If either raw angle is unset, HD and VD keep their previous values.
            if (m_dRawHA == NLDefines.none || m_dRawVA == NLDefines.none)
                return;

            TSShotData shotData = new TSShotData();

            shotData.m_bAngleOnly = false;
            shotData.m_dRawAngleRight = m_dRawHA;
            shotData.m_dRawZenithAngle = m_dRawVA;
            shotData.m_dRawSlopeDistance = m_dSD;
            // Only HD and VD are refreshed here; the raw HD and VD change only in SetShot.
            InstrumentsInterface.TheInstruments.ComputeHdVd(ref shotData);
            m_dHD = shotData.m_dHorizontalDistance;
            m_dVD = shotData.m_dVerticalDistance;
        }

        public double GetSD() 
        {
            if (m_iLastSDTick != 0)
            {
                InstrumentsInterface.EdmModes eMode = InstrumentsInterface.TheInstruments.ShotEdmMode;

                // The slope distance counts as stale only when no EDM mode is active and more than
                // 1000 ticks have passed since it was stored. For example, a distance stored at
                // tick 5000 and read at tick 6200 returns none.
                if (eMode == InstrumentsInterface.EdmModes.EDM_MODE_NONE && NLHelpers.SafeGetTickCount() - m_iLastSDTick > 1000)
                    return NLDefines.none;
            }

            return m_dSD;
        }

        public void SetShot(TSShotData shotData) 
        {
            m_dRawHA = shotData.m_dRawAngleRight;
            m_dRawVA = shotData.m_dRawZenithAngle;

            // An angle-only shot replaces the angles but keeps the previous distances and their
            // timestamp.
            if (shotData.m_bAngleOnly)
                return;

            m_dSD = shotData.m_dRawSlopeDistance;

            InstrumentsInterface.TheInstruments.ComputeHdVd(ref shotData);
            m_dHD = shotData.m_dHorizontalDistance;
            m_dVD = shotData.m_dVerticalDistance;
            m_dRawHD = shotData.m_dRawHorizontalDistance;
            m_dRawVD = shotData.m_dRawVerticalDistance;
            m_iLastSDTick = NLHelpers.SafeGetTickCount();
        }

        public double GetHD() 
        {
            // All four distance getters share this gate, so they return none exactly when GetSD
            // does.
            if (GetSD() == NLDefines.none)
                return NLDefines.none;
            return m_dHD;
        }

        public double GetVD() 
        {
            if (GetSD() == NLDefines.none)
                return NLDefines.none;
            return m_dVD;
        }

        public double GetRawHD()
        {
            if (GetSD() == NLDefines.none)
                return NLDefines.none;
            return m_dRawHD;
        }

        public double GetRawVD()
        {
            if (GetSD() == NLDefines.none)
                return NLDefines.none;
            return m_dRawVD;
        }

        #endregion

        #region Protected data members

        protected double m_dRawHA = NLDefines.none;
        protected double m_dRawVA = NLDefines.none;
        protected double m_dSD = NLDefines.none;
        protected double m_dHD = NLDefines.none;
        protected double m_dVD = NLDefines.none;
        protected double m_dRawHD = NLDefines.none;
        protected double m_dRawVD = NLDefines.none;
        /// <summary>
        /// Zero means no distance has been stamped since construction or the last Initialize.
        /// </summary>
        protected UInt32 m_iLastSDTick = 0;

        #endregion
    }

    #endregion
}
