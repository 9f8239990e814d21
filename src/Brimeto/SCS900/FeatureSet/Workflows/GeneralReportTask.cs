/*
 * Builds a read-only report panel for a workflow, covering a free-picked location, a stored point,
 * a line, or a point's upload details. OnCreatePanel stores the panel and UI factory, then calls
 * UpdateReportInformation. That method reads the report-type argument and fills ReportGroupItem
 * groups through the shared Formatters singleton and the static name-lookup helpers. The same
 * point argument key carries a location, a point or a line-information object, depending on that
 * report type. RefreshReportControl then copies the non-empty groups into a freshly created report
 * control. Photo links and the view-report button each open another workflow through
 * WorkflowManager.
 */
using System;
using System.IO;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Driver.GPS.Workflows.Tilt;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Resources;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    /// <summary>
    /// A task to show the report
    /// </summary>
    public class GeneralReportTask : WorkflowPanelTask
    {
        /// <summary>
        /// Compared with the CoordinateOrder setting wherever coordinates are listed; when the
        /// setting equals this value, northing is added before easting, and any other value puts
        /// easting first.
        /// </summary>
        private const int COORD_ORDER_NORTH_EAST = 1;

        /// <summary>
        /// Re-created on every UpdateReportInformation call, so it only refers to the control
        /// currently on the panel; RefreshReportControl writes into it.
        /// </summary>
        protected IGCReportControl m_reportControl;
        /// <summary>
        /// Set by OnCreatePanel; UpdateReportInformation and the upload-report button both use it,
        /// so it must be assigned before any rebuild.
        /// </summary>
        protected IGCExpandablePanel m_panel;
        /// <summary>
        /// Set by OnCreatePanel and used to create the report control and the button group on each
        /// rebuild.
        /// </summary>
        protected IGCUIFactory m_UIFactory;

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Lbl_Report;
            }
        }

        public GeneralReportTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// The report panel is display-only, so the on-screen keyboard is suppressed.
        /// </summary>
        protected override bool ShouldShowKeyboard
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a stored point record type to its localized report label; any type without a case
        /// returns NLSmartString.Empty, so the record-type row then shows empty text rather than
        /// failing.
        /// </summary>
        public static Brimeto.Notelib.NLSmartString GetRecordTypeName(jobPointRecType eRecordType)
        {
            switch (eRecordType)
            {
                case jobPointRecType.jobPointRec_GradeCheck:
                    return SCS900Strings.ReptRec_GradeCheck;
                case jobPointRecType.jobPointRec_ThicknessCheck:
                    return SCS900Strings.ReptRec_ThicknessCheck;
                case jobPointRecType.jobPointRec_Measure:
                    return SCS900Strings.ReptRec_Measure;
                case jobPointRecType.jobPointRec_Topo:
                    return SCS900Strings.ReptRec_Topo;
                case jobPointRecType.jobPointRec_Stakeout:
                    return SCS900Strings.ReptRec_Stakeout;
                case jobPointRecType.jobPointRec_Roadway:
                    return SCS900Strings.ReptRec_Roadway;
                case jobPointRecType.jobPointRec_ControlPt:
                    return SCS900Strings.ReptRec_ControlPoint;
                case jobPointRecType.jobPointRec_AutomatedMeasurements:
                    return SCS900Strings.ReptRec_AutomatedMeasurements;
                case jobPointRecType.jobPointRec_StakeoutDesign:
                    return SCS900Strings.ReptRec_StakeoutDesign;
                case jobPointRecType.jobPointRec_CustomCoordinates:
                    return SCS900Strings.ReptRec_Custom1;
                case jobPointRecType.jobPointRec_CheckDistance:
                    return SCS900Strings.ReptRec_Check;
            }
            return NLSmartString.Empty;
        }

        /// <summary>
        /// Maps a point sub-type to its localized label, falling back to NLSmartString.Empty for
        /// unlisted values; it is used both for point records and for the line type read from a
        /// line's first point.
        /// </summary>
        public static Brimeto.Notelib.NLSmartString GetRecordSubTypeName(jobPointSubType eRecordSubType)
        {
            switch (eRecordSubType)
            {
                case jobPointSubType.jobPtSubType_LocationPoint:
                    return SCS900Strings.ReptRec_Point;
                case jobPointSubType.jobPtSubType_BreakLine:
                    return SCS900Strings.ReptRec_Breakline;
                case jobPointSubType.jobPtSubType_VolumeBoundary:
                    return SCS900Strings.ReptRec_VolumeBndry;
                case jobPointSubType.jobPtSubType_OuterBoundary:
                    return SCS900Strings.ReptRec_OuterBndry;
                case jobPointSubType.jobPtSubType_ExtraLine:
                    return SCS900Strings.ReptRec_Line;
                case jobPointSubType.jobPtSubType_ExtraArea:
                    return SCS900Strings.RecSubType_Area;
                case jobPointSubType.jobPtSubType_CatchPoint:
                    return SCS900Strings.ReptRec_CatchPoint;
                case jobPointSubType.jobPtSubType_ReferenceLine:
                    return SCS900Strings.ReptRec_RefLine;
                case jobPointSubType.jobPtSubType_Slope:
                    return SCS900Strings.ReptRec_Slope;
                case jobPointSubType.jobPtSubType_Loc2DEntry:
                    return SCS900Strings.ReptRec_Location;
                case jobPointSubType.jobPtSubType_Feature:
                    return SCS900Strings.ReptRec_Feature;
                case jobPointSubType.jobPtSubType_Surface:
                    return SCS900Strings.ReptRec_Surface;
                case jobPointSubType.jobPtSubType_LocateLine:
                    return SCS900Strings.ReptRec_LocateLine;
                case jobPointSubType.jobPtSubType_Offset:
                    return SCS900Strings.ReptRec_Offset;
                case jobPointSubType.jobPtSubType_Plane:
                    return SCS900Strings.ReptRec_Plane;
                case jobPointSubType.jobPtSubType_Stockpile:
                    return SCS900Strings.ReptRec_Stockpile;
                case jobPointSubType.jobPtSubType_Profile:
                    return SCS900Strings.ReptRec_Profile;
                case jobPointSubType.jobPtSubType_Point_Slope_Origin:
                    return SCS900Strings.ReptRec_PointSlopeOrigin;
                case jobPointSubType.jobPtSubType_ControlPoint:
                    return SCS900Strings.ReptRec_ControlPoint;
                case jobPointSubType.jobPtSubType_LocationReference:
                    return SCS900Strings.ReptRec_LocationReference;
                case jobPointSubType.jobPtSubType_ReferencePoint:
                    return SCS900Strings.ReptRec_ReferencePt;
                case jobPointSubType.jobPtSubType_ForeSight:
                    return SCS900Strings.ReptRec_Foresight;
                case jobPointSubType.jobPtSubType_TunnelScan:
                    return SCS900Strings.ReptRec_TunnelScan;
                case jobPointSubType.jobPtSubType_TunnelProfile:
                    return SCS900Strings.RecSubType_TunnelProfile;
                case jobPointSubType.jobPtSubType_NTunnelFloor:
                    return SCS900Strings.ReptRec_N_TunnelFloor;
                case jobPointSubType.jobPtSubType_NTunnelProfile:
                    return SCS900Strings.ReptRec_N_TunnelProfile;
                case jobPointSubType.jobPtSubType_InspectedNode:
                    return SCS900Strings.RecSubType_InspectedNode;
                case jobPointSubType.jobPtSubType_InspectedPipe:
                    return SCS900Strings.RecSubType_InspectedPipe;
            }
            return NLSmartString.Empty;
        }

        /// <summary>
        /// Builds the precision-type row text by prepending strPrefix to a name picked for
        /// ePrecisionType; unlike the other lookups, these names are fixed text literals rather
        /// than localized resource strings, and several enum values share one branch or the same
        /// literal.
        /// </summary>
        public static NLSmartString GetPrecisionTypeName(string strPrefix, jobPrecisionType ePrecisionType)
        {
            NLSmartString smartStr;

           
            switch (ePrecisionType)
            {
                case jobPrecisionType.jobPrecisionType_SlantPrecision:
                    smartStr = NLSmartString.FromFixedText("斜距");
                    break;

                case jobPrecisionType.jobPrecisionType_HorzPrecision:
                    smartStr = NLSmartString.FromFixedText("水平距离");
                    break;

                case jobPrecisionType.jobPrecisionType_Vaihinger:
                case jobPrecisionType.jobPrecisionType_BestFit:
                    smartStr = NLSmartString.FromFixedText("最冏平差");
                    break;

                case jobPrecisionType.jobPrecisionType_ControlHorzPrecision:
                    smartStr = NLSmartString.FromFixedText("控制水平距离");
                    break;

                case jobPrecisionType.jobPrecisionType_ControlPrecision:
                    smartStr = NLSmartString.FromFixedText("控制距离");
                    break;

                case jobPrecisionType.jobPrecisionType_Default:
                    smartStr = NLSmartString.FromFixedText("默认");
                    break;

                case jobPrecisionType.jobPrecisionType_ExactSEM:
                    smartStr = NLSmartString.FromFixedText("精确SEM");
                    break;

                case jobPrecisionType.jobPrecisionType_ExactSlope:
                    smartStr = NLSmartString.FromFixedText("确斜率");
                    break;

                case jobPrecisionType.jobPrecisionType_FineSlant:
                    smartStr = NLSmartString.FromFixedText("细斜角");
                    break;

                case jobPrecisionType.jobPrecisionType_FineVertical:
                    smartStr = NLSmartString.FromFixedText("细垂立");
                    break;

                case jobPrecisionType.jobPrecisionType_HAngle:
                    smartStr = NLSmartString.FromFixedText("水平角度");
                    break;

                case jobPrecisionType.jobPrecisionType_HVLean:
                    smartStr = NLSmartString.FromFixedText("HV倾角");
                    break;

                case jobPrecisionType.jobPrecisionType_HVLeanAngle:
                    smartStr = NLSmartString.FromFixedText("HV倾角");
                    break;

                case jobPrecisionType.jobPrecisionType_MaxRange:
                    smartStr = NLSmartString.FromFixedText("最大范围");
                    break;

                case jobPrecisionType.jobPrecisionType_Normal:
                    smartStr = NLSmartString.FromFixedText("一般");
                    break;

                case jobPrecisionType.jobPrecisionType_Radial:
                    smartStr = NLSmartString.FromFixedText("旋转");
                    break;

                case jobPrecisionType.jobPrecisionType_Reflectorless:
                    smartStr = NLSmartString.FromFixedText("非反射器");
                    break;

                case jobPrecisionType.jobPrecisionType_Reflectorless100m:
                    smartStr = NLSmartString.FromFixedText("非反射器100米");
                    break;

                case jobPrecisionType.jobPrecisionType_Rough:
                    smartStr = NLSmartString.FromFixedText("粗糙");
                    break;

                case jobPrecisionType.jobPrecisionType_RTCM_V:
                    smartStr = NLSmartString.FromFixedText("RTCM 的");
                    break;

                case jobPrecisionType.jobPrecisionType_RTKFixed:
                    smartStr = NLSmartString.FromFixedText("RTK固定");
                    break;

                case jobPrecisionType.jobPrecisionType_RTKFloat:
                    smartStr = NLSmartString.FromFixedText("RTK浮动");
                    break;

                case jobPrecisionType.jobPrecisionType_RTKSingle:
                    smartStr = NLSmartString.FromFixedText("RTK单一");
                    break;

                case jobPrecisionType.jobPrecisionType_RTKSuggestion:
                    smartStr = NLSmartString.FromFixedText("RTK建议");
                    break;

                case jobPrecisionType.jobPrecisionType_Sector:
                    smartStr = NLSmartString.FromFixedText("扇区");
                    break;

                case jobPrecisionType.jobPrecisionType_VertPrecision:
                    smartStr = NLSmartString.FromFixedText("垂直精度");
                    break;

                default:
                    smartStr = NLSmartString.Empty;
                    break;

            }
            // The prefix is joined onto the text of whichever name was chosen, including the
            // default case; SafeToString is used to turn the selected smart string into plain text
            // for the concatenation.
            smartStr = NLSmartString.FromFixedText(strPrefix + NLSmartString.SafeToString(smartStr));
            return smartStr;
        }

        /// <summary>
        /// Gets the report type.
        /// </summary>
        /// <returns></returns>
        protected virtual WorkflowArgs.GeneralReportArgs.eGeneralReportType GetReportType()
        {
            // Reads the report type from the workflow args with a direct cast, so the argument
            // must be present and hold an eGeneralReportType; subclasses may override to supply it
            // differently.
            return (WorkflowArgs.GeneralReportArgs.eGeneralReportType)this.Args.GetData(ArgLabels.REPORT_GENERAL_ARG_TYPE);
        }

        /// <summary>
        /// Reads the point from the same argument key that other report types use for a location or
        /// a line-information object, so it is only meaningful for the point report type.
        /// </summary>
        protected virtual IGCPoint GetPointObject()
        {
            return (IGCPoint)this.Args.GetData(ArgLabels.GENERAL_POINT_ARG_POINT);
        }

        /// <summary>
        /// Returning false makes OnCreatePanel relabel Cancel as Close and hide OK; an override
        /// returning true keeps both buttons as they are.
        /// </summary>
        protected virtual bool ShouldShowOkButton()
        {
            return false;
        }

        /// <summary>
        /// Called when the panel is created. 
        /// This should be used to build your UI for the workflow.
        /// </summary>
        /// <param name="panel">A panel control for adding your UI to.</param>
        /// <param name="UIFactory">The parent UI factory.</param>
        /// <returns>True if the UI was created or if this is the last panel.</returns>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // These must be stored before UpdateReportInformation runs, because it rebuilds the
            // panel through both fields.
            this.m_panel = panel;
            this.m_UIFactory = UIFactory;

            UpdateReportInformation();

            // Checks the same virtual flag twice: once to choose the cancel button text and once
            // to set OK visibility, so an override should return a stable value.
            if (!this.ShouldShowOkButton())
            {
                this.SetCancelButtonText(SCS900Strings.Btn_Close);
            }
            this.ShowOkButton(this.ShouldShowOkButton());
            return true; // last panel
        }

        /// <summary>
        /// Rebuilds the whole panel from the current args: it clears all controls, creates a new
        /// report control, fills one Report according to the report type, then refreshes the
        /// control and the panel. A report type that matches none of the branches leaves the report
        /// with no groups.
        /// </summary>
        protected void UpdateReportInformation()
        {
            // Clearing first is what makes repeated calls safe; without it a second rebuild would
            // stack another report control and button group on the panel.
            m_panel.RemoveAllControls();
            this.m_reportControl = m_UIFactory.CreateReportControl();
            m_panel.AddControl(m_reportControl);

            Report report = new Report(SCS900Strings.Lbl_PointInformation);
            WorkflowArgs.GeneralReportArgs.eGeneralReportType eType = GetReportType();
            if (eType == WorkflowArgs.GeneralReportArgs.eGeneralReportType.eFreePickPoint)
            {
                // For a free pick the point argument is an NLLocation rather than an IGCPoint, so
                // this branch only has x and y from the pick and works out the elevation itself.
                NLLocation location = (NLLocation)this.Args.GetData(ArgLabels.GENERAL_POINT_ARG_POINT);
                ReportGroupItem reportFreePick = new ReportGroupItem(0, SCS900Strings.Lbl_FreePickPoint, null);

                if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == COORD_ORDER_NORTH_EAST)
                {
                    reportFreePick.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NORTHING_UNITS).ToString(location.y, false, true));
                    reportFreePick.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EASTING_UNITS).ToString(location.x, false, true));
                }
                else
                {
                    reportFreePick.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EASTING_UNITS).ToString(location.x, false, true));
                    reportFreePick.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NORTHING_UNITS).ToString(location.y, false, true));
                }

                // Starts as the missing-value marker, so without a design surface, or if
                // GetGradeFromSurface leaves it untouched, the elevation row shows the formatter's
                // missing-value text.
                double dElevation = NLConstants.NL_MISSING_DOUBLE;
                IDesignSurface designSurface = SCS900ShapeObjectDB.Instance.GetDesignSurface();
                if (designSurface != null)
                {
                    designSurface.GetGradeFromSurface(location, ref dElevation);
                }
                reportFreePick.AddItem(SCS900Strings.Lbl_Elevation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ELEVATION_UNITS).ToString(dElevation, false, true));

                // Station and offset rows are added only when a reference alignment exists, the
                // lookup succeeds and it returns a station point; otherwise the group has just the
                // coordinates and elevation.
                if (GlobalData.HasReferenceAlignment)
                {
                    double dOffset = NLConstants.NL_MISSING_DOUBLE;
                    StationPoint stationPoint = null;
                    // The last argument is true only when the global reference line type is
                    // Alignment, which switches how GetStationOffsetOfPoint treats the reference
                    // line.
                    if (GlobalData.ReferenceAlignment.GetStationOffsetOfPoint(location, out stationPoint, out dOffset, GlobalData.ReferenceLineType == PolylineType.Alignment))
                    {
                        if (stationPoint != null)
                        {
                            // The reference alignment itself is passed as the custom formatter so
                            // FormatStation can format the station against that alignment.
                            NLSmartString strStation = FormatStation(stationPoint.Station, GlobalData.ReferenceAlignment);
                            reportFreePick.AddItem(SCS900Strings.Lbl_Station, strStation);
                            NLSmartString strOffset = FormatHorizontalDistance(dOffset);
                            reportFreePick.AddItem(SCS900Strings.Lbl_Offset, strOffset);
                        }
                    }
                }
                report.AddGroupItem(reportFreePick);
            }
            else if (eType == WorkflowArgs.GeneralReportArgs.eGeneralReportType.ePoint)
            {
                IGCPoint ptPoints = GetPointObject();
                // For an OfficeTempControlPoint the name comes from its wrapped Point rather than
                // from the wrapper's own Name.
                string strPointName = (ptPoints is OfficeTempControlPoint) ? ((OfficeTempControlPoint)ptPoints).Point.Name : ptPoints.Name;

                ReportGroupItem reportPointAttributes = new ReportGroupItem(0, SCS900Strings.Lbl_PointInformation, null);

                reportPointAttributes.AddItem(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(strPointName));
                // The description attribute is cast straight to string; when it is empty the row
                // shows the missing-value smart string instead of a blank.
                NLSmartString strCode = NLSmartString.FromFixedText((string)ptPoints[PointAttributes.Description]);
                if (strCode.IsEmpty())
                {
                    strCode = NLConstants.NL_MISSING_SMARTSTRING;
                }
                reportPointAttributes.AddItem(SCS900Strings.Lbl_PointCode, strCode);

                if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == COORD_ORDER_NORTH_EAST)
                {
                    reportPointAttributes.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NORTHING_UNITS).ToString(ptPoints.Location.y, false, true));
                    reportPointAttributes.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EASTING_UNITS).ToString(ptPoints.Location.x, false, true));
                }
                else
                {
                    reportPointAttributes.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EASTING_UNITS).ToString(ptPoints.Location.x, false, true));
                    reportPointAttributes.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NORTHING_UNITS).ToString(ptPoints.Location.y, false, true));
                }
                reportPointAttributes.AddItem(SCS900Strings.Lbl_Elevation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ELEVATION_UNITS).ToString(ptPoints.Location.z, false, true));
                // Date and time rows are added only when a creation time is stored; both come from
                // the same DateTime so they always appear together.
                Object tempObjDate = ptPoints[PointAttributes.CreatedTime];
                if (tempObjDate != null)
                {
                    reportPointAttributes.AddItem(SCS900Strings.Lbl_Date, Formatters.Instance.GetDateFormatter(DateFormatTypes.INTERNATIONAL_DATE).ToString((DateTime)tempObjDate));
                    reportPointAttributes.AddItem(SCS900Strings.Lbl_Time, Formatters.Instance.GetTimeFormatter(TimeFormatTypes.INTERNATIONAL_TIME).ToString((DateTime)tempObjDate));
                }
                report.AddGroupItem(reportPointAttributes);

                // Each optional attribute below is read from the point indexer and gets its own
                // group only when the value is non-null, so a point with few attributes produces
                // only a few groups.
                Object tempObj = ptPoints[PointAttributes.RecordType];
                if (tempObj != null)
                {
                    // Empty unless INS data is present and reports dynamic mode, in which case
                    // "Ps." is put in front of the precision-type name, for example "Ps." followed
                    // by the RTK fixed text.
                    string strPrecisionPrefix = "";
                    Object tempObjIns = ptPoints[PointAttributes.InsData];
                    if (tempObjIns != null)
                    {
                        JOB_INS_DATA InsData = (JOB_INS_DATA)tempObjIns;
                        strPrecisionPrefix = InsData.IsDynamicMode ? "Ps." : "";
                    }
                    ReportGroupItem reportRecordType = new ReportGroupItem(0, SCS900Strings.Lbl_RecordTypeData, null);
                    // One record-type structure supplies three rows: record type, sub-type and
                    // precision type, each through the matching static lookup above.
                    JOB_POINT_RECORD_TYPE tempRecordType = (JOB_POINT_RECORD_TYPE)tempObj;
                    reportRecordType.AddItem(SCS900Strings.Lbl_RecordType, GetRecordTypeName(tempRecordType.ePointRecType));
                    reportRecordType.AddItem(SCS900Strings.Lbl_SubType, GetRecordSubTypeName(tempRecordType.ePointRecSubType));
                    reportRecordType.AddItem(SCS900Strings.Lbl_PrecisionType, GetPrecisionTypeName(strPrecisionPrefix, tempRecordType.ePointPrecisionType));
                    report.AddGroupItem(reportRecordType);
                }

                Object tempObjGpsData = ptPoints[PointAttributes.GpsRawData];
                if (tempObjGpsData != null)
                {
                    ReportGroupItem reportGpsData = new ReportGroupItem(0, SCS900Strings.Lbl_GpsRawData, null);
                    // Latitude and longitude use the two-argument formatter call while height and
                    // precisions pass a third true argument, matching how the rest of the report
                    // formats lengths.
                    JOB_GPS_RAW_DATA GpsData = (JOB_GPS_RAW_DATA)tempObjGpsData;
                    reportGpsData.AddItem(SCS900Strings.Lbl_Latitude, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.GPS_LATITUDE_UNITS).ToString(GpsData.dLatitude, false));
                    reportGpsData.AddItem(SCS900Strings.Lbl_Longitude, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.GPS_LONGITUDE_UNITS).ToString(GpsData.dLongitude, false));
                    reportGpsData.AddItem(SCS900Strings.Lbl_Height, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT_UNITS).ToString(GpsData.dHeight, false, true));
                    reportGpsData.AddItem(SCS900Strings.Lbl_HorzPrecision, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HORIZONTAL_POSITION_UNITS).ToString(GpsData.dGpsHorzPrec, false, true));
                    reportGpsData.AddItem(SCS900Strings.Lbl_VertPrecision, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT_UNITS).ToString(GpsData.dGpsVertPrec, false, true));
                    reportGpsData.AddItem(SCS900Strings.Lbl_AntennaHeight, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT_UNITS).ToString(GpsData.dAntennaHeight, false, true));
                    report.AddGroupItem(reportGpsData);
                }

                Object tempObjTiltData = ptPoints[PointAttributes.TiltData];
                if (tempObjTiltData != null)
                {
                    ReportGroupItem reportTiltData = new ReportGroupItem(0, SCS900Strings.Lbl_TiltData, null);
                    JOB_TILT_DATA TiltData = (JOB_TILT_DATA)tempObjTiltData;
                    // The tilt angle is stored in radians and converted for display by
                    // GnssSensorTiltState.RadToDecimalAngle rather than by a Formatters formatter.
                    reportTiltData.AddItem(SCS900Strings.Lbl_TiltAngle, GnssSensorTiltState.RadToDecimalAngle(TiltData.dTiltAngleInRadians, false, true));
                    // Tilt error is passed an extra argument of 3 to this formatter overload,
                    // unlike the tolerance row below it.
                    reportTiltData.AddItem(SCS900Strings.Lbl_TiltError, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HORIZONTAL_POSITION_UNITS).ToString(TiltData.dTiltErrorInMeters, false, true, 3));
                    reportTiltData.AddItem(SCS900Strings.Lbl_TiltTolerance, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HORIZONTAL_POSITION_UNITS).ToString(TiltData.dTiltToleranceInMeters, false, true));
                    report.AddGroupItem(reportTiltData);
                }

                Object tempObjTsRawData = ptPoints[PointAttributes.TsRawData];
                if (tempObjTsRawData != null)
                {
                    ReportGroupItem reportTSRawData = new ReportGroupItem(0, SCS900Strings.Lbl_TSRawData, null);
                    JOB_TS_RAW_DATA TSRawData = (JOB_TS_RAW_DATA)tempObjTsRawData;
                    reportTSRawData.AddItem(SCS900Strings.Lbl_HA, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LOCAL_HORIZONTAL_ANGLE_UNITS).ToString(TSRawData.dHA, false));
                    reportTSRawData.AddItem(SCS900Strings.Lbl_VA, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LOCAL_VERTICAL_ANGLE_UNITS).ToString(TSRawData.dVA, false));
                    reportTSRawData.AddItem(SCS900Strings.Lbl_SD, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HORIZONTAL_POSITION_UNITS).ToString(TSRawData.dSD, false, true));
                    reportTSRawData.AddItem(SCS900Strings.Lbl_TargetHeight, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT_UNITS).ToString(TSRawData.dTargetHeight, false, true));
                    report.AddGroupItem(reportTSRawData);
                }

                // The offset rows use the single-argument ToString overload and follow the same
                // coordinate-order rule as the point coordinates, with the elevation delta last.
                Object tempObjBenchMyRoverOffset = ptPoints[PointAttributes.BenchMyRoverOffset];
                if (tempObjBenchMyRoverOffset != null)
                {
                    JOB_BENCHMYROVER_OFFSET OffsetData = (JOB_BENCHMYROVER_OFFSET)tempObjBenchMyRoverOffset;
                    ReportGroupItem reportBenchMyRoverOffset = new ReportGroupItem(0, SCS900Strings.Msg_BenchMyRoverHint, null);

                    if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == COORD_ORDER_NORTH_EAST)
                    {
                        reportBenchMyRoverOffset.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NORTHING_UNITS).ToString(OffsetData.dNorthingOffset));
                        reportBenchMyRoverOffset.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EASTING_UNITS).ToString(OffsetData.dEastingOffset));
                    }
                    else
                    {
                        reportBenchMyRoverOffset.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EASTING_UNITS).ToString(OffsetData.dEastingOffset));
                        reportBenchMyRoverOffset.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NORTHING_UNITS).ToString(OffsetData.dNorthingOffset));
                    }
                    reportBenchMyRoverOffset.AddItem(SCS900Strings.Lbl_DeltaElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ELEVATION_UNITS).ToString(OffsetData.dElevationOffset));
                    report.AddGroupItem(reportBenchMyRoverOffset);

                }

                // The cut/fill group is built only when a cut/fill value exists; the design
                // elevation row inside it is added only if a design point attribute is also
                // present.
                Object tempObjCutFill = ptPoints[PointAttributes.CutFill];
                if (tempObjCutFill != null)
                {
                    ReportGroupItem reportCutFill = new ReportGroupItem(0, SCS900Strings.Lbl_CutFill, null);
                    Object tempObjDesignPoint = ptPoints[PointAttributes.DesignPoint];
                    if (tempObjDesignPoint != null)
                    {
                        JOB_DESIGN_POINT DesignPointData = (JOB_DESIGN_POINT)tempObjDesignPoint;
                        reportCutFill.AddItem(SCS900Strings.Lbl_DesignElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT_UNITS).ToString(DesignPointData.dDesignElv, false, true));
                    }
                    JOB_CUTFILL CutFillData = (JOB_CUTFILL)tempObjCutFill;
                    // A positive value is labelled Cut and zero or negative is labelled Fill, for
                    // example 0.25 gives Cut and -0.25 gives Fill.
                    NLSmartString strCutFillTitle = SCS900Strings.Value_Fill;
                    if (CutFillData.dCutFill > 0.0)
                    {
                        strCutFillTitle = SCS900Strings.Value_Cut;
                    }
                    // The displayed value is the magnitude, so -0.25 is shown as 0.25 under Fill;
                    // a missing value is passed through unchanged so the formatter can render it
                    // as missing.
                    double dCutFill = NLConstants.IsMissingValue(CutFillData.dCutFill) == true ? CutFillData.dCutFill : Math.Abs(CutFillData.dCutFill);
                    reportCutFill.AddItem(strCutFillTitle, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT_UNITS).ToString(dCutFill, false, true));
                    report.AddGroupItem(reportCutFill);
                }

                // Station and offset rows need the line info to pick the station formatter first,
                // so the measured and design station attributes are only shown when reference line
                // info is stored.
                Object tempObjStakeLine = ptPoints[PointAttributes.ReferenceLineInfo];
                if (tempObjStakeLine != null)
                {
                    ReportGroupItem reportStakeLineInfo = new ReportGroupItem(0, SCS900Strings.Lbl_StationAndOffsetInfo, null);
                    JOB_REFERENCE_LINE_INFO ReferenceLineInfo = (JOB_REFERENCE_LINE_INFO)tempObjStakeLine;
                    NLSmartString strLineType = NLSmartString.Empty;
                    IDoubleFormatter station_format;
                    // Alignment lines use the standard station formatter with units taken from the
                    // StationFormat setting; roadway lines reuse the formatter of the
                    // road-selected-station setting.
                    switch (ReferenceLineInfo.eLineType)
                    {
                        case jobReferenceLineType.jobReferenceLine_Alignment:
                            strLineType = SCS900Strings.Lbl_LineName;
                            station_format = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STANDARD_STATION);
                            station_format.FormatterUnits = WorkflowArgs.OpenWOWorkflowArgs.StationFormat.IntValue;
                            break;
                        case jobReferenceLineType.jobReferenceLine_Roadway:
                            strLineType = SCS900Strings.Item_Roadway;
                            station_format = WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSelectedStation.Formatter;
                            break;
                        // Any other line type throws here, which aborts the whole rebuild for this
                        // point rather than showing a partial group.
                        default:
                            throw new ArgumentOutOfRangeException("Invalid station line type.");
                    }
                    reportStakeLineInfo.AddItem(strLineType, NLSmartString.FromFixedText(ReferenceLineInfo.wzLineName));

                    // Measured and design station/offset pairs are independent, so either, both or
                    // neither may appear under the line name; both use the formatter chosen above.
                    Object tempObjMeasuredStationOffset = ptPoints[PointAttributes.MeasuredStationOffset];
                    if (tempObjMeasuredStationOffset != null)
                    {
                        JOB_STATIONOFFSET tempStationOffset = (JOB_STATIONOFFSET)tempObjMeasuredStationOffset;
                        reportStakeLineInfo.AddItem(SCS900Strings.Lbl_Station, station_format.ToString(tempStationOffset.dStation, false, true));
                        reportStakeLineInfo.AddItem(SCS900Strings.Lbl_Offset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HORIZONTAL_POSITION_UNITS).ToString(tempStationOffset.dOffset, false, true));
                    }
                    Object tempObjDesignStationOffset = ptPoints[PointAttributes.DesignStationOffset];
                    if (tempObjDesignStationOffset != null)
                    {
                        JOB_STATIONOFFSET tempDesignStationOffset = (JOB_STATIONOFFSET)tempObjDesignStationOffset;
                        reportStakeLineInfo.AddItem(SCS900Strings.Lbl_DesignStation, station_format.ToString(tempDesignStationOffset.dStation, false, true));
                        reportStakeLineInfo.AddItem(SCS900Strings.Lbl_DesignOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HORIZONTAL_POSITION_UNITS).ToString(tempDesignStationOffset.dOffset, false, true));
                    }
                    report.AddGroupItem(reportStakeLineInfo);
                }

                // The total station and receiver groups show model, serial number and firmware
                // text as stored; the total station group also lists both angle accuracies.
                Object tempObjTsInfo = ptPoints[PointAttributes.TSInfo];
                if (tempObjTsInfo != null)
                {
                    JOB_TOTAL_STATION_INFO TSInfo = (JOB_TOTAL_STATION_INFO)tempObjTsInfo;
                    ReportGroupItem reportTSInfo = new ReportGroupItem(0, SCS900Strings.Menu_TotalStation, null);
                    reportTSInfo.AddItem(SCS900Strings.Lbl_Model, NLSmartString.FromFixedText(TSInfo.wzModel));
                    reportTSInfo.AddItem(SCS900Strings.Lbl_SerialNumber, NLSmartString.FromFixedText(TSInfo.wzSerialNumber));
                    reportTSInfo.AddItem(SCS900Strings.Lbl_FirmwareVersion, NLSmartString.FromFixedText(TSInfo.wzFirmwareVersion));
                    reportTSInfo.AddItem(SCS900Strings.Lbl_HAngleAccuracy, NLSmartString.FromFixedText(TSInfo.wzHorzAngleAccuracy));
                    reportTSInfo.AddItem(SCS900Strings.Lbl_VAngleAccuracy, NLSmartString.FromFixedText(TSInfo.wzVertAngleAccuracy));
                    report.AddGroupItem(reportTSInfo);
                }

                Object tempObjReceiver = ptPoints[PointAttributes.ReceiverInfo];
                if (tempObjReceiver != null)
                {
                    JOB_RECEIVER_INFO ReceiverInfo = (JOB_RECEIVER_INFO)tempObjReceiver;
                    ReportGroupItem reportReceiverInfo = new ReportGroupItem(0, SCS900Strings.Lbl_GpsReceiver, null);
                    reportReceiverInfo.AddItem(SCS900Strings.Lbl_Model, NLSmartString.FromFixedText(ReceiverInfo.wzModel));
                    reportReceiverInfo.AddItem(SCS900Strings.Lbl_SerialNumber, NLSmartString.FromFixedText(ReceiverInfo.wzSerialNumber));
                    reportReceiverInfo.AddItem(SCS900Strings.Lbl_FirmwareVersion, NLSmartString.FromFixedText(ReceiverInfo.wzFirmwareVersion));
                    report.AddGroupItem(reportReceiverInfo);
                }

                Object tempObjDesignSurfaceInfo = ptPoints[PointAttributes.DesignSurfaceInfo];
                if (tempObjDesignSurfaceInfo != null)
                {
                    JOB_DESIGN_SURFACE_INFO DesignSurfaceInfo = (JOB_DESIGN_SURFACE_INFO)tempObjDesignSurfaceInfo;
                    ReportGroupItem reportDesignSurfaceInfo = new ReportGroupItem(0, SCS900Strings.Lbl_SurfaceInfo, null);
                    reportDesignSurfaceInfo.AddItem(SCS900Strings.Lbl_SurfaceName, NLSmartString.FromFixedText(DesignSurfaceInfo.wzDesignName));
                    reportDesignSurfaceInfo.AddItem(SCS900Strings.Lbl_SurfaceOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT_UNITS).ToString(DesignSurfaceInfo.dDesignOffset, false, true));
                    // Defaults to Vertical; only the perpendicular offset type switches the label,
                    // so any other stored type is shown as Vertical.
                    NLSmartString strSurfaceOffsetType = SCS900Strings.Value_Vertical;
                    if (DesignSurfaceInfo.eDesignOffsetType == jobDesignOffsetType.jobDesignOffset_Perpendicular)
                    {
                        strSurfaceOffsetType = SCS900Strings.Value_Perpendicular;
                    }
                    reportDesignSurfaceInfo.AddItem(SCS900Strings.Lbl_SurfaceOffsetType, strSurfaceOffsetType);
                    report.AddGroupItem(reportDesignSurfaceInfo);
                }

                Object tempObjOffset = ptPoints[PointAttributes.OffsetInfo];
                if (tempObjOffset != null)
                {
                    JOB_OFFSET_INFO OffsetInfo = (JOB_OFFSET_INFO)tempObjOffset;
                    ReportGroupItem reportOffsetInfo = new ReportGroupItem(0, SCS900Strings.Lbl_OffsetPointInfo, null);
                    reportOffsetInfo.AddItem(SCS900Strings.Lbl_HorizontalOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HORIZONTAL_POSITION_UNITS).ToString(OffsetInfo.dHOffset, false, true));
                    reportOffsetInfo.AddItem(SCS900Strings.Lbl_VerticalOffset, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT_UNITS).ToString(OffsetInfo.dVOffset, false, true));
                    // Starts empty so that a direction outside the four handled values adds no
                    // direction row while the offset distances are still shown.
                    NLSmartString offsetDirection = NLSmartString.Empty;
                    
                    if (OffsetInfo.eOffsetDir == jobOffsetDir.jobOffsetDir_Back)
                    {
                        offsetDirection = SCS900Strings.ReptValue_Backward;
                    }
                    else if (OffsetInfo.eOffsetDir == jobOffsetDir.jobOffsetDir_Forward)
                    {
                        offsetDirection = SCS900Strings.ReptValue_Forward;
                    }
                    else if (OffsetInfo.eOffsetDir == jobOffsetDir.jobOffsetDir_Left)
                    {
                        offsetDirection = SCS900Strings.ReptValue_Left;
                    }
                    else if (OffsetInfo.eOffsetDir == jobOffsetDir.jobOffsetDir_Right)
                    {
                        offsetDirection = SCS900Strings.ReptValue_Right;
                    }
                    if (!offsetDirection.IsEmpty())
                    {
                        reportOffsetInfo.AddItem(SCS900Strings.Lbl_OffsetDirection, offsetDirection);
                    }
                    report.AddGroupItem(reportOffsetInfo);
                }
                Object tempObjCustomDataField = ptPoints[PointAttributes.CustomFields];
                if (tempObjCustomDataField != null)
                {
                    // The attribute is converted with as, so it is expected to hold a string
                    // array; each entry becomes one numbered row.
                    string[] customDataField = tempObjCustomDataField as string[];
                    ReportGroupItem reportCustomDataInfo = new ReportGroupItem(0, SCS900Strings.Lbl_CustomDataFields, null);
                    for (int i = 0; i < customDataField.Length; i++)
                    {
                        // Row labels are one-based, so the entry at index 0 is labelled with "1"
                        // through Lbl_CustomDataNumberFormat.
                        reportCustomDataInfo.AddItem(SCS900Strings.Lbl_CustomDataNumberFormat(NLSmartString.FromFixedText((i + 1).ToString())), NLSmartString.FromFixedText((string)customDataField[i]));
                    }
                    report.AddGroupItem(reportCustomDataInfo);
                }
                Object tempObjUtilityLocator = ptPoints[PointAttributes.UtilityLocatorData];
                if (tempObjUtilityLocator != null)
                {
                    JOB_UTILITY_LOCATOR_DATA UtilityLocatorData = (JOB_UTILITY_LOCATOR_DATA)tempObjUtilityLocator;
                    ReportGroupItem reportUtilityLocator = new ReportGroupItem(0, SCS900Strings.Lbl_UtilityLocator, null);
                    // Each measurement is listed only when it differs from the missing-value
                    // constant, and each integer field only when it is not -1, so the group shows
                    // only what the locator recorded.
                    if (UtilityLocatorData.dDepth != NLConstants.NL_MISSING_DOUBLE)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilityDepth, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HORIZONTAL_POSITION_UNITS).ToString(UtilityLocatorData.dDepth, false, true));
                    }
                    if (UtilityLocatorData.dFaultFindSignal != NLConstants.NL_MISSING_DOUBLE)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilityFaultFindSignal, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SIGNAL_INDICATION).ToString(UtilityLocatorData.dFaultFindSignal, false, false));
                    }
                    if (UtilityLocatorData.dLocateCurrent != NLConstants.NL_MISSING_DOUBLE)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilityLocateCurrent, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SIGNAL_INDICATION).ToString(UtilityLocatorData.dLocateCurrent, false, false));
                    }
                    if (UtilityLocatorData.dPhase != NLConstants.NL_MISSING_DOUBLE)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilityPhase, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SIGNAL_INDICATION).ToString(UtilityLocatorData.dPhase, false, false));
                    }
                    if (UtilityLocatorData.dSignalStrength != NLConstants.NL_MISSING_DOUBLE)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilitySignalStrength, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SIGNAL_INDICATION).ToString(UtilityLocatorData.dSignalStrength, false, false));
                    }
                    if (UtilityLocatorData.dGain != NLConstants.NL_MISSING_DOUBLE)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilityGain, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SIGNAL_INDICATION).ToString(UtilityLocatorData.dGain, false, false));
                    }
                    if (UtilityLocatorData.dFrequencyInHz != NLConstants.NL_MISSING_DOUBLE)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilityFrequencyInHz, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SIGNAL_INDICATION).ToString(UtilityLocatorData.dFrequencyInHz, false, false));
                    }
                    if (UtilityLocatorData.iCurrentDirection != -1)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilityCurrentDirection, Formatters.Instance.GetIntFormatter(IntFormatTypes.CLASS_CODE).ToString(UtilityLocatorData.iCurrentDirection));
                    }
                    if (UtilityLocatorData.iMode != -1)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilityMode, Formatters.Instance.GetIntFormatter(IntFormatTypes.CLASS_CODE).ToString((int)UtilityLocatorData.iMode));
                    }
                    if (UtilityLocatorData.iFileIndex != -1)
                    {
                        reportUtilityLocator.AddItem(SCS900Strings.Lbl_UtilityFileIndex, Formatters.Instance.GetIntFormatter(IntFormatTypes.CLASS_CODE).ToString(UtilityLocatorData.iFileIndex));
                    }
                    // The depth-applied row is added unconditionally as Yes or No, so this group
                    // is never without items once the attribute exists.
                    reportUtilityLocator.AddItem(SCS900Strings.Item_DepthApplied, UtilityLocatorData.bAdjustedElevation ? SCS900Strings.Lbl_Yes : SCS900Strings.Lbl_No);

                    report.AddGroupItem(reportUtilityLocator);
                }
                // FXL code attributes are appended last for stored points, with a titled group.
                this.AddFxlAttributes(ptPoints, true, report);
            }
            else if(eType == WorkflowArgs.GeneralReportArgs.eGeneralReportType.eLineInfo)
            {
                // For line reports the point argument holds a GeneralLineInfomation that carries
                // both the line and the tapped location used for the segment section.
                WorkflowArgs.GeneralReportArgs.GeneralLineInfomation infomation = (WorkflowArgs.GeneralReportArgs.GeneralLineInfomation)this.Args.GetData(ArgLabels.GENERAL_POINT_ARG_POINT);
                ReportGroupItem reportGpsData = new ReportGroupItem(0, SCS900Strings.Lbl_LineInformation, null);
                reportGpsData.AddItem(SCS900Strings.Lbl_LineName, NLSmartString.FromFixedText((string)infomation.m_line[PolylineAttributes.Description]));
                report.AddGroupItem(reportGpsData);
                IGCPolyline line = infomation.m_line;
                // Stays empty when no FXL handler is available or the header has no code, and the
                // code row is then omitted.
                string lineCode = "";
                //the code name and type of line
                if(line != null)
                {
                    //get from code
                    Brimeto.SCS900.Data.JobData.FxlJobFileHandler fileHandler = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as Brimeto.SCS900.Data.JobData.FxlJobFileHandler;
                    if (fileHandler != null)
                        lineCode = fileHandler.ReadCodeNameFromPolyHeaderRecord((GCJobPolyline)line);
                    if(!string.IsNullOrEmpty(lineCode))
                    {
                        reportGpsData.AddItem(SCS900Strings.Lbl_LineCode, NLSmartString.FromFixedText(lineCode));
                    }

                    //get from type
                    Object tempObj = line.GetPoint(0)[Brimeto.SCS900.Framework.Data.PointAttributes.RecordType];
                    // The line type is taken from the record type of the line's first point, using
                    // the sub-type lookup.
                    if (tempObj != null)
                    {
                        JOB_POINT_RECORD_TYPE recordType = (JOB_POINT_RECORD_TYPE)tempObj;
                        reportGpsData.AddItem(SCS900Strings.Lbl_LineType_Job, GetRecordSubTypeName(recordType.ePointRecSubType));
                    }
                }

                //get the line info
                double dElev = 0;
                // These start at zero, so if the tap lookup fails the segment group is not built,
                // and if the horizontal length is zero the grade stays 0.
                double horPos = 0;
                double vertPos = 0;
                double hGrade = 0;
                double dAzimuth = 0;
                // The polyline is converted once and reused for the tapped-segment section and for
                // the whole-line totals.
                SCS900Polyline poly = line.ConvertToPolySeg();
                double station;
                double offset;
                NLLocation locationTap;
                SCS900PLineSegment segment;

                //for the selected segment
                if (poly.StationOffsetOfPoint(infomation.m_locTap, out station, out offset, out locationTap, out segment))
                {
                    //create a group                   
                    ReportGroupItem segGroup = new ReportGroupItem(0, SCS900Strings.Lbl_SegmentInfo, null);
                    //get the elev form station
                    double stationStart;
                    // The tap lookup produced the segment; its two end locations are read next,
                    // before the later station lookups reuse and overwrite the segment, offset and
                    // locationTap outputs.
                    double stationEnd;
                    double elevStart;
                    double gradeStart;
                    double elevEnd;
                    double gradeEnd;
                    NLLocation nlLocation1;
                    NLLocation nlLocation2;
                    // Capturing both endpoints here matters because the next StationOffsetOfPoint
                    // calls reassign segment, and reading Point1 or Point2 afterwards could give a
                    // different segment.
                    nlLocation1 = ((INLPointLocation)segment.Point1).Location;
                    nlLocation2 = ((INLPointLocation)segment.Point2).Location;
                    stationStart = 0.0;
                    stationEnd = 0.0;
                    elevStart = 0.0;
                    elevEnd = 0.0;
                    gradeStart = 0.0;
                    gradeEnd = 0.0;
                    // Each endpoint's station is found and then used to read the elevation at that
                    // station, so the segment elevation change comes from the polyline's own
                    // elevation model.
                    poly.StationOffsetOfPoint(nlLocation1, out stationStart, out offset, out locationTap, out segment);
                    poly.StationOffsetOfPoint(nlLocation2, out stationEnd, out offset, out locationTap, out segment);
                    poly.ElevationAndGradeAtStation(stationStart, out elevStart, out gradeStart);
                    poly.ElevationAndGradeAtStation(stationEnd, out elevEnd, out gradeEnd);

                    // dElevStart, dElevEnd, fGrade
                    if (!NLConstants.IsMissingValue(elevEnd) && !NLConstants.IsMissingValue(elevStart))
                    {
                        // The change is end minus start, so a segment that descends gives a
                        // negative value; if either end elevation is missing, the difference is
                        // marked missing.
                        vertPos = elevEnd - elevStart;
                    }
                    else
                    {
                        vertPos = NLConstants.NL_MISSING_DOUBLE;
                    }

                    // dLength, dPos1, dPos2
                    horPos = nlLocation1.Inverse(nlLocation2, out dAzimuth);

                    // With no vertical difference, the slope length falls back to the horizontal
                    // length; otherwise it is the hypotenuse, for example horizontal 3 and
                    // vertical 4 give 5.
                    if (NLConstants.IsMissingValue(vertPos))
                    {
                        dElev = horPos;
                    }
                    else
                    {
                        dElev = Math.Sqrt(horPos * horPos + vertPos * vertPos);
                    }

                    // Grade is vertical over horizontal, for example 4 over 3 gives about 1.333,
                    // and it is skipped for a zero horizontal length to avoid dividing by zero.
                    if (horPos != 0.0)
                    {
                        if (NLConstants.IsMissingValue(vertPos))
                            hGrade = NLConstants.NL_MISSING_DOUBLE;
                        else
                            hGrade = vertPos / horPos;
                    }

                    // The variable named dElev holds the slope length computed above; the bearing
                    // row shows the azimuth returned by Inverse between the two endpoints.
                    segGroup.AddItem(SCS900Strings.Lbl_SlopeLength, FormatHorizontalDistance(dElev));
                    segGroup.AddItem(SCS900Strings.Lbl_HorizontalLength, FormatHorizontalDistance(horPos));
                    segGroup.AddItem(SCS900Strings.Lbl_ElevDifference, FormatVerticalDistance(vertPos));
                    segGroup.AddItem(SCS900Strings.Lbl_SlopePercent, FormatGrade(hGrade));
                    segGroup.AddItem(SCS900Strings.Unit_Bearing, FormatBearing(dAzimuth));
                    report.AddGroupItem(segGroup);
                }

                //for the line
                ReportGroupItem lineGroup = new ReportGroupItem(0, SCS900Strings.Report_Group_Total_Line, null);

                //1 get each data
                double startStat = 0;
                // The whole-line totals use the polyline's first and last stations, independent of
                // where the user tapped.
                double startElev = 0;
                double startGrade = 0;
                double endElev = 0;
                double endStat = 0;
                double endGrade = 0;

                startStat = poly.StationOrigin;
                endStat = poly.GetStationEnd();
                poly.ElevationAndGradeAtStation(startStat, out startElev, out startGrade);
                poly.ElevationAndGradeAtStation(endStat,   out endElev,   out endGrade);


                //2 Length
                double dLength = poly.GetHLength();

                // Stays missing unless elevations exist at both ends, and then equals end minus
                // start.
                double dHeight = NLConstants.NL_MISSING_DOUBLE;
                if (!NLConstants.IsMissingValue(endElev))
                {
                    if (!NLConstants.IsMissingValue(startElev))
                    {
                        dHeight = endElev - startElev;
                    }
                }

                double dSlopeLength = poly.GetSlopeLength();
                lineGroup.AddItem(SCS900Strings.Lbl_SlopeLength, FormatHorizontalDistance(dSlopeLength));
                lineGroup.AddItem(SCS900Strings.Lbl_HorizontalLength, FormatHorizontalDistance(dLength));
                lineGroup.AddItem(SCS900Strings.Lbl_ElevDifference, FormatVerticalDistance(dHeight));

                //for closed area only
                if (poly.Closed)
                {
                    // Area is computed and shown only for closed polylines.
                    double area = poly.GetArea();
                    lineGroup.AddItem(SCS900Strings.Lbl_Area, FormatArea(area));
                }

                report.AddGroupItem(lineGroup);

                //for all points in line
                ReportGroupItem pointsGroup = new ReportGroupItem(0, SCS900Strings.Report_Group_Points, null);
                //add lines
                for (int i = 0; i < line.PointCount; i++)
                {
                    // The first point is always listed; later points are compared with the first
                    // using the != operator on IGCPoint.
                    IGCPoint point = line.GetPoint(i);
                    //skip later points that repeat the first point
                    if(i == 0 || point != line.GetPoint(0))
                    {
                        // Point rows have no value, so the colon after the name is hidden.
                        ReportItem item = new ReportItem(NLSmartString.FromFixedText(point.Name), null);
                        item.ShowColon = false;
                        pointsGroup.AddItem(item);
                    }
                }

                report.AddGroupItem(pointsGroup);

            }
            else if (eType == WorkflowArgs.GeneralReportArgs.eGeneralReportType.eSystemInfo)
            {
                // The system-info view shows upload information for the point, then adds a button
                // group below the report control that opens the upload detail report.
                this.AddResultInformation(this.Args.GetData(ArgLabels.GENERAL_POINT_ARG_POINT) as IGCPoint, report);
                IGCButtonGroupControl buttonGroup = m_UIFactory.CreateButtonGroupControl();
                buttonGroup.AddButton(SCS900Strings.Btn_ViewReport, new EventHandler(ViewUploadReport));
                m_panel.AddControl(buttonGroup);
            }
            else if (eType == WorkflowArgs.GeneralReportArgs.eGeneralReportType.eResultUploadDetail)
            {
                // The upload detail view shows only the FXL attributes, with no group title.
                this.AddFxlAttributes(this.Args.GetData(ArgLabels.GENERAL_POINT_ARG_POINT) as IGCPoint, false, report);
            }
           

            // Both refreshes run at the end for every report type, after all groups and any extra
            // controls have been added.
            this.RefreshReportControl(report);
            this.RefreshPanelDisplay();
        }

        /// <summary>
        /// Opens a second general report workflow set to the upload-detail type, runs it, then sets
        /// that workflow's type argument to the system-info type and refreshes this panel.
        /// </summary>
        private void ViewUploadReport(object sender, EventArgs e)
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GENERALREPORT);
            workflow.Args.SetData(ArgLabels.REPORT_GENERAL_ARG_TYPE, WorkflowArgs.GeneralReportArgs.eGeneralReportType.eResultUploadDetail);
            ExecuteWorkflow(workflow);
            workflow.Args.SetData(ArgLabels.REPORT_GENERAL_ARG_TYPE, WorkflowArgs.GeneralReportArgs.eGeneralReportType.eSystemInfo);
            RefreshPanelDisplay(true);
        }

        #region panels content

        /// <summary>
        /// Lists the point identity, operator, coordinates, creation time and upload time; the
        /// operator name is empty when no operator info is stored.
        /// </summary>
        private void AddResultInformation(IGCPoint point, Report report)
        {
            string operatorName = "";
            Object operatorInfoAttribute = point[PointAttributes.OperatorInfo];
            if (operatorInfoAttribute != null)
            {
                JOB_OPERATOR_INFO operatorInfo = (JOB_OPERATOR_INFO)operatorInfoAttribute;
                operatorName = operatorInfo.wzName;
            }
            string resultPoName = point is OfficeTempControlPoint ? ((OfficeTempControlPoint)point).Point.Name : point.Name;
            ReportGroupItem item = new ReportGroupItem(0, SCS900Strings.Lbl_PointInformation, null);
            item.AddItem(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(resultPoName));
            item.AddItem(SCS900Strings.Lbl_OperatorName, NLSmartString.FromFixedText(operatorName));
            if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == COORD_ORDER_NORTH_EAST)
            {
                item.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NORTHING_UNITS).ToString(point.Location.y, false, true));
                item.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EASTING_UNITS).ToString(point.Location.x, false, true));
            }
            else
            {
                item.AddItem(SCS900Strings.Lbl_Easting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EASTING_UNITS).ToString(point.Location.x, false, true));
                item.AddItem(SCS900Strings.Lbl_Northing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.NORTHING_UNITS).ToString(point.Location.y, false, true));
            }
            item.AddItem(SCS900Strings.Lbl_Elevation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ELEVATION_UNITS).ToString(point.Location.z, false, true));
            Object createdTimeAttribute = point[PointAttributes.CreatedTime];
            if (createdTimeAttribute != null)
            {
                item.AddItem(SCS900Strings.Lbl_Date, Formatters.Instance.GetDateFormatter(DateFormatTypes.INTERNATIONAL_DATE).ToString((DateTime)createdTimeAttribute));
                item.AddItem(SCS900Strings.Lbl_Time, Formatters.Instance.GetTimeFormatter(TimeFormatTypes.INTERNATIONAL_TIME).ToString((DateTime)createdTimeAttribute));
            }
            // Upload date and time default to the missing-value smart string and are replaced only
            // when an inspection result issue exists and is flagged as sent to the server.
            NLSmartString SSDate = NLConstants.NL_MISSING_SMARTSTRING;
            NLSmartString SSTime = NLConstants.NL_MISSING_SMARTSTRING;
            Object resultIssueAttribute = point[PointAttributes.InspectionResultIssue];
            if (resultIssueAttribute != null)
            {
                JOB_INSPECTION_RESULT_ISSUE resultIssue = (JOB_INSPECTION_RESULT_ISSUE)resultIssueAttribute;
                if (resultIssue.bSentToServer)
                {
                    DateTime time = resultIssue.issueDateTime.DateTime();
                    SSDate = Formatters.Instance.GetDateFormatter(DateFormatTypes.INTERNATIONAL_DATE).ToString(time);
                    SSTime = Formatters.Instance.GetTimeFormatter(TimeFormatTypes.INTERNATIONAL_TIME).ToString(time);
                }
            }
            item.AddItem(SCS900Strings.Lbl_UploadDate, SSDate);
            item.AddItem(SCS900Strings.Lbl_UploadTime, SSTime);
            report.AddGroupItem(item);
        }

        /// <summary>
        /// Adds one group listing the point's FXL code attributes. It returns without adding
        /// anything if there is no FXL job handler, the point is not a GCJobPoint, no attribute
        /// record is read, or the record is invalid or has no supported attributes.
        /// </summary>
        private void AddFxlAttributes(IGCPoint point, bool showTitle, Report report)
        {
            FxlJobFileHandler fxlHandler = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
            if (fxlHandler == null)
            {
                return;
            }
            GCJobPoint jobPoint = point as GCJobPoint;
            if (jobPoint == null)
            {
                return;
            }
            FxlCodeAttribute codeAttribute = fxlHandler.ReadAttributeFromPointRecord(jobPoint);
            if (codeAttribute == null)
            {
                return;
            }
            if (!codeAttribute.IsDataValid() || codeAttribute.GetSupportedAttributeCount() <= 0)
            {
                return;
            }

            // A null title is passed when showTitle is false, which is how the upload-detail view
            // shows the attributes without a heading.
            NLSmartString groupTitle = showTitle ? SCS900Strings.Lbl_FxlInfo : null;
            ReportGroupItem attributeGroup = new ReportGroupItem(0, groupTitle, null);
            // Iterates GetAttributeCount, not the supported count checked above; indices whose
            // GetAttribute fails are skipped rather than ending the loop.
            for (int index = 0; index < codeAttribute.GetAttributeCount(); index++)
            {
                FXLAttribute attribute;
                if (!codeAttribute.GetAttribute(index, out attribute))
                {
                    continue;
                }
                NLSmartString attributeName = NLSmartString.FromFixedText(attribute.m_sName);
                // For each typed value, an empty user value still adds the row with empty text, so
                // every readable attribute name appears even when no value was entered.
                switch (attribute.Type())
                {
                    case FXLAttribute.AttributeType.Double:
                        if (!attribute.IsUserValueEmpty())
                        {
                            FXLDoubleAttribute doubleAttribute = (FXLDoubleAttribute)attribute;
                            // Double values are formatted with the attribute's own precision,
                            // while integers are widened to double and use the formatter's
                            // default.
                            attributeGroup.AddItem(attributeName, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ATTRIBUTE_VALUE).ToString(doubleAttribute.GetUserValue(), doubleAttribute.m_nPrecision));
                        }
                        else
                        {
                            attributeGroup.AddItem(attributeName, NLSmartString.Empty);
                        }
                        break;
                    case FXLAttribute.AttributeType.Integer:
                        if (!attribute.IsUserValueEmpty())
                        {
                            attributeGroup.AddItem(attributeName, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ATTRIBUTE_VALUE).ToString((double)((FXLIntegerAttribute)attribute).GetUserValue()));
                        }
                        else
                        {
                            attributeGroup.AddItem(attributeName, NLSmartString.Empty);
                        }
                        break;
                    case FXLAttribute.AttributeType.Date:
                        if (!attribute.IsUserValueEmpty())
                        {
                            attributeGroup.AddItem(attributeName, NLSmartString.FromFixedText(((FXLDateAttribute)attribute).GetUserTextValue()));
                        }
                        else
                        {
                            attributeGroup.AddItem(attributeName, NLSmartString.Empty);
                        }
                        break;
                    case FXLAttribute.AttributeType.Time:
                        if (!attribute.IsUserValueEmpty())
                        {
                            IDateTimeFormatter timeFormatter = Formatters.Instance.GetTimeFormatter(TimeFormatTypes.SHORT_TIME);
                            attributeGroup.AddItem(attributeName, timeFormatter.ToString(((FXLTimeAttribute)attribute).GetUserValue()));
                        }
                        else
                        {
                            attributeGroup.AddItem(attributeName, NLSmartString.Empty);
                        }
                        break;
                    case FXLAttribute.AttributeType.Photo:
                        // Photo attributes are added as link items, without the empty-value check
                        // used by the other types; the link text is the file name, which ViewPhoto
                        // later reads back from the button.
                        string photoName = ((FXLPhotoAttribute)attribute).GetUserValue();
                        attributeGroup.AddItem(new ReportLinkItem(attributeName, NLSmartString.FromFixedText(photoName), NLSmartString.FromFixedText(photoName), new EventHandler(ViewPhoto)));
                        break;
                    default:
                        // Any type not matched above is treated as a string attribute, so the cast
                        // assumes every other attribute type is an FXLStringAttribute.
                        if (!attribute.IsUserValueEmpty())
                        {
                            attributeGroup.AddItem(attributeName, NLSmartString.FromFixedText(((FXLStringAttribute)attribute).GetUserValue()));
                        }
                        else
                        {
                            attributeGroup.AddItem(attributeName, NLSmartString.Empty);
                        }
                        break;
                }
            }
            report.AddGroupItem(attributeGroup);
        }

        /// <summary>
        /// Opens the photo viewer for the clicked link; the file name is the button's smart text
        /// and the full path is that name joined onto the media folder.
        /// </summary>
        private void ViewPhoto(object sender, EventArgs e)
        {
            IGCSmartButton button = sender as IGCSmartButton;
            if (button == null)
            {
                return;
            }
            string photoPath = Path.Combine(WOSettings.Instance.MediaPath, button.SmartText.ToString());
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.PHOTO_VIEWER);
            workflow.Args.SetData(ArgLabels.PHOTO_ARG_FILE_PATH, NLSmartString.FromFixedText(photoPath));
            workflow.Args.SetData(ArgLabels.PHOTO_ARG_FILE_NAME, button.SmartText);
            workflow.Args.SetData(ArgLabels.PHOTO_ARG_VIEW_ONLY, true);
            ExecuteWorkflow(workflow);
            // The view-only flag is cleared on the viewer workflow's args after ExecuteWorkflow
            // returns.
            workflow.Args.SetData(ArgLabels.PHOTO_ARG_VIEW_ONLY, null);
        }

        #endregion

        /// <summary>
        /// Each Format helper takes the formatter for one unit type from the Formatters singleton
        /// and calls the three-argument ToString with false and true, the same pattern used inline
        /// for coordinates.
        /// </summary>
        protected NLSmartString FormatBearing(double dAzimuth)
        {
            IDoubleFormatter formatter3 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.BEARING_UNITS);
            return formatter3.ToString(dAzimuth, false, true);
        }

        protected NLSmartString FormatGrade(double dGrade)
        {
            IDoubleFormatter formatter3 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.GRADE_UNITS);
            return formatter3.ToString(dGrade,false,true);
        }

        protected NLSmartString FormatArea(double dArea)
        {
            IDoubleFormatter formatter3 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.AREA_UNITS);
            return formatter3.ToString(dArea,false,true);
        }

        protected NLSmartString FormatVerticalDistance(double distance)
        {
            IDoubleFormatter formatter3 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT_UNITS);

            return formatter3.ToString(distance, false, true);
        }

        protected NLSmartString FormatHorizontalDistance(double distance)
        {
            IDoubleFormatter formatter3 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HORIZONTAL_POSITION_UNITS);

            return formatter3.ToString(distance, false, true);
        }

        /// <summary>
        /// Builds a station formatter from the given custom formatter and the StationFormat setting
        /// cast to StationFormats, then uses the two-argument ToString rather than the
        /// three-argument form used by the distance helpers.
        /// </summary>
        protected NLSmartString FormatStation(double distance, ICustomDoubleFormatter customDoubleFormatter)
        {
            int stationFormat = WorkflowArgs.OpenWOWorkflowArgs.StationFormat.IntValue;
            StationFormats stationFormatUnit = (StationFormats)stationFormat;
            IDoubleFormatter formatter3 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.STANDARD_STATION, customDoubleFormatter, stationFormatUnit);
            return formatter3.ToString(distance, false);
        }

        /// <summary>
        /// Replaces everything in the report control with the report's groups, skipping any group
        /// that reports itself empty, so a group that received no items never shows an empty
        /// heading.
        /// </summary>
        private bool RefreshReportControl(Report a_report)
        {
            // Returns false without touching the control when there is no report; otherwise it
            // returns true after copying.
            if (a_report == null)
            {
                return false;
            }

            m_reportControl.RemoveAllItems();
            foreach (ReportGroupItem b_groupItem in a_report.GetReportGroupItems())
            {
                if (!b_groupItem.IsEmpty())
                {
                    m_reportControl.AddReportItem(b_groupItem);
                }
            }

            return true;
        }

        /// <summary>
        /// The panel has no inputs, so validation always passes with an empty message.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = NLSmartString.Empty;
            return true;
        }

        /// <summary>
        /// Nothing is saved or changed when the workflow completes; the action step simply
        /// succeeds.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }

    }
}
