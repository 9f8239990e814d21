/*
 * Abstract base for field-work features that supplies shared UI state, menu construction, value
 * formatting and common menu handlers, while subclasses implement the abstract hooks for bars, map
 * frames, keys, status items and drawing. Menu items are built through m_UIFactory and bound to
 * handlers, and most handlers start a workflow from WorkflowManager.Instance and hand it to
 * ExecuteWorkflow. m_StockpileScanTimer is the shared busy signal: while it is non-null, the log,
 * about, check-report, enter and cancel handlers return without acting. Connection state, pole
 * height and licensing come from the GCDocumentManager singleton, and every number is formatted by
 * a formatter fetched from Formatters.Instance. Init must run before the menus are used, because
 * it calls base.Init and then stores the feature controller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Global;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.Notelib;
using Brimeto.Notelib.Events;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Events;
using Brimeto.SCS900.Draw;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.History;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.Framework.Tools;
using Brimeto.SCS900.Framework.Data.RefLines;
using Brimeto.SCS900.Framework.Data.Codes;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// A base class for use during field work features/workflows.
    /// </summary>
	public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
	{
        #region private & protected members
        /// <summary>
        /// Enter-key button, exposed read-only through EnterKey; EnterKeyClicked is the handler
        /// that forwards a press to OnEnter.
        /// </summary>
        protected IGCBitmapButtonControl m_enterKey;
        protected IGCBitmapButtonControl m_homeKey;
        protected IGCStatusBarItem m_featureItem;
        protected IGCStatusBarItem m_featureItem1; //=> heartbeat status item
        protected IGCStatusBarGPSItem m_GpsItem;
        protected IGCStatusBarItem m_NoConnectionItem;
        protected IGCStatusBarTSItem m_TSItem;
        protected IGCStatusBarBatteryItem m_BatteryItem;
        protected IGCStatusBarRemoteAssistanceItem m_RemoteAssistanceItem;
        protected IGCStatusBarHeartbeatStatusItem m_HeartbeatStatusItem;
        protected OverlappingStatusItemsController m_StatusbarOverlappingItems;
        protected IGCStatusBarWANItem m_WanItem;
        protected IGCStatusBarModeItem m_ModeItem;   

        protected bool m_bWaitingForRestorePreviousState;

        /// <summary>
        /// Serves as a busy flag: any non-null value makes onLog, OnAboutClicked, onCheckReport,
        /// EnterKeyClicked and cancelClicked return at once, so no workflow or key action starts
        /// while it is set.
        /// </summary>
        protected Timer m_StockpileScanTimer;

        protected IGCBitmapButtonControl m_featureKey;

        private static Func<SCS900Polyline, IGCPolyline> polylineConverter;

        /// <summary>
        /// A flag indicating whether or not the Add button should be added to the left 
        /// top bar.
        /// </summary>
        protected bool m_addFeatureButton = true;

        /// <summary>
        /// A flag indicating whether or not the Ref Line menu item should be displayed.
        /// Default is true.
        /// </summary>
        protected bool m_bShowRefLineMenuItem = true;
        #endregion


        protected abstract bool SupportsSwitchView { get; }

        #region Top Controls (BAR's) Related stuff
        /// <summary>
        /// Remove all the left side and mapframe controls
        /// </summary>
        protected virtual void RemoveLeftBars()
        {
        }

        /// <summary>
        /// Subclasses build their own top and left bars; the base RemoveLeftBars above is empty, so
        /// whatever AddLeftBars adds can only be taken down by an override of RemoveLeftBars.
        /// </summary>
        protected abstract void AddTopControls();
        protected abstract void AddLeftBars();
        #endregion

        #region MapFrame/Drawing Related stuff
        /// <summary>
        /// Map-frame lifecycle hooks; CurrentMapFrame lets shared code reach whichever frame the
        /// subclass treats as active.
        /// </summary>
        protected abstract void AddMapFrames();
        protected abstract IGCMapFrame CurrentMapFrame();
        protected abstract void RemoveMapFrames();
        #endregion

        #region Key Handlers
        /// <summary>
        /// OnEnter and OnCancel are reached through EnterKeyClicked and cancelClicked, which skip
        /// them while m_StockpileScanTimer is set.
        /// </summary>
        protected abstract void OnEnter();
        protected abstract void OnCancel();
        protected abstract bool PowerDownDevice();
        protected abstract bool SaveCurrentPosition();
        #endregion

        #region Misc event handlers
        /// <summary>
        /// Besides serving as a menu handler, siteMeasurementsClicked is called directly by
        /// OnMeasureMenuClicked when machine measureup is disabled, so it must accept the sender
        /// and arguments of the Measure menu click.
        /// </summary>
        protected abstract void siteMeasurementsClicked(object sender, EventArgs e);
        protected abstract void OnTSMenu(object sender, EventArgs e);
        protected abstract void OnGPSMenu(object sender, EventArgs e);
        protected abstract void OnMeasureCtrlPtsMenu(object sender, EventArgs e);
        protected abstract void machineMeasureupClicked(object sender, EventArgs e);
        #endregion

        #region Status Item related stuff
        //status item handling
        protected abstract void TSStatusItemClicked(int iItemNo);
        protected abstract void GPSStatusItemClicked(int itemNo);

        public abstract void UpdateBatteryItem();

        //this function is abstract because it is hard to tell what the appropriate collection of features is for each feature to use, and it seems that the logic may
        //be very different for different workflows
        protected abstract void FeatureStatusItemClicked(object sender, MouseEventArgs e);
        protected abstract IGCStatusBarItem GetFeatureStatusItem();
        #endregion

        #region Drawing
        protected abstract bool RecordIssueReport(CurrentPositionTempPoint currentPos);

        protected abstract bool DisplayIssueReport(IGCPoint point);
        protected abstract void DrawNewPoint(IGCPoint point);
        protected abstract void DrawNewLine(IGCPolyline line);
        #endregion    


        #region public access methods

        /// <summary>
        /// Determin whether instrument is connected via Connectivity module, only used by Workflow
        /// </summary>
        /// <returns>true if instrument is connected, false otherwise.</returns>
        public static bool IsInstrumentConnected()
        {
            // Static, so a workflow can ask for connection state without holding a feature
            // instance; the answer comes straight from GCDocumentManager.Instance.
            return GCDocumentManager.Instance.IsInstrumentConnected();
        }

        /// <summary>
        /// Determin whether GPS is connected via Connectivity module, only used by Workflow
        /// </summary>
        /// <returns>true if GPS is connected, false otherwise.</returns>
        public static bool IsGPSConnected()
        {
            // Same pass-through as IsInstrumentConnected, for the GPS receiver.
            return GCDocumentManager.Instance.IsGPSConnected();
        }

        /// <summary>
        /// Gets the Pole Height from Sensor Setup -> Current Job config. Per current measure mode.
        /// </summary>
        /// <returns>Current pole height</returns>
        public static double GetCurrentPoleHeight(MEASUREMODE measureMode)
        {
            // The height depends on the measure mode passed in, so callers must supply the mode
            // they are about to measure with.
            return GCDocumentManager.Instance.GetCurrentPoleHeight(measureMode);
        }

        public IGCBitmapButtonControl HomeKey
        {
            get { return m_homeKey; }
        }

        public IGCBitmapButtonControl EnterKey
        {
            get
            {
                return m_enterKey;
            }
        }
        #endregion

        #region Buttons' and Menu's slots
        /// <summary>
        /// Builds a new menu item on every call by mapping the enum value to a label, an icon
        /// resource name, an integer passed through to CreateMenuItem and the handler for the
        /// click. It is virtual, so a subclass can add or replace cases; CreateMainMenuItems
        /// obtains its Stake or Navigate entry through this method, so an override changes that
        /// entry as well.
        /// </summary>
        protected virtual IGCMenuItem GetMenuItem(MenuItems item)
        {
            switch (item)
            {
                case MenuItems.MI_CHANGECHECKOBJECT:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ChangeCheckObj, "PNG_32x32_CheckOb", 7, new EventHandler(ChangeCheckObject));
                case MenuItems.MI_CHANGESTAKEOBJECT:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ChangeStakeObject, "PNG_32x32_ChangeStakeObject", 7, new EventHandler(ChangeStakeObject));
                case MenuItems.MI_STAKE:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Stake, "PNG_32x32_Stake", 9, new EventHandler(SwitchToStakeObjectMode));
                case MenuItems.MI_STAKEOUTSETTINGS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_StakeoutSettings, "PNG_32x32_Stake_Opt", 7, new EventHandler(stakeoutSettingsMenuClicked));
                case MenuItems.MI_NAVIGATE_TO_POINT:
                    // Navigate is bound to SwitchToDefaultMode; CreateMainMenuItems uses this item
                    // in place of Stake when neither the Stakeout nor the Roading module is
                    // licensed.
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Navigate, "PNG_32x32_Nav", 9, new EventHandler(SwitchToDefaultMode));
                case MenuItems.MI_SURFACEOFFSET:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Title_SurfaceOffset, "PNG_32x32_Stake_Opt", 7, new EventHandler(surfaceOffsetMenuClicked));
                case MenuItems.MI_VIEWLOG:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Log, "PNG_32x32_AddPoint", 9 , new EventHandler(onLog));
                case MenuItems.MI_ABOUT:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_About, "PNG_32x32_FGCLogo", 9, new EventHandler(OnAboutClicked));
                case MenuItems.MI_SETTINGS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Btn_Settings, "PNG_32x32_Settings", 9, new EventHandler(onSettings));
                case MenuItems.MI_SITESETTINGS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_SiteSettings, "PNG_32x32_SiteSet", 9, new EventHandler(onSiteSettings));
                case MenuItems.MI_LINESTATION:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_NewStation, "PNG_32x32_Station", 7, new EventHandler(stakeoutNewStation));
                case MenuItems.MI_LINESTAKEOUTSETTINGS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_LineOptions, "PNG_32x32_Option", 7, new EventHandler(OnStakeoutLineSettingsClicked));
                case MenuItems.MI_CHECKREPORT:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_GradeCheckReport, "PNG_32x32_CheckRep", 7, new EventHandler(onCheckReport));
                case MenuItems.MI_DEFINE_PLANE:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_DefinePlane, "PNG_32x32_DefinePlane", 7, new EventHandler(definePlaneClicked));
                case MenuItems.MI_AVOIDANCE_ZONE_SETTINGS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_AvoidanceZoneSettings, "png_32x32_DisplayOptions", 7, new EventHandler(avoidanceZoneSettingsClicked));
                case MenuItems.MI_HEARTBEAT:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_HeartbeatSettings, "PNG_32x32_Heartbeat", 0, new EventHandler(OnHeartbeatSettingsClicked));
                case MenuItems.MI_CONFIGURE_TOPBARS:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ConfigureTopBars, "PNG_32x32_Configure_Top_Bars", 9, new EventHandler(ConfigureTopbars));
                case MenuItems.MI_UTILITY_LOCATOR_SETUP:
                    return m_UIFactory.CreateMenuItem(SCS900Strings.Txt_LocatorSetup, "PNG_32x32_Locator", 9, new EventHandler(OnUtilityLocatorSetup));
                default:
                    // Any value without a case yields null, and callers receive no menu item for
                    // it.
                    return null;
            }
        }

        #endregion

        public override void Init(IApplication application, IGCMapManager mapManager, IFeatureController featureController)
        {
            // base.Init runs first, and the controller is assigned afterward, so at the end of
            // Init m_featureController holds the argument passed here.
            base.Init(application, mapManager, featureController);
            m_featureController = featureController;
        }

        #region misc functions

        /// <summary>
        /// Fetches the HorizontalDistance formatter on each call and passes forEdit and appendUnits
        /// straight through.
        /// </summary>
        protected NLSmartString FormatHorizontalDistance(double distance, bool forEdit, bool appendUnits)
        {
            return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalDistance).ToString(distance, forEdit, appendUnits);
        }

        /// <summary>
        /// Shorthand for display use: not formatted for editing, units appended.
        /// </summary>
        protected NLSmartString FormatHorizontalDistance(double distance)
        {
            return FormatHorizontalDistance(distance, false, true);
        }

        /// <summary>
        /// Calls the three-argument overload with units appended and forEdit passed on; overload
        /// resolution prefers that overload because it needs no default argument, so this method
        /// does not call itself.
        /// </summary>
        protected NLSmartString FormatHorizontalDistance(double distance, bool ignoreMapUnits, bool useMapUnits, bool forEdit = false)
        {
            return FormatHorizontalDistance(distance, forEdit, true);
        }

        protected NLSmartString FormatStation(double distance, ICustomDoubleFormatter customDoubleFormatter, bool forEdit)
        {
            // The station format is stored as an integer in OpenWOWorkflowArgs.StationFormat and
            // is cast to StationFormats here; the cast succeeds even for an integer with no named
            // enum member.
            StationFormats stationFormat = (StationFormats)OpenWOWorkflowArgs.StationFormat.IntValue;
            // The custom formatter and the station format are both handed to Formatters, which
            // returns the formatter; unlike the distance helpers, this one takes no units flag.
            IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station, customDoubleFormatter, stationFormat);
            return formatter.ToString(distance, forEdit);
        }

        protected NLSmartString FormatVerticalDistance(double distance, bool forEdit, bool appendUnits)
        {
            // Mirrors the horizontal-distance helper, using the VerticalDistance formatter.
            return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalDistance).ToString(distance, forEdit, appendUnits);
        }

        /// <summary>
        /// Angles go through the HorizontalAngle formatter with only the forEdit flag.
        /// </summary>
        protected NLSmartString FormatHA(double dHorzAngle, bool bForEdit)
        {
            return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalAngle).ToString(dHorzAngle, bForEdit);
        }

        /// <summary>
        /// The value is formatted with the VerticalAngle formatter, whatever the parameter name
        /// suggests.
        /// </summary>
        protected NLSmartString FormatVA(double dHorzAngle, bool bForEdit)
        {
            return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalAngle).ToString(dHorzAngle, bForEdit);
        }

        /// <summary>
        /// Convert Lat value to NLSmartString.
        /// </summary>
        /// <param name="dLat"></param>
        /// <returns></returns>
        protected NLSmartString FormatLatitude(double dLat, bool forEdit)
        {
            // Latitude and longitude each use their own formatter type, so their display follows
            // whatever settings Formatters applies to those types.
            return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Latitude).ToString(dLat, forEdit);
        }

        /// <summary>
        /// Convert Lng value to NLSmartString.
        /// </summary>
        /// <param name="dLng"></param>
        /// <returns></returns>
        protected NLSmartString FormatLongitude(double dLng, bool forEdit)
        {
            return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Longitude).ToString(dLng, forEdit);
        }
        #endregion


        #region common menu events
        protected virtual void onLog(object sender, EventArgs e)
        {
            // A running stockpile scan blocks opening the log.
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            // The workflow is created by type and then run through ExecuteWorkflow, the same
            // two-step pattern the about handler uses.
            IWorkflow viewLogWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_VIEWLOG);
            ExecuteWorkflow(viewLogWorkflow);
        }
        protected virtual void ConfigureTopbars(object sender, EventArgs e)
        {
            IWorkflow configureTopbarsWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_CONFIGURE_TOPBARS);

            // Both topbar modes are stored in the workflow's Args before ExecuteWorkflow, so they
            // are already in place when the workflow starts: the first under the
            // CONFIGURE_TOPBARS_MODE_NAME constant, the second under the
            // ConfigureTopbarsSecondMode key.
            configureTopbarsWorkflow.Args.SetData(TopbarSettingsArg.CONFIGURE_TOPBARS_MODE_NAME,
                                                TopbarSettingsArg.MeasureFirstTopbar);

            configureTopbarsWorkflow.Args.SetData("ConfigureTopbarsSecondMode",
                                    TopbarSettingsArg.MeasureSecondTopbar);

            ExecuteWorkflow(configureTopbarsWorkflow);
        }

        /// <summary>
        /// Bound to the MI_HEARTBEAT menu item; all the work is left to RunHeartbeatWorkflow.
        /// </summary>
        private void OnHeartbeatSettingsClicked(object sender, EventArgs e)
        {
            RunHeartbeatWorkflow();
        }
        private void OnAboutClicked(object sender, EventArgs e)
        {
            // Same scan guard as onLog, so the about screen cannot open during a scan.
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            IWorkflow aboutWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_ABOUT);
            ExecuteWorkflow(aboutWorkflow);
        }

        protected virtual void onCheckReport(object sender, EventArgs e)
        {
            if(m_StockpileScanTimer != null)
            {
                return;
            }
        }
        #endregion


        #region common statusbar item highlight

        /// <summary>
        /// Private handler for the enter key; it adds the scan guard in front of the subclass's
        /// OnEnter.
        /// </summary>
        private void EnterKeyClicked(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            OnEnter();
        }

        /// <summary>
        /// Virtual, so a subclass can change how cancel is handled; the base version applies the
        /// scan guard and then calls OnCancel.
        /// </summary>
        protected virtual void cancelClicked(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            this.OnCancel();
        }
        #endregion

        /// <summary>
        /// When machine measureup is not enabled, the click goes straight to
        /// siteMeasurementsClicked with the same sender and arguments, and no submenu appears;
        /// otherwise the user picks between site measurements and machine measureup.
        /// </summary>
        private void OnMeasureMenuClicked(object e, EventArgs f)
        {
            if (MeasurementSettingWorkflowArgs.EnableMachineMeasureup.BoolValue != true)
            {
                siteMeasurementsClicked(e, f);
                return;
            }
            IGCMenuItem[] menuArray = {
                m_UIFactory.CreateMenuItem(SCS900Strings.Menu_SiteMeasurements, "PNG_32x32_AddPoint", 9, new EventHandler(siteMeasurementsClicked)),
                m_UIFactory.CreateMenuItem(SCS900Strings.Menu_MachineMeasureup, "PNG_32x32_StakeMenu_MachineMeasureup", 9, new EventHandler(machineMeasureupClicked) ),
            };
            // Shows the two-item submenu under the Measure title, and each item calls its own
            // handler when chosen.
            m_mainForm.DisplayMenu(menuArray, SCS900Strings.Menu_Measure, false);
 
        }

        /// <summary>
        /// Builds the main menu in a fixed order: Site, GPS, Import/Export, Measure, Stake or
        /// Navigate, Check, COGO, then Exit last. Site, GPS, Measure, Exit and one of Stake or
        /// Navigate are always present, so the menu has between five and eight items, and the list
        /// capacity of 10 only sets its starting size. For example, with only Measure licensed and
        /// no BNA build, the menu has seven items: Site, GPS, Import/Export, Measure, Navigate,
        /// COGO and Exit.
        /// </summary>
        private IGCMenuItem[] CreateMainMenuItems()
        {
            List<IGCMenuItem> btnList = new List<IGCMenuItem>(10);

            btnList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Site, "PNG_32x32_Project", 9, new EventHandler(ShowSiteMenu)));

            btnList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Gps, "PNG_32x32_gps", 9, new EventHandler(OnGPSMenu)));

            // Import/Export appears if any one of Stakeout, Measure or Connectivity is licensed;
            // the || chain stops at the first licensed module.
            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) || GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure) || GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Connectivity))
            {
                btnList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ImportExport, "PNG_32x32_Export", 7, new EventHandler(ShowImportExportMenu)));
            }

            btnList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Measure, "PNG_32x32_Send", 9, new EventHandler(OnMeasureMenuClicked)));

            // Exactly one of Stake or Navigate is always added, so the menu always offers one of
            // the two.
            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) || GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Roading))
            {
                btnList.Add(GetMenuItem(MenuItems.MI_STAKE));
            }
            else
            {
                btnList.Add(GetMenuItem(MenuItems.MI_NAVIGATE_TO_POINT)); 
            }

            // The Check entry depends on the build flag, not on licensing.
            if (GCDocumentManager.Instance.IsBNABuild)
            {
                btnList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Check, "PNG_32x32_Check", 9, new EventHandler(SelectCheckObject)));
            }

            // COGO needs any one of the Measure, Stakeout or Roading licences.
            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure) || GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) || GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Roading))
            {
                btnList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_COGO, "PNG_32x32_cogo", 9, new EventHandler(ShowCogoMenu)));
            }

            // Exit is added last, so it is always the final entry; its label is built from fixed
            // text passed to Menu_ExitFormat.
            btnList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ExitFormat(NLSmartString.FromFixedText("Feature_FieldWork")), "PNG_32x32_back", 9, new EventHandler(ExitApplication)));

            return btnList.ToArray();
        }

    }
}
