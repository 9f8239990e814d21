// Stand-in for the host application: the UI factory's status items, bars, dialogs, grids, special controls and images.
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.UI
{
    public partial interface IGCUIFactory
    {
        IGCMenuItem CreateMenuItem(NLSmartString text, string icon, ICON_SIZE size, EventHandler handler);

        IGCStatusBarModeItem CreateModeStatusItem(StatusItemEventHandler handler);

        IGCStatusBarGPSItem CreateGPSStatusItem(StatusItemEventHandler handler);

        IGCStatusBarTSItem CreateTSStatusItem(StatusItemEventHandler handler);

        IGCStatusBarBatteryItem CreateBatteryStatusItem(StatusItemEventHandler handler);

        IGCStatusBarRemoteAssistanceItem CreateRemoteAssistanceStatusItem(StatusItemEventHandler handler);

        IGCStatusBarHeartbeatStatusItem CreateHeartbeatStatusItem(StatusItemEventHandler handler);

        IGCStatusBarWANItem CreateWANStatusItem(StatusItemEventHandler handler);

        IGCStatusBarItem CreateNoConnectionItem();

        IGCStatusBarFxlItem CreateFxlStatusItem();

        IGCCheckMeasurementTypeItem CreateCheckFeatureStatusItem(bool enabled, CheckMeasurementType measurementType);

        IGCRandomFixedStakeoutItem CreateRandomFixedStakeoutItem();

        IGCStatusBarItem CreateSurfaceMeasurePointStatusItem();

        IGCStatusBarItem CreateNonSurfaceMeasurePointStatusItem();

        IGCStatusBarItem CreateMeasureSurfaceLineStatusItem();

        IGCStatusBarItem CreateMeasureNonSurfaceLineStatusItem();

        IGCStatusBarItem CreateStakeoutFeatureStatusItem(bool enabled);

        IGCStatusBarItem CreateStakeoutCatchPointStatusItem(bool enabled);

        IGCStatusBarItem CreateStakeoutSideSlopeStatusItem(bool enabled);

        IGCStatusBarItem CreateStakeoutRoadFeatureStatusItem(bool enabled);

        IGCStatusBarItem CreateStakeoutRoadCatchPointStatusItem(bool enabled);

        IGCStatusBarItem CreateStakeoutRoadLocationStatusItem(bool enabled);

        IScrollingTopbarItem CreateScrollingTopbarItem();

        ICutFillScrollingTopbarItem CreateCutFillScrollingTopbarItem();

        IScrollingTopbarControl CreateScrollingTopbarControl();

        /// <summary>A fixed top bar; it is also the tool bar some features keep it as.</summary>
        GCFixedTopbarControl CreateFixedTopbarControl();

        ILightbar CreateLightbar();

        IUtilityDashboard CreateStopLightbar();

        IToolbar GetToolbar();

        IFxlToolbar CreateFxlToolBar();

        IGCSimpleChoiceDialog CreateSimpleChoiceDialog();

        IGCSimpleMenuDialog CreateSimpleMenuDialog();

        IGCReportControl CreateReportControl();

        IGCTiltBubbleDrawOperation CreateTiltBubbleDrawOperation();

        IGCDetailModeDrawOperation CreateDetailModeDrawOperation(bool isRemote);

        IGCStickyBitmapButtonControl CreateCurvePointButton(out Action<NLSmartBitmap> changeBitmap);

        IGCBitmapButtonControl CreateFxlSettingsBitmapControl(ref Action setPressed);

        IGCBitmapButtonControl CreateFxlSettings1BitmapControl(ref Action setPressed);

        IGCStickyBitmapButtonControl CreateFxlStickyBitmapControl();

        IGCLevelControl CreateLevelControl();

        IGCBitmapButtonControl CreateDRControlPanelButton();

        IGCBitmapButtonControl CreateEdmModeControlPanelButton();

        IGCBitmapButtonControl CreateTracklightControlPanelButton();

        IGCBitmapButtonControl CreateLevelControlPanelButton();

        IGCBitmapButtonControl CreateAutoLockControlPanelButton();

        IGCBitmapButtonControl CreateTurnToControlPanelButton();

        IGCBitmapButtonControl CreateSearchControlPanelButton();

        IGCBitmapButtonControl CreateLaserControlPanelButton();

        IGCBitmapButtonControl CreateJoystickControlPanelButton();

        IGCCameraControl CreateCameraControl();

        IGCFileControl CreateFileControl(Func<Exception, string, bool> exceptionHandler);

        IGCFolderControl CreateFolderControl();

        IGCFxlCodeListEditControl CreateFxlCodeListEditControl();

        IGCJoystickControl CreateJoystickControl();

        IGCSatelliteViewControl CreateSatelliteViewControl();

        IGCTiltBubbleControl CreateTiltEbubbleControl();

        IGCViewImageControl CreateViewImageControl();

        IGCMapFrame CreateMapFrame();

        IGCPanel3DMapControl Create3DMapControl(IGCMap map);

        IGCMapManager GetMapManager();

        IGCGUISettings GetGUISettings();

        NLSmartBitmap GetImage(UIImage image);

        NLSmartBitmap GetAntennaHeightImage();

        NLSmartBitmap GetAntennaQRHeightImage();

        NLSmartBitmap GetTargetHeightImage();

        NLSmartBitmap GetTargetImage(PrismTypes prism, bool tiltable);

        NLSmartBitmap GetOffsetUpImage();

        NLSmartBitmap GetOffsetDownImage();

        NLSmartBitmap GetOffsetLeftImage();

        NLSmartBitmap GetOffsetRightImage();

        NLSmartBitmap GetOffsetSurfaceUpImage();

        NLSmartBitmap GetOffsetSurfaceDownImage();

        NLSmartBitmap GetWorkflowDividerImage();
    }

    /// <summary>What the factory knows of the device it runs on.</summary>
    public interface IGCGUISettings
    {
        bool IsOnCEDevice();
    }

    /// <summary>The headless device: a desktop, not a Windows CE handheld.</summary>
    public class GCGUISettings : IGCGUISettings
    {
        public bool IsOnCEDevice()
        {
            return false;
        }
    }

    public partial class GCUIFactory
    {
        private readonly GCGUISettings guiSettings = new GCGUISettings();

        private readonly GCToolbar toolbar = new GCToolbar();

        /// <summary>The map manager the start created; GetMapManager gives it back.</summary>
        public IGCMapManager MapManager { get; set; }

        /// <summary>The left tool bar of the main form (one for the application).</summary>
        public GCToolbar Toolbar
        {
            get { return toolbar; }
        }

        public IGCMenuItem CreateMenuItem(NLSmartString text, string icon, ICON_SIZE size, EventHandler handler)
        {
            return new GCMenuItem(text, icon, (int)size, handler);
        }

        public IGCStatusBarModeItem CreateModeStatusItem(StatusItemEventHandler handler)
        {
            return new GCStatusBarItem("Mode", handler);
        }

        public IGCStatusBarGPSItem CreateGPSStatusItem(StatusItemEventHandler handler)
        {
            return new GCStatusBarItem("GPS", handler);
        }

        public IGCStatusBarTSItem CreateTSStatusItem(StatusItemEventHandler handler)
        {
            return new GCStatusBarItem("TS", handler);
        }

        public IGCStatusBarBatteryItem CreateBatteryStatusItem(StatusItemEventHandler handler)
        {
            return new GCStatusBarItem("Battery", handler);
        }

        public IGCStatusBarRemoteAssistanceItem CreateRemoteAssistanceStatusItem(StatusItemEventHandler handler)
        {
            return new GCStatusBarItem("RemoteAssistance", handler);
        }

        public IGCStatusBarHeartbeatStatusItem CreateHeartbeatStatusItem(StatusItemEventHandler handler)
        {
            return new GCStatusBarItem("Heartbeat", handler);
        }

        public IGCStatusBarWANItem CreateWANStatusItem(StatusItemEventHandler handler)
        {
            return new GCStatusBarItem("WAN", handler);
        }

        public IGCStatusBarItem CreateNoConnectionItem()
        {
            return new GCStatusBarItem("NoConnection");
        }

        public IGCStatusBarFxlItem CreateFxlStatusItem()
        {
            return new GCStatusBarItem("Fxl");
        }

        public IGCCheckMeasurementTypeItem CreateCheckFeatureStatusItem(bool enabled, CheckMeasurementType measurementType)
        {
            return new GCStatusBarItem("CheckFeature") { Enabled = enabled, MeasurementType = measurementType };
        }

        public IGCRandomFixedStakeoutItem CreateRandomFixedStakeoutItem()
        {
            return new GCStatusBarItem("RandomFixedStakeout");
        }

        public IGCStatusBarItem CreateSurfaceMeasurePointStatusItem()
        {
            return new GCStatusBarItem("SurfaceMeasurePoint");
        }

        public IGCStatusBarItem CreateNonSurfaceMeasurePointStatusItem()
        {
            return new GCStatusBarItem("NonSurfaceMeasurePoint");
        }

        public IGCStatusBarItem CreateMeasureSurfaceLineStatusItem()
        {
            return new GCStatusBarItem("MeasureSurfaceLine");
        }

        public IGCStatusBarItem CreateMeasureNonSurfaceLineStatusItem()
        {
            return new GCStatusBarItem("MeasureNonSurfaceLine");
        }

        public IGCStatusBarItem CreateStakeoutFeatureStatusItem(bool enabled)
        {
            return new GCStatusBarItem("StakeoutFeature") { Enabled = enabled };
        }

        public IGCStatusBarItem CreateStakeoutCatchPointStatusItem(bool enabled)
        {
            return new GCStatusBarItem("StakeoutCatchPoint") { Enabled = enabled };
        }

        public IGCStatusBarItem CreateStakeoutSideSlopeStatusItem(bool enabled)
        {
            return new GCStatusBarItem("StakeoutSideSlope") { Enabled = enabled };
        }

        public IGCStatusBarItem CreateStakeoutRoadFeatureStatusItem(bool enabled)
        {
            return new GCStatusBarItem("StakeoutRoadFeature") { Enabled = enabled };
        }

        public IGCStatusBarItem CreateStakeoutRoadCatchPointStatusItem(bool enabled)
        {
            return new GCStatusBarItem("StakeoutRoadCatchPoint") { Enabled = enabled };
        }

        public IGCStatusBarItem CreateStakeoutRoadLocationStatusItem(bool enabled)
        {
            return new GCStatusBarItem("StakeoutRoadLocation") { Enabled = enabled };
        }

        public IScrollingTopbarItem CreateScrollingTopbarItem()
        {
            return new GCScrollingTopbarItem();
        }

        public ICutFillScrollingTopbarItem CreateCutFillScrollingTopbarItem()
        {
            return new GCScrollingTopbarItem();
        }

        public IScrollingTopbarControl CreateScrollingTopbarControl()
        {
            return new GCScrollingTopbarControl();
        }

        public GCFixedTopbarControl CreateFixedTopbarControl()
        {
            return new GCFixedTopbarControl();
        }

        public ILightbar CreateLightbar()
        {
            return new GCLightbar();
        }

        public IUtilityDashboard CreateStopLightbar()
        {
            return new GCUtilityDashboard();
        }

        public IToolbar GetToolbar()
        {
            return toolbar;
        }

        public IFxlToolbar CreateFxlToolBar()
        {
            return new GCFxlToolbar();
        }

        public IGCSimpleChoiceDialog CreateSimpleChoiceDialog()
        {
            return new GCSimpleChoiceDialog();
        }

        public IGCSimpleMenuDialog CreateSimpleMenuDialog()
        {
            return new GCSimpleMenuDialog();
        }

        public IGCReportControl CreateReportControl()
        {
            return new GCReportControl();
        }

        public IGCTiltBubbleDrawOperation CreateTiltBubbleDrawOperation()
        {
            return new GCTiltBubbleDrawOperation();
        }

        public IGCDetailModeDrawOperation CreateDetailModeDrawOperation(bool isRemote)
        {
            return new GCDetailModeDrawOperation(isRemote);
        }

        /// <summary>The curve point button; <paramref name="changeBitmap"/> changes its picture.</summary>
        public IGCStickyBitmapButtonControl CreateCurvePointButton(out Action<NLSmartBitmap> changeBitmap)
        {
            GCBitmapButtonControl button = Sticky(nameof(CreateCurvePointButton));
            changeBitmap = bitmap => button.Image = bitmap;
            return button;
        }

        /// <summary>The feature code settings button; <paramref name="setPressed"/> presses it.</summary>
        public IGCBitmapButtonControl CreateFxlSettingsBitmapControl(ref Action setPressed)
        {
            GCBitmapButtonControl button = Button(nameof(CreateFxlSettingsBitmapControl));
            setPressed = button.PerformButtonClick;
            return button;
        }

        /// <summary>The second kind of feature code settings button; <paramref name="setPressed"/> presses it.</summary>
        public IGCBitmapButtonControl CreateFxlSettings1BitmapControl(ref Action setPressed)
        {
            GCBitmapButtonControl button = Button(nameof(CreateFxlSettings1BitmapControl));
            setPressed = button.PerformButtonClick;
            return button;
        }

        public IGCLevelControl CreateLevelControl()
        {
            return new GCLevelControl();
        }

        public IGCStickyBitmapButtonControl CreateFxlStickyBitmapControl()
        {
            return Sticky(nameof(CreateFxlStickyBitmapControl));
        }

        public IGCBitmapButtonControl CreateDRControlPanelButton()
        {
            return Button(nameof(CreateDRControlPanelButton));
        }

        public IGCBitmapButtonControl CreateEdmModeControlPanelButton()
        {
            return Button(nameof(CreateEdmModeControlPanelButton));
        }

        public IGCBitmapButtonControl CreateTracklightControlPanelButton()
        {
            return Button(nameof(CreateTracklightControlPanelButton));
        }

        public IGCBitmapButtonControl CreateLevelControlPanelButton()
        {
            return Button(nameof(CreateLevelControlPanelButton));
        }

        public IGCBitmapButtonControl CreateAutoLockControlPanelButton()
        {
            return Button(nameof(CreateAutoLockControlPanelButton));
        }

        public IGCBitmapButtonControl CreateTurnToControlPanelButton()
        {
            return Button(nameof(CreateTurnToControlPanelButton));
        }

        public IGCBitmapButtonControl CreateSearchControlPanelButton()
        {
            return Button(nameof(CreateSearchControlPanelButton));
        }

        public IGCBitmapButtonControl CreateLaserControlPanelButton()
        {
            return Button(nameof(CreateLaserControlPanelButton));
        }

        public IGCBitmapButtonControl CreateJoystickControlPanelButton()
        {
            return Button(nameof(CreateJoystickControlPanelButton));
        }

        public IGCCameraControl CreateCameraControl()
        {
            return new GCCameraControl();
        }

        public IGCFileControl CreateFileControl(Func<Exception, string, bool> exceptionHandler)
        {
            return new GCFileControl(exceptionHandler);
        }

        public IGCFolderControl CreateFolderControl()
        {
            return new GCFolderControl();
        }

        public IGCFxlCodeListEditControl CreateFxlCodeListEditControl()
        {
            return new GCFxlCodeListEditControl();
        }

        public IGCJoystickControl CreateJoystickControl()
        {
            return new GCJoystickControl();
        }

        public IGCSatelliteViewControl CreateSatelliteViewControl()
        {
            return new GCSatelliteViewControl();
        }

        public IGCTiltBubbleControl CreateTiltEbubbleControl()
        {
            return new GCTiltBubbleControl();
        }

        public IGCViewImageControl CreateViewImageControl()
        {
            return new GCViewImageControl();
        }

        /// <summary>A frame showing the plan map of the map manager, if there is one.</summary>
        public IGCMapFrame CreateMapFrame()
        {
            return new GCMapFrame(MapManager?.GetPlanMap());
        }

        /// <summary>The 3D view of the map, for a task that shows the map in 3D.</summary>
        public IGCPanel3DMapControl Create3DMapControl(IGCMap map)
        {
            return new GCPanel3DMapControl(new GCMapFrame(map));
        }

        public IGCMapManager GetMapManager()
        {
            // The application's maps, unless the start handed this factory its own.
            return MapManager ?? Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.MapManager;
        }

        public IGCGUISettings GetGUISettings()
        {
            return guiSettings;
        }

        /// <summary>The image strips are blank placeholders of 24 by 24 pixels.</summary>
        public NLSmartBitmap GetImage(UIImage image)
        {
            return new NLSmartBitmap(24, 24);
        }

        public NLSmartBitmap GetAntennaHeightImage()
        {
            return Blank();
        }

        public NLSmartBitmap GetAntennaQRHeightImage()
        {
            return Blank();
        }

        public NLSmartBitmap GetTargetHeightImage()
        {
            return Blank();
        }

        public NLSmartBitmap GetTargetImage(PrismTypes prism, bool tiltable)
        {
            return Blank();
        }

        public NLSmartBitmap GetOffsetUpImage()
        {
            return Blank();
        }

        public NLSmartBitmap GetOffsetDownImage()
        {
            return Blank();
        }

        public NLSmartBitmap GetOffsetLeftImage()
        {
            return Blank();
        }

        public NLSmartBitmap GetOffsetRightImage()
        {
            return Blank();
        }

        public NLSmartBitmap GetOffsetSurfaceUpImage()
        {
            return Blank();
        }

        public NLSmartBitmap GetOffsetSurfaceDownImage()
        {
            return Blank();
        }

        public NLSmartBitmap GetWorkflowDividerImage()
        {
            return Blank();
        }

        private static NLSmartBitmap Blank()
        {
            return new NLSmartBitmap(16, 16);
        }
    }
}
