// Stand-in for the host application: a headless map that keeps what is put on it and draws nothing.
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
    /// <summary>The temporary objects of a map, kept in a list.</summary>
    public class MapTemporaryDB : IMapTemporaryDB
    {
        public List<IMapObject> Objects { get; } = new List<IMapObject>();

        public void AddTempObject(IMapObject mapObject)
        {
            Objects.Add(mapObject);
        }

        public void RemoveAllTempObjects()
        {
            Objects.Clear();
        }
    }

    /// <summary>Batched update of a map; the stand-in draws at once, so there is nothing to batch.</summary>
    public class MapBatchedUpdateDrawing : IGCMapBatchedUpdateDrawing
    {
        public IGCMapFrame MapFrame { get; private set; }
        public bool Updating { get; private set; }

        public void StartUpdateDrawing(object mapFrame = null)
        {
            MapFrame = mapFrame as IGCMapFrame;
            Updating = true;
        }

        public void FinishUpdateDrawing()
        {
            Updating = false;
        }

        public void Dispose()
        {
            Updating = false;
        }
    }

    /// <summary>Transformer of a headless map: the view shows the current map extent; one device unit is one world unit.</summary>
    public class MapTransformer : IGCMapTransformer
    {
        private readonly GCMap m_map;

        public MapTransformer(GCMap map)
        {
            m_map = map;
        }

        public NLExtents GetViewExtent()
        {
            // Before any extent is set the view shows nothing: empty extents.
            return m_map.GetCurrentMapExtent() ?? new NLExtents();
        }

        public NLExtents GetClipRect()
        {
            return m_map.GetCurrentMapExtent();
        }

        public void WorldToDevice(NLLocation world, out System.Drawing.Point device)
        {
            device = new System.Drawing.Point((int)System.Math.Round(world.x), (int)System.Math.Round(-world.y));
        }

        /// <summary>Device origin of the drawing buffer (the stand-in draws in place: 0).</summary>
        public int GetBufferDeviceX()
        {
            return 0;
        }

        public int GetBufferDeviceY()
        {
            return 0;
        }
    }

    /// <summary>Keeps the drawing operations added to a map; there is no surface to draw on.</summary>
    public class MapGraphicDrawer : IGCMapGraphicDrawer
    {
        private readonly GCMap m_map;

        public MapGraphicDrawer(GCMap map)
        {
            m_map = map;
        }

        public List<IGCMapGraphicDrawOperations> Operations { get; } = new List<IGCMapGraphicDrawOperations>();

        public System.Drawing.Graphics GetDrawingSurface()
        {
            return null;
        }

        public IGCMapTransformer GetTransformer()
        {
            return m_map.GetTransformer();
        }

        /// <summary>Offset of the drawing surface on the device (none here).</summary>
        public int GetOffsetX()
        {
            return 0;
        }

        public int GetOffsetY()
        {
            return 0;
        }

        public void AddDrawingOperations(IGCMapGraphicDrawOperations operations)
        {
            if (operations != null && !Operations.Contains(operations))
            {
                Operations.Add(operations);
            }
        }

        public void RemoveDrawingOperations(IGCMapGraphicDrawOperations operations)
        {
            Operations.Remove(operations);
        }
    }

    /// <summary>
    /// A headless map (plan, cross-section or profile): it keeps the temporary objects, locations,
    /// alignment, cross-section, view mode and extent put on it, and answers from them.
    /// </summary>
    public class GCMap : IGCAlignmentBasedMap, IGCXSectionMap
    {
        private readonly MapTemporaryDB m_temporaryDB = new MapTemporaryDB();
        private readonly MapTransformer m_transformer;
        private readonly MapGraphicDrawer m_drawer;
        private NLLocation m_currentLocation;

        public GCMap(eMapViewMode mode)
        {
            MapMode = mode;
            m_transformer = new MapTransformer(this);
            m_drawer = new MapGraphicDrawer(this);
        }

        public bool Active { get; set; }
        public eMapViewMode MapMode { get; set; }
        public bool EnableAvoidanceFlash { get; set; }
        public bool EnableFlashZone { get; set; }
        public bool SuspendAvoidanceZone { get; set; }
        public bool EnableDrawCheckObjects { get; set; }
        public bool EnableDrawInspectionAlignment { get; set; }
        public bool ShowCrossSectionLines { get; set; }

        public MapTemporaryDB TemporaryDB => m_temporaryDB;
        public List<IGCPoint> DrawnPoints { get; } = new List<IGCPoint>();
        public List<IGCPolyline> DrawnLines { get; } = new List<IGCPolyline>();
        public NLLocation CurrentTSLocation { get; private set; }
        public NLLocation GuideArrowLocation { get; private set; }
        public double CurrentSpeedHint { get; private set; }
        public NLExtents CurrentExtent { get; set; }
        public NLExtents FullExtent { get; set; }
        public IMapExtent ExternalExtent { get; private set; }
        public bool Mirrored { get; private set; }
        public MapAxis MirrorAxis { get; private set; }
        public Dictionary<string, SCS900Polyline> AlignmentShapes { get; } = new Dictionary<string, SCS900Polyline>();
        public Dictionary<string, Dictionary<StationPoint, AlignmentPointType>> AlignmentTangentPoints { get; } = new Dictionary<string, Dictionary<StationPoint, AlignmentPointType>>();
        public Dictionary<string, List<SCS900Polyline>> AlignmentCrossSectionLines { get; } = new Dictionary<string, List<SCS900Polyline>>();
        public IGCPolyline ActiveMeasuredLine { get; private set; }
        public eCoverageType CoverageType { get; private set; } = eCoverageType.NONE;
        public double CoverageGridSize { get; private set; }
        public Dictionary<string, object> DesignFiles { get; } = new Dictionary<string, object>();
        public List<IGCShapeObject> ForegroundDxfLines { get; } = new List<IGCShapeObject>();
        public GenerateContoursModel UserDefinedContours { get; private set; }
        public bool SurfaceInView { get; private set; }
        public IGCXSection XSection { get; private set; }
        public int RedrawCount { get; private set; }

        public IMapTemporaryDB GetTemporaryDB()
        {
            return m_temporaryDB;
        }

        public IGCMapBatchedUpdateDrawing CreateJobUpdator()
        {
            return new MapBatchedUpdateDrawing();
        }

        public IGCMapTransformer GetTransformer()
        {
            return m_transformer;
        }

        public IGCMapGraphicDrawer GetDirectGraphicDrawer()
        {
            return m_drawer;
        }

        public void Redraw()
        {
            RedrawCount++;
        }

        public void CancelDrawing()
        {
        }

        public void RedrawTemporaryObjects()
        {
            RedrawCount++;
        }

        public void RedrawTemporaryObjects(Rectangle rect, bool erase)
        {
            RedrawCount++;
        }

        public void UpdateScreen()
        {
            RedrawCount++;
        }

        public void UpdateScreen(Rectangle rect, bool erase)
        {
            RedrawCount++;
        }

        public void DrawFlashZone(bool draw)
        {
        }

        public void SetCurrentLocation(NLLocation location)
        {
            m_currentLocation = location;
        }

        public void SetCurrentLocation(NLLocation location, double speedHint)
        {
            m_currentLocation = location;
            CurrentSpeedHint = speedHint;
        }

        public NLLocation GetCurrentLocation()
        {
            return m_currentLocation;
        }

        public void SetCurrentTSLocation(NLLocation location)
        {
            CurrentTSLocation = location;
        }

        /// <summary>Avoidance zone test of a new position: the stand-in map holds no avoidance zones, so none is entered (0).</summary>
        public int GPSPositionUpdated(NLLocation location)
        {
            m_currentLocation = location;
            return 0;
        }

        public void SetGuideArrow(NLLocation location, double horizontalAngle, double moveAngle)
        {
            GuideArrowLocation = location;
        }

        public void AddDrawingOperations(IGCMapGraphicDrawOperations operations)
        {
            m_drawer.AddDrawingOperations(operations);
        }

        public void RemoveDrawingOperations(IGCMapGraphicDrawOperations operations)
        {
            m_drawer.RemoveDrawingOperations(operations);
        }

        public void DrawPointImmediately(IGCPoint point)
        {
            DrawnPoints.Add(point);
        }

        public void DrawLineImmediately(IGCPolyline line)
        {
            DrawnLines.Add(line);
        }

        public void ZoomFull()
        {
            CurrentExtent = GetFullExtents();
        }

        public void ZoomRect(NLExtents extents)
        {
            CurrentExtent = extents;
        }

        public void PanToLocation(double x, double y)
        {
            PanLocation = new NLLocation(x, y);
        }

        public NLLocation PanLocation { get; private set; }

        public NLExtents GetFullExtents()
        {
            return FullExtent ?? CurrentExtent;
        }

        public NLExtents GetCurrentMapExtent()
        {
            return CurrentExtent;
        }

        public void SetCurrentMapExtent(NLExtents extents)
        {
            CurrentExtent = extents;
        }

        public void SetExternalMapExtent(IMapExtent extent)
        {
            ExternalExtent = extent;
        }

        public void SetMirror(bool mirror, MapAxis axis)
        {
            Mirrored = mirror;
            MirrorAxis = axis;
        }

        public void SetAlignmentShape(string id, SCS900Polyline shape)
        {
            string key = id ?? string.Empty;
            if (shape == null)
            {
                AlignmentShapes.Remove(key);
            }
            else
            {
                AlignmentShapes[key] = shape;
            }
        }

        public void SetAlignmentTangentPoints(string id, Dictionary<StationPoint, AlignmentPointType> tangentPoints)
        {
            AlignmentTangentPoints[id ?? string.Empty] = tangentPoints;
        }

        public void SetAlignmentCrossSectionLines(string id, List<SCS900Polyline> crossSectionLines)
        {
            AlignmentCrossSectionLines[id ?? string.Empty] = crossSectionLines;
        }

        public void SetActiveMeasuredLine(IGCPolyline line)
        {
            ActiveMeasuredLine = line;
        }

        public void SetCoverageMap(eCoverageType coverageType, double gridSize, bool resetRenderStatus)
        {
            CoverageType = coverageType;
            CoverageGridSize = gridSize;
        }

        public void CancelCoverageMap()
        {
            CoverageType = eCoverageType.NONE;
        }

        public void OpenDesignFile(string path, object nativeFile, bool foreground)
        {
            DesignFiles[path] = nativeFile;
        }

        public void CloseDesignFile(string path)
        {
            DesignFiles.Remove(path);
        }

        public IEnumerable<IGCShapeObject> GetForegroundDxfLines(bool visibleOnly, bool selectableOnly)
        {
            return ForegroundDxfLines;
        }

        public void SetUserDefinedContours(GenerateContoursModel contours)
        {
            UserDefinedContours = contours;
        }

        public void GenerateSurfaceInView()
        {
            SurfaceInView = true;
        }

        public void ClearSurfaceInView()
        {
            SurfaceInView = false;
        }

        public void SetXSection(IGCXSection xSection)
        {
            XSection = xSection;
        }
    }

    /// <summary>Holds the plan, cross-section and profile maps.</summary>
    public class GCMapManager : IGCMapManager
    {
        public GCMap PlanMap { get; } = new GCMap(eMapViewMode.Plan);
        public GCMap XSectionMap { get; } = new GCMap(eMapViewMode.XSection);
        public GCMap VProfileMap { get; } = new GCMap(eMapViewMode.VProfile);
        public double CoverageSize { get; private set; }
        public int DesignElevationUpdates { get; private set; }

        public IGCAlignmentBasedMap GetPlanMap()
        {
            return PlanMap;
        }

        public IGCXSectionMap GetXSectionMap()
        {
            return XSectionMap;
        }

        public IGCMap GetVProfileMap()
        {
            return VProfileMap;
        }

        public void RedrawAll()
        {
            PlanMap.Redraw();
            XSectionMap.Redraw();
            VProfileMap.Redraw();
        }

        public void UpdateDesignElevations()
        {
            DesignElevationUpdates++;
        }

        public void SetCoverageSize(double gridSize)
        {
            CoverageSize = gridSize;
        }
    }

    /// <summary>
    /// A headless map frame: it shows one map and keeps the handlers set on it. A test taps or moves
    /// on the map with <see cref="TapAndHold"/> and <see cref="MoveTo"/>.
    /// </summary>
    public class GCMapFrame : IGCMapFrame
    {
        public GCMapFrame(IGCMap map)
        {
            Map = map;
        }

        public IGCMap Map { get; set; }
        public System.Drawing.Point Location { get; set; }
        public System.Action<NLLocation> tapAndHoldActionHandler { get; set; }
        public System.Action<NLExtents, bool> dragActionHandler { get; set; }
        public System.Action mapSettingHandler { get; set; }
        public event MousePositionUpdateEventHandler mousePositionUpdateHandler;
        public Converters Converter { get; private set; }
        public bool BorderlessBackgroundBitmap { get; private set; }
        public bool Focused { get; private set; }
        public List<IGCMapGraphicDrawOperations> Operations { get; } = new List<IGCMapGraphicDrawOperations>();

        /// <summary>World distance covered by a number of pixels: one pixel is one world unit here.</summary>
        public double DeviceDistanceToView(double pixels)
        {
            return pixels;
        }

        /// <summary>Pixels covering a world distance: one pixel is one world unit here.</summary>
        public int ViewToDeviceDistance(double distance)
        {
            return (int)System.Math.Round(distance);
        }

        public void ChangeToMap(IGCMap map)
        {
            Map = map;
        }

        public void SetConverter(Converters converter)
        {
            Converter = converter;
        }

        public void EnableBorderlessBackgroundBitmap(bool enable)
        {
            BorderlessBackgroundBitmap = enable;
        }

        public void AddDrawingOperations(IGCMapGraphicDrawOperations operations)
        {
            if (operations != null && !Operations.Contains(operations))
            {
                Operations.Add(operations);
            }
        }

        public void RemoveDrawingOperations(IGCMapGraphicDrawOperations operations)
        {
            Operations.Remove(operations);
        }

        /// <summary>Runs the method at once (there is no UI thread to post to).</summary>
        public IAsyncResult BeginInvoke(Delegate method)
        {
            method.DynamicInvoke(method.Method.GetParameters().Length == 2 ? new object[] { this, EventArgs.Empty } : null);
            return null;
        }

        public bool Focus()
        {
            Focused = true;
            return true;
        }

        /// <summary>A user taps the map at a location.</summary>
        public void MoveTo(NLLocation location)
        {
            mousePositionUpdateHandler?.Invoke(this, new MousePositionUpdateEventArgs(System.Drawing.Point.Empty, location));
        }

        /// <summary>A user taps and holds the map at a location.</summary>
        public void TapAndHold(NLLocation location)
        {
            tapAndHoldActionHandler?.Invoke(location);
        }
    }

    /// <summary>A headless map control: a map frame, the map it shows and the drawing operations added to it.</summary>
    public class GCMapControl : IGCMapControl, IGCMapDB
    {
        private readonly GCMapFrame m_frame;

        public GCMapControl(GCMapFrame frame)
        {
            m_frame = frame;
        }

        public IGCMapFrame MapFrame => m_frame;
        public IGCMap Map => m_frame.Map;
        public IGCMapDB MapDB => this;
        public bool SwitchViewButtonShown { get; private set; }
        public Func<bool> SwitchViewButtonHandler { get; set; }

        public double DeviceDistanceToView(double pixels)
        {
            return m_frame.DeviceDistanceToView(pixels);
        }

        public void AddDrawingOperations(IGCMapGraphicDrawOperations operations)
        {
            m_frame.AddDrawingOperations(operations);
        }

        public void RemoveDrawingOperations(IGCMapGraphicDrawOperations operations)
        {
            m_frame.RemoveDrawingOperations(operations);
        }

        public bool HasGraphicDrawOperation(IGCMapGraphicDrawOperations operations)
        {
            return m_frame.Operations.Contains(operations);
        }

        public IAsyncResult BeginInvoke(Delegate method)
        {
            return m_frame.BeginInvoke(method);
        }

        public bool Focus()
        {
            return m_frame.Focus();
        }

        public void SetSwitchViewButton(bool show)
        {
            SwitchViewButtonShown = show;
        }
    }
}
