// Stand-in for the host application: panel tasks that work on the map (headless: the map is the host's map object).
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>A task whose panel shows the map; map taps arrive through OnNewMapPosition.</summary>
    public abstract class MapBasedWorkflowTask : WorkflowPanelTask
    {
        protected MapBasedWorkflowTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>The maps of the application (the workflow manager's when not set).</summary>
        protected IGCMapManager m_mapManager;

        /// <summary>The map control the task's panel shows (a headless one, in 3D where the task asks for it, when not set).</summary>
        protected IGCMapControl m_mapControl;

        /// <summary>The map the task works on (set by the start or a test; else the plan map).</summary>
        public IGCMap CurrentMap { get; set; }

        public IGCMapManager MapManager
        {
            get { return m_mapManager; }
            set { m_mapManager = value; }
        }

        public IGCMapControl CurrentMapControl
        {
            get { return m_mapControl; }
            set { m_mapControl = value; }
        }

        /// <summary>True once the map was set up for the panel.</summary>
        protected bool IsMapInitialized { get; private set; }

        protected IGCUIFactory CurrentUIFactory
        {
            get { return GetUIFactory(); }
        }

        /// <summary>Rebuilds the plan map's temporary objects (OnUpdatePlanObjects) and redraws it.</summary>
        protected void UpdatePlanObjects()
        {
            IGCMap map = m_mapManager != null ? m_mapManager.GetPlanMap() : CurrentMap;
            if (map == null)
            {
                return;
            }

            IMapTemporaryDB tempDB = map.GetTemporaryDB();
            tempDB.RemoveAllTempObjects();
            OnUpdatePlanObjects(tempDB);
            map.RedrawTemporaryObjects();
        }

        /// <summary>Shows an alignment (shape, tangent points, cross-section lines) on the plan map.</summary>
        protected void SetMapAlignment(string id, SCS900Polyline shape, Dictionary<StationPoint, AlignmentPointType> tangentPoints, List<SCS900Polyline> crossSectionLines)
        {
            if (m_mapManager == null)
            {
                return;
            }

            IGCAlignmentBasedMap map = m_mapManager.GetPlanMap();
            map.SetAlignmentShape(id, shape);
            map.SetAlignmentTangentPoints(id, tangentPoints);
            map.SetAlignmentCrossSectionLines(id, crossSectionLines);
        }

        /// <summary>Shows an alignment's profile (shape and its points) on the cross-section map.</summary>
        protected void SetXSectionMapAlignment(SCS900Polyline shape, Dictionary<StationPoint, AlignmentPointType> tangentPoints)
        {
            IGCMapManager manager = m_mapManager ?? WorkflowManager.Instance.MapManager;
            IGCAlignmentBasedMap map = manager?.GetXSectionMap() as IGCAlignmentBasedMap;
            if (map == null)
            {
                return;
            }

            map.SetAlignmentShape(string.Empty, shape);
            map.SetAlignmentTangentPoints(string.Empty, tangentPoints);
        }

        /// <summary>Builds the map: the manager and control, then OnInitMap.</summary>
        internal void InitializeMap()
        {
            if (m_mapManager == null)
            {
                m_mapManager = WorkflowManager.Instance.MapManager;
            }

            if (CurrentMap == null)
            {
                CurrentMap = m_mapManager.GetPlanMap();
            }

            if (m_mapControl == null)
            {
                m_mapControl = Is3DView ? GetUIFactory().Create3DMapControl(CurrentMap) : new GCMapControl(new GCMapFrame(CurrentMap));
            }

            OnInitMap(CurrentMap);
            IsMapInitialized = true;
        }

        protected virtual eMapViewMode InitMapMode
        {
            get { return default(eMapViewMode); }
        }

        /// <summary>True for a task that shows the map in 3D.</summary>
        protected virtual bool Is3DView
        {
            get { return false; }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            InitializeMap();
            return true;
        }

        protected override void OnDestroyPanel()
        {
            IsMapInitialized = false;
        }

        protected virtual void OnInitMap(IGCMap map)
        {
        }

        protected virtual void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
        }

        protected virtual void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
        }

        /// <summary>Draws a selected location on the map, with a label.</summary>
        protected void AddSelectedPointToMap(NLLocation loc, System.Drawing.Color color, string name, IMapTemporaryDB mapTempDB)
        {
            mapTempDB.AddTempObject(new MapPoint { Location = loc, Color = color, Name = name, SelectFlag = true });
        }

        protected void AddSelectedPointToMap(NLLocation loc, System.Drawing.Color color, IMapTemporaryDB mapTempDB)
        {
            AddSelectedPointToMap(loc, color, string.Empty, mapTempDB);
        }

        /// <summary>Draws a selected line on the map.</summary>
        protected void AddSelectedLineToMap(SCS900Polyline line, System.Drawing.Color color, IMapTemporaryDB mapTempDB)
        {
            mapTempDB.AddTempObject(new MapPolyline { Color = color, SelectFlag = true });
        }

        /// <summary>Headless: the user taps the map at a location.</summary>
        public void TapMap(NLLocation loc)
        {
            WorkflowManager.Instance.Invoke(() =>
            {
                bool handled = false;
                OnNewMapPosition(loc, ref handled);
            });
        }
    }

    /// <summary>A map task with rows of controls above the map.</summary>
    public abstract class MapBasedWorkflowTaskWithTopControls : MapBasedWorkflowTask
    {
        /// <summary>The rows of controls above the map (several names stand for the same row).</summary>
        public enum TopControlType
        {
            FirstTopControl = 0,
            First = FirstTopControl,
            FirstControl = FirstTopControl,
            FirstRow = FirstTopControl,
            FIRST_TOP_CONTROL = FirstTopControl,
            TopRow = FirstTopControl,
            SecondTopControl = 1,
            Second = SecondTopControl,
            SecondControl = SecondTopControl,
            SecondRow = SecondTopControl,
            SecondTop = SecondTopControl,
            SecondTopType = SecondTopControl,
            SECOND_TOP_CONTROL = SecondTopControl,
            CONTROL_SECOND = SecondTopControl,
            Type2 = SecondTopControl,
            ThirdTopControl = 2,
            Third = ThirdTopControl,
            ThirdRow = ThirdTopControl,
            ThirdTopType = ThirdTopControl,
            THIRD_TOP_CONTROL = ThirdTopControl,
            BothTopControls = 3,
            Commit,
            OneRoadInfoControlAndButtons,
            SplitGraphicList,
            SubMessageBar,
            TOPCONTROL_TYPE_LEFT,
            TOPCONTROL_TYPE_MIDDLE,
            TOP_CONTROL_LINE_MATCH,
        }

        private readonly IGCCompoundControl[] topControls = new IGCCompoundControl[3];

        protected MapBasedWorkflowTaskWithTopControls(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>Data key a task sets to have the road info bar redraw its cross-section info.</summary>
        protected const string XSEC_INFO_UPDATE = "XSEC_INFO_UPDATE";

        /// <summary>Whether the road info bar's button that switches its view mode is enabled.</summary>
        public bool SwitchViewEnabled { get; private set; } = true;

        protected void DisableSwitchView()
        {
            SwitchViewEnabled = false;
        }

        protected void EnableSwitchView()
        {
            SwitchViewEnabled = true;
        }

        /// <summary>The map takes the focus first when the panel shows.</summary>
        protected bool InitialFocusOnMap { get; set; }

        /// <summary>The row of controls above the map (0, 1 or 2), or null while the panel is not built.</summary>
        public IGCCompoundControl GetTopControl(int row)
        {
            return row >= 0 && row < topControls.Length ? topControls[row] : null;
        }

        /// <summary>Fills the given rows again from OnUpdate...TopControl.</summary>
        protected void UpdateTopControls(params TopControlType[] types)
        {
            foreach (TopControlType type in types ?? new TopControlType[0])
            {
                switch (type)
                {
                    case TopControlType.FirstTopControl:
                        UpdateRow(0);
                        break;
                    case TopControlType.SecondTopControl:
                        UpdateRow(1);
                        break;
                    case TopControlType.ThirdTopControl:
                        UpdateRow(2);
                        break;
                    case TopControlType.BothTopControls:
                        UpdateRow(0);
                        UpdateRow(1);
                        break;
                    default:
                        for (int row = 0; row < NumberOfTopControls && row < topControls.Length; row++)
                        {
                            UpdateRow(row);
                        }

                        break;
                }
            }
        }

        /// <summary>Rebuilds the given rows and shows them again.</summary>
        protected void RefreshTopControls(params TopControlType[] types)
        {
            UpdateTopControls(types);
            RefreshPanelDisplay();
        }

        /// <summary>True when the control is in a shown row above the map and visible.</summary>
        protected bool IsTopControlVisible(IGCUIControl control)
        {
            return control != null && control.Visible &&
                   topControls.Any(row => row != null && row.Visible && row.ContainsControl(control));
        }

        /// <summary>Rebuilds the cross-section map's temporary objects (OnUpdateXSectionObjects) and redraws it.</summary>
        protected void UpdateXSectionObjects()
        {
            if (MapManager == null)
            {
                return;
            }

            IGCMap map = MapManager.GetXSectionMap();
            IMapTemporaryDB tempDB = map.GetTemporaryDB();
            tempDB.RemoveAllTempObjects();
            OnUpdateXSectionObjects(tempDB);
            map.RedrawTemporaryObjects();
        }

        private void UpdateRow(int row)
        {
            IGCCompoundControl control = topControls[row];
            if (control == null || updatingRows.Contains(row))
            {
                // A row that asks for its own refresh while it is being built is only repainted.
                return;
            }

            updatingRows.Add(row);
            try
            {
                control.RemoveAllControls();
                IGCUIFactory factory = GetUIFactory();
                if (row == 0)
                {
                    OnUpdateFirstTopControl(control, factory);
                }
                else if (row == 1)
                {
                    OnUpdateSecondTopControl(control, factory);
                }
                else
                {
                    OnUpdateThirdTopControl(control, factory);
                }
            }
            finally
            {
                updatingRows.Remove(row);
            }
        }

        private readonly HashSet<int> updatingRows = new HashSet<int>();

        protected virtual int NumberOfTopControls
        {
            get { return 0; }
        }

        /// <summary>The job's points within the search radius of the location, nearest first.</summary>
        protected IEnumerator<IGCPoint> GetPointEnumeratorFromLoc(NLLocation loc, uint pointTypes, Brimeto.SCS900.Framework.Application.IShapeObjectDB shapeObjectDB)
        {
            double radius = SearchRadius;
            return Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetAllPoints(null)
                .Where(p => p.Location != null && p.Location.Inverse(loc) <= radius)
                .OrderBy(p => p.Location.Inverse(loc))
                .GetEnumerator();
        }

        /// <summary>The job's lines that pass within the search radius of the location.</summary>
        protected IEnumerator<IGCPolyline> GetPolylineEnumeratorFromLoc(NLLocation loc, uint lineTypes, Brimeto.SCS900.Framework.Application.IShapeObjectDB shapeObjectDB)
        {
            double radius = SearchRadius;
            return Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetAllRegularPolylines()
                .Where(l => GetClosestSegment(loc, l) != null && DistanceToSegment(loc, GetClosestSegment(loc, l)) <= radius)
                .GetEnumerator();
        }

        /// <summary>The segment of the line nearest the location in plan, or null.</summary>
        protected IGCSegment GetClosestSegment(NLLocation loc, IGCPolyline polyline)
        {
            IGCSegment closest = null;
            double best = double.MaxValue;
            for (int i = 0; polyline != null && i < polyline.SegmentCount; i++)
            {
                IGCSegment segment = polyline.GetSegment(i);
                double distance = DistanceToSegment(loc, segment);
                if (distance < best)
                {
                    best = distance;
                    closest = segment;
                }
            }

            return closest;
        }

        /// <summary>The list of the job's points; the user picks one (null when cancelled or none).</summary>
        protected IGCPoint SelectPointFromList(uint pointTypes)
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_SELECT_POINT);
            workflow.Args.SetData(SelectedPointKey, null);
            if (!ExecuteWorkflow(workflow))
            {
                return null;
            }

            return workflow.Args.GetData(SelectedPointKey) as IGCPoint;
        }

        /// <summary>The args key under which the point list workflow hands back the picked point.</summary>
        public const string SelectedPointKey = "SelectedPoint";

        /// <summary>
        /// The plan distance from the location to the segment: to the nearest point of a line, or of an
        /// arc within its sweep (else to the nearer end).
        /// </summary>
        internal static double DistanceToSegment(NLLocation loc, IGCSegment segment)
        {
            NLLocation a = segment.Point1.Location;
            NLLocation b = segment.Point2.Location;
            var arc = segment as IGCArcSegment;
            if (arc != null && arc.RadiusPoint != null)
            {
                NLLocation center = arc.RadiusPoint;
                ArcDirection direction = arc.Left ? ArcDirection.Counterclockwise : ArcDirection.Clockwise;
                return NLMath.IsAngleBetween(center.Azimuth(loc), center.Azimuth(a), center.Azimuth(b), direction)
                    ? System.Math.Abs(center.Inverse(loc) - center.Inverse(a))
                    : System.Math.Min(loc.Inverse(a), loc.Inverse(b));
            }

            double dx = b.x - a.x;
            double dy = b.y - a.y;
            double length2 = dx * dx + dy * dy;
            double t = length2 <= 0 ? 0 : System.Math.Max(0, System.Math.Min(1, ((loc.x - a.x) * dx + (loc.y - a.y) * dy) / length2));
            double px = a.x + t * dx - loc.x;
            double py = a.y + t * dy - loc.y;
            return System.Math.Sqrt(px * px + py * py);
        }

        protected virtual bool DelayRefresh
        {
            get { return false; }
        }

        /// <summary>How far from a tap the map picks: a touch (LineThicknessTouch pixels) in map units as the map's scale gives it.</summary>
        public virtual double SearchRadius
        {
            get { return CurrentMapControl.DeviceDistanceToView((int)LineThickness.LineThicknessTouch); }
        }

        /// <summary>Whether the task's map takes a tap and hold (its OnTapAndHold); a task that wants none says so.</summary>
        public virtual bool ShouldEnableTapAndHold
        {
            get { return true; }
        }

        public virtual bool ShouldCancelWorkflow()
        {
            return true;
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
        }

        protected virtual void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
        }

        protected virtual void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
        }

        protected virtual void OnTapAndHold(NLLocation tapLoc)
        {
        }

        protected virtual bool HasXSectionButton()
        {
            return false;
        }

        protected virtual bool HasVProfileButton()
        {
            return false;
        }

        protected virtual bool HasZoomToHereButton()
        {
            return false;
        }

        /// <summary>The icons the help lists; the stand-in task has none of its own (an empty list).</summary>
        protected virtual EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            return new EntryItemList<NLSmartBitmap>();
        }

        protected virtual void OnUpdateXSectionObjects(IMapTemporaryDB mapTempDB)
        {
        }

        protected virtual void OnLeftButton(KeyEventArgs e)
        {
        }

        protected virtual void OnRightButton(KeyEventArgs e)
        {
        }

        protected virtual void OnKeyPlus(KeyEventArgs e)
        {
        }

        protected virtual void OnKeyMinus(KeyEventArgs e)
        {
        }

        protected virtual void OnCtrlGPressed(KeyEventArgs e)
        {
        }

        protected virtual void OnCtrlKPressed(KeyEventArgs e)
        {
        }

        protected virtual void OnCtrlLPressed(KeyEventArgs e)
        {
        }

        protected virtual void OnNewMapPoint(System.Drawing.Point point, ref bool handled)
        {
        }

        /// <summary>Builds the panel: OnInit, then the map and the top controls.</summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            OnInit();
            for (int row = 0; row < NumberOfTopControls && row < topControls.Length; row++)
            {
                topControls[row] = UIFactory.CreateCompoundControl();
                if (panel != null)
                {
                    panel.AddControl(topControls[row]);
                }

                UpdateRow(row);
            }

            InitializeMap();
            if (ShouldEnableTapAndHold && CurrentMapControl.MapFrame != null)
            {
                CurrentMapControl.MapFrame.tapAndHoldActionHandler = OnTapAndHold;
            }

            return true;
        }

        protected override void OnDestroyPanel()
        {
            OnDestroy();
            for (int row = 0; row < topControls.Length; row++)
            {
                topControls[row] = null;
            }

            base.OnDestroyPanel();
        }
    }
}
