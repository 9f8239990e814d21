// Stand-in for the host application: which dimensions a calibration (localization) point is used in.
namespace Brimeto.SCS900.Framework.Data
{
    public enum ProjectionLocalizationDimension
    {
        Invalid,
        NotUsed,
        Horizontal,
        Horizontal3dot,
        Vertical,
        TwoDimensionsPlusElevation,
    }
}
