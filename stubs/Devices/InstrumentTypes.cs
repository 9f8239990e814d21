// Stand-in for the host application: the total station driver's setup, prism and turning types.
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.Driver.Instrument
{
    /// <summary>A shot of a station setup and whether the setup computation uses it.</summary>
    public class ResectionShot
    {
        public bool UseInCalc { get; set; }
    }

    /// <summary>The prism a shot was measured to (stored with backsight shots).</summary>
    public class ShotPrismInfo
    {
        public PrismTypes ePrismType;
        public double dPrismConstant;
        public double dTargetHeight;
        public double dPrismOffset;
        public string sCustomPrismName;
    }

    /// <summary>Prism kinds as the instrument driver numbers them.</summary>
    public enum EnumPrismType
    {
        PRISM_NO_PRISM,
    }

    /// <summary>How the station setup was done.</summary>
    public enum StationSetupMethodEnum
    {
        METHOD1,
        CURRENTSETUP,
        LINKSETUP,
        MANUALENTRY,
        FREE_STATION,
    }

    /// <summary>The arrow buttons that turn the instrument or step a value.</summary>
    public enum AngleButtonDirections
    {
        AngleButtonDirectionLeft,
        AngleButtonDirectionRight,
        AngleButtonDirectionUp,
        AngleButtonDirectionDown,
        UpClicked,
        DownClicked,
    }
}

namespace Brimeto.SCS900.Driver.Instrument.Interface
{
    /// <summary>Holds the namespace that src imports; the stand-in has no type of its own here.</summary>
    internal static class DriverInstrumentInterfaceAnchor
    {
    }
}
