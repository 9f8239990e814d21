// Stand-in for the host application: the enumerations of the host UI (Brimeto.SCS900.UI).
namespace Brimeto.SCS900.UI
{
    /// <summary>The picture buttons the host draws.</summary>
    public enum UIBitmapButton
    {
        Button_None,
        Add,
        ADDEDIT_POINTS,
        AddNew,
        AIM_STATION,
        AlignmentMode,
        ALL,
        AngleDecrement,
        AngleIncrement,
        BackArrow,
        bbLandmark,
        bbMeasurerestart,
        BROWSE,
        BTN_MOREINFO,
        Button_Help,
        Button_OptionList,
        Button_Reset,
        Button_Setting2,
        Button_Undo,
        CheckersBtn,
        ClearAllButton,
        CloseLine,
        ComputeAngle,
        ComputeArea,
        ComputeDistance,
        ComputeDownAndOut,
        ComputeTotalDistance,
        ComputeVolume,
        CONTINUOUS_SURVEY_LOG,
        CreateLine,
        Define2DObjectElevation,
        Delete,
        DeletePointLine,
        Down,
        eClearAll,
        eFindShpPointIndicator0,
        eFindShpPointIndicator1,
        eFindShpPointIndicator2,
        eHelpButton,
        eMeasure,
        eUndoBtn,
        ForwardArrow,
        GenerateSurfaceContourMap,
        GENERIC_DELETE,
        GENERIC_LEFT_TO_RIGHT,
        GENERIC_OPEN,
        GENERIC_RIGHT_TO_LEFT,
        GENERIC_SAVE_AS,
        GenericPurpleQuestion,
        GPS,
        HelpButton,
        HInst,
        IconCloseLine,
        IconKeyInRoadSettings,
        iconPointCreationArc,
        iconPointCreationCircle,
        iconPointCreationCreateCogoLine,
        iconPointCreationDeflectionFromLine,
        iconPointCreationDeletePoint,
        iconPointCreationEndPointsOfLine,
        iconPointCreationFreePointPick,
        iconPointCreationIntersectionOfLines,
        iconPointCreationKeyInCoordinate,
        iconPointCreationMidPointsOfLine,
        iconPointCreationOffsetPoint,
        iconPointCreationOffsetPointsFromLinearElement,
        iconPointCreationPointInDirection,
        iconPointCreationRadiusPoint,
        iconPointCreationSubdivideLine,
        Jump_LeftVertCurve,
        kAddNormalNode,
        kBtnChangeArcCenter,
        kBtnChangeSelectedArcSegment,
        kBtnNone,
        kMeasureData,
        kStationVMap,
        LeftAlign,
        LeftArrow,
        LinkedOperation,
        List_List,
        MapMeasureAtDistanceBearingBitmapButton,
        MapMeasureButtonBitmapButton,
        Measure,
        MeasureContinuousRight,
        NEW_COGO_POINT_INT_LINE1,
        NEW_COGO_POINT_INT_LINE2,
        NEW_COGO_POINT_INT_POINT1,
        NEW_COGO_POINT_INT_POINT2,
        NEW_COGO_POINT_INT_POINT3,
        NEW_COGO_POINT_INT_POINT4,
        NewLine,
        NewObject,
        Next,
        NextD,
        NotSet,
        OFFSET,
        OpenSettings,
        PointInDirection_ArrowLeft,
        PointInDirection_ArrowRight,
        PointPick,
        Prev,
        Prev_Height,
        PrevD,
        RefLinePoint,
        Reset,
        RightArrow,
        RightDownArrow,
        RING,
        RoadAlignment,
        RoadDeflection,
        RoadStationOffset,
        RoadTemplates,
        ScanHelpButton,
        SearchMagnifier,
        SelectLine,
        Settings,
        Show3DSurfaceViewer,
        ShowDisplayRange,
        StakeCross,
        StakeOuterEdge1,
        StakeOuterEdge2,
        StakeOuterEdge3,
        StopToMeasureRight,
        SwitchReset,
        TabEditorButton,
        Target,
        TextUndo,
        ToolsSettings,
        TTA_MEASURE,
        UndoLast,
        Unknown,
        Unselected,
        Up,
    }

