// Stand-in for the host application: Brimeto.SCS900.Resources.SCS900Bitmaps, the picture table (blank placeholders).
namespace Brimeto.SCS900.Resources
{
    using Brimeto.Notelib;

    /// <summary>
    /// The host's pictures. Each is a blank image; the diagrams that draw values in get a blank image too.
    /// </summary>
    public static class SCS900Bitmaps
    {
        private static NLSmartBitmap Blank()
        {
            // Every picture here is a new blank 16 by 16 bitmap with no Text, whatever size or
            // content the host's picture has.
            return new NLSmartBitmap(16, 16);
        }

        /// <summary>A blank picture that keeps the texts drawn on it, as resource strings keep their args.</summary>
        private static NLSmartBitmap Blank(string name, params object[] texts)
        {
            // The host's diagrams draw these values into the picture; here they only land in Text,
            // so EZLevelWithin(1, 2, 3) gives Text "EZLevelWithin(1, 2, 3)" on a blank 16 by 16
            // bitmap.
            return new NLSmartBitmap(16, 16) { Text = name + "(" + string.Join(", ", texts) + ")" };
        }

        public static NLSmartBitmap ControlPointType => Blank();
        public static NLSmartBitmap CoverageMapSettings => Blank();
        public static NLSmartBitmap CoverageMapSettings_Portrait => Blank();
        public static NLSmartBitmap Curve_Point_Red_Vga => Blank();
        public static NLSmartBitmap Curve_Point_Vga => Blank();
        public static NLSmartBitmap DesignPointType => Blank();
        public static NLSmartBitmap In_Tolerance => Blank(nameof(In_Tolerance));
        public static NLSmartBitmap JunctionBoxCover => Blank();
        public static NLSmartBitmap JunctionBoxFloor => Blank();
        public static NLSmartBitmap JunctionBoxOuterEdge => Blank();
        public static NLSmartBitmap LineObject => Blank();
        public static NLSmartBitmap lowerleft => Blank();
        public static NLSmartBitmap lowerleftupperright => Blank();
        public static NLSmartBitmap lowerright => Blank();
        public static NLSmartBitmap ManholeConcentricCover => Blank();
        public static NLSmartBitmap ManholeConcentricFloor => Blank();
        public static NLSmartBitmap ManholeConcentricOuterEdge => Blank();
        public static NLSmartBitmap ManholeEccentricCover => Blank();
        public static NLSmartBitmap ManholeEccentricFloor => Blank();
        public static NLSmartBitmap ManholeEccentricOuterEdge => Blank();
        public static NLSmartBitmap MeasurePointType => Blank();
        public static NLSmartBitmap Out_Of_Tolerance => Blank(nameof(Out_Of_Tolerance));
        public static NLSmartBitmap PointObject => Blank();
        public static NLSmartBitmap Quick_release_mount => Blank();
        public static NLSmartBitmap RoadObject => Blank();
        public static NLSmartBitmap RoadTemplateCutSlope => Blank();
        public static NLSmartBitmap RoadTemplateFillSlope => Blank();
        public static NLSmartBitmap RoadTemplateHoriOffset => Blank();
        public static NLSmartBitmap RoadTemplateVertOffset => Blank();
        public static NLSmartBitmap scan_help_diagram => Blank();
        public static NLSmartBitmap ScanBlackCell => Blank();
        public static NLSmartBitmap ScanBlueCell => Blank();
        public static NLSmartBitmap ScanGrayCell => Blank();
        public static NLSmartBitmap ScanGreenCell => Blank();
        public static NLSmartBitmap ScanRedCell => Blank();
        public static NLSmartBitmap ScanWhiteCell => Blank();
        public static NLSmartBitmap ScanWhiteCrossCell => Blank();
        public static NLSmartBitmap searchwindow_initial => Blank();
        public static NLSmartBitmap SPS585_Standing_Antenna => Blank();
        public static NLSmartBitmap SPS585_Vehicle_Antenna => Blank();
        public static NLSmartBitmap SPS585_Walking_Antenna => Blank();
        public static NLSmartBitmap stakemark_batterrail_cut => Blank();
        public static NLSmartBitmap stakemark_batterrail_fill => Blank();
        public static NLSmartBitmap stakemark_batterrail_fill_v2 => Blank();
        public static NLSmartBitmap stakemark_dualstake_cut => Blank();
        public static NLSmartBitmap stakemark_dualstake_fill => Blank();
        public static NLSmartBitmap stakemark_singlestake_cut => Blank();
        public static NLSmartBitmap stakemark_singlestake_fill => Blank();
        public static NLSmartBitmap stakemarking_groundsurface => Blank();
        public static NLSmartBitmap stakemarking_measuredPoint => Blank();
        public static NLSmartBitmap stakemarking_topofStake => Blank();
        public static NLSmartBitmap StakePointType => Blank();
        public static NLSmartBitmap StandingHeight => Blank();
        public static NLSmartBitmap stockpile_boundary_diagram => Blank();
        public static NLSmartBitmap TemplateSpacer => Blank();
        public static NLSmartBitmap TsHeight => Blank();
        public static NLSmartBitmap TsHeight_Slope => Blank();
        public static NLSmartBitmap TsStandingHeight_Slope_vga => Blank();
        public static NLSmartBitmap TsStandingHeight_vga => Blank();
        public static NLSmartBitmap TsVehicleHeight_vga => Blank();
        public static NLSmartBitmap TsWalkingHeight_Slope_vga => Blank();
        public static NLSmartBitmap TsWalkingHeight_vga => Blank();
        public static NLSmartBitmap upperleft => Blank();
        public static NLSmartBitmap upperleftlowerright => Blank();
        public static NLSmartBitmap upperright => Blank();
        public static NLSmartBitmap VehicleHeight => Blank();
        public static NLSmartBitmap VehicleHeight_QR => Blank();
        public static NLSmartBitmap walkingheight => Blank();
        public static NLSmartBitmap walkingheight_QR => Blank();
        public static NLSmartBitmap EZLevelAbove(object arg0, object arg1) => Blank(nameof(EZLevelAbove), arg0, arg1);
        public static NLSmartBitmap EZLevelAbove_Tablet(object arg0, object arg1) => Blank(nameof(EZLevelAbove_Tablet), arg0, arg1);
        public static NLSmartBitmap EZLevelBelow(object arg0, object arg1) => Blank(nameof(EZLevelBelow), arg0, arg1);
        public static NLSmartBitmap EZLevelBelow_Tablet(object arg0, object arg1) => Blank(nameof(EZLevelBelow_Tablet), arg0, arg1);
        public static NLSmartBitmap EZLevelWithin(object arg0, object arg1, object arg2) => Blank(nameof(EZLevelWithin), arg0, arg1, arg2);
        public static NLSmartBitmap EZLevelWithin_Tablet(object arg0, object arg1, object arg2) => Blank(nameof(EZLevelWithin_Tablet), arg0, arg1, arg2);
    }
}
