// Stand-in for the host application: types of Brimeto.SCS900.Data.DataManagement.
namespace Brimeto.SCS900.Data.DataManagement
{
    public partial interface IFeatureUsingReferenceLine
    {
        bool SelectReferenceAlignmentFromTapAndHold(int iCode, object shObj, global::Brimeto.Notelib.NLLocation locTap, bool bPromptForSettings);
    }

    public partial class SCS900ShapeObjectDB
    {
    }

    public partial class GCDocumentManager
    {
    }

    public partial class TapHoldHelper
    {
    }

    public partial class PolylineAttributes
    {
    }

    /// <summary>Kinds of line: bits of the masks the selection tasks hand over (EnableLineSelection(3u)); None is no kind.</summary>
    public enum PolylineType
    {
        Line = 1,
        Chord = 2,
        RoadFeature = 4,
        None = 0,
        Road = 8,
        POLY_NORMAL = 16,
        Alignment = 32,
        Unknown = 64,
        Arc = 128,
        Design = 256,
        plRayBasedEarthWork = 512,
    }

    public enum GCDocumentType
    {
        Office,
        eImport,
        kDocDesignDXF,
        DxfCircle,
        CSV_DOCUMENT,
    }

    public enum SCS900PointType
    {
        PT_CONTROL,
        PT_INSTRUMENT,
        PT_RESECTION_RESULT,
    }

    public enum FXLFILE_FILTER
    {
        FXLFILE_FAVORITE,
        FXLFILE_ALL,
        FXLFILE_GROUP,
        FXL_FILTER_ALL,
        FXL_FILTER_CATEGORY,
        FXL_FILTER_GROUP,
        All,
        Category,
        Group,
        FXL_GROUP,
        FXL_CATEGORY,
    }

}
