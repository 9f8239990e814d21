// Stand-in for the host application: the map interfaces (plan, cross-section and profile maps, map frame, temporary objects).
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.DataModel.Scanning;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>What the map is showing.</summary>
    public enum eMapViewMode
    {
        Plan,
        PLAN_VIEW,
        XSection,
        eMapViewModeXSection,
        eXSectionMode,
        XSECTATIONANDORDINATE,
        CrossSectionMultiXSection,
        VProfile,
        View2D,
        ViewMode3D,
        BirdEyeViewShowCrossSections,
        SelectPoint,
        FULLYZOOMED,
        MAP_ROTATE,
    }

    /// <summary>Axis a map is mirrored about.</summary>
    public enum MapAxis
    {
        MapAxis_X,
        Y_AXIS,
        Vertical,
    }

    /// <summary>Kind of coverage map drawn over the plan.</summary>
    public enum eCoverageType
    {
        NONE,
        ELEVATION,
        CUT_FILL,
        CUT_FILL_SURFACE,
    }

    public delegate void MousePositionUpdateEventHandler(object sender, MousePositionUpdateEventArgs e);

    /// <summary>An object drawn on a map.</summary>
    public interface IMapObject
    {
        Color Color { get; set; }
        bool SelectFlag { get; set; }
    }

    /// <summary>A straight piece of a map polyline.</summary>
    public interface IMapSegment
    {
        NLLocation Location1 { get; }
        NLLocation Location2 { get; }
    }

    /// <summary>The temporary objects of one map (kept until removed).</summary>
    public interface IMapTemporaryDB
    {
        void AddTempObject(IMapObject mapObject);
        void RemoveAllTempObjects();
    }

    /// <summary>Converts between world and device (screen) coordinates.</summary>
    /// <summary>Maps between world and view: the view's extent.</summary>
    public interface ITransformer
    {
        NLExtents GetViewExtent();
    }

    public interface IGCMapTransformer : ITransformer
    {
        NLExtents GetClipRect();
        void WorldToDevice(NLLocation world, out System.Drawing.Point device);
        int GetBufferDeviceX();
        int GetBufferDeviceY();
    }

    /// <summary>Gives a drawing operation its surface and transformer.</summary>
    public interface IGCMapGraphicDrawer
    {
        System.Drawing.Graphics GetDrawingSurface();
        IGCMapTransformer GetTransformer();
        int GetOffsetX();
        int GetOffsetY();
        void AddDrawingOperations(IGCMapGraphicDrawOperations operations);
        void RemoveDrawingOperations(IGCMapGraphicDrawOperations operations);
    }

    /// <summary>Handles input on a map for a drawing operation.</summary>
    public interface IGCMapInputHandler
    {
    }

    /// <summary>An extra drawing operation on a map.</summary>
    public interface IGCMapGraphicDrawOperations
    {
        void Draw(IGCMapGraphicDrawer drawer);
        IGCMapInputHandler InputHandler { get; }
    }

    /// <summary>Batches updates of job objects on a map.</summary>
    public interface IGCMapBatchedUpdateDrawing : IDisposable
    {
        void StartUpdateDrawing(object mapFrame = null);
        void FinishUpdateDrawing();
    }

    /// <summary>A map: plan, cross-section or vertical profile.</summary>
    public interface IGCMap
    {
        bool Active { get; set; }
        eMapViewMode MapMode { get; }
        bool EnableAvoidanceFlash { get; set; }
        bool EnableFlashZone { get; set; }
        bool SuspendAvoidanceZone { get; set; }
        bool EnableDrawCheckObjects { get; set; }
        bool EnableDrawInspectionAlignment { get; set; }

        IMapTemporaryDB GetTemporaryDB();
        IGCMapBatchedUpdateDrawing CreateJobUpdator();
        IGCMapTransformer GetTransformer();
        IGCMapGraphicDrawer GetDirectGraphicDrawer();

        void Redraw();
        void CancelDrawing();
        void RedrawTemporaryObjects();
        void RedrawTemporaryObjects(Rectangle rect, bool erase);
        void UpdateScreen();
        void UpdateScreen(Rectangle rect, bool erase);
        void DrawFlashZone(bool draw);

        void SetCurrentLocation(NLLocation location);
        void SetCurrentLocation(NLLocation location, double speedHint);
        NLLocation GetCurrentLocation();
        void SetCurrentTSLocation(NLLocation location);
        int GPSPositionUpdated(NLLocation location);
        void SetGuideArrow(NLLocation location, double horizontalAngle, double moveAngle);

        void AddDrawingOperations(IGCMapGraphicDrawOperations operations);
        void RemoveDrawingOperations(IGCMapGraphicDrawOperations operations);

        void DrawPointImmediately(IGCPoint point);
        void DrawLineImmediately(IGCPolyline line);

        void ZoomFull();
        void ZoomRect(NLExtents extents);
        void PanToLocation(double x, double y);
        NLExtents GetFullExtents();
        NLExtents GetCurrentMapExtent();
        void SetCurrentMapExtent(NLExtents extents);
        void SetExternalMapExtent(IMapExtent extent);
        void SetMirror(bool mirror, MapAxis axis);
    }

    /// <summary>The plan map, drawn along a reference alignment.</summary>
    public interface IGCAlignmentBasedMap : IGCMap, IDetailModeVisibilityChangeListner
    {
        bool ShowCrossSectionLines { get; set; }

        void SetAlignmentShape(string id, SCS900Polyline shape);
        void SetAlignmentTangentPoints(string id, Dictionary<StationPoint, AlignmentPointType> tangentPoints);
        void SetAlignmentCrossSectionLines(string id, List<SCS900Polyline> crossSectionLines);
        void SetActiveMeasuredLine(IGCPolyline line);

        void SetCoverageMap(eCoverageType coverageType, double gridSize, bool resetRenderStatus);
        void CancelCoverageMap();

        void OpenDesignFile(string path, object nativeFile, bool foreground);
        void CloseDesignFile(string path);
        IEnumerable<IGCShapeObject> GetForegroundDxfLines(bool visibleOnly, bool selectableOnly);

        void SetUserDefinedContours(GenerateContoursModel contours);
        void GenerateSurfaceInView();
        void ClearSurfaceInView();
    }

    /// <summary>The cross-section map.</summary>
    public interface IGCXSectionMap : IGCMap
    {
        void SetXSection(IGCXSection xSection);
    }

    /// <summary>Holds the maps of the application.</summary>
    public interface IGCMapManager
    {
        IGCAlignmentBasedMap GetPlanMap();
        IGCXSectionMap GetXSectionMap();
        IGCMap GetVProfileMap();
        void RedrawAll();
        void UpdateDesignElevations();
        void SetCoverageSize(double gridSize);
    }

    /// <summary>The window a map is shown in.</summary>
    public interface IGCMapFrame
    {
        IGCMap Map { get; set; }
        System.Drawing.Point Location { get; set; }
        System.Action<NLLocation> tapAndHoldActionHandler { get; set; }
        System.Action<NLExtents, bool> dragActionHandler { get; set; }
        System.Action mapSettingHandler { get; set; }
        event MousePositionUpdateEventHandler mousePositionUpdateHandler;

        void ChangeToMap(IGCMap map);
        void SetConverter(Converters converter);
        void EnableBorderlessBackgroundBitmap(bool enable);
        double DeviceDistanceToView(double pixels);
        int ViewToDeviceDistance(double distance);
        void AddDrawingOperations(IGCMapGraphicDrawOperations operations);
        void RemoveDrawingOperations(IGCMapGraphicDrawOperations operations);
        IAsyncResult BeginInvoke(Delegate method);
        bool Focus();
    }

    /// <summary>The drawing operations a map control holds.</summary>
    public interface IGCMapDB
    {
        bool HasGraphicDrawOperation(IGCMapGraphicDrawOperations operations);
    }

    /// <summary>The map control a map-based task shows: a map frame and its map.</summary>
    public interface IGCMapControl
    {
        IGCMapFrame MapFrame { get; }
        IGCMap Map { get; }
        IGCMapDB MapDB { get; }
        double DeviceDistanceToView(double pixels);
        void AddDrawingOperations(IGCMapGraphicDrawOperations operations);
        void RemoveDrawingOperations(IGCMapGraphicDrawOperations operations);
        IAsyncResult BeginInvoke(Delegate method);
        bool Focus();
        void SetSwitchViewButton(bool show);

        /// <summary>Called when the switch-view button is pressed.</summary>
        Func<bool> SwitchViewButtonHandler { get; set; }
    }
}
