// Stand-in for the host application: extra drawing operations on a map (detail mode, tilt bubble, total station icon) and the stakeout feature kinds.
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>Told when the detail mode drawing is shown or hidden.</summary>
    public interface IDetailModeVisibilityChangeListner
    {
    }

    /// <summary>Draws the close-up (detail mode) view of user, target and instrument.</summary>
    public interface IGCDetailModeDrawOperation : IGCMapGraphicDrawOperations
    {
        bool Enable { get; set; }
        NLLocation InstLocation { get; set; }
        NLLocation TargetLocation { get; set; }
        NLLocation UserLocation { get; set; }
        bool IsTotalStationReady { get; }
        IGCMapFrame CurrentMapFrame { get; set; }
        void UpdateUserAngle();
        void AddEnableDetailModeChangeListener(IDetailModeVisibilityChangeListner listener);
        void RemoveEnableDetailModeChangeListener(IDetailModeVisibilityChangeListner listener);
    }

    /// <summary>Draws the tilt bubble of a tilt-compensated receiver.</summary>
    public interface IGCTiltBubbleDrawOperation : IGCMapGraphicDrawOperations, IDisposable
    {
        IGCMapFrame CurrentMapFrame { get; set; }
    }

    /// <summary>Draws the total station icon at the station's location.</summary>
    public class TsIconDrawOperations : IGCMapGraphicDrawOperations
    {
        private readonly IGCUIFactory m_uiFactory;

        public TsIconDrawOperations(NLLocation tsLocation, IGCUIFactory uiFactory)
        {
            CurrentTsLocation = tsLocation;
            m_uiFactory = uiFactory;
        }

        public NLLocation CurrentTsLocation { get; set; }

        public IGCMapInputHandler InputHandler => null;

        /// <summary>Nothing to draw on a headless map.</summary>
        public void Draw(IGCMapGraphicDrawer drawer)
        {
        }
    }

    /// <summary>A feature that stakes out a point.</summary>
    public interface IStakeoutPointFeature
    {
        IGCPoint StakeoutPoint { get; }
        bool HasOffset { get; }
    }

    /// <summary>A point being staked out, by its location.</summary>
    public interface IStakeoutPoint
    {
        NLLocation Location { get; }
    }

    /// <summary>Marks a feature that stakes out a slope.</summary>
    public interface IStakeoutSlope
    {
    }

    /// <summary>Marks a feature that stakes out a slope from a line.</summary>
    public interface IStakeoutLineSlope
    {
    }

    /// <summary>Marks a feature that stakes out a slope from a point.</summary>
    public interface IStakeoutPointSlope
    {
    }
}
