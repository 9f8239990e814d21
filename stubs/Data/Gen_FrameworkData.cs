// Stand-in for the host application: members of Brimeto.SCS900.Framework.Data that the feature set calls.
namespace Brimeto.SCS900.Framework.Data
{
    public partial class DataGridDoubleTextBoxCell
    {
        // AddStringMapping and ContainsStringMapping: see stubs/UI/HeadlessDynamicGrid.cs.
        public bool IsEmptyStringValueAllowed { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public partial class FXLAttribute
    {
        /// <summary>True once a value was entered (SetUserValue), until it is deleted.</summary>
        protected bool HasUserValue { get; set; }

        public void DeleteUserValue()
        {
            HasUserValue = false;
        }
        public bool IsUserValueAvailable()
        {
            return HasUserValue;
        }
        public bool IsUserValueEmpty()
        {
            return !HasUserValue;
        }
        public virtual AttributeType Type()
        {
            return AttributeType.String;
        }

        /// <summary>A copy of the attribute (a code's attribute, to hold one record's values).</summary>
        public FXLAttribute Copy()
        {
            return (FXLAttribute)MemberwiseClone();
        }
        public KeyinProperties m_eKeyinProperties { get; set; }
        public string m_sName { get; set; }
    }

    public partial class FXLStringAttribute
    {
        private string userValue;

        public string GetUserValue()
        {
            return userValue;
        }
        public void SetUserValue(object arg0)
        {
            userValue = arg0?.ToString();
            HasUserValue = true;
        }

        /// <summary>The longest text taken (negative: no limit).</summary>
        public int m_nMaxLength { get; set; } = -1;
        public string m_sDefault { get; set; }
    }

    public partial class FxlCodeAttribute
    {
        private readonly global::Brimeto.SCS900.Framework.Data.FxlCode code;

        /// <summary>The values of one record: copies of the code's attributes.</summary>
        private readonly System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.FXLAttribute> attributes;

        public FxlCodeAttribute(global::Brimeto.SCS900.Framework.Data.FxlCode arg0)
        {
            code = arg0;
            attributes = arg0 == null
                ? new System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.FXLAttribute>()
                : arg0.Attributes.ConvertAll(a => a.Copy());
        }
        public bool GetAttribute(int arg0, out global::Brimeto.SCS900.Framework.Data.FXLAttribute arg1)
        {
            arg1 = arg0 >= 0 && arg0 < attributes.Count ? attributes[arg0] : null;
            return arg1 != null;
        }
        public int GetAttributeCount()
        {
            return attributes.Count;
        }
        public string GetCodeName()
        {
            return code?.GetCodeName();
        }
        public global::Brimeto.SCS900.Framework.Data.FxlCode GetFxlCode()
        {
            return code;
        }
        /// <summary>The record's attributes (those of its code).</summary>
        public int GetSupportedAttributeCount()
        {
            return attributes.Count;
        }
        /// <summary>Whether the record holds a code.</summary>
        public bool IsDataValid()
        {
            return code != null;
        }
    }

    public partial class FxlCode
    {
        private readonly string codeName;
        private readonly global::Brimeto.SCS900.Framework.Data.FXLFILE_FEATURE feature;

        public FxlCode(object arg0, global::Brimeto.SCS900.Framework.Data.FXLFILE_FEATURE arg1)
        {
            codeName = arg0?.ToString();
            feature = arg1;
        }

        /// <summary>The code's attributes (templates: records hold copies).</summary>
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.FXLAttribute> Attributes { get; } =
            new System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.FXLAttribute>();

        public void AppendAttribute(global::Brimeto.SCS900.Framework.Data.FXLAttribute arg0)
        {
            if (arg0 != null)
            {
                Attributes.Add(arg0);
            }
        }
        public string GetCategory()
        {
            return property?.sCategory;
        }
        public string GetCodeName()
        {
            return codeName;
        }
        /// <summary>The code's name (its description), else its code.</summary>
        public string GetName()
        {
            return string.IsNullOrEmpty(property?.sName) ? codeName : property.sName;
        }
        public int GetSupportedAttributeCount()
        {
            return Attributes.Count;
        }
        public bool IsCodeInSurface()
        {
            return property != null && property.bIncludeInSurface;
        }
        public bool IsPointFeatureCode()
        {
            return feature == global::Brimeto.SCS900.Framework.Data.FXLFILE_FEATURE.FXLFT_POINT;
        }
        private global::Brimeto.SCS900.Framework.Data.FxlCodeProperty property;

        public void SetProperty(global::Brimeto.SCS900.Framework.Data.FxlCodeProperty arg0)
        {
            property = arg0;
        }
    }

    public partial class FxlFile
    {
        public static global::Brimeto.SCS900.Framework.Data.FxlCode IssueFXLCode { get; set; }
        public static object IssueMarkupCodeName { get; set; }
    }

    public partial class GlobalData
    {
        /// <summary>Clears the reference line, unless told that it stays in use (false).</summary>
        public static void ClearReferenceLine(bool arg0)
        {
            if (arg0)
            {
                SetReferenceLine((global::Brimeto.SCS900.Framework.Data.IGCPolyline)null, null);
            }
        }
        public static global::Brimeto.SCS900.Framework.Map.IGCMap GetLastMap(object arg0)
        {
            return default;
        }
        public static void SetLastMap(object arg0, object arg1)
        {
        }
        /// <summary>Keeps the run's line and its alignment as the reference line (null clears them).</summary>
        public static void SetReferenceLine(global::Brimeto.SCS900.Framework.Data.IGCUtilityRunPolyline arg0, global::Brimeto.SCS900.Framework.Data.IGCAlignment arg1)
        {
            SetReferenceLine(arg0 as global::Brimeto.SCS900.Framework.Data.IGCPolyline, arg1);
        }
        /// <summary>Keeps the reference line and its alignment (null clears them).</summary>
        public static void SetReferenceLine(global::Brimeto.SCS900.Framework.Data.IGCPolyline arg0, global::Brimeto.SCS900.Framework.Data.IGCAlignment arg1)
        {
            ReferencePolyLine = arg0;
            ReferenceAlignment = arg1;
        }
        /// <summary>Whether a reference line is set (SetReferenceLine).</summary>
        public static bool HasReferenceAlignment { get { return ReferenceAlignment != null; } }
        public static bool HasReferenceRoad { get; set; }
        public static bool IsInLevelWindow { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCShapeObject LastCheckObject { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCPolyline LastReferenceLine { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCShapeObject LastStakeoutObject { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCShapeObject NewCheckObject { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCPolyline NewMeasureLine { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCShapeObject NewStakeObject { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCAlignment ReferenceAlignment { get; set; }
        public static global::Brimeto.SCS900.Data.DataManagement.PolylineType ReferenceLineType { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCPolyline ReferencePolyLine { get; set; }
        public static IRoadContext RoadContext { get; set; }
        public static global::Brimeto.SCS900.Data.DataManagement.TapHoldHelper TapObject { get; set; }
        public static bool bHideRefLineCrossSections { get; set; }
        public static bool bIsReinspection { get; set; }
        public static bool bMoveBackToLastMeasureFeature { get; set; }
        public static bool bStakeReportDiagram { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCPoint designPtNode { get; set; }
        public static global::Brimeto.SCS900.Framework.Data.IGCPoint designPtOnLine { get; set; }
        public static object lastMeasureFeatureType { get; set; }
    }

    public partial interface IDesignSurface
    {
        string GetDesignFilename();
        string GetDesignName();
        bool GetGradeFromSurface(global::Brimeto.Notelib.NLLocation arg0, ref double arg1);
        bool GetGradeFromSurface(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.SCS900.Framework.Data.SurfaceOffsetType arg1, double arg2, ref double arg3);
        void GetThicknessToSurface(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.SCS900.Framework.Data.SurfaceOffsetType arg1, ref double arg2);
        bool HasDesignSurface();
        bool IsLoaded();
        bool IsRoad();
        bool IsTTM();
    }

    public partial interface IGCAlignment
    {
        global::Brimeto.Notelib.NLLocation ConvertPlanCoordsToXS(object arg0, global::Brimeto.Notelib.NLLocation arg1);
        global::Brimeto.Notelib.NLLocation ConvertXSCoordsToPlan(object arg0, global::Brimeto.Notelib.NLLocation arg1);
        global::Brimeto.SCS900.Framework.Data.StationPoint GetNextStation(global::Brimeto.SCS900.Framework.Data.StationPoint arg0, bool arg1);
        bool GetOffsetLoc(global::Brimeto.SCS900.Framework.Data.StationPoint arg0, double arg1, out global::Brimeto.Notelib.NLLocation arg2, out double arg3);
        global::Brimeto.Notelib.NLLocation GetOffsetLocToOriginal(double arg0, double arg1);
        global::Brimeto.SCS900.Framework.Data.StationPoint GetPreviousStation(global::Brimeto.SCS900.Framework.Data.StationPoint arg0, bool arg1);
        void GetStationAzimuth(object arg0, out double arg1);
        bool GetStationOffsetOfPoint(global::Brimeto.Notelib.NLLocation arg0, out global::Brimeto.SCS900.Framework.Data.StationPoint arg1, out double arg2, bool arg3);
        System.Collections.Generic.Dictionary<global::Brimeto.SCS900.Framework.Data.StationPoint, global::Brimeto.SCS900.Framework.Data.AlignmentPointType> GetTangentStations();
        global::Brimeto.SCS900.Framework.Data.IGCXSection GetXSection(global::Brimeto.SCS900.Framework.Data.StationPoint arg0);
        global::Brimeto.SCS900.Framework.Data.IGCXSection GetXSection(global::Brimeto.SCS900.Framework.Data.StationPoint arg0, bool arg1);
        System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.SCS900Polyline> GetXSectionLines();
        bool IsOpened();
        bool IsTangentPointStation(global::Brimeto.SCS900.Framework.Data.StationPoint arg0);
        global::Brimeto.SCS900.Framework.Data.StationPoint EndStationPoint { get; }
        global::Brimeto.SCS900.Framework.Data.StationPoint HalEndStationPoint { get; }
        global::Brimeto.SCS900.Framework.Data.StationPoint HalStartStationPoint { get; }
        bool IsElevationDefined { get; }
        bool IsXSectionDefined { get; }
        int LoadTimePoint { get; }
        string Name { get; }
        global::Brimeto.SCS900.Framework.Data.IGCAlignment OffsetPolyline { get; }
        global::Brimeto.SCS900.Framework.Data.IGCPolyline PolyLine { get; }
        global::Brimeto.SCS900.Framework.Data.StationPoint StartStationPoint { get; }
        double StationInterval { get; set; }
    }

    public partial interface IGCCheckPoint
    {
        void UpdateDesignPtLocation(global::Brimeto.Notelib.NLLocation arg0);
        System.Collections.Generic.Dictionary<System.Guid, global::Brimeto.Notelib.NLSmartString> AllInspectionCollections { get; }
        global::Brimeto.SCS900.Framework.Data.IGCPoint DesignPoint { get; }
        System.Collections.Generic.IEnumerable<global::Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion> InspectionCollection { get; }
        System.Guid InspectionCollectionGuid { get; }
        System.Guid IssueId { get; }
        global::Brimeto.Notelib.NLLocation Location { get; }
        global::Brimeto.SCS900.Framework.Data.IGCShapeObject MeasuredPoint { get; }
        global::Brimeto.SCS900.Framework.Data.IGCUtilityObject OriginalObject { get; }
        System.Guid SyncId { get; }
    }

    public partial interface IGCDataGrid
    {
        event global::Brimeto.SCS900.UI.DataGridCheckBoxEventHandler OnCheckBoxClicked;
        void AddCheckBoxColumn(global::Brimeto.Notelib.NLSmartString arg0, string arg1, string arg2);
        void AddTextColumn(global::Brimeto.Notelib.NLSmartString arg0, object arg1);
        void RedrawGrids();
        void SetSelectedRowColor(int arg0, System.Drawing.Color arg1, System.Drawing.Color arg2, bool arg3);
        int AutoWidth { get; set; }
        int CurrentRow { get; }
        System.Data.DataTable DataSource { get; set; }
        object HeightType { get; set; }
        bool HideColumnHeadings { get; set; }
        bool SetSelectedRowOnGridMouseDown { get; set; }
    }

    public partial interface IGCInspectionDesignCriterion
    {
        bool PassedInspection { get; }
    }

    public partial interface IGCMainForm
    {
        event System.Windows.Forms.KeyEventHandler KeyDownActions;
        void AddDualRightButtons(object arg0, object arg1);
        void AddEnterKey(object arg0);
        void AddLeftbar(object arg0);
        void AddLightbar(object arg0);
        void AddMapCoverControl(object arg0);
        void AddMapFrame(object arg0);
        void AddMenuButtons(object arg0);
        void AddMenuButtons(object arg0, object arg1);
        void AddStatusBarItems(object arg0);
        void AddTopbarControl(object arg0);
        void BeginInvoke(System.Action arg0);
        void BeginInvoke(System.EventHandler arg0);
        void DisplayMenu(object arg0, global::Brimeto.Notelib.NLSmartString arg1);
        void DisplayMenu(object arg0, global::Brimeto.Notelib.NLSmartString arg1, bool arg2);
        void Focus();
        void InitMapFrames();
        void Invoke(System.Action arg0);
        void Invoke(object arg0, object arg1);
        void RefreshDisplay();
        void RefreshTopBars(bool arg0);
        void RemoveAllControls();
        void RemoveAllLeftbars();
        void RemoveAllTopControls();
        void RemoveMenuButtons();
        void RemoveStatusBars();
        void RemoveTopbarControl(object arg0);
        void ResumeLayout();
        void SetCatchPointText(global::Brimeto.Notelib.NLSmartString arg0);
        void SetSwitchViewButton(bool arg0);
        void SetViewText(global::Brimeto.Notelib.NLSmartString arg0);
        void ShowMapButtons();
        bool ShowingMenus();
        void SuspendLayout();
        bool InvokeRequired { get; }
        System.Collections.Generic.IEnumerable<global::Brimeto.SCS900.Framework.Map.IGCMapFrame> MapFrames { get; }
        bool ShowSwitchViewButton { get; set; }
        object SwitchViewButtonHandler { get; set; }
    }

    public partial interface IGCPolyline
    {
        void AddSegment(global::Brimeto.SCS900.Framework.Data.IGCSegment arg0);
        global::Brimeto.SCS900.Framework.Data.SCS900Polyline ConvertToPolySeg();
        global::Brimeto.SCS900.Framework.Data.IGCPoint GetPoint(int arg0);
        global::Brimeto.SCS900.Framework.Data.IGCSegment GetSegment(int arg0);
        void UpdateStationOrigin();
        int PointCount { get; }
        int SegmentCount { get; }
        double StationOrigin { get; }
        global::Brimeto.SCS900.Data.DataManagement.PolylineType Type { get; }
    }

    public partial interface IGCSegment
    {
        global::Brimeto.SCS900.Framework.Data.IGCPoint Point1 { get; }
        global::Brimeto.SCS900.Framework.Data.IGCPoint Point2 { get; }
        double StartStation { get; }
        global::Brimeto.SCS900.Framework.Data.SegmentType Type { get; }
    }

    public partial interface IGCShapeObjectDocument
    {
        bool IsReadOnly();
        global::Brimeto.SCS900.Data.DataManagement.GCDocumentType DocumentType { get; }
    }

    public partial interface IGCTaskSection
    {
        void AddLLH(global::Brimeto.Notelib.NLGeodeticLocation arg0);
        void AddNEZ(global::Brimeto.Notelib.NLLocation arg0);
        void AddNEZ(global::Brimeto.Notelib.NLSmartString arg0, global::Brimeto.Notelib.NLLocation arg1);
        void AddReportGroupItem(global::Brimeto.SCS900.Framework.Data.ReportGroupItem arg0);
        void AddSingleDistance(global::Brimeto.Notelib.NLSmartString arg0, double arg1, bool arg2);
        void AddText(global::Brimeto.Notelib.NLSmartString arg0, global::Brimeto.Notelib.NLSmartString arg1);
        void Save();
        global::Brimeto.Notelib.Units.CoordinateOrders CoordinateOrder { get; }
    }

    public partial interface IGCUtilityLinePolyline
    {
        global::Brimeto.SCS900.Framework.Data.SCS900Polyline ConvertToPolySeg();
        double Elevation(global::Brimeto.Notelib.NLLocation arg0);
        object GetPoint(int arg0);
        void Reverse();
        double Station(global::Brimeto.Notelib.NLLocation arg0);
        double EndStation { get; }
        bool HasBell { get; }
        System.Guid InspectionCollectionGuid { get; }
        object LineType { get; }
        global::Brimeto.Notelib.NLLocation POB { get; }
        int PointCount { get; }
        double StationOrigin { get; }
        double UnitLength { get; }
    }

    public partial interface IGCUtilityNodePoint
    {
        object DisplayObjectTypeString { get; }
        global::Brimeto.Notelib.NLLocation Location { get; }
        global::Brimeto.SCS900.Framework.Data.SupportedUtilityNodeType NodeType { get; }
        System.Guid ObjectGuid { get; }
    }

    public partial interface IGCUtilityObject
    {
        object XYTolerance { get; }
        System.Collections.Generic.Dictionary<System.Guid, global::Brimeto.Notelib.NLSmartString> AllInspectionCollections { get; }
        System.Collections.Generic.IEnumerable<global::Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion> InspectionCollection { get; }
    }

    public partial interface IGCUtilityRunPolyline
    {
        bool ContainsObject(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0);
        global::Brimeto.SCS900.Framework.Data.SCS900Polyline ConvertToPolySeg();
        global::Brimeto.SCS900.Framework.Data.IGCShapeObject GetFirstObject();
        bool GetNextObject(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0, out global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg1);
        void Reverse();
        string Description { get; }
    }

    public partial interface IKeyInRoadTemplateEditor
    {
        void Activate(object arg0, object arg1, double arg2);
        void Deactivate();
        void DeleteTemplate();
        void GetTemplateList(System.Collections.Generic.List<string> arg0);
        void ImportTemplate(string arg0);
    }

    public partial interface IPointItem
    {
        double AntTargetHeight { get; }
        double Easting { get; }
        double Elevation { get; }
        double Northing { get; }
        string PointCode { get; }
        string PointName { get; }
        global::Brimeto.SCS900.Framework.Data.PointTypeFilter PointType { get; }
        global::Brimeto.SCS900.Framework.Data.IGCPoint pointRecord { get; }
    }

    public partial interface IProjectionEngine
    {
        bool GeodeticToPlaneCoordinate(double arg0, double arg1, double arg2, out double arg3, out double arg4, out double arg5);
        void GetAllGgfFiles(System.Collections.Generic.List<string> arg0, System.Collections.Generic.List<string> arg1);
        void GetRtxDatumShift(out double arg0, out double arg1, out double arg2, out double arg3, out double arg4, out double arg5);
        void Initialize();
        bool IsCalibrated();
        void LocalizationAddPointToControlPointList(string arg0, double arg1, double arg2, double arg3, double arg4, double arg5, double arg6, global::Brimeto.SCS900.Framework.Data.ProjectionLocalizationDimension arg7);
        bool LocalizationAdjustHorizontalAndVertical(out global::Brimeto.SCS900.Framework.Data.TdsProjectionError arg0);
        void LocalizationApplyAdjustmentToCoordinateSystem(string arg0, string arg1, int arg2);
        void LocalizationApplyAdjustmentToCoordinateSystem(object arg0, string arg1, uint arg2);
        void LocalizationClearControlPointList();
        void LocalizationGetControlPoint(uint arg0, out double arg1, out double arg2, out double arg3, out double arg4, out double arg5, out double arg6, out global::Brimeto.SCS900.Framework.Data.ProjectionLocalizationDimension arg7);
        void LocalizationGetControlPointName(uint arg0, System.Text.StringBuilder arg1);
        void LocalizationGetControlPointResiduals(uint arg0, out double arg1, out double arg2, out double arg3, out global::Brimeto.SCS900.Framework.Data.ProjectionLocalizationDimension arg4);
        bool LocalizationGetNumberOfControlPointsInList(out uint arg0);
        void LocalizationGetResultsHorizontal(out double arg0, out double arg1, out double arg2, out double arg3, out double arg4, out double arg5, out double arg6, out double arg7);
        void LocalizationGetResultsVertical(out double arg0, out double arg1, out double arg2, out double arg3, out double arg4, out double arg5);
        bool LocalizationInitialization(double arg0, double arg1, double arg2, double arg3, double arg4, bool arg5, bool arg6, bool arg7, object arg8, int arg9, string arg10, string arg11);
        bool LocalizationInitialization(double arg0, double arg1, double arg2, object arg3, object arg4, bool arg5, bool arg6, bool arg7, object arg8, uint arg9, string arg10, string arg11);
        void LocalizationRemovePointFromControlPointList(string arg0);
        void LocalizationSetControlPointDimension(uint arg0, global::Brimeto.SCS900.Framework.Data.ProjectionLocalizationDimension arg1);
        void LogDcFileInfo();
        bool PlaneToGeodeticCoordinate(double arg0, double arg1, double arg2, out double arg3, out double arg4, out double arg5);
        bool ProjectionHasHVAdjustment();
        bool ProjectionUsedGeoid(out string arg0);
        void SetGeoDataDirectory();
        void SetRtxDatumShift(double arg0, double arg1, double arg2, double arg3, double arg4, double arg5);
        void WriteCalibrationPointsToDC(string arg0);
        void WriteCalibrationToDC(string arg0);
        void WriteRtxDatumShiftToDc();
        bool RtxDatumShiftIsValid { get; }
    }

    public partial class JOB_POINT_RECORD_TYPE
    {
        public JOB_POINT_RECORD_TYPE(global::Brimeto.SCS900.Framework.Data.jobPointRecType arg0, global::Brimeto.SCS900.Framework.Data.jobPointSubType arg1, global::Brimeto.SCS900.Framework.Data.jobPrecisionType arg2)
        {
            ePointRecType = arg0;
            ePointRecSubType = arg1;
            ePointPrecisionType = arg2;
        }
        public global::Brimeto.SCS900.Framework.Data.jobPrecisionType ePointPrecisionType { get; set; }
        public global::Brimeto.SCS900.Framework.Data.jobPointSubType ePointRecSubType { get; set; }
        public global::Brimeto.SCS900.Framework.Data.jobPointRecType ePointRecType { get; set; }
    }

    public partial class JOB_STATIONOFFSET
    {
        public double dOffset;
        public double dStation;
    }

    public partial class JOB_UTILITY_LOCATOR_DATA
    {
        public bool bAdjustedElevation { get; set; }
        public double dDepth { get; set; }
        public double dFaultFindSignal { get; set; }
        public double dFrequencyInHz { get; set; }
        public double dGain { get; set; }
        public double dLocateCurrent { get; set; }
        public double dPhase { get; set; }
        public double dSignalStrength { get; set; }
        public int iCurrentDirection { get; set; }
        public int iFileIndex { get; set; }
        public int iMode { get; set; }
        public object sRawRadioData { get; set; }
    }

    public partial class OfficeTempControlPoint
    {
        /// <summary>The stand-in job keeps no office control points: the point stays as it is.</summary>
        public static global::Brimeto.SCS900.Framework.Data.IGCPoint ConverterPointToOfficeTempPointIfNeeded(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
            return arg0;
        }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint Point { get; set; }
    }

    public partial class PointAttributes
    {
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute BenchMyRoverOffset = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("BenchMyRoverOffset");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute CreatedTime = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("CreatedTime");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute Curve = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("Curve");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute CustomFields = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("CustomFields");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute CutFill = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("CutFill");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute CutFillTolerances = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("CutFillTolerances");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute DataGroup = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("DataGroup");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute Description = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("Description");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute DesignPoint = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("DesignPoint");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute DesignStationOffset = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("DesignStationOffset");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute DesignSurfaceInfo = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("DesignSurfaceInfo");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute GpsRawData = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("GpsRawData");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute HingePoint = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("HingePoint");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute InsData = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("InsData");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute InspectionID = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("InspectionID");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute InspectionInfo = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("InspectionInfo");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute InspectionResultGroup = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("InspectionResultGroup");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute InspectionResultIssue = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("InspectionResultIssue");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute MeasuredStationOffset = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("MeasuredStationOffset");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute Name = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("Name");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute OffsetInfo = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("OffsetInfo");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute OperatorInfo = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("OperatorInfo");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute ReceiverInfo = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("ReceiverInfo");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute RecordType = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("RecordType");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute ReferenceLineInfo = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("ReferenceLineInfo");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute RoadFeature = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("RoadFeature");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute StakeRefPoint = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("StakeRefPoint");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute TSInfo = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("TSInfo");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute TiltData = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("TiltData");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute TopOfStakeElv = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("TopOfStakeElv");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute TsRawData = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("TsRawData");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute UtilityLocatorData = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("UtilityLocatorData");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute VclDesignRef = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("VclDesignRef");
    }

    public partial class ReportGroupItem
    {
        public ReportGroupItem()
        {
        }
        public ReportGroupItem(uint arg0, global::Brimeto.Notelib.NLSmartString arg1, global::Brimeto.Notelib.NLSmartString arg2)
        {
            DisplaySetting = arg0;
            Name = arg1;
        }

        /// <summary>The label and value lines of the group, in order.</summary>
        public System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> Items { get; } =
            new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();
        /// <summary>Adds a report line (a ReportItem: its label and value).</summary>
        public void AddItem(object arg0)
        {
            var item = arg0 as ReportItem;
            if (item != null)
            {
                AddItem(item.Label, item.Value);
            }
        }
        public void AddItem(global::Brimeto.Notelib.NLSmartString arg0, global::Brimeto.Notelib.NLSmartString arg1)
        {
            Items.Add(new System.Collections.Generic.KeyValuePair<string, string>(
                global::Brimeto.Notelib.NLSmartString.SafeToString(arg0), global::Brimeto.Notelib.NLSmartString.SafeToString(arg1)));
        }
        public void AddItem(string arg0, global::Brimeto.Notelib.NLSmartString arg1)
        {
            AddItem(global::Brimeto.Notelib.NLSmartString.FromFixedText(arg0), arg1);
        }
        public void AddItem(string arg0, global::Brimeto.Notelib.NLFixedTextSmartString arg1)
        {
            AddItem(global::Brimeto.Notelib.NLSmartString.FromFixedText(arg0), arg1);
        }
        public void AddItem(global::Brimeto.Notelib.NLSmartString arg0, global::Brimeto.Notelib.NLFixedTextSmartString arg1)
        {
            AddItem(arg0, (global::Brimeto.Notelib.NLSmartString)arg1);
        }
        public bool IsEmpty()
        {
            return Items.Count == 0;
        }
        public uint DisplaySetting { get; set; }
        public global::Brimeto.Notelib.NLSmartString Name { get; set; }

        /// <summary>The group's name and its lines ("label: value", or the label alone when it has no value).</summary>
        public override string ToString()
        {
            var text = new System.Text.StringBuilder(global::Brimeto.Notelib.NLSmartString.SafeToString(Name));
            foreach (var item in Items)
            {
                text.Append(text.Length == 0 ? string.Empty : " | ").Append(item.Value.Length == 0 ? item.Key : item.Key + ": " + item.Value);
            }

            return text.ToString();
        }
    }

    public partial class Report
    {
        private readonly System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.ReportGroupItem> groupItems =
            new System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.ReportGroupItem>();
        public Report(global::Brimeto.Notelib.NLSmartString arg0)
        {
            ReportName = arg0;
        }
        public void AddGroupItem(global::Brimeto.SCS900.Framework.Data.ReportGroupItem arg0)
        {
            groupItems.Add(arg0);
        }
        public void Dispose()
        {
        }
        public global::Brimeto.Notelib.NLSmartBitmap GenerateDiagram(bool arg0)
        {
            return null;
        }
        /// <summary>The first group with this display setting, or null.</summary>
        public global::Brimeto.SCS900.Framework.Data.ReportGroupItem GetReportGroupItem(uint arg0)
        {
            return groupItems.Find(g => g != null && g.DisplaySetting == arg0);
        }
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.ReportGroupItem> GetReportGroupItems()
        {
            return groupItems;
        }
        public void Replace(object arg0)
        {
        }
        public bool HasDiagram { get; set; }
        public global::Brimeto.Notelib.NLSmartString ReportName { get; set; }
    }

    public partial class SCS900Polyline
    {
        public void AddSegment(global::Brimeto.SCS900.Framework.Data.IGCSegment arg0)
        {
            if (arg0 != null)
            {
                segments.Add(arg0);
            }
        }
        public void Copy(global::Brimeto.SCS900.Framework.Data.SCS900Polyline arg0)
        {
        }
        /// <summary>The elevation at the station (from the ends of its segment, straight between them) and the segment's grade; missing off the line or without elevations.</summary>
        public void ElevationAndGradeAtStation(double arg0, out double arg1, out double arg2)
        {
            arg1 = global::Brimeto.Notelib.NLConstants.NL_MISSING_DOUBLE;
            arg2 = global::Brimeto.Notelib.NLConstants.NL_MISSING_DOUBLE;
            double start = StationOrigin;
            foreach (var segment in segments)
            {
                double length = PlanLength(segment);
                global::Brimeto.Notelib.NLLocation a = segment.Point1.Location;
                global::Brimeto.Notelib.NLLocation b = segment.Point2.Location;
                if (arg0 >= start - 1e-9 && arg0 <= start + length + 1e-9 && a.IsVerticalValid() && b.IsVerticalValid() && length > 0)
                {
                    arg2 = (b.z - a.z) / length;
                    arg1 = a.z + arg2 * (arg0 - start);
                    return;
                }

                start += length;
            }
        }
        /// <summary>The area inside the line (its segments, arcs as they bulge, closed back to its start), in plan.</summary>
        public double GetArea()
        {
            double twice = 0.0;
            foreach (var segment in segments)
            {
                global::Brimeto.Notelib.NLLocation a = segment.Point1.Location;
                global::Brimeto.Notelib.NLLocation b = segment.Point2.Location;
                var arc = segment as IGCArcSegment;
                if (arc == null)
                {
                    twice += a.x * b.y - b.x * a.y;
                    continue;
                }

                // Along a circle about c: x dy - y dx = (r^2 + cx r cos(t) + cy r sin(t)) dt.
                global::Brimeto.Notelib.NLLocation c = arc.RadiusPoint;
                double r = c.Inverse(a);
                double turn = (arc.Left ? 1.0 : -1.0) * PlanLength(segment) / r;
                twice += r * r * turn + c.x * (b.y - a.y) - c.y * (b.x - a.x);
            }

            if (segments.Count > 0)
            {
                global::Brimeto.Notelib.NLLocation last = segments[segments.Count - 1].Point2.Location;
                global::Brimeto.Notelib.NLLocation first = segments[0].Point1.Location;
                twice += last.x * first.y - first.x * last.y;
            }

            return System.Math.Abs(twice) / 2.0;
        }
        /// <summary>The length of the line in plan (arcs along their curve).</summary>
        public double GetHLength()
        {
            double length = 0.0;
            segments.ForEach(s => length += PlanLength(s));
            return length;
        }
        public global::Brimeto.SCS900.Framework.Data.IGCSegment GetSegment(int arg0)
        {
            return arg0 >= 0 && arg0 < segments.Count ? segments[arg0] : null;
        }
        /// <summary>The length of the line along its slope: each segment's plan length with its rise (plan length alone where an elevation is missing).</summary>
        public double GetSlopeLength()
        {
            double length = 0.0;
            foreach (var segment in segments)
            {
                double rise;
                double plan = PlanLength(segment);
                length += segment.Point1.Location.VerticalDistance(segment.Point2.Location, out rise) ? System.Math.Sqrt(plan * plan + rise * rise) : plan;
            }

            return length;
        }
        /// <summary>The station at the line's end.</summary>
        public double GetStationEnd()
        {
            return StationOrigin + GetHLength();
        }
        public void ReStation()
        {
        }
        public void RemoveSegmentAt(object arg0)
        {
        }
        public void SetName(string arg0)
        {
        }
        public void SetPOB(object arg0)
        {
        }
        /// <summary>
        /// Station and offset (right positive) of the location from the nearest segment (its foot kept within the
        /// segment), the foot on the line (elevation between the segment's ends) and that segment; false for a line without any.
        /// </summary>
        public bool StationOffsetOfPoint(global::Brimeto.Notelib.NLLocation arg0, out double arg1, out double arg2, out global::Brimeto.Notelib.NLLocation arg3, out global::Brimeto.SCS900.Framework.Data.SCS900PLineSegment arg4)
        {
            arg1 = arg2 = global::Brimeto.Notelib.NLConstants.NL_MISSING_DOUBLE;
            arg3 = null;
            arg4 = null;
            double best = double.MaxValue;
            double start = StationOrigin;
            foreach (var segment in segments)
            {
                global::Brimeto.Notelib.NLLocation a = segment.Point1.Location;
                global::Brimeto.Notelib.NLLocation b = segment.Point2.Location;
                double length = PlanLength(segment);
                double along;
                double offset;
                global::Brimeto.Notelib.NLLocation foot;
                var arc = segment as IGCArcSegment;
                if (arc == null)
                {
                    double t = length > 0 ? System.Math.Max(0.0, System.Math.Min(length, ((arg0.x - a.x) * (b.x - a.x) + (arg0.y - a.y) * (b.y - a.y)) / length)) : 0.0;
                    along = t;
                    foot = length > 0 ? new global::Brimeto.Notelib.NLLocation(a.x + (b.x - a.x) * t / length, a.y + (b.y - a.y) * t / length) : new global::Brimeto.Notelib.NLLocation(a.x, a.y);
                    offset = length > 0 ? ((arg0.x - a.x) * (b.y - a.y) - (arg0.y - a.y) * (b.x - a.x)) / length : 0.0;
                }
                else
                {
                    global::Brimeto.Notelib.NLLocation c = arc.RadiusPoint;
                    double r = c.Inverse(a);
                    double turn = arc.Left ? -1.0 : 1.0;
                    along = r * global::Brimeto.Notelib.NLMath.Mod2PI(turn * (c.Azimuth(arg0) - c.Azimuth(a)));
                    along = along <= length ? along : a.Inverse(arg0) < b.Inverse(arg0) ? 0.0 : length;
                    foot = c.Traverse2D(c.Azimuth(a) + turn * along / r, r);
                    offset = -turn * (c.Inverse(arg0) - r);
                }

                double distance = foot.Inverse(arg0);
                if (distance < best)
                {
                    best = distance;
                    arg1 = start + along;
                    arg2 = offset;
                    foot.z = a.IsVerticalValid() && b.IsVerticalValid() && length > 0 ? a.z + (b.z - a.z) * along / length : global::Brimeto.Notelib.NLConstants.NL_MISSING_DOUBLE;
                    arg3 = foot;
                    arg4 = new global::Brimeto.SCS900.Framework.Data.SCS900PLineSegment { Point1 = segment.Point1, Point2 = segment.Point2 };
                }

                start += length;
            }

            return arg4 != null;
        }

        /// <summary>A segment's length in plan: a line's chord, an arc's curve (turning left or right from its start about its centre).</summary>
        private static double PlanLength(global::Brimeto.SCS900.Framework.Data.IGCSegment segment)
        {
            var arc = segment as IGCArcSegment;
            global::Brimeto.Notelib.NLLocation a = segment.Point1.Location;
            global::Brimeto.Notelib.NLLocation b = segment.Point2.Location;
            return arc == null
                ? a.Inverse(b)
                : arc.RadiusPoint.Inverse(a) * global::Brimeto.Notelib.NLMath.Mod2PI((arc.Left ? -1.0 : 1.0) * (arc.RadiusPoint.Azimuth(b) - arc.RadiusPoint.Azimuth(a)));
        }
        public bool Closed { get; set; }
        public int SegmentCount { get { return segments.Count; } }
        public double StationOrigin { get; set; }
    }

    public partial class SingleNodeXSectionSlope
    {
        public SingleNodeXSectionSlope(global::Brimeto.Notelib.NLSmartString arg0, global::Brimeto.SCS900.Framework.Data.HingePoint arg1, double arg2, global::Brimeto.SCS900.Framework.Data.SlopeType arg3, global::Brimeto.SCS900.Framework.Data.SlopeDirectionType arg4)
        {
            Name = arg0;
            HingePoint = arg1;
            Slope = arg2;
            SlopeType = arg3;
            SlopeDirection = arg4;
        }
        public global::Brimeto.Notelib.NLSmartString Name { get; set; }
        public global::Brimeto.SCS900.Framework.Data.SlopeType SlopeType { get; set; }
        public bool IsLeftDirection()
        {
            return global::Brimeto.SCS900.Framework.Data.XSectionSlopeDirectionExtensions.IsLeftDirection(this);
        }
        public global::Brimeto.SCS900.Framework.Data.HingePoint HingePoint { get; set; }
        public double Slope { get; set; }
        public global::Brimeto.SCS900.Framework.Data.SlopeDirectionType SlopeDirection { get; set; }
    }


    
    public partial class SyncDataPoint
    {
        public global::Brimeto.SCS900.Framework.Data.IGCPoint DesignPoint { get; set; }
        public System.Guid IssueId { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint Point { get; set; }
        public System.Guid SyncId { get; set; }
    }
}
