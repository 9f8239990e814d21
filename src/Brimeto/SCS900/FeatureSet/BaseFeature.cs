using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using Brimeto.Notelib;
using Brimeto.Notelib.Ascii;
using Brimeto.Notelib.Mapping;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Deployment;
using Brimeto.SCS900.Framework.Device.Instrument;
using Brimeto.SCS900.Framework.Device.Receiver;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.Framework.Resources;
using Brimeto.SCS900.Framework.Roading;
using Brimeto.SCS900.Framework.SearchEvent;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.Survey;
using Brimeto.SCS900.Framework.Survey.Settings;
using Brimeto.SCS900.Framework.Unit;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.BlockData;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.FeatureSet.Tilt;
using Brimeto.SCS900.FeatureSet.WorkOrder;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.UI.Status;
using Brimeto.SCS900.Testing.API.Emulator;
using Brimeto.SCS900.Testing.API.XmlNavigation;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Represents a base class feature.
    /// </summary>
    public abstract class BaseFeature : IFeature
    {
        public enum MenuItems
        {
          MI_VIEWLOG,
          MI_MEASURESETTINGS,
          MI_CHANGEMEASUREMETHOD,
          MI_ABOUT,
          MI_SETTINGS,
          MI_SITESETTINGS,
          MI_CHECKREPORT,
          MI_STATIONSETUP,
          MI_WALKING_GPS,
          MI_STANDING_GPS,
          MI_CAR_GPS,
          MI_WALKING_TS,
          MI_STANDING_TS,
          MI_CAR_TS,
          MI_AVERAGING,
          MI_DRSTANDING,
          MI_SCANNING,
          MI_STATIC,
          MI_NEWLINE,
          MI_EXISTINGLINE,
          MI_POINT,
          MI_CONTINOUSETTINGS,
          MI_STAKEOUTSETTINGS,
          MI_SURFACEOFFSET,
          MI_STAKE,
          MI_CHANGESTAKEOBJECT,
          MI_LINESTATION,
          MI_LINESTAKEOUTSETTINGS,
          MI_CONTROL_POINT,
          MI_SWITCH_TO_CATCH,
          MI_SWITCH_TO_LINE,
          MI_SWITCH_TO_POINT,
          MI_SWITCH_TO_SLOPE,
          MI_CHANGESLOPES,
          MI_CHANGE_ELEVATION_OPTIONS,
          MI_CONFIGURE_TOPBARS,
          MI_ROAD_XSECTION_FEATURE_SELECTION,
          MI_ROAD_XSECTION_FEATURE_OFFSET,
          MI_ROAD_XSECTION_CATCHPOINT,
          MI_ROAD_SETTINGS,
          MI_CHANGE_STAKE_ELEVATION,
          MI_SELECT_REFERENCE_LINE,
          MI_SELECT_ROAD_JOB,
          MI_STAKEOUT_CATCHPOINT_SETTINGS,
          MI_MEASURETYPE,
          MI_SECOND_SURFACE,
          MI_NAVIGATE_TO_POINT,
          MI_DEFINE_PLANE,
          MI_AVOIDANCE_ZONE_SETTINGS,
          MI_SELECT_UTILITY_RUN,
          MI_HEARTBEAT,
          MI_CHANGECHECKOBJECT,
          MI_DR_TARGET,
          MI_EZ_LEVEL_TS,
          MI_EZ_LEVEL_GNSS,
          MI_DR_AVERAGING,
          MI_VEHICLE_DYNAMIC_TILT,
          MI_UTILITY_LOCATOR_SETUP,
          MI_LASTPOINTS,
          MI_QUIT,
          MI_REFLINE,
          MI_SHOW_CENTERLINE,
          MI_STATION_OFFSET,
        }

        #region Protected Instance Data
        /// <summary>
        /// The reference to the application.
        /// </summary>
        protected IApplication m_application;

        /// <summary>
        /// The user interface feature.
        /// </summary>
        protected IGCUIFactory m_UIFactory;

        /// <summary>
        /// The main form for the application.
        /// </summary>
        protected IGCMainForm m_mainForm;

        /// <summary>
        /// The map manager for the application.
        /// </summary>
        protected IGCMapManager m_mapManager;

        /// <summary>
        /// Flag signifying that this feature has been activated at least once.
        /// </summary>
        private bool m_hasBeenActivated;

        /// <summary>
        /// Flag signifying if this mode is active.  Typically a mode actually pushes this on the mode stack.
        /// This flag is set to signify that this mode is active, which causes this mode to be behind the next
        /// mode pushed.
        /// </summary>
        protected bool m_isModeActive;

        /// <summary>
        /// Flag signifying that this feature is stacked on top of the current active feature.
        /// </summary>
        private bool m_stacked;

        /// <summary>
        /// Flag signifying if this mode has been cancelled.
        /// </summary>
        private bool m_cancelled;

        /// <summary>
        /// Event for changing the current mode.
        /// </summary>
        private ChangeModeHandler m_changeModeEvent;

        /// <summary>
        /// Event for stacking a mode on top of the current mode.
        /// </summary>
        private ChangeModeHandler m_stackModeEvent;

        /// <summary>
        /// Cached reference stakeout point.  This exists only to speed performance for now and does not
        /// disrupt the behavior of stakeout.
        /// </summary>
        protected StationPoint m_currentRefStation;

        /// <summary>
        /// Cached reference XSection.  This exists only to speed performance for features that use XSections and do not
        /// disrupt the behavior of stakeout.
        /// </summary>
        protected IGCXSection m_currentRefXSection;

        /// <summary>
        /// Cached reference XSection offset.  This exists only to speed performance for features that use XSections and do not
        /// disrupt the behavior of stakeout.
        /// </summary>
        protected double m_currentRefOffset = NLConstants.MissingValue;

        /// <summary>
        /// reference to the feature controller
        /// </summary>
        protected IFeatureController m_featureController;

        private static bool disableHighPwrBeacon = false;

        private Func<IFeature> featureDefaultTopFeatureAccessor;

        
        #endregion

        #region Instance Construction
        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseFeature()
        {
        }


        /// <summary>
        /// Destructor.
        /// </summary>
        ~BaseFeature()
        {
        }
        #endregion

        #region IFeature Members

        /// <summary> The feature being activated. </summary>
        public abstract FEATURE_TYPE FeatureID { get; }

        /// <summary>
        /// Gets the job database associated with this feature.
        /// </summary>
        /// <value></value>
        public SCS900ShapeObjectDB JobDatabase
        {
            get { return SCS900ShapeObjectDB.Instance; }
        }

        /// <summary>
        /// Gets the UI feature factory.
        /// </summary>
        /// <value>The UI features.</value>
        public IGCUIFactory UIFactory
        {
            get { return m_UIFactory; }
        }

        /// <summary>
        /// Retrieves the map manager.
        /// </summary>
        /// <value>The map manager.</value>
        public IGCMapManager MapManager
        {
            get { return m_mapManager; }
        }

        /// <summary>
        /// Flag signifying if this mode is active.  Typically a mode actually pushes this on the mode stack.
        /// This flag is set to signify that this mode is active, which causes this mode to be behind the next
        /// mode pushed.
        /// </summary>
        /// <value><c>true</c> if this instance is mode active; otherwise, <c>false</c>.</value>
        public bool IsModeActive
        {
            get
            {
                return m_isModeActive;
            }
        }

        /// <summary>
        /// Flag signifying if this mode has been cancelled.
        /// </summary>
        /// <value></value>
        public bool IsCancelled
        {
            get
            {
                return m_cancelled;
            }
            set
            {
                m_cancelled = value;
            }
        }

        /// <summary>
        /// Flag signifying that this feature is stacked on top of the current active feature.
        /// </summary>
        /// <value></value>
        public bool IsStacked
        {
            get
            {
                return m_stacked;
            }
            set
            {
                m_stacked = value;
            }
        }

        /// <summary>
        /// Event for changing the current mode.
        /// </summary>
        public event ChangeModeHandler ChangeFeature
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_changeModeEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_changeModeEvent -= value;
            }
        }

        /// <summary>
        /// Event for stacking a mode on top of the current mode.
        /// </summary>
        /// <returns></returns>
        public event ChangeModeHandler StackFeature
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                m_stackModeEvent += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                m_stackModeEvent -= value;
            }
        }

        public Func<IFeature> TopFeature
        {
            get { return featureDefaultTopFeatureAccessor; }
            set { featureDefaultTopFeatureAccessor = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this feature is a check feature.
        /// </summary>
        public virtual bool IsCheckFeature
        {
            get { return false; }
        }

        #endregion

        #region IModeEvents Members

        /// <summary>
        /// Checks if a feature is one of our new inspection features
        /// </summary>
        /// <param name="featureId"></param>
        /// <returns></returns>
        public static bool IsInspectionCheckFeature(FEATURE_TYPE featureId)
        {
            switch (featureId)
            {
                case FEATURE_TYPE.INSPECTION_CHECK_POINT:
                case FEATURE_TYPE.INSPECTION_CHECK_LINE:
                case FEATURE_TYPE.INSPECTION_CHECK_SURFACE:
                case FEATURE_TYPE.INSPECTION_CHECK_ROAD:
                case FEATURE_TYPE.INSPECTION_CHECK_PLANE:
                case FEATURE_TYPE.INSPECTION_CHECK_UTILITY:
                case FEATURE_TYPE.INSPECTION_CHECK_AS_BUILT:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This event is handled when our mode has become active.
        /// </summary>
        public virtual bool PreHandleActivate(IFeature pPreviousMode, out bool bSuccess)
        {
            // Indicate that this function calls a lower level activate
            bSuccess = true;
            return false;
        }

        /// <summary>
        /// This event is handled when our mode has become active.
        /// </summary>
        /// <param name="pPreviousMode">The previous mode.</param>
        /// <returns></returns>
        public virtual bool Activate(IFeature pPreviousMode)
        {
            UIFactory.KillKeyboard();

            m_isModeActive = true;
            if (!m_hasBeenActivated)
            {
                m_hasBeenActivated = true;
            }

            NLSmartString msg = FeatureIDToName.FeatureName(this.FeatureID);
            if (!msg.IsEmpty())
            {
                if (GCDocumentManager.Instance.TaskLogger != null)
                {
                    IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Report_FeatureActivated, LoggerFlags.ConfigReport);
                    section.AddText(SCS900Strings.Report_FeatureName, FeatureIDToName.FeatureName(this.FeatureID));
                    if (SCS900ShapeObjectDB.Instance.GetDesignSurface().HasDesignSurface())
                        section.AddText(SCS900Strings.Item_Surface, NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetDesignSurface().GetDesignName()));
                    section.Save();
                }
            }
            MapManager.GetPlanMap().EnableDrawCheckObjects = IsCheckFeature;

            // Check Controller Battery Status
            GlobalTimers.Instance.AddTickHandler(TimerType.SlowTimer, OnUITimer);

            MapManager.GetPlanMap().EnableDrawInspectionAlignment = false;
            MapManager.GetXSectionMap().EnableDrawCheckObjects = IsCheckFeature;

            return true;
        }

        /// <summary>
        /// Checks the controller battery and warns when it is low.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnUITimer(object sender, EventArgs e)
        {
            bool bIS_charging = false;
            int batteryLevel = -1;

            BatteryStatusHelper.GetControllerBatteryStatus(out batteryLevel, out bIS_charging);

            if (!bIS_charging && batteryLevel < 10 && !disableHighPwrBeacon)
            {
                disableHighPwrBeacon = true;
                m_UIFactory.ShowInfoMessage(SCS900Strings.Err_ControllerBatteryLowMessage);
            }
            else if (bIS_charging || batteryLevel > 25)
            {
                disableHighPwrBeacon = false;
            }
        }

        /// <summary>
        /// This event is passed first from the parent compound to the active feature
        /// prior to that child getting a chance to handle the event.  Return true to
        /// stop further handling of the event. 
        /// Called after a higher level feature returns and this one becomes active.
        /// </summary>
        /// <returns></returns>
        public virtual bool Reactivate()
        {
            // reenable by default in case subclass disables it.
            GlobalTimers.Instance.AddTickHandler(TimerType.SlowTimer, OnUITimer);
            m_isModeActive = true;

            return true;
        }

        /// <summary>
        /// This event is handled when our mode has become inactive.
        /// </summary>
        /// <param name="bFromWorkflow"></param>
        /// <returns></returns>
        public virtual bool Deactivate(bool bFromWorkflow)
        {
            GlobalTimers.Instance.RemoveTickHandler(TimerType.SlowTimer, OnUITimer);

            m_isModeActive = false;

            // clear keyboard
            UIFactory.KillKeyboard();

            return true;
        }

        /// <summary>
        /// Restore original state (before man state is changed due to this feature)
        /// </summary>
        /// <returns>True if success</returns>
        public virtual bool RestorePreviousState()
        {
            return true;
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="mapManager">The map manager.</param>
        /// <param name="featureController">The feature controller.</param>
        public virtual void Init(IApplication application, IGCMapManager mapManager, IFeatureController featureController)
        {
            this.m_application = application;
            this.m_UIFactory = application.UIFactory;
            this.m_mainForm = application.MainForm;
            this.m_mapManager = mapManager;
            this.m_featureController = featureController;

            ((IGCMapBaseForm)m_mainForm).SetSwitchViewButton(true);
        }

        /// <summary>
        /// This event is passed first from the parent compound to the active feature
        /// prior to that child getting a chance to handle the event.  Return true to
        /// stop further handling of the event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public virtual bool HandleEvent(object sender, IGenericArgs args)
        {
            return false;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Tests to see if a Job is open.
        /// </summary>
        /// <returns></returns>
        protected bool HasJobOpen()
        {
            return (JobDatabase.DefaultJobDocument != null);
        }

        /// <summary>
        /// Checks to make sure that a job is open.  if none presents, ask the user 
        /// to open a default job for the operation.
        /// </summary>
        /// <returns>True if a job is open, false otherwise</returns>
        protected bool EnsureJobOpen()
        {
            if (!HasJobOpen())
            {
                OpenWorkorder(false, false);
            }

            return HasJobOpen();
        }

        /// <summary>
        /// Activate WO workflow.
        /// </summary>
        /// <param name="bOpenLastJob">if set to <c>true</c> [open last job].</param>
        /// <param name="bHideCancelButton">if set to <c>true</c> [b hide cancel button].</param>
        protected void OpenWorkorder(bool bOpenLastJob, bool bHideCancelButton)
        {
            WorkflowArgsQuickModifier newArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(OpenWOWorkflowArgs));
            {
                newArgs.SetBoolValue(OpenWOWorkflowArgs.HideCancelButton, bHideCancelButton);
                newArgs.SetBoolValue(OpenWOWorkflowArgs.OpenLastWOJob, bOpenLastJob);
                if (bHideCancelButton)
                    newArgs.ResetParamValue(OpenWOWorkflowArgs.SelectedWorkOrder);
            }

            this.StackMode(FEATURE_TYPE.JOB_WORK_ORDER);
        }

        /// <summary>
        /// Executes the workflow.
        /// </summary>
        /// <param name="workflow">The workflow.</param>
        /// <returns>True if success.</returns>
        public virtual bool ExecuteWorkflow(IWorkflow workflow)
        {
            bool returnValue = true;

            try
            {
                // Suspend sounds.
                m_application.SoundManager.SuspendSound(SoundType.SOUND_RTK_CHANGE,
                    SoundType.SOUND_FINE_THRESHOLD, SoundType.SOUND_COARSE_THRESHOLD);

                // First check to see if the mode is the top of the mode and we need tp pop it off the mode stack.
                BaseFeature topFeature = TopFeature.Invoke() as BaseFeature;
                if (topFeature == this || topFeature == null)
                {
                    // Set the handles
                    if (!workflow.IsTransparentWindow)
                    {
                        // Get the background image from the main form.
                        NLSmartBitmap image = ((IGCForm)m_mainForm).GetAsBackground();
                        workflow.Background = image; // set to null if workflow didn't return the image.
                    }

                    bool deactivated = IsModeActive && !workflow.Args.HideUI && !workflow.IsTransparentWindow;
                    if (deactivated)
                    {
                        // Deactivate this feature.  This is typically a modal loop.
                        Deactivate(true);
                    }

                    workflow.Args.SetData(BaseWorkflowArgs.Feature_Data, this);

                    // Execute the workflow
                    returnValue = workflow.Execute(this.UIFactory, (IGCForm)this.m_mainForm);

                    // Reactivate this feature.
                    if (TopFeature.Invoke() as BaseFeature == this && deactivated)
                    {
                        Reactivate();
                    }

                    // remove "Feature_Data" 
                    // when workflow is done. 
                    if(workflow.Args.UseCount == 0)
                        workflow.Args.SetData(BaseWorkflowArgs.Feature_Data, null);
                }
                else //not at the top of the mode so pass the act of executing it to it.
                {
                    return topFeature.ExecuteWorkflow(workflow);
                }
            }
            finally
            {
                // Restore all sounds regardless of exceptions.
                m_application.SoundManager.ResumeAll();
            }

            return returnValue;
        }

        /// <summary>
        /// Executes the workflow.
        /// </summary>
        /// <param name="workflowType">Type of the workflow.</param>
        /// <returns>True on success.</returns>
        public bool ExecuteWorkflow(WORKFLOW_TYPE workflowType)
        {
            return ExecuteWorkflow(WorkflowManager.Instance.CreateWorkflow(workflowType));
        }

        /// <summary>
        /// Changes the mode.
        /// </summary>
        /// <param name="newMode">The new mode.</param>
        /// <returns></returns>
        protected virtual IFeature SwitchMode(FEATURE_TYPE newMode)
        {
            // See which of the modes is target.
            IFeature target = TopFeature.Invoke();
            if (target == null)
                target = this;

            if (m_changeModeEvent != null)
            {
                return m_changeModeEvent(target, new FeatureChangeArgs(newMode));
            } 
            
            return null;
        }

        /// <summary>
        /// Stacks a mode on top of the current mode.
        /// </summary>
        /// <param name="newMode">The new mode.</param>
        /// <returns></returns>
        protected IFeature StackMode(FEATURE_TYPE newMode)
        {
            IFeature target = TopFeature.Invoke();
            if (target == null)
                target = this;

            if (m_stackModeEvent != null)
            {
                return m_stackModeEvent(target, new FeatureChangeArgs(newMode));
            }
            return null;
        }
        #endregion

        #region Common 'UI' operations
        /// <summary>
        /// Performs site calibration.
        /// </summary>
        /// <returns></returns>
        protected bool DoSiteCalibration()
        {
            int pointWithCoordsCount = 0;
            int pointWithElevCount = 0;
            NLExtents dbExtents = new NLExtents();
            IEnumerator<IGCPoint> iter = SCS900ShapeObjectDB.Instance.GetControlPoints(dbExtents).GetEnumerator();
            while (iter.MoveNext())
            {
                NLLocation loc = (iter.Current as INLPointLocation).Location;
                if (loc.IsVerticalValid())
                {
                    pointWithElevCount++;
                }
                if (loc.IsValid())
                {
                    pointWithCoordsCount++;
                }
            }

            if (pointWithCoordsCount == 0 || pointWithElevCount  == 0)
            {
                IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.PLACE_CONTROL_POINT);
                if (!ExecuteWorkflow(workflow))
                {
                    return false;
                }
                return true;
            }
            WorkflowManager.Instance.ReloadAllParams();

            if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated() &&
                (CalibrationArgs.CalibrationLocked.BoolValue || SCS900ShapeObjectDB.Instance.GetPoints(dbExtents).Count() != 0))
            {
                string strStartupCalibration = string.Empty;
                Brimeto.SCS900.Framework.Settings.SiteSettings.Instance.ReadSetting("", "StartupCalibration", ref strStartupCalibration);
                if (strStartupCalibration.Length == 0)
                {
                    m_UIFactory.ShowErrorMessage(SCS900Strings.Err_CalibrationNotInSite);
                    return false;
                }
            }

            bool resumeCalc;
            bool bStartOver;

            resumeCalc = false;
            bStartOver = false;
            string calibrationPoints = CalibrationArgs.CalibrationPoints.StringValue;
            CalibrationPointList calibrationResults = new CalibrationPointList();
            if (string.IsNullOrEmpty(calibrationPoints) == false)
            {
                StringReader stringReader = new StringReader(calibrationPoints);
                calibrationResults.ReadXml(stringReader);
            }
            if (calibrationResults._CalibrationPointList.Count > 0)
            {
                if (UIFactory.ShowMessageBox(SCS900Strings.Msg_ResumeUnfinishedCalibQuery, MessageBoxType.YesNo) ==
                    MessageBoxResultType.No)
                {
                    resumeCalc = false;
                    bStartOver = true;
                }
                else
                {
                    resumeCalc = true;
                    bStartOver = false;
                }
            }

            IWorkflow workflow2 = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SITE_CALIBRATION);

            {
                workflow2.Args.SetData(CalibrationArgs.StartOver, bStartOver);
            }
            {
                workflow2.Args.SetData(CalibrationArgs.ResumeCalibration, resumeCalc);
            }
            if (ExecuteWorkflow(workflow2))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Bench My Rover workflow.
        /// </summary>
        protected bool BenchMyRover()
        {
            // get the called workflow's current preference & save it
            bool bUseQuickReleasePref = ConnectGPSArgs.LastUseQuickRelease.BoolValue;

            bool result = ExecuteWorkflow(WORKFLOW_TYPE.BENCH_MY_ROVER);

            if (result == false)
            {
                // get the param from WorkflowManager
                WorkflowArgsQuickModifier connectGPS_QuickModifier =
                    WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ConnectGPSArgs));
                // programmatically set the value 
                connectGPS_QuickModifier.SetBoolValue(ConnectGPSArgs.LastUseQuickRelease, bUseQuickReleasePref);

                if (UIFactory.ShowMessageBox(SCS900Strings.Info_CancelBenchMyRoverConfirmationFormat(SCS900Strings.Log_BenchMyRover), MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                {
                    // clear the measured deltas
                    WorkflowArgsQuickModifier benchMyRover_QuickModifier =
                        WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BenchMyRoverArgs));
                    benchMyRover_QuickModifier.SetDoubleValue(BenchMyRoverArgs.DeltaNorthing, NLConstants.MissingValue);
                    benchMyRover_QuickModifier.SetDoubleValue(BenchMyRoverArgs.DeltaEasting, NLConstants.MissingValue);
                    benchMyRover_QuickModifier.SetDoubleValue(BenchMyRoverArgs.DeltaElevation, NLConstants.MissingValue);
                    return false;
                }
                return BenchMyRover();
            }

            if (!BenchMyRoverRecheckSystem(bUseQuickReleasePref, true))
            {
                return BenchMyRover();
            }

            // after Recheck, prompt to let user choose update base loc or not.
            if (UIFactory.ShowMessageBox(SCS900Strings.Txt_UpdateBaseLocation, MessageBoxType.YesNo) ==
                MessageBoxResultType.Yes)
            {
                NLGeodeticLocation newLocation;
                GPSInterface.TheReceivers.GetBasePositionFromRover(out newLocation);

                if (UpdateBaseLocation(newLocation))
                {
                    //log: (when success)
                    if (GCDocumentManager.Instance.TaskLogger != null)
                    {
                        IGCTaskSection logSection = GCDocumentManager.Instance.TaskLogger.StartSection(
                           SCS900Strings.Workflow_UpdateBaseLocation, LoggerFlags.Disp_performance_data);

                        logSection.AddText(SCS900Strings.Log_BaseLatitude
                            , Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Latitude)
                                .ToString(ConnectGPSArgs.NewBaseLat.DoubleValue, false, false));
                        logSection.AddText(SCS900Strings.Log_BaseLongitude
                            , Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Longitude)
                                .ToString(ConnectGPSArgs.NewBaseLng.DoubleValue, false, false));

                        logSection.AddText(SCS900Strings.Log_BaseHeight
                            , Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HeightOrElev)
                            .ToString(ConnectGPSArgs.NewBaseHt.DoubleValue, false, true));
                        logSection.AddText(SCS900Strings.Log_BaseNorthing
                            , Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EastingOrNorthing)
                                .ToString(ConnectGPSArgs.NewBaseNorthing.DoubleValue, false, true));
                        logSection.AddText(SCS900Strings.Log_BaseEasting
                            , Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EastingOrNorthing)
                                .ToString(ConnectGPSArgs.NewBaseEasting.DoubleValue, false, true));
                        logSection.AddText(SCS900Strings.Log_BaseElevation
                            , Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HeightOrElev)
                            .ToString(ConnectGPSArgs.NewBaseElevation.DoubleValue, false, true));
                        logSection.Save();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Update base location with new location.
        /// </summary>
        /// <param name="newLoc">new location</param>
        /// <returns>true is success.</returns>
        protected bool UpdateBaseLocation(NLGeodeticLocation newLoc)
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.QUICK_LINK_UPDATE_BASE_LOC);

            workflow.Args.SetData(BenchMyRoverArgs.NewBaseLoc, newLoc);

            if (ExecuteWorkflow(workflow))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Re-check system setup.
        /// </summary>
        /// <param name="bUseQuickRelease">Is using quick relase.</param>
        /// <param name="bNeedBackButton">Whether need to show back button.</param>
        /// <returns>True on success.</returns>
        protected bool BenchMyRoverRecheckSystem(bool bUseQuickRelease, bool bNeedBackButton)
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.BENCH_MY_ROVER_RECHECK);

            workflow.Args.SetData(ChangeMeasureMethodWorkflow.IgnoreMachineTypeSelection, true);

            // Show back button
            workflow.Args.SetData(ChangeMeasureMethodWorkflow.ShowBackButton_Param, bNeedBackButton);
            bool result;
            {
                result = ExecuteWorkflow(workflow);

                // get the param from WorkflowManager
                WorkflowArgsQuickModifier connectGPS_QuickModifier = 
                    WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ConnectGPSArgs));
                // programmatically set the value 
                connectGPS_QuickModifier.SetBoolValue(ConnectGPSArgs.LastUseQuickRelease, bUseQuickRelease);
            }

            if (result && ControlPointArgs.OutOfToleranceOption.IntValue == 2)
            {
                UIFactory.ShowInfoMessage(SCS900Strings.Info_BenchMyRoverCompletedFormat(SCS900Strings.Log_BenchMyRover));
            }
            return result;
        }

        /// <summary>
        /// Data shift workflow.
        /// </summary>
        protected void MeasureDatumShift()
        {
            // get the called workflow's current preference & save it
            bool bUseQuickReleasePref = ConnectGPSArgs.LastUseQuickRelease.BoolValue;

            if (!ExecuteWorkflow(WORKFLOW_TYPE.MEASURE_DATUM_SHIFT_AND_BASE))
                return;

            // save the preference
            // get the param from WorkflowManager
            WorkflowArgsQuickModifier connectGPS_QuickModifier =
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ConnectGPSArgs));
            // programmatically set the value 
            connectGPS_QuickModifier.SetBoolValue(ConnectGPSArgs.LastUseQuickRelease, bUseQuickReleasePref);
        }

        #endregion
    }
}
