namespace Brimeto.SCS900.FeatureSet
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Threading;
    using System.Windows.Forms;
    using System.Drawing;
    using Brimeto.SCS900.Framework;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.Utilities;
    using Brimeto.SCS900.Framework.Screen;
    using Brimeto.SCS900.Framework.Converter;
#if __ANDROID__
    using Brimeto.SCS900.Droid.UI;
#else
    using Brimeto.SCS900.UI;
#endif
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.Notelib;
    using Brimeto.SCS900.DataModel;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Data.JobData;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.DataModel.Scanning;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Resolver;
    using Brimeto.SCS900.Data.RTF;
    using Brimeto.SCS900.Resources;
#if __ANDROID__
    using Brimeto.SCS900.Droid;
#endif
#if !__ANDROID__
    using Brimeto.SCS900.Driver.Instrument.GenericTotalStation;
#endif
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Framework.UiAction;

    public class StockpileScanningRunTask : MapBasedWorkflowTaskWithTopControls
    {
        #region Data Declarations
        protected IGCStaticTextControl m_LabelEstimateRemainingTimeControl;
        protected IGCStaticTextControl m_LabelPointsCountControl;

        protected IGCBitmapButtonControl m_ResetBtn;
        protected IGCBitmapButtonControl m_SettingsBtn;
        protected IGCBitmapButtonControl m_HelpButton;

        protected bool m_bTakeShot;
        protected bool m_bScanningFinished = false;

        protected DateTime m_lastShotTimeInUTC = DateTime.Now;
        protected UInt32 m_lastShotTickCount = NLHelpers.SafeGetTickCount();
        protected int m_lMaxCurrentPos = -1;
        protected int m_lCurrentPos;
        protected List<int> m_scanPointGridPositions = new List<int>();

        protected bool m_bThreadStarted = false;
        protected NLEventWaitHandle m_DRScanPointsStopEvent = new NLEventWaitHandle(false, EventResetMode.ManualReset);
        protected bool m_bFirstScan = true;
        protected UInt32 m_dwAvgShotTime = 0;

        protected string m_sPointName = null;
        protected string m_sPointCode = null;

        protected FxlCodeAttribute m_CodeAttribute = null;

        protected bool m_bButtonIsRescan = false;

        protected Form m_CurrentForm = null;

        protected NLExtents m_DraggedWin = new NLExtents();
        protected GridDrawOperations m_GridDrawOperation = null;
        protected bool m_bFirstInitMap = true;
        protected Action<NLExtents, bool> m_DragWindowHandler;

        private EntryItemList<NLSmartBitmap> m_HelpIconList;

        public StockpileScanRunningWorkflow m_Workflow;
        #endregion

        protected override int NumberOfTopControls
        {
            get
            {
                return 2;
            }
        }

        protected override bool ShouldShowKeyboard
        {
            get
            {
                return false;
            }       
        }

        public override NLSmartString TaskName
        {
            get
            {
                return NLSmartString.FromFixedText(XorStringDecoder.Decode("", 61372));
            }
        }

        public override WorkflowPanelTask.StatusItemVisible GetStatusItemVisibility()
        {
            return WorkflowPanelTask.StatusItemVisible.None;
        }

        public StockpileScanningRunTask(IWorkflowArgs args)
            : base(args)
        {
        }

        protected virtual ScanningProfilePlane GetProfilePlane()
        {
            return StockpileScanDataManager.GetInstance().GetVProfilePlane();
        }

        public override bool ShouldCancelWorkflow()
        {
            return true;
        }

        protected override Framework.Map.eMapViewMode InitMapMode
        {
            get { return eMapViewMode.VProfile; }
        }

        public bool IsScanning()
        {
            return m_bTakeShot && !m_bScanningFinished;
        }

        protected bool ShouldContinueScanning()
        {
            return m_bTakeShot && !m_bScanningFinished;
        }

        protected bool GetGridPointRecord(int lPos, out IGCPoint pPtRecord)
        {
            object oValue = null;
            bool bSuccess = StockpileScanDataManager.GetInstance().GetMapGridTable().GetGridData(lPos, out oValue);

            pPtRecord = oValue as IGCPoint;

            return bSuccess;
        }

        protected bool IsWithinDistanceRange(double dDistance)
        {
            return dDistance >= TsScanArgs.ScanMinDistance.DoubleValue &&
                   dDistance <= TsScanArgs.ScanMaxDistance.DoubleValue;
        }

        private TsIconDrawOperations m_tsDrawOperation; 

        protected TsIconDrawOperations TsDrawOperation
        {
            get { return m_tsDrawOperation; }
        }
        
        protected override void OnInit()
        {
            m_sPointName = TsScanArgs.StartPointName.StringValue;
            m_sPointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(m_sPointName);
            m_sPointCode = TsScanArgs.StartPointCode.StringValue;

            m_CodeAttribute = GetData(TsTaskNames.FxlAttribute) as FxlCodeAttribute;

            var fd = Args.GetData(BaseWorkflowArgs.Feature_Data) as IFeature;

            BaseMeasureFeature measureFeature = (BaseMeasureFeature)fd;
            measureFeature.TsConnectionLostAction = OnConnectionLost;

            m_tsDrawOperation = new TsIconDrawOperations(new NLLocation(), GetUIFactory());
        }

        protected override void OnDestroy()
        {
            m_LabelEstimateRemainingTimeControl = null;
            m_LabelPointsCountControl = null;

            if (MapManager != null)
            {
                MapManager.GetVProfileMap().SetExternalMapExtent(null);
                MapManager.GetVProfileMap().GetDirectGraphicDrawer().RemoveDrawingOperations(m_GridDrawOperation);

                IGCAlignmentBasedMap alignMap = CurrentMapControl.MapFrame as IGCAlignmentBasedMap;

                if (alignMap != null)
                {
                    alignMap.SetCurrentTSLocation(NLLocation.GetInvalidLoc());
                }
                CurrentMapControl.RemoveDrawingOperations(m_tsDrawOperation);

                CurrentMap.SetCurrentLocation(NLLocation.GetInvalidLoc());
            }

            var fd = Args.GetData(BaseWorkflowArgs.Feature_Data) as IFeature;

            BaseMeasureFeature measureFeature = (BaseMeasureFeature)fd;
            measureFeature.TsConnectionLostAction = null; 

            if(m_HelpIconList != null)
            {
                foreach (var iconItem in m_HelpIconList)
                {
                    iconItem.Key.Dispose();
                }
                m_HelpIconList.Clear();
            }
            m_HelpIconList = null;
        }
        
        protected override void OnCancel()
        {
            if (CurrentUIFactory.ShowMessageBox(SCS900Strings.Warning_Save_Partially_Scanned_Data, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
            {
                DeleteAllMapGridTablePointRecords();    
            }
            else
            {
                LogStockpileScanResult();
            }
        }

        protected override bool HasZoomToHereButton()
        {
            return false;
        }

        protected override bool HasXSectionButton()
        {
            return false;
        }

        protected override bool HasVProfileButton()
        {
            return true;
        }

        #region Pan Zoom + Drag Window
        // =x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=
        // Pan Zoom + Drag Window

        private bool OnSwitchViewButton()
        {
            if (m_mapControl.MapFrame == null)
            {
                return false;
            }

            m_mapControl.MapFrame.Map.GetTemporaryDB().RemoveAllTempObjects();

            if ((object)m_mapControl.MapFrame.Map == (object)m_mapManager.GetPlanMap())
            {
                IGCAlignmentBasedMap alignMap = CurrentMapControl.MapFrame as IGCAlignmentBasedMap;

                if (alignMap != null)
                {
                    alignMap.SetCurrentTSLocation(NLLocation.GetInvalidLoc());
                }
                CurrentMapControl.RemoveDrawingOperations(m_tsDrawOperation);

                m_mapControl.SetSwitchViewButton(false);
                m_mapControl.MapFrame.ChangeToMap(m_mapManager.GetVProfileMap());
            }
            else
            {
                if (InstrumentsInterface.TheInstruments.StationSetupValid)
                {
                    CurrentMapControl.AddDrawingOperations(m_tsDrawOperation);
                    m_tsDrawOperation.CurrentTsLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;

                    IGCAlignmentBasedMap alignMap = CurrentMap as IGCAlignmentBasedMap;

                    if (alignMap != null)
                    {
                        alignMap.SetCurrentTSLocation(InstrumentsInterface.TheInstruments.CurrentStation.Location);
                    }
                }

                m_mapControl.SetSwitchViewButton(true);
                m_mapControl.MapFrame.ChangeToMap((IGCMap)m_mapManager.GetPlanMap());
                m_mapControl.Map.Redraw();
            }

            UpdateDragHandler();

            return true;
        }

        protected void DragWindow(NLExtents extWin, bool bIsDragFinished)
        {
            if (!bIsDragFinished)
            {
                m_DraggedWin = extWin;
                CurrentMap.Redraw();
            }
            else
            {
                m_DraggedWin = new NLExtents();

                StockpileScanDataManager.GetInstance().GetMapGridTable().SelectGridsByBoundingExtents(extWin);

                if (StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalSelectedGrids() > 0 && !m_bButtonIsRescan)
                {
                    m_Workflow.SetActionButtonText(SCS900Strings.Btn_Rescan);

                    m_SettingsBtn.Visible = true;
                    m_ResetBtn.Visible = true;
                    RefreshPanelButtons();

                    RefreshTopControls(new TopControlType[] { TopControlType.SecondControl });

                    m_bButtonIsRescan = true;
                }

                CurrentMap.Redraw();
            }
        }

        protected void OnConnectionLost()
        {
            if (m_bThreadStarted)
            {
                ShowOkButton(false);
                ShowCancelButton(false);
                RefreshPanelButtons();
            }
        }

        protected void UpdateDragHandler()
        {
            if (m_mapControl.MapFrame.Map == m_mapManager.GetVProfileMap())
            {
                CurrentMapControl.MapFrame.dragActionHandler = m_DragWindowHandler;
            }
            else
            { 
                CurrentMapControl.MapFrame.dragActionHandler = null;
            }
        }
        #endregion

        protected override void OnInitMap(IGCMap map)
        {
            ShowCancelButton(false);

            if (m_bFirstInitMap)
            { 
                if (map.Active)
                {
                    m_Workflow.SetActionButtonText(SCS900Strings.Btn_Pause);
                    m_SettingsBtn.Visible = false;
                    m_ResetBtn.Visible = false;
                    RefreshPanelButtons();

                    TopControlType[] bothTypes = new TopControlType[] { TopControlType.SecondControl };
                    UpdateTopControls(bothTypes);

                    m_mapControl.SetSwitchViewButton(false);
                    m_mapControl.SwitchViewButtonHandler = new Func<bool>(OnSwitchViewButton);

                    map.SetExternalMapExtent(StockpileScanDataManager.GetInstance());

                    m_GridDrawOperation = new GridDrawOperations(this);
                    map.GetDirectGraphicDrawer().AddDrawingOperations(m_GridDrawOperation);

                    map.ZoomFull();

                    Action previousSettingHandler = m_mapControl.MapFrame.mapSettingHandler;
                    m_mapControl.MapFrame.mapSettingHandler = () => previousSettingHandler();

                    CurrentUIFactory.GetActiveForm().BeginInvoke(new Action(() =>
                    {
                        StartScanning();
                    }));

                    m_bFirstInitMap = false;
                }
            }
        }

        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_LabelEstimateRemainingTimeControl == null)
            {
                m_LabelEstimateRemainingTimeControl = UIFactory.CreateStaticTextControl();
                m_LabelEstimateRemainingTimeControl.StaticText = SCS900Strings.Lbl_Estimated_Remaining_TimeFormat(NLConstants.NL_MISSING_SMARTSTRING);
            }

            topControl.AddLeftControl(m_LabelEstimateRemainingTimeControl);
        }

        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_LabelPointsCountControl == null)
            {
                m_LabelPointsCountControl = UIFactory.CreateStaticTextControl();
                m_LabelPointsCountControl.StaticText = SCS900Strings.Lbl_Points_RecordedFormat(Brimeto.Notelib.NLSmartString.From(0));
            }
            topControl.AddLeftControl(m_LabelPointsCountControl);

            if (m_ResetBtn == null)
            {
                m_ResetBtn = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Reset);
                m_ResetBtn.Click += delegate 
                {
                    OnReset();
                };
            }
            topControl.AddRightControl(m_ResetBtn);

            if (m_SettingsBtn == null)
            {
                m_SettingsBtn = UIFactory.CreateWorkflowSettingsBitmapControl();
                m_SettingsBtn.Click += delegate
                {
                    OnSettings();
                };
            }
            topControl.AddRightControl(m_SettingsBtn);

            if (m_HelpButton == null)
            {
                m_HelpButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.ScanHelpButton, false);
                m_HelpButton.Click += delegate
                {
                    OnHelp();
                };
            }
            topControl.AddRightControl(m_HelpButton);
        }

        protected void OnReset()
        {
            StockpileScanDataManager.GetInstance().GetMapGridTable().RemoveAllSelectedGrids();

            if (CurrentMap != null)
            {
                CurrentMap.Redraw();
            }

            m_Workflow.SetActionButtonText(SCS900Strings.Btn_Finish);
            m_ResetBtn.Visible = false;
            m_SettingsBtn.Visible = true;
            m_bButtonIsRescan = false;

            if (m_bFirstScan)
            {
                m_LabelEstimateRemainingTimeControl.StaticText = SCS900Strings.Msg_TapOrDragCells;
                RefreshTopControls(new TopControlType[] { TopControlType.FirstControl });
                m_DragWindowHandler = new Action<NLExtents, bool>(DragWindow);
                UpdateDragHandler();
            }

            RefreshTopControls(new TopControlType[] { TopControlType.SecondControl });
            RefreshPanelButtons();
        }
        protected void OnSettings()
        {
            var workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_TS_SCAN_SETTING);
            if( ExecuteWorkflow(workflow) )
            {
                if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.DRBoundaryCapable) ||
                    InstrumentsInterface.TheInstruments.IsInstrumentCapable(InstrumentCapabilities.AC2StationSetupCapable))
                {
                    InstrumentsInterface.TheInstruments.SetDRSettings(TsScanArgs.ScanMinDistance.DoubleValue,
                                                                      TsScanArgs.ScanMaxDistance.DoubleValue,
                                                                      TsSetupArgs.LastDrStdDev.DoubleValue);
                }
            }
        }
        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            if (m_HelpIconList != null)
            {
                return m_HelpIconList;
            }

            m_HelpIconList = new EntryItemList<NLSmartBitmap>();
            m_HelpIconList.Add(SCS900Bitmaps.ScanGreenCell, SCS900Strings.Info_PointScannedSuccess);
            m_HelpIconList.Add(SCS900Bitmaps.ScanRedCell, SCS900Strings.Info_PointBeingScanned);
            m_HelpIconList.Add(SCS900Bitmaps.ScanBlueCell, SCS900Strings.Info_PointSelectedToBeRescanned);
            m_HelpIconList.Add(SCS900Bitmaps.ScanWhiteCell, SCS900Strings.Info_PointToBeMeasured);
            m_HelpIconList.Add(SCS900Bitmaps.ScanWhiteCrossCell, SCS900Strings.Info_PointOutOfDefinedArea);
            m_HelpIconList.Add(SCS900Bitmaps.ScanGrayCell, SCS900Strings.Info_PointUnableToMeasureDistance);
            m_HelpIconList.Add(SCS900Bitmaps.ScanBlackCell, SCS900Strings.Info_PointNotMeasured);
            return m_HelpIconList;
        }

        protected void OnHelp()
        {
            var workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_Image_Viewer);
            workflow.Args.SetData(WorkflowArgData.HelpIcons, GetHelpIconList());

            ExecuteWorkflow(workflow);
        }
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }

        protected void LogStockpileScanResult()
        {
            IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_Stockpile_Scan_Result, LoggerFlags.None);
            section.AddText(SCS900Strings.Log_Total_Points, Brimeto.Notelib.NLSmartString.From(StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalFilledGrids()));
            section.Save();
        }
        protected override bool OnAction() 
        {
            if (m_bFirstScan)
            {
                if (m_bThreadStarted)
                {
                    m_bTakeShot = false;
                    m_DRScanPointsStopEvent.Set();

                    m_Workflow.SetActionButtonText(SCS900Strings.Btn_Resume);
                    m_ResetBtn.Visible = false;
                    ((IGCUIControl)m_SettingsBtn).Visible = true;
                    m_bButtonIsRescan = false;
                    ShowCancelButton(true);
                    TopControlType[] temp = new TopControlType[] { TopControlType.SecondControl };
                    RefreshTopControls(temp);
                    RefreshPanelButtons();
                }
                else
                {
                    StartScanning();

                    m_Workflow.SetActionButtonText(SCS900Strings.Btn_Pause);
                    m_ResetBtn.Visible = false;
                    m_SettingsBtn.Visible = false;
                    m_bButtonIsRescan = false;
                    ShowCancelButton(false);
                    TopControlType[] bothTypes = new TopControlType[] { TopControlType.SecondControl };
                    RefreshTopControls(bothTypes);
                    // should be called later than 'm_bThreadStarted = true' to disable panning
                    RefreshPanelButtons();
                }

                return false;
            }
            else
            {
                if (m_bThreadStarted)
                {
                    m_bTakeShot = false;
                    m_DRScanPointsStopEvent.Set();

                    m_Workflow.SetActionButtonText(SCS900Strings.Btn_Resume);
                    m_ResetBtn.Visible = false;
                    ((IGCUIControl)m_SettingsBtn).Visible = true;
                    m_bButtonIsRescan = false;
                    ShowCancelButton(true);
                    TopControlType[] temp = new TopControlType[] { TopControlType.SecondControl };
                    RefreshTopControls(temp);
                    RefreshPanelButtons();

                    return false;
                }
                else if (!m_bScanningFinished)
                {
                    StartScanning();

                    m_Workflow.SetActionButtonText(SCS900Strings.Btn_Pause);
                    m_ResetBtn.Visible = false;
                    m_SettingsBtn.Visible = false;
                    m_bButtonIsRescan = false;
                    ShowCancelButton(false);
                    TopControlType[] bothTypes = new TopControlType[] { TopControlType.SecondControl };
                    RefreshTopControls(bothTypes);
                    // should be called later than 'm_bThreadStarted = true' to disable panning
                    RefreshPanelButtons();

                    return false;
                }
                else if (StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalSelectedGrids() > 0)
                {
                    RescanSurface();

                    m_Workflow.SetActionButtonText(SCS900Strings.Btn_Pause);
                    m_ResetBtn.Visible = false;
                    m_SettingsBtn.Visible = false;
                    m_bButtonIsRescan = false;
                    ShowCancelButton(false);
                    TopControlType[] temp = new TopControlType[] { TopControlType.SecondControl };
                    RefreshTopControls(temp);
                    RefreshPanelButtons();

                    return false;
                }
            }

            LogStockpileScanResult();
            
            return true;
        }

        #region Point Record Functions
        // Take one shot and return the shot result
        protected bool TakeDRShot(NLLocation shotMapLoc, out TSShotData shotData, out NLLocation actualMapLoc)
        {
            shotData = null;

            bool bUsedEmulator = InstrumentsInterface.TheInstruments.ConnectedToEmulator;
            if (!bUsedEmulator)  //We don't turn to real location when we use emulator. 
            {
                InstrumentsInterface.TheInstruments.TurnToLocation(shotMapLoc);
                Thread.Sleep(500);
            }

            actualMapLoc = NLLocation.GetInvalidLoc();

            if (!InstrumentsInterface.TheInstruments.TakeDRScanningShot(ref shotData))
            {
                return false;  // 209934, 209098. This could happen when rescanning the bad point or press Esc to cancel rescan
            }
            if (shotData.m_bValidData)
            {
                if (m_lastShotTimeInUTC == shotData.m_shotTimeInUTC)
                {
                    // If it's not a new shot, invalidate the shot
                    shotData.Invalidate();
                }
                else
                {
                    m_lastShotTimeInUTC = shotData.m_shotTimeInUTC;
                    m_lastShotTickCount = shotData.m_shotTimeTickCount;
                }
            }

            if (InstrumentsInterface.TheInstruments.ConnectedToEmulator)
            {
                actualMapLoc = NLLocation.GetInvalidLoc(); 
            }
            else
            {
                actualMapLoc = InstrumentsInterface.TheInstruments.CalculateNextPtFromShot(InstrumentsInterface.TheInstruments.CurrentStation.Location, shotData);
            }
            return true;
        }
        #endregion
        #region Scan Operation

        // Given a grid position, returns the predicted map location of the intersection of the line and the boundary
        protected NLLocation GetPredictedMapLocationForPosition(int lPos)
        {
            NLLocation ptLoc = null;

            StockpileScanDataManager.GetInstance().GetMapGridTable().GetMapLoc(lPos, ref ptLoc); 
            
            return ptLoc;
        } // GetPredictedMapLocationForPosition

        protected int GetNextPosition(int lPos)
        {
            return StockpileScanDataManager.GetInstance().GetMapGridTable().GetNextPos(lPos);
        }


        protected void CompleteScan(int lCurrentPos)
        {
            m_bTakeShot = false;

            if (lCurrentPos == -1)
            {
                // Reset it in case we change the design
                StockpileScanDataManager.GetInstance().GetMapGridTable().ResetHighlightPos(); 

                m_bScanningFinished = true;

                m_CurrentForm.BeginInvoke(new Action(() =>
                {
                    if (CurrentMap != null)
                    {
                        CurrentMap.Redraw();
                    }
                }));
            }
        }

        protected void NotifyScanPosition(int lCurrentPos, TSShotData shotData, NLLocation actualMapLoc)
        {
            // Notify UI
            m_CurrentForm.Invoke(new Action(()=>
                {
                    IGCPoint ptRec = null;

                    // Compute measured point location.
                    if (shotData.m_bValidData)
                    {
                        NLLocation curPredPointLoc;
                        GetProfilePlane().MapPointOntoProfile(actualMapLoc, out curPredPointLoc);

                        object objPtRec;
                        StockpileScanDataManager.GetInstance().GetMapGridTable().GetGridData(lCurrentPos, out objPtRec);
                        IGCPoint oldPtRec = objPtRec as IGCPoint;

                        IGCMapBatchedUpdateDrawing jobUpdate = null;
                        try
                        {
                            IGCAlignmentBasedMap mapFrame = MapManager.GetPlanMap();
                            if (oldPtRec != null)
                            {
                                jobUpdate = mapFrame.CreateJobUpdator();
                                jobUpdate.StartUpdateDrawing(null);
                            }

                            if (oldPtRec != null)
                                SCS900ShapeObjectDB.Instance.DeletePoint(oldPtRec);

                            m_sPointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(m_sPointName);

                            // Add data to project database
                            ptRec = SCS900ShapeObjectDB.Instance.CreateJobPoint(actualMapLoc, m_sPointName);
                            TsDeviceData tsData = new TsDeviceData(shotData);
                            IShapeAttributeMap jobPointAttrib = SCS900ShapeObjectDB.Instance.CreateAttributeMap(ptRec);
                            jobPointAttrib[PointAttributes.Description] = m_sPointCode.ToString();

                            jobDataGroup dgroup = jobDataGroup.Scanned;
                            if (m_CodeAttribute != null)
                            {
                                if (m_CodeAttribute.IsDataValid())
                                {
                                    if (!m_CodeAttribute.GetFxlCode().IsCodeInSurface())
                                        dgroup = jobDataGroup.Attributed;
                                }
                            }
                            jobPointAttrib[PointAttributes.DataGroup] = dgroup;

                            jobPointRecType recType = jobPointRecType.Scanned;
                            if (m_CodeAttribute != null && m_CodeAttribute.IsDataValid())
                            {
                                if (!m_CodeAttribute.GetFxlCode().IsCodeInSurface())
                                    recType = jobPointRecType.Measured;
                            }

                            // Set Precision information
                            jobPointAttrib[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(recType, jobPointSubType.TotalStation_Brimeto, AddPointToDBWorkflow.GetPrecisionType(tsData));
                            jobPointAttrib[PointAttributes.Description] = TsScanArgs.StartPointCode.StringValue.ToString();

                            double dHI = InstrumentsInterface.TheInstruments.HR;
                            AddPointToDBWorkflow.SaveRawData(tsData, jobPointAttrib, dHI);
                            AddPointToDBWorkflow.SaveWorkOrderAttributes(jobPointAttrib);
                            AddPointToDBWorkflow.SaveDeviceDetails(tsData, jobPointAttrib);

                            SCS900ShapeObjectDB.Instance.SetAttributeValues(ptRec, jobPointAttrib);

                            //
                            // Add FXL code to the point, if any
                            //
                            if (m_CodeAttribute != null)
                            {
                                if (m_CodeAttribute.IsDataValid())
                                {
                                    FxlJobFileHandler fxlHandler = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
                                    if (fxlHandler != null)
                                    {
                                        fxlHandler.AddFxlCodeToPointRecord((GCJobPoint)ptRec, m_CodeAttribute);
                                    }
                                }
                            }

                            IGCAlignmentBasedMap map;
                            map = m_mapManager.GetPlanMap();

                            if (map != null) map.DrawPointImmediately(ptRec);

                            // Update drawing
                            if (jobUpdate != null)
                            {
                                jobUpdate.FinishUpdateDrawing();
                            }
                        }
                        finally
                        {
                            if (jobUpdate != null)
                            {
                                ((IDisposable)jobUpdate).Dispose();
                            }
                        }
                    }

                    if (StockpileScanDataManager.GetInstance().GetMapGridTable().IsGridSelected(lCurrentPos))
                    {
                        StockpileScanDataManager.GetInstance().GetMapGridTable().RemoveSelectedGrid(lCurrentPos);
                    }

                    StockpileScanDataManager.GetInstance().GetMapGridTable().FillGrid(lCurrentPos, ptRec, shotData.m_bValidData);
                }));
        }

        protected bool PerformSinglePointScan()
        {
            int lNextRecordPos = -1;
            int gridsCount = StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalGrids();
            int predictedShotTime = 2000;
            int firstShot = 1;
            UpdateScanTime(gridsCount, (uint)predictedShotTime, firstShot);
            UpdateScanPointNumber(0);
            while (ShouldContinueScanning() && (m_lCurrentPos >= 0))
            {
                UInt32 dwCurrentTickTime = NLHelpers.SafeGetTickCount();
                
                NLLocation shotMapLoc = GetPredictedMapLocationForPosition(m_lCurrentPos);

                TSShotData shotData;
                NLLocation actualMapLoc;
                if (!TakeDRShot(shotMapLoc, out shotData, out actualMapLoc))
                {
                    break;  // 209934, 209098. This could happen when rescanning the bad point or press Esc to cancel rescan
                }

                NotifyScanPosition(m_lCurrentPos, shotData, actualMapLoc);

                // Compute next grid cell position.
                lNextRecordPos = GetNextPosition(m_lCurrentPos);

                if (lNextRecordPos >= 0)
                    StockpileScanDataManager.GetInstance().GetMapGridTable().SetHighlightPos(lNextRecordPos);

                // Update scan time
                UpdateScanTime(    StockpileScanDataManager.GetInstance().GetMapGridTable().GetRemainingGrids(m_lCurrentPos), NLHelpers.SafeGetTickCount() - dwCurrentTickTime, 1);

                UpdateScanPointNumber(StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalFilledGrids());

                m_lCurrentPos = lNextRecordPos;

                if (!StockpileScanDataManager.GetInstance().GetMapGridTable().AreSelectedGridsEnabled())
                {
                    if (m_lCurrentPos > m_lMaxCurrentPos && m_lCurrentPos != -1)
                    {
                        m_lMaxCurrentPos = m_lCurrentPos;
                    }
                    else
                    {
                        StockpileScanDataManager.GetInstance().GetMapGridTable().SetFirstPassFinished();
                    }
                }

                m_CurrentForm.Invoke(new Action(() =>
                {
                    if (CurrentMap != null)
                    {
                        CurrentMap.UpdateScreen(new Rectangle(), false);
                    }
                }));
            }
            // End scan loop.
            CompleteScan(m_lCurrentPos);

            return true;
        }

        // =x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=
        //
        // Scanning Thread functions
        //
        // =x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=

        protected double GetDefaultPredictedDistance()
        {
            double d0 = GetProfilePlane().GetStartLoc().Inverse(InstrumentsInterface.TheInstruments.CurrentStation.Location);
            double d1 = GetProfilePlane().GetEndLoc().Inverse(InstrumentsInterface.TheInstruments.CurrentStation.Location);

            return (d0 + d1) / 2.0;
        }

        protected bool AddScanPointShotPositions(List<int> shotPosArray, List<InstrumentsInterface.ScanPointShot> scanPointShots, List<int> gridPositions)
        {
            NLLocation curPtLoc = InstrumentsInterface.TheInstruments.CurrentStation.Location;
            NLLocation shotMapLoc = NLLocation.GetInvalidLoc();

            for (int i = 0; i < shotPosArray.Count; i++ )
            {
                InstrumentsInterface.ScanPointShot scanPointShot = new InstrumentsInterface.ScanPointShot();

                int shotPos = shotPosArray[i];
                shotMapLoc = GetPredictedMapLocationForPosition(shotPos);

                if (curPtLoc.IsEqual(shotMapLoc))
                {
                    return false;
                }

                if (shotMapLoc.Is1d() || shotMapLoc.Is3d())
                {
                    shotMapLoc = new NLLocation(shotMapLoc.x, shotMapLoc.y, shotMapLoc.z + InstrumentsInterface.TheInstruments.HR - InstrumentsInterface.TheInstruments.HI);
                }

                double dHA = InstrumentsInterface.TheInstruments.ComputeHAToDesign(shotMapLoc);
                double dVA = InstrumentsInterface.TheInstruments.ComputeVAToDesign(shotMapLoc);

                if (shotMapLoc.Is1d()) 
                {
                    dHA = NLConstants.MissingValue;
                }
                else if (!shotMapLoc.Is3d())
                {
                    dVA = NLConstants.MissingValue;
                }
                if (dHA == NLConstants.MissingValue && dVA == NLConstants.MissingValue)
                {
                    return false;
                }

                scanPointShot.dHA = dHA;
                scanPointShot.dVA = dVA;
                scanPointShots.Add(scanPointShot);

                gridPositions.Add(shotPos);
            }
            return true;
        }
       
        protected bool OnNewDRScanPointResult(InstrumentsInterface.ScanPointShotResult shotResult)
        {
            lock(this)
            {
                if (!ShouldContinueScanning())
                {
                    return false;
                }

                TSShotData shotData = shotResult.shotData;
                NLLocation shotMapLoc = shotResult.shotMapLoc;
                int i = shotResult.iIndex;

                m_lCurrentPos = m_scanPointGridPositions[i];

                m_lastShotTimeInUTC = shotData.m_shotTimeInUTC;
                m_lastShotTickCount = shotData.m_shotTimeTickCount;

                NotifyScanPosition(m_lCurrentPos, shotData, shotMapLoc);

                // Compute next grid cell position.
                int lNextRecordPos;
                if (i + 1 < m_scanPointGridPositions.Count)
                {
                    lNextRecordPos = m_scanPointGridPositions[i + 1];
                }
                else
                {
                    lNextRecordPos = GetNextPosition(m_lCurrentPos);
                }

                if (lNextRecordPos >= 0)
                    StockpileScanDataManager.GetInstance().GetMapGridTable().SetHighlightPos(lNextRecordPos);

                UpdateScanPointNumber(StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalFilledGrids());

                // Redraw the map
                m_CurrentForm.Invoke(new Action(() =>
                {
                    if (CurrentMap != null)
                    {
                        CurrentMap.UpdateScreen(new Rectangle(), false);
                    }
                }));

                return true;
            }
        }

        protected bool PerformMultiPointsScan(int iMaxScanningPointCount)
        {
            bool bResult = true;

            InstrumentsInterface.TheInstruments.SetEdmMode(InstrumentsInterface.EdmModes.tmbEdmTracking, true, true);
            InstrumentsInterface theinstruments = InstrumentsInterface.TheInstruments;
            theinstruments.EnableScanPointsMode(true);

            double dDefaultPredictedDistance = GetDefaultPredictedDistance();

            List<int> shotPosArray = new List<int>();
            List<InstrumentsInterface.ScanPointShot> scanPointShots = new List<InstrumentsInterface.ScanPointShot>();

            while (ShouldContinueScanning() && m_lCurrentPos >= 0)
            {
                UInt32 dwCurrentTickTime = NLHelpers.SafeGetTickCount();

                shotPosArray.Clear();
                scanPointShots.Clear();
                m_scanPointGridPositions.Clear();
                if (!StockpileScanDataManager.GetInstance().GetMapGridTable().GetNextPosArray(m_lCurrentPos, iMaxScanningPointCount, ref shotPosArray))
                {
                    bResult = false;
                    break;
                }

                if (!AddScanPointShotPositions(shotPosArray, scanPointShots, m_scanPointGridPositions) && m_scanPointGridPositions.Count == 0)
                {
                    bResult = false;
                    break;
                }

                m_DRScanPointsStopEvent.Reset();
                if (!InstrumentsInterface.TheInstruments.TakeDRScanPoints(dDefaultPredictedDistance, scanPointShots, this.OnNewDRScanPointResult, m_DRScanPointsStopEvent))
                {
                    bResult = false;
                    break;
                }

                UpdateScanTime(StockpileScanDataManager.GetInstance().GetMapGridTable().GetRemainingGrids(m_lCurrentPos),
                               NLHelpers.SafeGetTickCount() - dwCurrentTickTime, m_scanPointGridPositions.Count);

                UpdateScanPointNumber(StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalFilledGrids());

                m_lCurrentPos = GetNextPosition(m_scanPointGridPositions[m_scanPointGridPositions.Count - 1]);

                if (!StockpileScanDataManager.GetInstance().GetMapGridTable().AreSelectedGridsEnabled())
                {
                    if (m_lCurrentPos > m_lMaxCurrentPos && m_lCurrentPos != -1)
                    {
                        m_lMaxCurrentPos = m_lCurrentPos;
                    }
                    else
                    {
                        StockpileScanDataManager.GetInstance().GetMapGridTable().SetFirstPassFinished();
                    }
                }

                GC.Collect();
            }
            
            InstrumentsInterface.TheInstruments.EnableScanPointsMode(false);

            // End scan loop.
            CompleteScan(m_lCurrentPos);

            return bResult;
        }

        // Get an estimated time
        protected UInt32 GetEstimateScanTime(UInt32 dwEstTimeOnEachShot, int totalPointNumber)
        {
            UInt32 dwEstTime = 0;            
            double lRemainingTime = Math.Ceiling((double)totalPointNumber * dwEstTimeOnEachShot / 1000.0);
            if ((UInt32)lRemainingTime / (60) > 0)
            {
                dwEstTime = (UInt32)Math.Ceiling((double)lRemainingTime / 60) * 60;
            }
            else
            {
                dwEstTime = (UInt32)lRemainingTime;
            }
            return dwEstTime;
        }

        protected void UpdateScanTime(int lRemainingPoints, UInt32 dwCurrentShotTime, int lShotCount)
        {
            if (lShotCount <= 0)
            {
                return;
            }

            int iTotalPts = StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalGrids();
            if (dwCurrentShotTime == 0)
            {
                dwCurrentShotTime = 1;
            }
            if (lRemainingPoints == iTotalPts)
            {
                m_dwAvgShotTime = dwCurrentShotTime;
            }
            else
            {
                m_dwAvgShotTime =
                   (uint)((iTotalPts - lRemainingPoints - lShotCount) * (int)m_dwAvgShotTime + (int)dwCurrentShotTime) / (uint)(iTotalPts - lRemainingPoints);
            }

            long dwEstimateTime = GetEstimateScanTime(m_dwAvgShotTime, lRemainingPoints);

            m_CurrentForm.Invoke(new Action(() =>
            {
                if (m_LabelEstimateRemainingTimeControl != null)
                {
                    m_LabelEstimateRemainingTimeControl.StaticText = SCS900Strings.Lbl_Estimated_Remaining_TimeFormat(Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatD5).ToString(dwEstimateTime));

                    TopControlType[] bothTypes = new TopControlType[] { TopControlType.FirstControl };
                    RefreshTopControls(bothTypes);
                }
            }));
        }

        protected void UpdateScanPointNumber(int lRecordedPoints)
        {
            m_CurrentForm.Invoke(new Action(() =>
            {
                if (m_LabelPointsCountControl != null)
                {
                    m_LabelPointsCountControl.StaticText = SCS900Strings.Lbl_Points_RecordedFormat(Brimeto.Notelib.NLSmartString.From(lRecordedPoints));

                    TopControlType[] bothTypes = new TopControlType[] { TopControlType.SecondControl };
                    RefreshTopControls(bothTypes);
                }
            }));
        }

        protected void DeleteAllMapGridTablePointRecords()
        {
            IGCMapBatchedUpdateDrawing jobUpdate = null;
            try
            {
                IGCAlignmentBasedMap mapFrame = MapManager.GetPlanMap();
                jobUpdate = mapFrame.CreateJobUpdator();
                jobUpdate.StartUpdateDrawing(null);

                for (int i = 0; i < StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalGrids(); i++)
                {
                    object objPtRec;
                    StockpileScanDataManager.GetInstance().GetMapGridTable().GetGridData(i, out objPtRec);

                    while ( i < StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalGrids() && (!StockpileScanDataManager.GetInstance().GetMapGridTable().IsGridFilled(i)  ||
                        !StockpileScanDataManager.GetInstance().GetMapGridTable().GetGridData(i, out objPtRec) || objPtRec == null) )
                    {
                        i++;
                    }

                    if (i >= StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalGrids())
                    {
                        break;
                    }
                    IGCPoint ptRec = objPtRec as IGCPoint;
                    if (ptRec != null)
                    {
                        SCS900ShapeObjectDB.Instance.DeletePoint(ptRec);
                    }
                }

                if (jobUpdate != null)
                {
                    jobUpdate.FinishUpdateDrawing();
                }
            }
            finally
            {
                if (jobUpdate != null)
                {
                    ((IDisposable)jobUpdate).Dispose(); 
                }
            }
        }

        protected void RescanSurface()
        {
            IGCMapBatchedUpdateDrawing jobUpdate = null;

            if (StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalSelectedGrids() <= 0)
            {
               return;
            }

            try
            {
                IGCAlignmentBasedMap mapFrame = MapManager.GetPlanMap();
                jobUpdate = mapFrame.CreateJobUpdator();
                jobUpdate.StartUpdateDrawing(null);

                for (int i = 0; i < StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalGrids(); i++)
                {
                    if (StockpileScanDataManager.GetInstance().GetMapGridTable().IsGridSelected(i))
                    {
                        if (StockpileScanDataManager.GetInstance().GetMapGridTable().IsGridFilled(i))
                        {
                            object objPtRec;
                            StockpileScanDataManager.GetInstance().GetMapGridTable().GetGridData(i, out objPtRec);

                            IGCPoint ptRec = objPtRec as IGCPoint;
                            if (ptRec != null)
                            {
                                SCS900ShapeObjectDB.Instance.DeletePoint(ptRec);
                            }

                            StockpileScanDataManager.GetInstance().GetMapGridTable().UnfillGrid(i);
                        }

                        if (StockpileScanDataManager.GetInstance().GetMapGridTable().IsGridDisqualified(i))
                            StockpileScanDataManager.GetInstance().GetMapGridTable().SetGridQualified(i, true);

                        if (StockpileScanDataManager.GetInstance().GetMapGridTable().IsGridOutOfBoundary(i))
                            StockpileScanDataManager.GetInstance().GetMapGridTable().SetGridOutOfBoundary(i, false);
                    }
                }

                if (jobUpdate != null)
                {
                    jobUpdate.FinishUpdateDrawing();
                }
            }
            finally
            {
                if (jobUpdate != null)
                {
                    ((IDisposable)jobUpdate).Dispose();
                }
            }

            StockpileScanDataManager.GetInstance().GetMapGridTable().EnableSelectedGrids(true);

            m_lCurrentPos = StockpileScanDataManager.GetInstance().GetMapGridTable().GetNextPos(-1);

            if (m_lCurrentPos < 0)
            {
                return;
            }

            m_bScanningFinished = false;

            UInt32 timePerShot;

            if (m_dwAvgShotTime > 0)
            {
                timePerShot = m_dwAvgShotTime;
            }
            else
            {
                timePerShot = InstrumentsInterface.TheInstruments.ShouldUseMultiPointsScan() ? 333u : 2000u;
            }

            UpdateScanTime(StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalSelectedGrids(), timePerShot, 1);

            UpdateScanPointNumber(StockpileScanDataManager.GetInstance().GetMapGridTable().GetTotalFilledGrids());   

            StockpileScanDataManager.GetInstance().GetMapGridTable().SetHighlightPos(m_lCurrentPos);

            if (CurrentMap != null)
            {
                CurrentMap.Redraw();
            }

            CurrentUIFactory.GetActiveForm().BeginInvoke(new Action(()=> 
            {
                StartScanning();
            }));
        }

        private void StartStockPileScanThread(object arg)
        {
            if (InstrumentsInterface.TheInstruments.ShouldUseMultiPointsScan())
            {
                PerformMultiPointsScan(InstrumentsInterface.TheInstruments.GetScanPointsMaxSetupPointCount());
            }
            else
            {                
                PerformSinglePointScan();
            }

            if (!m_bScanningFinished)
            {
                // Scanning is not finished, so the action button goes back to the Resume state.
                m_CurrentForm.BeginInvoke(new Action(()=> 
                {
                    ShowScanningPaused();

                }));
            }
            else
            {
                // Finish Button
                m_CurrentForm.BeginInvoke(new Action(() =>
                {
                    ShowScanningWorkflow();

                }));
            }
        }

        private void ShowScanningPaused()
        {
            // Stop the thread first
            m_bThreadStarted = false;
            m_bTakeShot = false;
            m_DRScanPointsStopEvent.Set();

            m_Workflow.SetActionButtonText(SCS900Strings.Btn_Resume);
            m_ResetBtn.Visible = false;
            ((IGCUIControl)m_SettingsBtn).Visible = true;
            m_bButtonIsRescan = false;
            ShowOkButton(true);
            ShowCancelButton(true);
            RefreshTopControls(new TopControlType[] { TopControlType.SecondControl });

            RefreshPanelButtons();
        }

        private void ShowScanningWorkflow()
        {
            var workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_TS_SCAN_COMPLETION);

            if (!ExecuteWorkflow(workflow))
            {
                SendCancelEvent();
                return;
            }
            else
            {
                ShowOkButton(true);
            }

            ShowCancelButton(false);
            m_Workflow.SetActionButtonText(SCS900Strings.Btn_Finish);
            ((IGCUIControl)m_SettingsBtn).Visible = true;
            m_ResetBtn.Visible = false;
            m_bButtonIsRescan = false;
            m_LabelEstimateRemainingTimeControl.StaticText = SCS900Strings.Msg_TapOrDragCells;
            m_DragWindowHandler = new Action<NLExtents, bool>(DragWindow);
            UpdateDragHandler();

            m_bFirstScan = false;
            m_bThreadStarted = false;
            
            RefreshPanelDisplay();
        }

        protected void StartScanning()
        {
            // Start a new thread for scanning
            if (!m_bThreadStarted)
            {
                m_DragWindowHandler = null;
                UpdateDragHandler();

                m_CurrentForm = CurrentUIFactory.GetActiveForm().WinForm;
                m_bThreadStarted = true;
                m_bTakeShot = true;

                TSShotData tsShotData = new TSShotData();

                if(InstrumentsInterface.TheInstruments.GetLastShot(ref tsShotData, true, false))
                {
                    m_lastShotTimeInUTC = tsShotData.m_shotTimeInUTC;
                    m_lastShotTickCount = tsShotData.m_shotTimeTickCount;
                }
                else
                {
                    m_lastShotTimeInUTC = new DateTime();
                    m_lastShotTickCount = 0;
                }

                WaitCallback callBack = new WaitCallback(StartStockPileScanThread);

                ThreadPool.QueueUserWorkItem(callBack);
            }
        }
        #endregion

        // =x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x
        //
        // Grid Drawing Operation
        //
        // =x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x=x

        public class GridDrawOperations : IGCMapGraphicDrawOperations
        {
            protected StockpileScanningRunTask m_task;

            public GridDrawOperations(StockpileScanningRunTask task)
            {
                m_task = task;
            }

            public void Draw(IGCMapGraphicDrawer drawer)
            {
                StockpileScanDataManager.GetInstance().GetMapGridTable().DrawMapGridTable(drawer.GetDrawingSurface(), drawer.GetTransformer(), m_task.m_DraggedWin, 
                    NLConstants.NL_GREENCOLOR, Color.Red, Color.Blue, Color.LightGray, Color.Black, Color.Black);

                PointLocation pt = StockpileScanDataManager.GetInstance().GetMapGridTable().GetScanRect().GetTopPoint();
                NLLocation profileLoc;
                ((ScanningProfilePlane)StockpileScanDataManager.GetInstance().GetVProfilePlane()).MapPointOntoProfile(pt.GetLocation(), out profileLoc);
                DrawPoint(profileLoc, drawer.GetDrawingSurface(), drawer.GetTransformer());

                pt = StockpileScanDataManager.GetInstance().GetMapGridTable().GetScanRect().GetBottomPoint();
                ((ScanningProfilePlane)StockpileScanDataManager.GetInstance().GetVProfilePlane()).MapPointOntoProfile(pt.GetLocation(), out profileLoc);
                DrawPoint(profileLoc, drawer.GetDrawingSurface(), drawer.GetTransformer());

                pt = StockpileScanDataManager.GetInstance().GetMapGridTable().GetScanRect().GetLeftPoint();
                ((ScanningProfilePlane)StockpileScanDataManager.GetInstance().GetVProfilePlane()).MapPointOntoProfile(pt.GetLocation(), out profileLoc);
                DrawPoint(profileLoc, drawer.GetDrawingSurface(), drawer.GetTransformer());

                pt = StockpileScanDataManager.GetInstance().GetMapGridTable().GetScanRect().GetRightPoint();
                ((ScanningProfilePlane)StockpileScanDataManager.GetInstance().GetVProfilePlane()).MapPointOntoProfile(pt.GetLocation(), out profileLoc);
                DrawPoint(profileLoc, drawer.GetDrawingSurface(), drawer.GetTransformer());
            }
            protected void DrawPoint(NLLocation profileLoc, System.Drawing.Graphics g, IGCMapTransformer transformer)
            {

                if (!transformer.GetClipRect().IsPointWithinExtents(profileLoc))
                    return;

                Point dloc = new Point();

                transformer.WorldToDevice((NLLocation)profileLoc, out dloc);

                using (System.Drawing.Pen p = new System.Drawing.Pen(Color.Red))
                {
                    Rectangle drect = new Rectangle(dloc.X - 5, dloc.Y - 5, 10, 10);
                    g.DrawEllipse(p, drect);

                    Rectangle drect2 = new Rectangle(dloc.X - 2, dloc.Y - 2, 4, 4);
                    g.DrawEllipse(p, drect2);
                }
            }
            public IGCMapInputHandler InputHandler
            {
                get 
                { 
                    return null; 
                }
            }
        }

    }
}
