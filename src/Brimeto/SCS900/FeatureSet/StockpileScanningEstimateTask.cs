/*
 * Presents a summary panel for a rectangular stockpile scan and then starts the scan when the
 * action button is pressed. OnCreatePanel reads the rectangle extents and grid sizes from the
 * StockpileScanDataManager singleton and shows the width, the height, the point counts and an
 * estimated duration. OnAction logs the setup and stores the scan intervals in the same singleton.
 * It then builds the grid table, configures the instrument's measure mode, DR limits and target
 * height, and runs a scanning measure workflow. After that workflow it puts back the DR limits
 * from the setup arguments. m_Workflow must be assigned before either OnCreatePanel or OnAction
 * runs, because both dereference it.
 */
using System;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet.Features;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.DataModel.Scanning;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Position;
using Converter = Brimeto.SCS900.Framework.Converter;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class StockpileScanningEstimateTask : WorkflowPanelTask
    {
        /// <summary>
        /// Owning workflow, assigned from outside; it supplies the action button text and the
        /// optional measure-mode item used just before the scan starts.
        /// </summary>
        public StockpileScanWorkflow m_Workflow = null;

        /// <summary>
        /// Created in OnCreatePanel and filled with the two report groups before it is added to the
        /// panel.
        /// </summary>
        protected IGCReportControl reportCtrl = null;

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_Scanning_Area_Estimate; }
        }

        /// <summary>
        /// The task hides every status bar item.
        /// </summary>
        public override StatusItemVisible GetStatusItemVisibility()
        {
           return StatusItemVisible.NONE;
        }

        public StockpileScanningEstimateTask(IWorkflowArgs args)
            : base(args)
        { }

        /// <summary>
        /// Returns seconds: the point count times the per-shot milliseconds, divided by 1000 and
        /// rounded up; a result of a minute or more is rounded up again to whole minutes. Example:
        /// 250 points at 300 ms gives 75 s, then ceil(75/60) = 2, so 120 s; 40 points at 1000 ms
        /// stays 40 s. Zero points gives 0.
        /// </summary>
        public static int GetEstimateScanTime(int dwEstTimeOnEachShot, long totalPointNumber)
        {
            int retVal;
            // The long-by-int product is computed as a long, then divided by 1000.0 as a double,
            // so the division is never truncated.
            double time = Math.Ceiling(totalPointNumber * dwEstTimeOnEachShot / 1000.0);
            if ((int)time >= 60)
            {
                retVal = (int)Math.Ceiling((double)time / 60) * 60;
            }
            else
            {
                retVal = (int)time;
            }
            return retVal;
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory) 
        {
            reportCtrl = UIFactory.CreateReportControl();
            
            ReportGroupItem rectDimensions = new ReportGroupItem(0, SCS900Strings.Lbl_RectangleDimensions, null);

            rectDimensions.AddItem
                (SCS900Strings.Lbl_Width, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE).ToString(StockpileScanDataManager.GetInstance().GetRectExtents().Width, false, true));
            rectDimensions.AddItem
                (SCS900Strings.Lbl_Area_Height, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HEIGHT).ToString(StockpileScanDataManager.GetInstance().GetRectExtents().Height, false, true));

            reportCtrl.AddReportItem(rectDimensions);

            // The total is the product of the horizontal and vertical grid counts, so a zero in
            // either axis gives zero points.
            long TotalPointNumber = StockpileScanDataManager.GetInstance().GetRectXSize() * StockpileScanDataManager.GetInstance().GetRectYSize();

            // The scan timeout is multiplied by 1000 to become the per-shot milliseconds, so the
            // estimate assumes each point takes the full timeout.
            int estimatedTime = GetEstimateScanTime( (int)WorkflowArgs.TsScanArgs.ScanTimeOut.IntValue * 1000, TotalPointNumber);

               ReportGroupItem scanningGrids = new ReportGroupItem(0, SCS900Strings.Lbl_Scanning_Points, null);

            scanningGrids.AddItem(SCS900Strings.Lbl_Horizontal_Points, NLSmartString.From(StockpileScanDataManager.GetInstance().GetRectXSize()));

            scanningGrids.AddItem(SCS900Strings.Lbl_Vertical_Points, NLSmartString.From(StockpileScanDataManager.GetInstance().GetRectYSize()));

            scanningGrids.AddItem(SCS900Strings.Lbl_Total_Number, NLSmartString.FromFixedText(TotalPointNumber.ToString()));

            // The estimate goes through the time formatter rather than raw text, so its display
            // follows the formatter's conventions.
            scanningGrids.AddItem(SCS900Strings.Lbl_Estimated_Time, Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TIME).ToString(estimatedTime));

            reportCtrl.AddReportItem(scanningGrids);

            panel.AddControl(reportCtrl);

            // Relabels the owning workflow's action button; pressing it leads to OnAction.
            m_Workflow.SetActionButtonText(SCS900Strings.Btn_Start);

            return true;
        }

        /// <summary>
        /// The panel has no editable inputs, so validation always succeeds with no message.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }


        /// <summary>
        /// Opens a new log group with the names of the four boundary points and the start point and
        /// scan parameters, then saves the section so the entries are committed.
        /// </summary>
        protected void LogStockpileScanSetup()
        {
            IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_Stockpile_Scan_Setup, LoggerFlags.NEW_GROUP);

            section.AddText(SCS900Strings.Log_Top_Point,  NLSmartString.FromFixedText( StockpileScanDataManager.GetInstance().GetBoundaryPoints().GetTopPoint().GetName()));
            section.AddText(SCS900Strings.Log_Left_Point,  NLSmartString.FromFixedText( StockpileScanDataManager.GetInstance().GetBoundaryPoints().GetLeftPoint().GetName()));
            section.AddText(SCS900Strings.Log_Bottom_Point,  NLSmartString.FromFixedText( StockpileScanDataManager.GetInstance().GetBoundaryPoints().GetBottomPoint().GetName()));
            section.AddText(SCS900Strings.Log_Right_Point, NLSmartString.FromFixedText( StockpileScanDataManager.GetInstance().GetBoundaryPoints().GetRightPoint().GetName()));

            //Log here
            section.AddText(SCS900Strings.Log_Starting_Point_Name, (NLSmartString)((Param)WorkflowArgs.TsScanArgs.StartPointName).Value);
            section.AddText(SCS900Strings.Log_Starting_Point_Code, (NLSmartString)((Param)WorkflowArgs.TsScanArgs.StartPointCode).Value);
            section.AddText(SCS900Strings.Log_Hori_Dist_Interval, (NLSmartString)WorkflowArgs.TsScanArgs.ScanHInterval.ValueWithUnit);
            section.AddText(SCS900Strings.Log_Vert_Dist_Interval, (NLSmartString)WorkflowArgs.TsScanArgs.ScanVInterval.ValueWithUnit);
            section.AddText(SCS900Strings.Log_Minimum_Distance, (NLSmartString)WorkflowArgs.TsScanArgs.ScanMinDistance.ValueWithUnit);
            section.AddText(SCS900Strings.Log_Maximum_Distance, (NLSmartString)WorkflowArgs.TsScanArgs.ScanMaxDistance.ValueWithUnit);
            section.AddText(SCS900Strings.Log_Timeout, (NLSmartString)((Param)WorkflowArgs.TsScanArgs.ScanTimeOut).Value);

            section.Save();
        }

        protected override bool OnAction()
        {
            // The setup is logged before any grid or instrument change is made.
            LogStockpileScanSetup();

            //Setting up the scanning parameters
            StockpileScanDataManager.GetInstance().SetDistanceIntervals(
                WorkflowArgs.TsScanArgs.ScanHInterval.DoubleValue,
                WorkflowArgs.TsScanArgs.ScanVInterval.DoubleValue );

            StockpileScanDataManager manager;
            manager = StockpileScanDataManager.GetInstance();

            // The table is built only after the intervals are stored above; the log lines below
            // read its total grid count and its X and Y sizes.
            manager.BuildMapGridTable();           
            LocationRect rect = manager.GetBoundaryPoints();
            MapGridTable table = manager.GetMapGridTable();

            // Boundary locations are passed in left, right, top, bottom order, and the
            // placeholders of the format string are filled in that order.
            Logger.Log(LoggingLevels.INFO, (string.Format(XorStringDecoder.Decode("", 58225),
                                rect.GetLeftPoint().GetLocation().ToString(), rect.GetRightPoint().GetLocation().ToString(),
                                rect.GetTopPoint().GetLocation().ToString(), rect.GetBottomPoint().GetLocation().ToString())));

            Logger.Log(LoggingLevels.INFO, (string.Format(SCS900Strings.Log_TS_Instrument_Location,
                                manager.GetTsInstrumentLoc ().ToString() )));            

            Logger.Log(LoggingLevels.INFO, (string.Format (SCS900Strings.Log_Scanning_Vertical_Distance_ListItem,
                                manager.GetHDInverval (), manager.GetVDInverval())));

            Logger.Log(LoggingLevels.INFO, (string.Format(SCS900Strings.Log_Identified_Area,
                                table.GetTotalGrids(), table.GetXSize(), table.GetYSize())));

            bool ret;

            // The workflow is created here but only executed after the instrument is configured
            // below.
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow( WORKFLOW_TYPE.SCANNING_MEASURE_WORKFLOW);

            // Both casts are direct, so a feature that is not a BaseMeasureFeature throws
            // InvalidCastException, and a null feature fails when MeasureMode is read.
            IFeature iFeature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);

            BaseMeasureFeature feature = (BaseMeasureFeature)iFeature;

            // The scan always runs in AUTORED mode. The weak-signal setting is applied only when
            // the mode actually changes here and the instrument reports the StrongSignal
            // capability.
            if (feature.MeasureMode != MEASUREMODE.AUTORED)
            {
                feature.ChangeMeasureMode(MEASUREMODE.AUTORED);

                bool bStrongSignal = InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.StrongSignal);

                if (bStrongSignal)
                    InstrumentsInterface.TheInstruments.SetWeakSignalMode(WorkflowArgs.TsSetupArgs.UseWeakSignal.BoolValue);
            }

            bool bUseDR = false;

            // DR limits are applied only on instruments with the MN or CL capability; others keep
            // their current DR settings.
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.MN) ||
                InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.CL))
            {
                bUseDR = true;
            }

            if (bUseDR)
            {
                // The scan's min and max distances become the DR window, while the last standard
                // deviation is kept.
                InstrumentsInterface.TheInstruments.SetDRSettings(WorkflowArgs.TsScanArgs.ScanMinDistance.DoubleValue,
                    WorkflowArgs.TsScanArgs.ScanMaxDistance.DoubleValue, WorkflowArgs.TsSetupArgs.LastDrStdDev.DoubleValue);

                Logger.Log(LoggingLevels.INFO, (string.Format(SCS900Strings.Log_Setting_DR_On, WorkflowArgs.TsScanArgs.ScanMinDistance.DoubleValue,
                    WorkflowArgs.TsScanArgs.ScanMaxDistance.DoubleValue, WorkflowArgs.TsSetupArgs.LastDrStdDev.DoubleValue)));
            }

            // The target height is set to the last DR target height from the setup arguments.
            InstrumentsInterface.TheInstruments.HR = WorkflowArgs.TsSetupArgs.LastDRTargetHt.DoubleValue;

            // Set the TS to the measure mode last selected by the user
            if (m_Workflow.tsModeItem != null)
                m_Workflow.tsModeItem.m_ModeItem.SetMeasureMode(
                    feature.MeasureMode, false);
            
            // ExecuteWorkflow blocks until the scanning workflow finishes; its result is only
            // returned after the DR settings are restored.
            ret = ExecuteWorkflow(wf);

            // Restore the previous DR settings
            if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.MN) ||
                InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.CL))
                InstrumentsInterface.TheInstruments.SetDRSettings(WorkflowArgs.TsSetupArgs.LastDrMinDist.DoubleValue,
                    WorkflowArgs.TsSetupArgs.LastDrMaxDist.DoubleValue, WorkflowArgs.TsSetupArgs.LastDrStdDev.DoubleValue);

            // The DR restore above runs on both success and failure, and the return value simply
            // mirrors the workflow result.
            if (ret == false)
                return false;

            return true;
        }
    }
}
