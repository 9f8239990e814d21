/*
 * Runs an interactive GPS site calibration. The user measures control points with a receiver, each
 * point goes into the shared projection engine's localization control-point list, the engine is
 * re-adjusted, and the residuals fill a checkbox grid and a tolerance summary. The engine's
 * control list, the gridTable rows, displayOptions and measurementTargets are parallel collections
 * in the same point order, and horizontalCount and verticalCount must agree with each point's
 * horizontal and vertical use. Points arrive through AddPointFromGps, are reloaded from stored XML
 * by LoadCalibrationFromSettings, and are re-weighted by grid checkbox clicks; each of these, when
 * it completes, ends in AdjustCalibration or RefreshResults, which recompute the tolerance state.
 * OnAction gates acceptance on point counts and tolerance, then writes the calibration files,
 * stores the points as XML and logs the results.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Converter;



namespace Brimeto.SCS900.FeatureSet
{
    internal class SiteCalibrationTask : WorkflowPanelTask
    {
        /// <summary>
        /// Backing table for pointGrid. Row i describes engine control point i, with checkbox
        /// states in columns 1, 3 and 5 and formatted residuals in columns 2 and 4.
        /// </summary>
        private DataTable gridTable;
        /// <summary>
        /// Created only when the calibration is already finalized and null otherwise, which is why
        /// RefreshResults checks it before writing to it.
        /// </summary>
        private IGCStaticTextControl finalizedText;
        /// <summary>
        /// Holds either resultsText alone or toleranceBitmap followed by resultsText;
        /// RefreshResults switches between the two layouts according to isBitmapShown.
        /// </summary>
        private IGCCompoundControl resultsPanel;
        private IGCBitmapControl toleranceBitmap;
        private IGCStaticTextControl resultsText;
        private IGCDataGrid pointGrid;
        private IGCButtonGroupControl buttonGroup;

        /// <summary>
        /// Both counts are compared against minHorizontalPoints and minVerticalPoints by
        /// MoveGpsBase, RefreshResults and OnAction; a point used both ways adds one to each.
        /// </summary>
        public uint horizontalCount;                 // Running count of checked horiz points being used to calibrate

        public uint verticalCount;                 // Running count of checked vert points being used to calibrate

        /// <summary>
        /// Set by RefreshResults from CheckTolerance on the overall residuals; it drives the
        /// tolerance bitmap, the pass flag handed to the report, the MoveGpsBase guard and
        /// OnAction.
        /// </summary>
        private bool isOutOfTolerance;

        /// <summary>
        /// Set by RefreshResults to the result of IsWithinTolerance, which is true when a residual
        /// exceeds the fixed GetDefaultTolerance value; OnAction refuses acceptance when this and
        /// isOutOfTolerance are both true.
        /// </summary>
        private bool isTooFarOutOfTolerance;

        /// <summary>
        /// Becomes true once the engine's control list has been cleared and seeded, either by the
        /// first point with a horizontal position in AddPointFromGps or by a completed
        /// LoadCalibrationFromSettings; until then AddPointFromGps sends nothing to the engine.
        /// </summary>
        private bool isLocalizationStarted;

        /// <summary>
        /// Summary line chosen by the last RefreshResults, handed unchanged to the report workflow
        /// by OpenReport.
        /// </summary>
        private Brimeto.Notelib.NLSmartString resultMessage = Brimeto.Notelib.NLSmartString.Empty;

        /// <summary>
        /// Rebuilt on every RefreshResults from the point counts, residuals, scale factor, slope
        /// and tilt-plane texts.
        /// </summary>
        private Brimeto.Notelib.NLSmartString reportText = Brimeto.Notelib.NLSmartString.Empty;  // Used to store the results for the report
        /// <summary>
        /// Per-point availability and use flags, in the engine's control-list order. RefreshResults
        /// and OnGridCheckBoxClicked index it by control point index, so it must stay in step with
        /// the engine list.
        /// </summary>
        private List<DisplayOptions> displayOptions = new List<DisplayOptions>();
        /// <summary>
        /// Per-point GPS and grid coordinates, use flags and antenna height, in control-list order.
        /// RunCalibrationWorkflow replays it into the engine and GetAntennaHeight searches it by
        /// name.
        /// </summary>
        private List<MeasurementTarget> measurementTargets = new List<MeasurementTarget>();
        /// <summary>
        /// Fixed at 3; no code here changes it, unlike minVerticalPoints.
        /// </summary>
        private int minHorizontalPoints = 3;

        /// <summary>
        /// Set to 1 when a geoid name is configured and to 3 when it is empty, each time the geoid
        /// settings are read.
        /// </summary>
        private int minVerticalPoints = 3;

        /// <summary>
        /// Cleared once the static settings have been logged or once points are loaded. While true,
        /// AddPointFromGps rejects a 1d point and always writes a static-settings log section.
        /// </summary>
        private bool isFirstPoint = true;

        /// <summary>
        /// Records which layout resultsPanel currently holds, so RefreshResults rebuilds the panel
        /// only when the layout has to change.
        /// </summary>
        private bool isBitmapShown = false;

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);


        /// <summary>
        /// Fixed threshold that IsWithinTolerance applies to both residuals, regardless of the
        /// configured CalibrationToleranceH and CalibrationToleranceV.
        /// </summary>
        public static double GetDefaultTolerance()
        {
            return 0.15;
        }

        /// <summary>
        /// The table is built here because OnCreatePanel binds it as the grid's data source.
        /// </summary>
        public SiteCalibrationTask(IWorkflowArgs e) : base(e)
        {
            CreateGridTable();
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_SiteCalibration; }
        }

        /// <summary>
        /// Builds a results area, optional finalized text, the action buttons and the residual
        /// grid. When the args mark the task as only being viewed, it reloads the stored
        /// calibration points; otherwise it shows the add-point instruction.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            this.resultsPanel = UIFactory.CreateCompoundControl();

            this.toleranceBitmap = UIFactory.CreateBitmapControl();
            // isOutOfTolerance is still false at this point, so the image starts as in-tolerance.
            // It is placed in resultsPanel only after RefreshResults finds enough points.
            this.toleranceBitmap.SetBitmap(!this.isOutOfTolerance ? SCS900Bitmaps.In_Tolerance : SCS900Bitmaps.Out_Of_Tolerance, true, XorStringDecoder.Decode("", 62241));

            this.resultsText = UIFactory.CreateStaticTextControl();
            
            // Full width while the bitmap is absent; RefreshResults narrows it to 85 when the
            // bitmap sits beside it.
            this.resultsText.AutoWidth = 100;
            this.resultsText.HasBorder = false;
            this.resultsText.IsMultiLine = true;
            this.resultsPanel.AddLeftControl(this.resultsText);
            panel.AddControl(this.resultsPanel);

            // A finalized calibration shows the stored summary text instead of the action buttons.
            if (Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.CalibrationFinalized.BoolValue == true)
            {
                this.finalizedText = UIFactory.CreateStaticTextControl();
                this.finalizedText.TextColor = Color.Black;
                this.finalizedText.IsMultiLine = true;
                this.finalizedText.HasBorder = false;
                // A null stored value leaves the control empty; RefreshResults fills it later when
                // FinalizedData has a value.
                if (Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.FinalizedData.StringValue != null)
                {
                    Brimeto.Notelib.NLSmartString smartStr = NLSmartString.FromFixedText(Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.FinalizedData.StringValue);
                    this.finalizedText.StaticText = smartStr;
                }
                panel.AddControl(this.finalizedText);
            }

            this.buttonGroup = UIFactory.CreateButtonGroupControl();
            if (this.GetUIFactory().Application.IsWVGAUIMode == true)
            {
                this.buttonGroup.SetButtonGrid(2);
            }
            // Buttons are added only while the calibration is not finalized; in the finalized case
            // the group is created but never added to the panel.
            if (Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.CalibrationFinalized.BoolValue == false)
            {
                this.buttonGroup.AddButton(SCS900Strings.Btn_AddPoint, new EventHandler(this.OnAddPointClicked));
                this.buttonGroup.AddButton(SCS900Strings.Btn_Settings, new EventHandler(this.OnSettingsClicked));
                this.buttonGroup.AddButton(SCS900Strings.Btn_MoveGpsBase, new EventHandler(this.OnMoveBaseClicked));
                this.buttonGroup.AddButton(SCS900Strings.Btn_Report, new EventHandler(this.OnReportClicked));
                panel.AddControl(this.buttonGroup);
            }

            // The three checkbox columns bind to gridTable columns by name, and their order sets
            // e.ColNum in OnGridCheckBoxClicked, where column 0 is the use-point checkbox.
            this.pointGrid = UIFactory.CreateDataGrid();
            this.pointGrid.AddCheckBoxColumn(SCS900Strings.Col_PointName, XorStringDecoder.Decode("", 57546), XorStringDecoder.Decode("", 61645));
            this.pointGrid.AddCheckBoxColumn(SCS900Strings.Col_HorizontalResiduals, XorStringDecoder.Decode("", 62091), XorStringDecoder.Decode("", 62106));
            this.pointGrid.AddCheckBoxColumn(SCS900Strings.Col_VerticalResiduals, XorStringDecoder.Decode("", 60605), XorStringDecoder.Decode("", 63455));
            // RefreshResults uses the selected-row colour to mark the worst point; this setting
            // keeps a mouse down from changing the selected row.
            this.pointGrid.SetSelectedRowOnGridMouseDown = false;
            this.pointGrid.DataSource = this.gridTable;
            this.pointGrid.OnCheckBoxClicked += new DataGridCheckBoxEventHandler(this.OnGridCheckBoxClicked);
            panel.AddControl(this.pointGrid);

            object dynObj = this.Args.GetData(XorStringDecoder.Decode("", 62174));  // Indicates if data already existed, and the task is just being viewed.
            bool isViewing = false;
            if (dynObj != null) { isViewing = (Boolean)dynObj; }

            // When viewing, the engine list and grid are rebuilt from the stored XML; otherwise
            // the grid starts empty.
            if (isViewing == true)
            {
                LoadCalibrationFromSettings();
            }

            bool isStaticMode = false;
            object staticModeObj = this.Args.GetData(XorStringDecoder.Decode("", 58023));
            if (staticModeObj != null) { isStaticMode = (bool)staticModeObj; }

            // Without stored data, the result area shows instructions naming the add-point button
            // until the first refresh replaces them.
            if (isViewing == false)
            {
                this.resultsText.StaticText = (NLSmartString)SCS900Strings.Msg_CalibrationInstructionFormat(SCS900Strings.Btn_AddPoint);
            }

            if (isStaticMode == true)
            {
                if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated() == false)
                {
                    Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
                }
            }
            return true;
        }

        protected override bool OnValidateData(out Brimeto.Notelib.NLSmartString errorMsg)
        {
            errorMsg = null;
            
            // A finalized calibration skips the prompt and always validates.
            if (Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.CalibrationFinalized.BoolValue == false)
            {
                if (base.ShowYesNoMessage(SCS900Strings.Msg_AcceptCalibrationConfirmation, SCS900Strings.Value_Yes, SCS900Strings.Value_No) == MessageBoxResultType.Yes)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the GPS settings workflow. If it completes, the geoid settings are reread and every
        /// entry of measurementTargets is replayed into the engine so the new settings take effect,
        /// then a silent re-adjustment follows. Counts are rebuilt from each target's flags rather
        /// than kept.
        /// </summary>
        protected void RunCalibrationWorkflow()
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.GPSSETTINGS);
            if (base.ExecuteWorkflow(workflow))
            {
                string strGeoidName = Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.GeoidName.StringValue;
                string strGeoidPath = Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.GeoidFileName.StringValue;

                // With no geoid name the geoid path is blanked and three vertical points are
                // required; with a geoid name one vertical point is enough.
                if (String.IsNullOrEmpty(strGeoidName) == true)
                {
                    strGeoidPath = "";

                    minVerticalPoints = 3;
                }
                else
                {
                    minVerticalPoints = 1;
                }

                // Both counts are reset here and rebuilt in the loop below from each target's
                // IsValid and IsLocked flags.
                horizontalCount = verticalCount = 0;

                if (measurementTargets.Count != 0)
                {
                    bool ForceRedoCamera = false;
                    bool ForceRedoLlh = false;

                    for (int i = 0; i < measurementTargets.Count; i++)
                    {
                        // The engine is seeded only once, from the first target, and its control
                        // list is then cleared, so the loop re-adds every target including the
                        // first.
                        if (i == 0)  // First time ONLY
                        {
                            // Any non-zero AzimuthFormat makes the azimuth absolute.
                            bool AzimuthAbsolute = (Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.AzimuthFormat.IntValue != 0) ? true : false;
                            ForceRedoCamera = false;
                            ForceRedoLlh = false;
                            // A GridCoord value of 2 sets both force-redo flags passed to the
                            // engine.
                            if (Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.GridCoord.IntValue == 2)
                            {
                                ForceRedoCamera = true;
                                ForceRedoLlh = true;
                            }
                            // An engine that is already calibrated skips initialization and only
                            // has its control list cleared.
                            if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated() == false)
                            {
                                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();

                                if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationInitialization(
                                            measurementTargets[i].XCoordinate,
                                            measurementTargets[i].YCoordinate,
                                            measurementTargets[i].ZCoordinate,
                                            measurementTargets[i].HorizontalTolerance,
                                            measurementTargets[i].VerticalTolerance,
                                            AzimuthAbsolute,
                                            ForceRedoCamera,
                                            ForceRedoLlh,
                                            Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue,
                                            0,
                                            strGeoidName,
                                            strGeoidPath) == false)
                                {
                                    // Returning here happens before any point is added or counted,
                                    // so both counts stay zero and no adjustment runs.
                                    return;
                                }
                            }

                            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationClearControlPointList();
                        }

                        string pointName = measurementTargets[i].Name;
                        double north = measurementTargets[i].HorizontalTolerance;
                        double east = measurementTargets[i].VerticalTolerance;
                        double elev = measurementTargets[i].AngleTolerance;
                        double lat = measurementTargets[i].XCoordinate;
                        double lon = measurementTargets[i].YCoordinate;
                        double height = measurementTargets[i].ZCoordinate;
                        bool l2H = measurementTargets[i].IsValid;
                        bool l3V = measurementTargets[i].IsLocked;

                        // IsValid stands for horizontal use and IsLocked for vertical use. Both
                        // false gives NotUsed and no count; vertical only adds to verticalCount;
                        // horizontal only adds to horizontalCount; both gives Horizontal3dot and
                        // adds one to each. For example, targets used as H, H+V and V give
                        // horizontalCount 2 and verticalCount 2.
                        ProjectionLocalizationDimension dim;
                        if (l2H == false && l3V == false)        // Neither Horiz nor Vert is checked
                        {
                            dim = ProjectionLocalizationDimension.NotUsed;
                        }
                        else
                        {
                            if (l2H == false)                  // Vert only
                            {
                                dim = ProjectionLocalizationDimension.Vertical;
                                verticalCount += 1;
                            }
                            else
                            {
                                if (l3V == false)              // Horiz only
                                {
                                    dim = ProjectionLocalizationDimension.Horizontal;
                                    horizontalCount += 1;
                                }
                                else                                    // Horiz && Vert
                                {
                                    dim = ProjectionLocalizationDimension.Horizontal3dot;
                                    horizontalCount += 1;
                                    verticalCount += 1;
                                }
                            }
                        }

                        Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationAddPointToControlPointList(pointName, north, east, elev, lat, lon, height, dim);
                    }

                    // Feedback is off, so a failed adjustment here shows no error.
                    AdjustCalibration(false);
                }
            }
        }

        /// <summary>
        /// Runs the move-base workflow only when both counts meet their minimums and the
        /// calibration is in tolerance, then refreshes from the engine's state.
        /// </summary>
        protected void MoveGpsBase()
        {
            // Don't allow move base if number of pts used disqualifies calibration from being done
            if (horizontalCount < minHorizontalPoints || verticalCount < minVerticalPoints || isOutOfTolerance)
            {
                base.ShowInfoMessage(SCS900Strings.Info_CannotMoveOutOfTolBase);
                return;
            }

            Brimeto.SCS900.Framework.Workflow.IWorkflow localizationWorkflow;

            // The low-power and connection-lost actions are off while the workflow runs, and the
            // finally block turns them back on even if the workflow throws.
            try
            {
                GPSInterface.TheReceivers.EnablePowerLowWarningAction(false);
                
                GPSInterface.TheReceivers.EnableConnectionLostAction(false);

                localizationWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MOVEBASE);

                base.ExecuteWorkflow(localizationWorkflow);
            }
            finally
            {
                GPSInterface.TheReceivers.EnablePowerLowWarningAction(true);
                Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.EnableConnectionLostAction(true);
            }

            // A silent re-adjustment so the grid and summary reflect the engine after the base
            // move.
            AdjustCalibration(false);
        }

        /// <summary>
        /// Measures one control point. The user picks or edits a grid point; the last static GPS
        /// position is checked for satellites, precision and tilt; and the point is paired with
        /// that position in the engine's control list. The first usable point seeds the
        /// localization. A name already in the list replaces its earlier measurement instead of
        /// adding a row. If the adjustment then fails, the engine entry is removed, and for a new
        /// point its list entries and counts are rolled back.
        /// </summary>
        protected void AddPointFromGps()
        {
            if (!Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.IsReceiverConnected())
            {
                base.ShowErrorMessage(SCS900Strings.Err_RoverConnectionRequired);
                return;
            }

            bool isExistingPt = false;
            bool bDynamicParms = false;

            // The static settings are captured before the edit-point workflow so that a change
            // made while it ran can be detected afterwards and logged.
            double horzPrecision = Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue;
            double vertPrecision = Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastGpsVertPrecision.DoubleValue;
            int staticMeasMethod = Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticAntMethod.IntValue;
            double staticMeasTime = Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.StaticModeTime.IntValue;
            double staticAntennaHeight = Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue;

            Brimeto.SCS900.Framework.Workflow.IWorkflow editPointWkFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.EDITPOINT);

            if (!base.ExecuteWorkflow(editPointWkFlow))
            {
                return;
            }

            Brimeto.SCS900.Framework.Data.IGCPoint point = (Brimeto.SCS900.Framework.Data.IGCPoint)editPointWkFlow.Args.GetData(XorStringDecoder.Decode("", 57772));
            // The first point must carry a horizontal position, because the localization below is
            // seeded from a point that is not 1d.
            if (isFirstPoint == true)
            {
                if (point.Location.Is1d())
                {
                    base.ShowErrorMessage(SCS900Strings.Err_Select2dOr3dPointFirst);
                    return;
                }
            }

            // Any difference between the values captured earlier and the current ones means the
            // static settings changed during the workflow.
            if ((staticMeasTime != Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.StaticModeTime.IntValue) ||
                (horzPrecision     != Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue) ||
                (vertPrecision     != Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastGpsVertPrecision.DoubleValue) ||
                (staticMeasMethod  != Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticAntMethod.IntValue) ||
                (staticAntennaHeight  != Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue))
            {
                bDynamicParms = true;                // Force an entry into task log
            }

            // The static-settings section is written for the first point and afterwards only when
            // the settings changed; isFirstPoint is cleared at the end so later unchanged points
            // log nothing.
            if ((isFirstPoint == true) || bDynamicParms)
            {
                Brimeto.SCS900.Framework.Data.IGCTaskSection logSection = Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_StaticModeSettings, LoggerFlags.LogTitle | LoggerFlags.LogTime);

                ReportGroupItem group = new Brimeto.SCS900.Framework.Data.ReportGroupItem(0, (NLSmartString)null, (NLSmartString)null);
                group.AddItem(SCS900Strings.Lbl_MinMeasuringTime, ((Param)Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.StaticModeTime).Value);
                group.AddItem(SCS900Strings.Lbl_HorizontalTolerance, Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastGpsHorzPrecision.ValueWithUnit);
                group.AddItem(SCS900Strings.Lbl_VerticalTolerance, Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastGpsVertPrecision.ValueWithUnit);
                group.AddItem(SCS900Strings.Lbl_Measuring, Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.GetMeasureMethodName(Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticAntMethod.IntValue));
                // Either the vertical or the slope antenna height is logged, according to
                // LastStaticIsSlopeHt.
                if (Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticIsSlopeHt.BoolValue == false)
                {
                    group.AddItem(SCS900Strings.Lbl_AntennaVerticalHeight, Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.ValueWithUnit);
                }
                else
                {
                    group.AddItem(SCS900Strings.Lbl_AntennaSlopeHeight, Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticSlopeHeight.ValueWithUnit);
                }

                // The quick-release setting is logged only when IsCurrentReceiverRocky returns
                // true.
                if (GPSInterface.TheReceivers.IsCurrentReceiverRocky() == true)
                {
                    group.AddItem(SCS900Strings.Lbl_UsingQuickRelease, Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastUseQuickRelease.BoolValue ? SCS900Strings.Value_Yes : SCS900Strings.Value_No);
                }
                logSection.AddReportGroupItem(group);

                logSection.Save();

                isFirstPoint = false;                 // Don't need to record these parms again until they change next time.
            }

            string pointName = (string)point[PointAttributes.Name];

            // The name lookup is skipped while both counts are zero. A name found in the engine
            // list takes the update branch below instead of being appended.
            if ((horizontalCount > 0) || (verticalCount > 0))              // So we don't check before the first pt is added.
            {
                if (IsPointInControlList(pointName) == true)                // Pt name has already been entered.
                {
                    isExistingPt = true;
                }
            }

            Brimeto.SCS900.Framework.Position.IDeviceData raw;
            Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.GetLastStaticRawPosition(out raw);

            GpsDeviceData deviceData = (GpsDeviceData)raw;
            
            // A solution with fewer than four satellites rejects the measurement outright.
            if (deviceData.GPSData.m_iNumSatsUsedInPos < 4)
            {
                base.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
                return;
            }

            // When the RMS values are outside the accuracy limit the user is asked; answering Yes
            // abandons the point, and any other answer keeps it.
            if (Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.IsGpsPositionOutOfAccuracy(Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.IsUsingNmea(), deviceData.GPSData.m_dHRms, deviceData.GPSData.m_dVRms))
            {
                Brimeto.Notelib.NLSmartString gpsMsg = SCS900Strings.Err_GpsPrecisionOutOfToleranceFormat(Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalDistance).ToString(deviceData.GPSData.m_dHRms),
                                                                                            Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(deviceData.GPSData.m_dVRms));
                if (base.ShowYesNoMessage(gpsMsg, SCS900Strings.Value_Yes, SCS900Strings.Value_No) == MessageBoxResultType.Yes)
                {
                    return;
                }
            }

            // The tilt check follows the same rule: Yes abandons the point.
            if (Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.IsTiltValueInTolerance() == false)
            {
                if (base.ShowMessageBox(SCS900Strings.Err_TiltValueOutOfTolerance, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                {
                    return;
                }
            }

            // Counts change only for new names, so a re-measured point keeps its earlier
            // contribution. A 3d point adds to both counts, a 1d point only to vertical, and
            // anything else only to horizontal.
            if (isExistingPt == false)  // It's a point we haven't seen before
            {
                if (point.Location.Is3d())  // 3d
                {
                    horizontalCount += 1;
                    verticalCount += 1;
                }
                else
                {
                    if (point.Location.Is1d())
                    {
                        verticalCount += 1;
                    }
                    else
                    {
                        horizontalCount += 1;
                    }
                }
            }

            // Localization starts with the first point that has a horizontal position; a 1d point
            // cannot seed it.
            if (isLocalizationStarted == false)  // First time around
            {
                if (point.Location.Is1d() == false)
                {
                    // Only an uncalibrated engine is initialized here; a calibrated one keeps its
                    // state and just has its control list cleared.
                    if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated() == false)
                    {
                        string strGeoidName = Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.GeoidName.StringValue;
                        string strGeoidPath = Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.GeoidFileName.StringValue;

                        // Same geoid rule as in RunCalibrationWorkflow: no geoid name means a
                        // blank path and three vertical points; a geoid name means one.
                        if (String.IsNullOrEmpty(strGeoidName) == true)
                        {
                            strGeoidPath = "";

                            minVerticalPoints = 3;
                        }
                        else
                        {
                            minVerticalPoints = 1;
                        }

                        bool AzimuthAbsolute = (Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.AzimuthFormat.IntValue != 0) ? true : false;
                        bool ForceRedoCamera = false;
                        bool ForceRedoLlh = false;
                        if (Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.GridCoord.IntValue == 2)
                        {
                            ForceRedoCamera = true;
                            ForceRedoLlh = true;
                        }

                        Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();

                        // The seed passes the GPS latitude, longitude and height together with the
                        // point's grid y and x. If it fails, the point is abandoned and
                        // localization stays not started.
                        if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationInitialization(
                                            deviceData.GPSData.m_dLat,
                                            deviceData.GPSData.m_dLng,
                                            deviceData.GPSData.m_dHt,
                                            point.Location.y,
                                            point.Location.x,
                                            AzimuthAbsolute,
                                            ForceRedoCamera,
                                            ForceRedoLlh,
                                            Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue,
                                            0,
                                            strGeoidName,
                                            strGeoidPath) == false)
                        {
                            return;
                        }
                    }
                    Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationClearControlPointList();
                    isLocalizationStarted = true;
                }
            }

            // Until localization has started, no point reaches the engine.
            if (isLocalizationStarted == false)
            {
                return;
            }

            bool l2H;
            bool l3V;
            ProjectionLocalizationDimension dim;
            // A 3d point is used both ways, a 1d point vertically only, and anything else
            // horizontally only; l2H and l3V record the same choice for the lists.
            if (point.Location.Is3d())
            {
                dim = ProjectionLocalizationDimension.Horizontal3dot;
                l2H = true;
                l3V = true;
            }
            else
            {
                if (point.Location.Is1d())
                {
                    dim = ProjectionLocalizationDimension.Vertical;
                    l2H = false;
                    l3V = true;
                }
                else
                {
                    dim = ProjectionLocalizationDimension.Horizontal;
                    l2H = true;
                    l3V = false;
                }
            }

            // Grid y is passed as north and x as east, in the same order as the seed call above.
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationAddPointToControlPointList(pointName, point.Location.y, point.Location.x, point.Location.z, deviceData.GPSData.m_dLat, deviceData.GPSData.m_dLng, deviceData.GPSData.m_dHt, dim);

            // New names are appended to both lists, so their last index matches the engine entry
            // just added at the end; existing names update the matching entries in place.
            if (isExistingPt == false)
            {
                displayOptions.Add(new DisplayOptions(pointName, l2H, l2H, l3V, l3V));
                measurementTargets.Add(new MeasurementTarget(pointName, deviceData.GPSData.m_dLat, deviceData.GPSData.m_dLng, deviceData.GPSData.m_dHt, point.Location.y, point.Location.x, point.Location.z, l2H, l3V, Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue));
            }
            else
            {
                // Only the first target with a matching name is updated.
                for (int targetIndex = 0; targetIndex < measurementTargets.Count; targetIndex++)
                {
                    if (measurementTargets[targetIndex].Name == pointName)
                    {
                        measurementTargets[targetIndex].XCoordinate = deviceData.GPSData.m_dLat;
                        measurementTargets[targetIndex].YCoordinate = deviceData.GPSData.m_dLng;
                        measurementTargets[targetIndex].ZCoordinate = deviceData.GPSData.m_dHt;
                        // MinimumRange holds the antenna height that GetAntennaHeight reads back.
                        measurementTargets[targetIndex].MinimumRange = Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue;
                        measurementTargets[targetIndex].IsValid = l2H;
                        measurementTargets[targetIndex].IsLocked = l3V;
                        break;
                    }
                }

                for (int i = 0; i < displayOptions.Count; i++)
                {
                    if (displayOptions[i].Title != pointName)
                        continue;

                    displayOptions[i].IsVisible = l2H;

                    displayOptions[i].IsEnabled = l2H;
                    displayOptions[i].IsRequired = l3V;
                    displayOptions[i].IsDefault = l3V;
                    break;
                }
            }

            // With feedback on, a failed adjustment shows an error and the point is taken out of
            // the engine. The rollback of lists and counts removes the last entries, which are the
            // ones this call appended.
            if (AdjustCalibration(true) == false)
            {
                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationRemovePointFromControlPointList(pointName);
                if (isExistingPt == false)
                {
                    displayOptions.RemoveAt(displayOptions.Count - 1);
                    measurementTargets.RemoveAt(measurementTargets.Count - 1);
                    if (l2H)
                        horizontalCount -= 1;
                    if (l3V)
                        verticalCount -= 1;
                }
            }
        }

        /// <summary>
        /// Asks the engine for a combined horizontal and vertical adjustment once at least one
        /// point is used in each direction, applies it to the selected site's coordinate system,
        /// and refreshes the grid in place. With fewer points the adjustment is skipped, but the
        /// display is still refreshed. Returns false only when the engine rejects the adjustment;
        /// feedback controls whether the user sees an error.
        /// </summary>
        private bool AdjustCalibration(bool feedback)
        {
            uint puwCount3;
            // The engine's count, not the local counters, sets how many grid rows RefreshResults
            // walks.
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out puwCount3);

            if ((horizontalCount >= 1) && (verticalCount >= 1))
            {
                Brimeto.SCS900.Framework.Data.TdsProjectionError status;
                if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationAdjustHorizontalAndVertical(out status) == true)
                {
                    Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationApplyAdjustmentToCoordinateSystem(Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue, "CC2K", 0);
                }
                else
                {
                    if (feedback == true)
                    {
                        base.ShowErrorMessage(SCS900Strings.Err_UnableToCalibrate);
                    }
                    return false;
                }
            }

            // rebuild is false, so existing rows are overwritten and only rows beyond the end of
            // the table are appended.
            RefreshResults(puwCount3, false);
            pointGrid.RedrawGrids();
            return true;
        }

        /// <summary>
        /// Converts the factor to parts per million by multiplying by one million and formats it
        /// with three decimals; for example, a slope of 0.0000125 is formatted from 12.5.
        /// </summary>
        private Brimeto.Notelib.NLSmartString FormatNorthSlope(double scaleFactor)
        {
            Brimeto.Notelib.NLSmartString smartStr = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.XXXXXXX_digits_with_leading_zeros).ToString(scaleFactor * 1e6, false, false, 3);
            return smartStr;
        }

        private Brimeto.Notelib.NLSmartString FormatEastSlope(double scaleFactor)
        {
            Brimeto.Notelib.NLSmartString smartStr = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.XXXXXXX_digits_with_leading_zeros).ToString(scaleFactor * 1e6, false, false, 3);
            return smartStr;
        }

        /// <summary>
        /// Joins the north-slope label, a string from XorStringDecoder and the formatted slope into
        /// fixed text for the finalized summary.
        /// </summary>
        private Brimeto.Notelib.NLSmartString FormatNorthSlopeText(double scaleFactor)
        {
            Brimeto.Notelib.NLSmartString smartStr = Brimeto.Notelib.NLSmartString.FromFixedText(string.Concat((object)SCS900Strings.Log_SlopeNorth_PPM, (object)XorStringDecoder.Decode("", 63027), (object)FormatNorthSlope(scaleFactor)));
            return smartStr;
        } 
          
        private Brimeto.Notelib.NLSmartString FormatEastSlopeText(double scaleFactor)
        {
            Brimeto.Notelib.NLSmartString smartStr = Brimeto.Notelib.NLSmartString.FromFixedText(string.Concat((object)SCS900Strings.Log_SlopeEast_PPM, (object)XorStringDecoder.Decode("", 63027), (object)FormatNorthSlope(scaleFactor)));
            return smartStr;
        } 

        /// <summary>
        /// Puts both slopes, each scaled to parts per million, into one localized line for the
        /// report text.
        /// </summary>
        private Brimeto.Notelib.NLSmartString FormatSlopes(double northScaleFactor, double eastScaleFactor)
        {
            Brimeto.Notelib.NLSmartString smartStr = SCS900Strings.Lbl_SlopeNorthEastInPPMFormat(SCS900Strings.Log_SlopeNorth_PPM, FormatNorthSlope(northScaleFactor), SCS900Strings.Log_SlopeEast_PPM, FormatEastSlope(eastScaleFactor));
            return smartStr;
        }

        /// <summary>
        /// Passes the in-tolerance flag, summary line and report text from the last RefreshResults
        /// to the report workflow; nothing is recomputed here.
        /// </summary>
        protected void OpenReport()
        {
            Brimeto.SCS900.Framework.Workflow.IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CALIBRATIONREPORT);
            workflow.Args.SetData(XorStringDecoder.Decode("", 61873), !this.isOutOfTolerance);
            workflow.Args.SetData(XorStringDecoder.Decode("", 59218), this.resultMessage);
            workflow.Args.SetData(XorStringDecoder.Decode("", 62530), this.reportText);
            
            base.ExecuteWorkflow(workflow);
        }

        /// <summary>
        /// Linear search of the engine's control list by exact, case-sensitive name, with a fresh
        /// StringBuilder for each index.
        /// </summary>
        private bool IsPointInControlList(string ptName)
        {
            uint numPts;
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out numPts);

            StringBuilder name;
            for (uint i = 0; i < numPts; i++)
            {
                name = new StringBuilder();
                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointName(i, name);
                if (ptName == name.ToString())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Other methods address the columns by index: 0 name, 1 use checkbox, 2 horizontal
        /// residual, 3 horizontal checkbox, 4 vertical residual, 5 vertical checkbox.
        /// </summary>
        private void CreateGridTable()
        {
            gridTable = new DataTable("GridDataRowSet");

            // When Type.GetType cannot resolve the name it returns null, and the column falls back
            // to string.
            gridTable.Columns.Add(XorStringDecoder.Decode("", 61645), Type.GetType(XorStringDecoder.Decode("", 59619)) ?? typeof(string));  // hidden type name; the column holds the point names
            gridTable.Columns.Add(XorStringDecoder.Decode("", 57546), typeof(CheckBoxState));
            gridTable.Columns.Add(XorStringDecoder.Decode("", 62106), typeof(NLSmartString));
            gridTable.Columns.Add(XorStringDecoder.Decode("", 62091), typeof(CheckBoxState));
            gridTable.Columns.Add(XorStringDecoder.Decode("", 63455), typeof(NLSmartString));
            gridTable.Columns.Add(XorStringDecoder.Decode("", 60605), typeof(CheckBoxState));
        }

        /// <summary>
        /// Rebuilds the per-point rows and the summary from the engine. For each control point it
        /// reads the residuals, forms the horizontal residual, notes whether any used point is out
        /// of tolerance, and writes the row from displayOptions. It then reads the overall results,
        /// sets isOutOfTolerance and isTooFarOutOfTolerance, picks the summary message, marks the
        /// worst point where possible, and stores the report and finalized texts. With rebuild true
        /// the table is cleared first; with false, existing rows are updated.
        /// </summary>
        private void RefreshResults(uint numPts, bool rebuild)
        {
            int usedHorzPts = 0;
            int usedVertPts = 0;
            bool anyPointOutOfTol = false;

            if (rebuild == true)
            {
                gridTable.Clear();
            }

            for (uint i = 0; i < numPts; i++)
            {
                StringBuilder pointName = new StringBuilder();
                ProjectionLocalizationDimension usedDim;
                double residNorth, residEast, residVert;
                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointName(i, pointName);

                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointResiduals(i, out residNorth, out residEast, out residVert, out usedDim);
                double residHoriz = NLConstants.MissingValue;
                // The horizontal residual is the planar length of the north and east residuals;
                // for example, 0.03 and 0.04 give 0.05. If either is missing, it stays
                // MissingValue.
                if (residNorth != NLConstants.MissingValue && residEast != NLConstants.MissingValue)
                {
                    residHoriz = System.Math.Sqrt(residNorth * residNorth + residEast * residEast);
                }

                bool isHweak = false;
                bool isVweak = false;
                // Once one point is found out of tolerance, later points are not checked. Only the
                // directions a point is used in count: Horizontal is judged on its horizontal
                // flag, Vertical on its vertical flag, and Horizontal3dot on either. A missing
                // horizontal residual makes CheckTolerance return true with both flags false, so
                // that point does not trip the flag.
                if (anyPointOutOfTol == false)
                {
                    if (CheckTolerance(residHoriz, residVert, ref isHweak, ref isVweak))
                    {
                        if (usedDim == ProjectionLocalizationDimension.Horizontal)
                        {
                            anyPointOutOfTol = isHweak;
                        }
                        else if (usedDim == ProjectionLocalizationDimension.Vertical)
                        {
                            anyPointOutOfTol = isVweak;
                        }
                        else if (usedDim == ProjectionLocalizationDimension.Horizontal3dot)
                        {
                            anyPointOutOfTol = isHweak ? true : isVweak;
                        }
                    }
                }

                Brimeto.Notelib.NLSmartString residHString, residVString;
                residHString = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalDistance).ToString(residHoriz, false, false);
                residVString = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(residVert, false, false);

                int rowIndx_i = (int)i;

                // IsVisible and IsDefault decide whether the horizontal and vertical checkboxes
                // are shown at all, while IsEnabled and IsRequired decide whether they are
                // checked. The use checkbox is checked when either direction is used.
                bool hasHoriz = this.displayOptions[rowIndx_i].IsVisible;
                bool hasVert = this.displayOptions[rowIndx_i].IsDefault;
                bool useHoriz = this.displayOptions[rowIndx_i].IsEnabled;
                bool useVert = this.displayOptions[rowIndx_i].IsRequired;

                if (useHoriz)
                {
                    usedHorzPts++;
                }
                if (useVert)
                {
                    usedVertPts++;
                }
                bool usePoint = useHoriz ? true : useVert;

                CheckBoxState useState = usePoint ? CheckBoxState.CheckBoxChecked : CheckBoxState.CheckBoxUnchecked;
                CheckBoxState horizState = useHoriz ? CheckBoxState.CheckBoxChecked : CheckBoxState.CheckBoxUnchecked;
                CheckBoxState vertState = useVert ? CheckBoxState.CheckBoxChecked : CheckBoxState.CheckBoxUnchecked;

                // There are three cases. A finalized rebuild adds rows with every checkbox hidden.
                // A refresh overwrites the row at the same index when it exists. Anything else
                // appends a row, hiding the checkbox of a direction the point does not have.
                if (rebuild == true && Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.CalibrationFinalized.BoolValue == true)
                {
                    gridTable.Rows.Add(pointName.ToString(), CheckBoxState.CheckBoxHide, residHString, CheckBoxState.CheckBoxHide, residVString, CheckBoxState.CheckBoxHide);
                }
                else if (rebuild == false && rowIndx_i < gridTable.Rows.Count)
                {
                    gridTable.Rows[rowIndx_i][0] = pointName.ToString();  // Point Name
                    gridTable.Rows[rowIndx_i][1] = useState;
                    gridTable.Rows[rowIndx_i][2] = residHString;     // Residual
                    gridTable.Rows[rowIndx_i][3] = hasHoriz ? horizState : CheckBoxState.CheckBoxHide;  // Cell H
                    gridTable.Rows[rowIndx_i][4] = residVString;  // Residual
                    gridTable.Rows[rowIndx_i][5] = hasVert ? vertState : CheckBoxState.CheckBoxHide;  // Cell V
                }
                else
                {
                    if (hasHoriz == false)
                    {
                        gridTable.Rows.Add(pointName.ToString(), useState, residHString, CheckBoxState.CheckBoxHide, residVString, vertState);
                    }
                    else if (hasVert == false)
                    {
                        gridTable.Rows.Add(pointName.ToString(), useState, residHString, horizState, residVString, CheckBoxState.CheckBoxHide);
                    }
                    else
                    {
                        gridTable.Rows.Add(pointName.ToString(), useState, residHString, horizState, residVString, vertState);
                    }
                }
            }

            double east, north, elev, slopeNorth, slopeEast, scaleFactor, horizResidNorth, horizResidEast, vertResult;
            // Both calls share output variables, and the vertical call overwrites east, north,
            // elev and both slopes. The slopes used below therefore come from the vertical
            // results, while scaleFactor and the horizontal residuals come from the horizontal
            // call.
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetResultsHorizontal(out east, out north, out elev, out slopeNorth, out slopeEast, out scaleFactor, out horizResidNorth, out horizResidEast);
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetResultsVertical(out east, out north, out elev, out slopeNorth, out slopeEast, out vertResult);

            double horizResult = NLConstants.MissingValue;
            if (horizResidNorth != NLConstants.MissingValue && horizResidEast != NLConstants.MissingValue)
            {
                horizResult = System.Math.Sqrt(horizResidNorth * horizResidNorth + horizResidEast * horizResidEast);
            }

            bool isHweakResid = false;
            bool isVweakResid = false;
            Brimeto.Notelib.NLSmartString resultString;
            // The overall residuals decide isOutOfTolerance. When they pass but some point failed,
            // only the message changes, to the point-out-of-tolerance text, and isOutOfTolerance
            // stays false.
            if (CheckTolerance(horizResult, vertResult, ref isHweakResid, ref isVweakResid))
            {
                resultString = SCS900Strings.Value_CalibrationOutOfTol;
                this.isOutOfTolerance = true;
            }
            else
            {
                resultString = SCS900Strings.Value_CalibrationInTolerance;
                this.isOutOfTolerance = false;
                if (anyPointOutOfTol)
                {
                    resultString = SCS900Strings.Value_CalibrationPtOutOfTolerance;
                }
            }

            // IsWithinTolerance returns true when a residual exceeds the fixed 0.15 default; see
            // that method for the missing-value cases.
            this.isTooFarOutOfTolerance = IsWithinTolerance(horizResult, vertResult);

            bool hasEnoughPoints = true;
            // Too few points replace any tolerance message and hide the bitmap below, but
            // isOutOfTolerance keeps the value just computed.
            if (horizontalCount < minHorizontalPoints || verticalCount < minVerticalPoints)
            {
                resultString = SCS900Strings.Msg_ThreeMeasurementsNeed;
                hasEnoughPoints = false;
            }

            Brimeto.Notelib.NLSmartString residualsString = SCS900Strings.Value_CalibResResultsFormat(
                Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalDistance).ToString(horizResult, false, true),
                Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(vertResult, false, true));

            resultsText.IsMultiLine = true;

            // The panel layout changes only on the transition between states; while the bitmap is
            // already shown, only the text and image are updated.
            if (hasEnoughPoints)
            {
                resultsText.StaticText = (NLSmartString)NLSmartString.FromFixedText(
                    XorStringDecoder.Decode("", 61769),
                    resultString, residualsString);
                this.toleranceBitmap.SetBitmap(!this.isOutOfTolerance ? SCS900Bitmaps.In_Tolerance : SCS900Bitmaps.Out_Of_Tolerance, true, XorStringDecoder.Decode("", 62241));

                if (this.isBitmapShown == false)
                {
                    this.resultsPanel.RemoveAllControls();
                    this.isBitmapShown = true;
                    this.resultsText.AutoWidth = 85;
                    this.resultsPanel.AddLeftControl(this.toleranceBitmap);
                    this.resultsPanel.AddLeftControl(this.resultsText);
                }
            }
            else
            {
                resultsText.StaticText = resultString;
                this.resultsPanel.RemoveAllControls();
                this.isBitmapShown = false;
                this.resultsText.AutoWidth = 100;
                this.resultsPanel.AddLeftControl(this.resultsText);
            }
            resultsPanel.RefreshDisplay();

            Brimeto.Notelib.NLSmartString pointsCountMessage = SCS900Strings.Msg_NumOfPointsCalibratedFormat
                    ((NLSmartString)NLSmartString.From(usedHorzPts),
                     (NLSmartString)NLSmartString.From(usedVertPts));
            Brimeto.Notelib.NLSmartString tiltPlaneMessage = GetTiltPlaneMessage(numPts);
            Brimeto.Notelib.NLSmartString scaleFactorMessage = SCS900Strings.Msg_HScaleFactorFormat(
                           (NLSmartString)NLSmartString.From(scaleFactor, "ppm"));
            Brimeto.Notelib.NLSmartString slopeMessage = NLSmartString.Empty;
            Brimeto.Notelib.NLSmartString badPointMessage = NLSmartString.Empty;
            // Slopes appear in the report only when a non-zero tilt-plane point count is
            // configured.
            if (Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane.IntValue > 0)  // Use TiltPlane
            {
                slopeMessage = FormatSlopes(slopeNorth, slopeEast);
            }

            int worstIndex = 0;
            // A worst point is named only when at least four points are used in the failing
            // direction; the vertical search applies only when the vertical side alone fails. Each
            // search re-adjusts the engine twice per point through ComputeControlPointResiduals.
            // The named row is coloured red, and index -1 clears any marking.
            if (this.isOutOfTolerance)
            {
                if (isHweakResid == false && isVweakResid == true && usedVertPts >= 4)
                {
                    worstIndex = FindWorstVerticalIndex();
                    StringBuilder worstName = new StringBuilder();
                    Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointName((uint)worstIndex, worstName);
                    badPointMessage = SCS900Strings.Msg_BadVerticalPointFormat((NLSmartString)NLSmartString.FromFixedText(worstName.ToString()));
                    pointGrid.SetSelectedRowColor(worstIndex, Color.Red, Color.White, false);
                }
                else if (isHweakResid == true && usedHorzPts >= 4)
                {
                    worstIndex = FindWorstHorizontalIndex();
                    StringBuilder worstName = new StringBuilder();
                    Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointName((uint)worstIndex, worstName);
                    badPointMessage = SCS900Strings.Msg_BadCalibrationPtFormat((NLSmartString)NLSmartString.FromFixedText(worstName.ToString()));
                    pointGrid.SetSelectedRowColor(worstIndex, Color.Red, Color.White, false);
                }
                else
                {
                    pointGrid.SetSelectedRowColor(-1, Color.Black, Color.White, false);
                }
            }
            else
            {
                pointGrid.SetSelectedRowColor(-1, Color.Black, Color.White, false);
            }

            // resultMessage takes whichever message was chosen above, including the too-few-points
            // text.
            this.resultMessage = resultString;
            if (hasEnoughPoints)
            {
                this.reportText = NLSmartString.FromFixedText(XorStringDecoder.Decode("", 60200), badPointMessage, pointsCountMessage, residualsString, scaleFactorMessage, slopeMessage, tiltPlaneMessage);
            }
            else
            {
                // With too few points, the overall residuals line is left out of the report text.
                this.reportText = NLSmartString.FromFixedText(XorStringDecoder.Decode("", 61562), badPointMessage, pointsCountMessage, scaleFactorMessage, slopeMessage, tiltPlaneMessage);
            }

            // FinalizedData is rewritten on every refresh, with slope lines only when a tilt-plane
            // count is set; this is the text OnCreatePanel shows once the calibration is
            // finalized.
            WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(CalibrationArgs));
            Brimeto.Notelib.NLSmartString northSlopeText = NLSmartString.Empty;
            Brimeto.Notelib.NLSmartString eastSlopeText = NLSmartString.Empty;
            if (Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane.IntValue > 0)
            {
                northSlopeText = FormatNorthSlopeText(slopeNorth);
                eastSlopeText = FormatEastSlopeText(slopeEast);
                argsModifier.SetValue((Param)Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.FinalizedData, (NLSmartString)NLSmartString.FromFixedText(XorStringDecoder.Decode("", 58281), scaleFactorMessage, northSlopeText, eastSlopeText, tiltPlaneMessage));
            }
            else
            {
                argsModifier.SetValue((Param)Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.FinalizedData, (NLSmartString)NLSmartString.FromFixedText(XorStringDecoder.Decode("", 58071), scaleFactorMessage, tiltPlaneMessage));
            }

            // In the finalized case, the visible text is refreshed from the value just stored.
            if (Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.CalibrationFinalized.BoolValue == true)
            {
                if (Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.FinalizedData.StringValue != null)
                {
                    if (this.finalizedText != null)
                    {
                        Brimeto.Notelib.NLSmartString dataString = Brimeto.Notelib.NLSmartString.FromFixedText(Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.FinalizedData.StringValue);
                        this.finalizedText.StaticText = dataString;
                        this.finalizedText.RefreshDisplay();
                    }
                }
            }

            base.RefreshPanelDisplay();
        }

        /// <summary>
        /// Recomputes every point's use from the grid after any checkbox click. A click in the use
        /// column first copies the use cell's state to the row's shown horizontal and vertical
        /// boxes. Each row's horizontal and vertical boxes then set displayOptions, the engine
        /// dimension and the measurementTargets flags. Both counts are rebuilt from zero before a
        /// silent re-adjustment.
        /// </summary>
        private void OnGridCheckBoxClicked(object sender, DataGridCheckBoxEventArgs e)
        {
            horizontalCount = verticalCount = 0;

            uint numPts;
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out numPts);
            int i;
            for (i = 0; i < numPts; i++)
            {
                DataRow row = this.gridTable.Rows[i];
                if (e.ColNum == 0)  // Use field
                {
                    if (e.RowNum == i)
                    {
                        // Hidden boxes stay hidden; only the shown boxes follow the use checkbox.
                        if (row[1].GetType() == typeof(CheckBoxState))
                        {
                            if (((CheckBoxState)row[1]) == CheckBoxState.CheckBoxUnchecked)
                            {
                                if (((CheckBoxState)row[3]) != CheckBoxState.CheckBoxHide) { row[3] = CheckBoxState.CheckBoxUnchecked; }
                                if (((CheckBoxState)row[5]) != CheckBoxState.CheckBoxHide) { row[5] = CheckBoxState.CheckBoxUnchecked; }
                            }
                            else
                            {
                                if (((CheckBoxState)row[3]) != CheckBoxState.CheckBoxHide) { row[3] = CheckBoxState.CheckBoxChecked; }
                                if (((CheckBoxState)row[5]) != CheckBoxState.CheckBoxHide) { row[5] = CheckBoxState.CheckBoxChecked; }
                            }
                        }
                    }
                }

                // Horizontal
                if (row[3].GetType() != typeof(CheckBoxState))
                {
                    // A cell without a CheckBoxState counts as unused. A hidden box is a
                    // CheckBoxState other than Checked, so it also yields false.
                    displayOptions[i].IsEnabled = false;
                }
                else
                {
                    displayOptions[i].IsEnabled = ((CheckBoxState)row[3] == CheckBoxState.CheckBoxChecked) ? true : false;
                }
                // Vertical
                if (row[5].GetType() != typeof(CheckBoxState))
                {
                    displayOptions[i].IsRequired = false;
                }
                else
                {
                    displayOptions[i].IsRequired = ((CheckBoxState)row[5] == CheckBoxState.CheckBoxChecked) ? true : false;
                }

                ProjectionLocalizationDimension dim;
                // Same mapping as elsewhere: both directions give Horizontal3dot, and each
                // direction used adds one to its count.
                if (displayOptions[i].IsEnabled && displayOptions[i].IsRequired)
                {
                    dim = ProjectionLocalizationDimension.Horizontal3dot;
                    horizontalCount += 1;
                    verticalCount += 1;
                }
                else if (displayOptions[i].IsEnabled)
                {
                    dim = ProjectionLocalizationDimension.Horizontal;
                    horizontalCount += 1;
                }
                else if (displayOptions[i].IsRequired)
                {
                    dim = ProjectionLocalizationDimension.Vertical;
                    verticalCount += 1;
                }
                else
                {
                    dim = ProjectionLocalizationDimension.NotUsed;
                }

                // Engine index i, grid row i and list index i are taken to be the same point.
                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationSetControlPointDimension((uint)i, dim);
                this.measurementTargets[i].IsValid = this.displayOptions[i].IsEnabled;
                this.measurementTargets[i].IsLocked = this.displayOptions[i].IsRequired;
            }

            AdjustCalibration(false);
        }

        /// <summary>
        /// Returns the antenna height stored for the first target with exactly that name, or
        /// MissingValue when none matches.
        /// </summary>
        protected double GetAntennaHeight(string strPointName)
        {
            for (int i = 0; i < this.measurementTargets.Count; i++)
            {
                if (strPointName == this.measurementTargets[i].Name)
                {
                    return this.measurementTargets[i].MinimumRange;
                }
            }
            return NLConstants.MissingValue;
        }

        /// <summary>
        /// Rebuilds the whole calibration from the CalibrationPoints XML. The lists and counts are
        /// cleared, the engine is seeded from the first stored row if it is not calibrated yet,
        /// every row is re-added with its stored use flags, and the grid is rebuilt. Empty or
        /// missing XML leaves the lists empty and the engine untouched. The finally block restores
        /// the cursor on every exit, including the early returns.
        /// </summary>
        protected void LoadCalibrationFromSettings()
        {
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                this.horizontalCount = 0;
                this.verticalCount = 0;
                this.displayOptions.Clear();
                this.measurementTargets.Clear();

                string geoidName = Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.GeoidName.StringValue;
                string geoidFile = Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.GeoidFileName.StringValue;
                if (string.IsNullOrEmpty(geoidName))
                {
                    geoidFile = "";
                    minVerticalPoints = 3;
                }
                else
                {
                    minVerticalPoints = 1;
                }

                string calibPointsSTR = Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.CalibrationPoints.StringValue;

                Brimeto.SCS900.FeatureSet.CalibrationPointList dataset = new Brimeto.SCS900.FeatureSet.CalibrationPointList();
                if (String.IsNullOrEmpty(calibPointsSTR) == false)
                {
                    // DtdProcessing.Prohibit and a null XmlResolver make the reader reject DTDs
                    // and resolve no external resources.
                    StringReader stringReader = new StringReader(calibPointsSTR);
                    XmlReaderSettings readerSettings = new XmlReaderSettings();
                    readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                    readerSettings.XmlResolver = null;
                    dataset.ReadXml(XmlReader.Create(stringReader, readerSettings));
                }

                if (dataset._CalibrationPointList.Count > 0)
                {
                    if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated() == false)
                    {
                        Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();

                        // Only the first stored row seeds the engine, passing its latitude,
                        // longitude and height with its northing and easting.
                        Brimeto.SCS900.FeatureSet.CalibrationPointList.CalibrationPointListRow datasetRow = dataset._CalibrationPointList.First<Brimeto.SCS900.FeatureSet.CalibrationPointList.CalibrationPointListRow>();
                        bool AzimuthAbsolute = (Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.AzimuthFormat.IntValue != 0) ? true : false;
                        bool ForceRedoCamera = false;
                        bool ForceRedoLlh = false;

                        if (Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.GridCoord.IntValue == 2)
                        {
                            ForceRedoCamera = true;
                            ForceRedoLlh = true;
                        }

                        if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationInitialization(
                                        datasetRow.Latitude,
                                        datasetRow.Longitude,
                                        datasetRow.Height,
                                        datasetRow.Northing,
                                        datasetRow.Easting,
                                        AzimuthAbsolute,
                                        ForceRedoCamera,
                                        ForceRedoLlh,
                                        Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue,
                                        0,
                                        geoidName,
                                        geoidFile) == false)
                        {
                            return;
                        }
                    }

                    // The control list is cleared even when the engine was already calibrated, so
                    // only the stored points remain in it.
                    Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationClearControlPointList();

                    foreach (Brimeto.SCS900.FeatureSet.CalibrationPointList.CalibrationPointListRow row in dataset._CalibrationPointList)
                    {
                        string pointName = row.Point_Name;
                        double northing = row.Northing;
                        double easting = row.Easting;
                        double elevation = row.Elevation;
                        double latitude = row.Latitude;
                        double longitude = row.Longitude;
                        double height = row.Height;
                        bool useHoriz = row.UseHoriz;
                        bool useVert = row.UseVert;
                        double antennaHeight = row.AntennaHeight;
                        ProjectionLocalizationDimension dim;

                        // Same dimension mapping as elsewhere, driven here by the stored UseHoriz
                        // and UseVert flags.
                        if (useHoriz && useVert)
                        {
                            dim = ProjectionLocalizationDimension.Horizontal3dot;
                            horizontalCount += 1;
                            verticalCount += 1;
                        }
                        else if (useVert)
                        {
                            dim = ProjectionLocalizationDimension.Vertical;
                            verticalCount += 1;
                        }
                        else if (useHoriz)
                        {
                            dim = ProjectionLocalizationDimension.Horizontal;
                            horizontalCount += 1;
                        }
                        else
                        {
                            dim = ProjectionLocalizationDimension.NotUsed;
                        }

                        Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationAddPointToControlPointList(pointName, northing, easting, elevation, latitude, longitude, height, dim);
                        // The stored grid values are classified as 1d (vertical only), 3d (both)
                        // or anything else (horizontal only), and the result is passed to
                        // DisplayOptions together with the use flags.
                        Brimeto.Notelib.NLLocation pointLocation = new Brimeto.Notelib.NLLocation(easting, northing, elevation);
                        bool is2d;
                        bool is1d;
                        if (pointLocation.Is1d())
                        {
                            is2d = false;
                            is1d = true;
                        }
                        else if (pointLocation.Is3d())
                        {
                            is2d = true;
                            is1d = true;
                        }
                        else
                        {
                            is2d = true;
                            is1d = false;
                        }

                        displayOptions.Add(new DisplayOptions(pointName, useHoriz, is2d, useVert, is1d));
                        measurementTargets.Add(new MeasurementTarget(pointName, latitude, longitude, height, northing, easting, elevation, useHoriz, useVert, antennaHeight));
                        // Once any point is loaded, the first-point rules in AddPointFromGps no
                        // longer apply.
                        isFirstPoint = false;
                    }

                    // The adjustment runs when either count reaches its minimum, for example three
                    // horizontal points and no vertical ones. On failure the method returns before
                    // the grid is built and before isLocalizationStarted is set.
                    if ((horizontalCount >= minHorizontalPoints) || (verticalCount >= minVerticalPoints))
                    {
                        Brimeto.SCS900.Framework.Data.TdsProjectionError projectionError;
                        if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationAdjustHorizontalAndVertical(out projectionError) != true)
                        {
                            return;
                        }
                        Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationApplyAdjustmentToCoordinateSystem(Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue, "CC2K", 0);
                    }

                    uint numberOfPtsForThisCalibration;
                    Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out numberOfPtsForThisCalibration);
                    // rebuild true clears the table and recreates every row; for a finalized
                    // calibration all checkboxes are hidden.
                    RefreshResults(numberOfPtsForThisCalibration, true);
                    this.pointGrid.RedrawGrids();
                    isLocalizationStarted = true;
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Serializes the engine's current control list, not the local lists, into
        /// CalibrationPointList XML: each point's grid and GPS coordinates, use flags derived from
        /// its dimension (NotUsed gives both false) and the antenna height from measurementTargets.
        /// The XML is written without schema and stored both in the CalibrationPoints parameter and
        /// in site settings; LoadCalibrationFromSettings reads the parameter back.
        /// </summary>
        public void SaveCalibrationPoints()
        {
            Brimeto.SCS900.FeatureSet.CalibrationPointList dataset = new Brimeto.SCS900.FeatureSet.CalibrationPointList();

            uint numPts;
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out numPts);

            for (uint i = 0; i < numPts; i++)
            {
                System.Text.StringBuilder ptName = new System.Text.StringBuilder();

                double northing;
                double easting;
                double elevation;
                double latitude;
                double longitude;
                double height;
                bool useHoriz;
                bool useVert;
                ProjectionLocalizationDimension dim;

                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointName(i, ptName);
                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPoint(i, out northing, out easting, out elevation, out latitude, out longitude, out height, out dim);

                useHoriz = false;
                useVert = false;
                if (dim == ProjectionLocalizationDimension.Horizontal3dot)
                {
                    useHoriz = true;
                    useVert = true;
                }
                else if (dim == ProjectionLocalizationDimension.Horizontal)
                {
                    useHoriz = true;
                }
                else if (dim == ProjectionLocalizationDimension.Vertical)
                {
                    useVert = true;
                }

                dataset._CalibrationPointList.AddCalibrationPointListRow
                    (ptName.ToString(), northing, easting, elevation, latitude, longitude, height, useHoriz, useVert, GetAntennaHeight(ptName.ToString()));
            }

            StringWriter calibStringWriter = new StringWriter();

            dataset.WriteXml(calibStringWriter, System.Data.XmlWriteMode.IgnoreSchema);

            string calibrationPointsXml = calibStringWriter.ToString();

            base.SetParamValue((Param)Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.CalibrationPoints, (NLSmartString)Brimeto.Notelib.NLSmartString.FromFixedText(calibrationPointsXml));

            ((Brimeto.Notelib.NLSettings)Brimeto.SCS900.Framework.Settings.SiteSettings.Instance).WriteSetting(XorStringDecoder.Decode("", 62821), XorStringDecoder.Decode("", 62540), calibrationPointsXml);
        }

        /// <summary>
        /// Empties both stores that SaveCalibrationPoints writes, so the next load finds no points.
        /// </summary>
        public void ClearStoredCalibrationPoints()
        {
            base.SetParamValue((Param)Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.CalibrationPoints, (NLSmartString)Brimeto.Notelib.NLSmartString.Empty);

            ((Brimeto.Notelib.NLSettings)Brimeto.SCS900.Framework.Settings.SiteSettings.Instance).WriteSetting(XorStringDecoder.Decode("", 62821), XorStringDecoder.Decode("", 62540), "");
        }

        /// <summary>
        /// Returns true when the residual pair is out of tolerance and reports the failing side
        /// through the ref flags, using the configured CalibrationToleranceH and
        /// CalibrationToleranceV. A missing horizontal residual returns true with both flags false.
        /// A missing vertical residual is accepted only when a geoid name is set and verticalCount
        /// has reached minVerticalPoints; otherwise the vertical flag is set. With both present,
        /// for example tolerances 0.02 and 0.03 with residuals 0.025 and 0.01, the result is true
        /// with only the horizontal flag set.
        /// </summary>
        protected bool CheckTolerance(double residH, double residV, ref bool isHweakResid, ref bool isVweakResid)
        {
            string strGeoidName;
            isHweakResid = false;
            isVweakResid = false;
            if (residH == NLConstants.MissingValue)
            {
                return true;
            }

            if (residV == NLConstants.MissingValue)
            {
                strGeoidName = Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.GeoidName.StringValue;
                if (!string.IsNullOrEmpty(strGeoidName))
                {
                    if (verticalCount < minVerticalPoints)
                    {
                        isVweakResid = true;
                    }
                    else
                    {
                        isVweakResid = false;
                    }
                }
                else
                {
                    isVweakResid = true;
                }

                if (Math.Abs(residH) > Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH.DoubleValue)
                {
                    isHweakResid = true;
                }

                if (isHweakResid)
                {
                    return true;
                }
                return isVweakResid;
            }

            if ((Math.Abs(residH) <= Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH.DoubleValue) &&
                (Math.Abs(residV) <= Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.DoubleValue))
            {
                return false;
            }

            if (Math.Abs(residH) > Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH.DoubleValue)
            {
                isHweakResid = true;
            }

            if (Math.Abs(residV) > Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.DoubleValue)
            {
                isVweakResid = true;
            }

            return true;
        }

        /// <summary>
        /// Returns true when both residuals exist and either exceeds the fixed default of 0.15; a
        /// missing residual returns false. For example, 0.10 and 0.20 give true, while 0.10 and
        /// 0.12 give false.
        /// </summary>
        protected bool IsWithinTolerance(double horzResid, double vertResid)
        {
            if (horzResid == NLConstants.MissingValue)
            {
                return false;
            }

            if (vertResid == NLConstants.MissingValue)
            {
                return false;
            }

            if (Math.Abs(horzResid) > GetDefaultTolerance())
            {
                return true;
            }

            if (Math.Abs(vertResid) <= GetDefaultTolerance())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the overall result with one point left out. The point is set to NotUsed, the
        /// network is adjusted and applied, and the overall horizontal residual (the planar length
        /// of north and east) and the vertical residual are read. The point's dimension is then set
        /// again from displayOptions and the adjustment is reapplied. Both outputs start as
        /// MissingValue.
        /// </summary>
        protected void ComputeControlPointResiduals(uint puwPointnum, out double pdValue, out double pdValue2)
        {
            pdValue = pdValue2 = NLConstants.MissingValue;
            Brimeto.SCS900.Framework.Data.TdsProjectionError projectionError;

            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationSetControlPointDimension(puwPointnum, ProjectionLocalizationDimension.NotUsed);
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationAdjustHorizontalAndVertical(out projectionError);
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationApplyAdjustmentToCoordinateSystem(Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue, "CC2K", 0);

            double eastX;
            double northY;
            double dValue3;
            double slopeNorth;
            double slopeEast;
            double scaleFct1;
            double residNorth;
            double residEast;
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetResultsHorizontal(out eastX, out northY, out dValue3, out slopeNorth, out slopeEast, out scaleFct1, out residNorth, out residEast);
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetResultsVertical(out eastX, out northY, out dValue3, out slopeNorth, out slopeEast, out pdValue2);
            if (residNorth != NLConstants.MissingValue && residEast != NLConstants.MissingValue)
            {
                pdValue = System.Math.Sqrt(residNorth * residNorth + residEast * residEast);
            }

            ProjectionLocalizationDimension usedDim = ProjectionLocalizationDimension.NotUsed;
            int index = (int)puwPointnum;
            if (this.displayOptions[index].IsEnabled && this.displayOptions[index].IsRequired)
            {
                usedDim = ProjectionLocalizationDimension.Horizontal3dot;
            }
            else if (this.displayOptions[index].IsEnabled)
            {
                usedDim = ProjectionLocalizationDimension.Horizontal;
            }
            else if (this.displayOptions[index].IsRequired)
            {
                usedDim = ProjectionLocalizationDimension.Vertical;
            }

            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationSetControlPointDimension(puwPointnum, usedDim);
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationAdjustHorizontalAndVertical(out projectionError);
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationApplyAdjustmentToCoordinateSystem(Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue, "CC2K", 0);
        }

        /// <summary>
        /// Reports as worst the point whose removal leaves the smallest overall horizontal
        /// residual. The first point is always taken as a starting candidate, because bestResid
        /// starts as MissingValue.
        /// </summary>
        protected int FindWorstHorizontalIndex()
        {
            uint worstIndex = 0;
            double bestResid = NLConstants.MissingValue;
            uint numPts;
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out numPts);

            for (uint indx = 0; indx < numPts; indx++)
            {
                double horzResid;
                double vertResid;
                ComputeControlPointResiduals(indx, out horzResid, out vertResid);

                if (horzResid < bestResid || bestResid == NLConstants.MissingValue)
                {
                    worstIndex = indx;
                    bestResid = horzResid;
                }
            }

            return (int)worstIndex;
        }

        /// <summary>
        /// Same search as FindWorstHorizontalIndex, but on the overall vertical residual.
        /// </summary>
        protected int FindWorstVerticalIndex()
        {
            uint worstIndex = 0;
            double bestResid = NLConstants.MissingValue;
            uint numPts;
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out numPts);

            for (uint indx = 0; indx < numPts; indx++)
            {
                double horzResid;
                double vertResid;
                ComputeControlPointResiduals(indx, out horzResid, out vertResid);

                if (vertResid < bestResid || bestResid == NLConstants.MissingValue)
                {
                    worstIndex = indx;
                    bestResid = vertResid;
                }
            }

            return (int)worstIndex;
        }

        /// <summary>
        /// A tilt-plane count of 0 gives the never-computed message, and a point count at or above
        /// the setting gives an empty string. Otherwise the message names the setting; for example,
        /// a setting of 4 with 3 points returns the compute-inclined-plane text with 4.
        /// </summary>
        protected Brimeto.Notelib.NLSmartString GetTiltPlaneMessage(uint puCount)
        {
            if (Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane.IntValue == 0)
            {
                return Brimeto.SCS900.Resources.SCS900Strings.Msg_NeverComputeInclinedPlane;
            }

            if ((long)puCount >= Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane.IntValue)
            {
                return NLSmartString.Empty;
            }

            return SCS900Strings.Msg_ComputeInclinedPlaneFormat(((Param)Brimeto.SCS900.Framework.WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane).Value);
        }

        /// <summary>
        /// Accepts the calibration. A finalized one returns true at once. Otherwise the point
        /// counts and tolerance are enforced, and each refusal returns false before anything is
        /// written. On success the adjustment is applied, the calibration and point files are
        /// written, the points are stored, results are logged and the calibration is locked.
        /// </summary>
        protected override bool OnAction()
        {
            bool calibrationFinalized = Brimeto.SCS900.Framework.WorkflowArgs.CalibrationArgs.CalibrationFinalized.BoolValue;
            if (calibrationFinalized)
            {
                return true;
            }

            // Acceptance below the minimum is still possible when at least one horizontal and one
            // vertical point exist. For example, two of each against minimums of three prompts the
            // user, while no vertical point at all is an error.
            bool isSufficientPointsToAccept = (horizontalCount > 0) ? (verticalCount != 0) : false;
            bool acceptedWithFewPoints = false;

            if (horizontalCount < minHorizontalPoints || verticalCount < minVerticalPoints)
            {
                if (isSufficientPointsToAccept)
                {
                    // Yes returns false here; any other answer proceeds and skips the tolerance
                    // checks below.
                    if (base.ShowMessageBox(SCS900Strings.Err_AcceptCalibration, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                    {
                        return false;
                    }
                    acceptedWithFewPoints = true;
                }
                else
                {
                    // minVerticalPoints is 1 exactly when a geoid name was set, so the geoid
                    // variant of the error is chosen.
                    if (minVerticalPoints == 1)
                    {
                        base.ShowErrorMessage(SCS900Strings.Err_CalibWithGeoidNeeds3Pts);
                    }
                    else
                    {
                        base.ShowErrorMessage(SCS900Strings.Err_CalibNeedsAtLeast3Pts);
                    }
                    return false;
                }
            }

            if (!acceptedWithFewPoints)
            {
                // A calibration that is out of tolerance and beyond the 0.15 default is refused.
                // One that is out of tolerance but within the default asks the user, and Yes
                // returns false.
                if (this.isOutOfTolerance && this.isTooFarOutOfTolerance)
                {
                    base.ShowErrorMessage(SCS900Strings.Err_CalibrationTooFarOutOfTol);
                    return false;
                }

                if (this.isOutOfTolerance && !this.isTooFarOutOfTolerance)
                {
                    if (base.ShowMessageBox(SCS900Strings.Err_CalibrationOutOfTol_QueryAccept, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                    {
                        return false;
                    }
                }
            }

            // The adjustment is applied to the selected site again before the files are written.
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationApplyAdjustmentToCoordinateSystem(Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue, "CC2K", 0);

            // Both files are named after the selected site, with .dc and .xml extensions, in the
            // site settings folder.
            string dcFileName = ((Param)Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite).Value.ToString() + ".dc";
            string pointsFileName = ((Param)Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite).Value.ToString() + ".xml";
            string dcFilePath = System.IO.Path.Combine(((Brimeto.Notelib.NLSettings)Brimeto.SCS900.Framework.Settings.SiteSettings.Instance).FilePath, dcFileName);
            string pointsFilePath = System.IO.Path.Combine(((Brimeto.Notelib.NLSettings)Brimeto.SCS900.Framework.Settings.SiteSettings.Instance).FilePath, pointsFileName);

            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().WriteCalibrationToDC(dcFilePath);
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().WriteCalibrationPointsToDC(pointsFilePath);
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LogDcFileInfo();

            base.ShowInfoMessage(SCS900Strings.Info_CalibrationComplete);

            // The point XML is stored and the log section written before CalibrationLocked is set.
            SaveCalibrationPoints();                  // Save calibration points
            LogCalibrationResults();

            base.SetBoolParamValue(CalibrationArgs.CalibrationLocked, true);

            return true;
        }

        /// <summary>
        /// Writes a task log section. For each point it logs the name, horizontal and vertical
        /// residuals, GPS and grid positions, antenna height and use flags. It then logs the
        /// overall precisions, scale factor, slopes, stored file name and GPS solution type. The
        /// precision type stays 0 unless the last raw position is GPS data.
        /// </summary>
        protected void LogCalibrationResults()
        {
            jobPrecisionType precisionType = 0;

            Brimeto.SCS900.Framework.Position.IDeviceData gpsPosExact;
            GPSInterface.TheReceivers.GetLastRawPosition(out gpsPosExact);
            if (gpsPosExact != null)
            {
                if (gpsPosExact.GetDataType() == DeviceDataType.GPS)
                {
                    GpsDeviceData gpsData = (GpsDeviceData)gpsPosExact;
                    precisionType = GPSInterface.TheReceivers.GetPrecisionType(gpsData.GPSData.SolutionType);
                }
            }

            Brimeto.SCS900.Framework.Data.IGCTaskSection igcTaskSection = Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_SiteCalibration, LoggerFlags.LogTitle | LoggerFlags.LogTime);

            uint puwCount3;
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetNumberOfControlPointsInList(out puwCount3);

            for (uint ptIndex = 0; ptIndex < puwCount3; ptIndex++)
            {
                double northing;
                double easting;
                double elevCT;
                double lat;
                double lon;
                double gpsHeight;
                double residNorth;
                double residEast;
                double residVert;

                System.Text.StringBuilder ptdName = new System.Text.StringBuilder();
                ProjectionLocalizationDimension pointUseCase;

                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointName(ptIndex, ptdName);
                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPoint(ptIndex, out northing, out easting, out elevCT, out lat, out lon, out gpsHeight, out pointUseCase);
                // The residual call overwrites pointUseCase, so the use flags logged below come
                // from it rather than from LocalizationGetControlPoint.
                Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetControlPointResiduals(ptIndex, out residNorth, out residEast, out residVert, out pointUseCase);
                double residHoriz = NLConstants.MissingValue;
                if (residNorth != NLConstants.MissingValue && residEast != NLConstants.MissingValue)
                {
                    residHoriz = System.Math.Sqrt(residNorth * residNorth + residEast * residEast);
                }

                Brimeto.Notelib.NLSmartString residHString = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalDistance).ToString(residHoriz, false, true);
                Brimeto.Notelib.NLSmartString residVString = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(residVert, false, true);

                igcTaskSection.AddText(SCS900Strings.Lbl_PointName, (Brimeto.Notelib.NLSmartString)Brimeto.Notelib.NLSmartString.FromFixedText(ptdName.ToString()));

                Brimeto.Notelib.NLGeodeticLocation geodeticLocation = new Brimeto.Notelib.NLGeodeticLocation();
                geodeticLocation.m_dLatitude = lat;
                geodeticLocation.m_dLongitude = lon;
                geodeticLocation.m_dHeight = gpsHeight;
                // Gives MissingValue when the name is not among measurementTargets.
                double antennaHeight = GetAntennaHeight(ptdName.ToString());

                igcTaskSection.AddText(SCS900Strings.Log_CtrlPtRmsH, residHString);
                igcTaskSection.AddText(SCS900Strings.Log_CtrlPtRmsV, residVString);
                igcTaskSection.AddLLH(geodeticLocation);
                igcTaskSection.AddNEZ(new Brimeto.Notelib.NLLocation(easting, northing, elevCT));
                igcTaskSection.AddText(SCS900Strings.Lbl_AntennaHeight, Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(antennaHeight, false, true));

                if (pointUseCase == ProjectionLocalizationDimension.Horizontal3dot || pointUseCase == ProjectionLocalizationDimension.Horizontal)
                {
                    igcTaskSection.AddText(SCS900Strings.Log_UseH, SCS900Strings.Btn_Yes);
                }
                else
                {
                    igcTaskSection.AddText(SCS900Strings.Log_UseH, SCS900Strings.Btn_No);
                }
                if (pointUseCase == ProjectionLocalizationDimension.Horizontal3dot || pointUseCase == ProjectionLocalizationDimension.Vertical)
                {
                    igcTaskSection.AddText(SCS900Strings.Log_UseV, SCS900Strings.Btn_Yes);
                }
                else
                {
                    igcTaskSection.AddText(SCS900Strings.Log_UseV, SCS900Strings.Btn_No);
                }
            }

            double EastXPost;
            double NorthYPost;
            double VerticalResults;
            double slopeNorth;
            double slopeEast;
            double scaleFactor;
            double HorizResidNorth;
            double HorizResidEast;
            double VertResultsPost;
            // As in RefreshResults, the vertical call overwrites the shared slope variables, so
            // the logged slopes are those from the vertical results.
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetResultsHorizontal(out EastXPost, out NorthYPost, out VerticalResults, out slopeNorth, out slopeEast, out scaleFactor, out HorizResidNorth, out HorizResidEast);
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationGetResultsVertical(out EastXPost, out NorthYPost, out VerticalResults, out slopeNorth, out slopeEast, out VertResultsPost);

            double HorizResultsPost = NLConstants.MissingValue;
            if (HorizResidNorth != NLConstants.MissingValue && HorizResidEast != NLConstants.MissingValue)
            {
                HorizResultsPost = System.Math.Sqrt(HorizResidNorth * HorizResidNorth + HorizResidEast * HorizResidEast);
            }
            igcTaskSection.AddText(SCS900Strings.Log_PrecisionHorz, Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalDistance).ToString(HorizResultsPost, false, true));
            igcTaskSection.AddText(SCS900Strings.Log_PrecisionVert, Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(VertResultsPost, false, true));

            igcTaskSection.AddText(SCS900Strings.Log_H_ScaleFactor, (Brimeto.Notelib.NLSmartString)Brimeto.Notelib.NLSmartString.From(scaleFactor, "ppm"));
            igcTaskSection.AddText(SCS900Strings.Log_SlopeNorth, FormatNorthSlope(slopeNorth));
            igcTaskSection.AddText(SCS900Strings.Log_SlopeEast, FormatEastSlope(slopeEast));
            igcTaskSection.AddText(SCS900Strings.Log_StoredFileName, (Brimeto.Notelib.NLSmartString)Brimeto.Notelib.NLSmartString.FromFixedText(((Param)Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite).Value + ".dc"));

            // The string from XorStringDecoder is prepended only when INSenabled reports something
            // other than InsNotPresentOrNotEnabled.
            string strGPSDeviceNameUsed = (Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.INSenabled() != GPSInterface.INSstate.InsNotPresentOrNotEnabled ? XorStringDecoder.Decode("", 57893) : "") + Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.GetPrecisionTypeName(precisionType);
            igcTaskSection.AddText(SCS900Strings.Log_GpsTypeUsed, (Brimeto.Notelib.NLSmartString)Brimeto.Notelib.NLSmartString.FromFixedText(strGPSDeviceNameUsed));

            igcTaskSection.Save();
        }

        /// <summary>
        /// Clears the engine's control list when the panel closes, so points must be added or
        /// reloaded again the next time the panel opens.
        /// </summary>
        protected override void OnDestroyPanel()
        {
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationClearControlPointList();
        }

        /// <summary>
        /// Each button handler forwards to the matching operation with no extra logic.
        /// </summary>
        private void OnAddPointClicked(object sender, EventArgs e)
        {
            AddPointFromGps();
        }

        private void OnSettingsClicked(object sender, EventArgs e)
        {
            RunCalibrationWorkflow();
        }

        private void OnMoveBaseClicked(object sender, EventArgs e)
        {
            MoveGpsBase();
        }

        private void OnReportClicked(object sender, EventArgs e)
        {
            OpenReport();
        }
    }
}
