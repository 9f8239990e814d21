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

    public enum PolylineType
    {
        Line,
        Chord,
        RoadFeature,
        None,
        Road,
        POLY_NORMAL,
        Alignment,
        Unknown,
        Arc,
        Design,
        plRayBasedEarthWork,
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