    /// <summary>How wide a control (or its value box) is laid out.</summary>
    public enum UIControlWidthType
    {
        Default,
        AutoArrange,
        AutoSize,
        AutoWidth,
        BreakIntoParamColumns,
        CheckSetManyItemsWidth,
        ControlAndLabel,
        eFillWidth,
        EqualParent,
        Expand,
        ExtendedMediumWidth,
        ExtraLarge,
        EXTRAWIDE,
        ExtraWide,
        Fill,
        FillRemainingControlSpace,
        FitToText,
        Fixed,
        FixedWidth,
        Full,
        FULL,
        FullLength,
        FullRow,
        Half,
        halfOFMax,
        HomonymousForLabel,
        kWidthOther,
        LabelValueWidthHalvesValue,
        LabelWidth,
        Large,
        LargeWidth,
        Long,
        LongControl,
        LongEntry,
        LongUsingTotal,
        Manual,
        MaximumTextInList,
        MEDIUM,
        Medium,
        Narrow,
        NARROW,
        NARROW_WIDTH,
        Nominal,
        Normal,
        OneLineContentWidth,
        OneThird,
        PARTIALWIDTH,
        Percent50,
        PERCENT_OF_SCREEN_WIDTH,
        PercentageOfRemainingWidthUnderLastControl,
        PreferredWidth,
        QuarterHorzSpace_LeftThree,
        Recommended,
        Relative,
        Short,
        Shortest,
        Small,
        SmallWidth,
        StandardDouble,
        StandardText,
        Stretch,
        Third,
        ThirdShare,
        TUCOWT_50_PERCENT,
        TwoColumn,
        TwoThird,
        UICONTROL_WIDTH_90,
        USE_AVAILABLE_SPACE,
        UseMaximumWidth,
        Wide,
        WiderNarrowValue,
        WidestPossible,
        XXSmall,
    }

    /// <summary>How high a control is laid out.</summary>
    public enum UIControlHeightType
    {
        OneRemaining,
    }

    /// <summary>Where a control shows its text.</summary>
    public enum TextDisplayPositionType
    {
        Above,
        AlwaysAsDropDownControlTitle,
        AtBottom,
        DISPLAYNONE,
        Highlighted,
        Left,
        LeftOfBox,
        RIGHT,
        RightOfControl,
        textLocation_LEFT,
        Top,
        WestOfText,
    }

    /// <summary>The fonts of static texts.</summary>
    public enum UIFontType
    {
        Normal,
        Bold,
        Button,
        Large,
        NormalBold,
        SmallBoldBlack,
    }

    /// <summary>When a status bar item shows.</summary>
    public enum StatusItemVisible
    {
        Hide,
        InvisibleWhenMeasureButtonAppears,
        NONE,
        None,
        Show,
        sivDataSourceStatus,
        sivNone,
        TS,
        VisibleUntilMeasureButtonAppears,
    }

    /// <summary>The image lists the host offers.</summary>
    public enum UIImage
    {
        ExpandCollapseImages24x24,
        ImageList24x24,
        WarningImages24x24,
    }

    /// <summary>Actions a clickable bitmap reports.</summary>
    public enum UIActionBrimeto
    {
        ClickStockpileBoundary,
    }

    /// <summary>How a slope entry control takes its value.</summary>
    public enum SlopeMethod
    {
        Elevation,
        NoElevation,
        Slope_1_to_N,
        SlopeAndVDist,
        SurfaceElevation,
        VerticalDistance,
    }

    /// <summary>What a height-or-elevation entry holds.</summary>
    public enum DoubleValueType
    {
        ePointElevation,
        ePointHeight,
    }

    /// <summary>Pen widths on the map, in pixels.</summary>
    public enum UIMapPenWidth
    {
        thin = 1,
        lineThin = 1,
        medium = 2,
        lineMedium = 2,
        Width2 = 2,
        Width3 = 3,
    }

    /// <summary>
    /// The buttons (low bits) and the icon (high bits) of a message box. Several names of the
    /// same button set are in use; they share one value.
    /// </summary>
    [System.Flags]
    public enum MessageBoxType
    {
        OK = 0,
        Ok = OK,
        OKOnly = OK,
        OKCancel = 1,
        OkCancel = OKCancel,
        OK_Cancel = OKCancel,
        YesNo = 2,
        YESNO = YesNo,
        MBT_YESNO = YesNo,
        mbYesNo = YesNo,
        YesNoNo = YesNo,
        YesNoCancel = 3,
        YesNoCancelMessageBox = YesNoCancel,
        RetryCancelButtons = 4,
        RightLeft = 5,
        SmartYesNo = 6,
        Cancel = 7,
        Acknowledge = 8,
        Information = 0x10,
        INFORMATIONAL = Information,
        Warning = 0x20,
        Error = 0x40,
        Critical = 0x80,
    }

    /// <summary>The answer a message box gives back.</summary>
    public enum MessageBoxResultType
    {
        None = 0,
        OK = 1,
        Ok = OK,
        Cancel = 2,
        Yes = 3,
        YES = Yes,
        eYes = Yes,
        MRT_YES = Yes,
        No = 4,
        NO = No,
        eNo = No,
        Retry = 5,
        Right = 6,
        Left = 7,
        SmartYes = 8,
    }
}
