// Stand-in for the host application: members of Brimeto.SCS900.Data.DataManagement that the feature set calls.
namespace Brimeto.SCS900.Data.DataManagement
{
    public partial class GCDocumentManager
    {
        /// <summary>A new empty document of the type (CSV point documents and DXF arc and circle documents).</summary>
        public object CreateDocument(global::Brimeto.SCS900.Data.DataManagement.GCDocumentType arg0)
        {
            if (arg0 == GCDocumentType.kDocDesignDXF || arg0 == GCDocumentType.DxfCircle)
            {
                return new DxfDocument(arg0);
            }

            return arg0 == GCDocumentType.CSV_DOCUMENT ? new CsvDocument() : null;
        }
        /// <summary>The antenna height stored for the measure mode, as AntennaHeightTask stores and sends it (any other mode: the standing one).</summary>
        public double GetCurrentPoleHeight(global::Brimeto.SCS900.Framework.Position.MEASUREMODE arg0)
        {
            switch (arg0)
            {
                case global::Brimeto.SCS900.Framework.Position.MEASUREMODE.MEASUREMODE_WALKING:
                    return global::Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastWalkingAntennaHeight.DoubleValue;
                case global::Brimeto.SCS900.Framework.Position.MEASUREMODE.MEASUREMODE_KINEMATIC:
                case global::Brimeto.SCS900.Framework.Position.MEASUREMODE.MEASUREMODE_DRIVING:
                    return global::Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastDrivingAntennaHeight.DoubleValue;
                case global::Brimeto.SCS900.Framework.Position.MEASUREMODE.MEASUREMODE_STATIC:
                    return global::Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue;
                default:
                    return global::Brimeto.SCS900.Framework.WorkflowArgs.ConnectGPSArgs.LastAntennaHeight.DoubleValue;
            }
        }
        /// <summary>Whether the stand-in receiver is connected.</summary>
        public bool IsGPSConnected()
        {
            return global::Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.IsReceiverConnected();
        }
        /// <summary>Whether the stand-in instrument is connected.</summary>
        public bool IsInstrumentConnected()
        {
            return global::Brimeto.SCS900.Driver.Instrument.InstrumentsInterface.TheInstruments.ConnectedToInstrument;
        }
        public bool IsBNABuild { get; set; }
        public GCTaskLogger TaskLogger { get; } = new GCTaskLogger();
        public object WorkOrderOutputPath { get; set; }
    }

    public partial class PolylineAttributes
    {
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute CreatedTime = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("CreatedTime");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute DataGroup = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("DataGroup");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute Description = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("Description");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute FirstPointName = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("FirstPointName");
        public static readonly global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute StartStation = new global::Brimeto.SCS900.Framework.Data.SQLite.ShapeAttribute("StartStation");
    }

    public partial class SCS900ShapeObjectDB
    {
        public void AddChangingPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
        }
        public void AddDocument(global::Brimeto.SCS900.Framework.Data.IGCShapeObjectDocument arg0, global::Brimeto.SCS900.UI.IGCUIFactory arg1)
        {
            if (arg0 is global::Brimeto.SCS900.Framework.Data.IGCShapeCsvDocument csv)
            {
                stakeoutDocument = csv;
            }

            if (arg0 is DxfDocument dxf && !dxfDocuments.Contains(dxf))
            {
                dxfDocuments.Add(dxf);
            }
        }
        /// <summary>The job's open documents: the job itself, its stakeout CSV, DXF and road documents.</summary>
        public int CountOfDocuments()
        {
            return (JobDocument != null ? 1 : 0) + (stakeoutDocument != null ? 1 : 0) + dxfDocuments.Count + (RoadDocument != null ? 1 : 0);
        }
        /// <summary>True when an arc or circle of the job's DXF documents has the name.</summary>
        public bool DoesDxfArcNameExist(string arg0)
        {
            return dxfDocuments.Exists(d => System.Linq.Enumerable.Contains(d.GetArcNames(), arg0, System.StringComparer.OrdinalIgnoreCase));
        }
        /// <summary>True when a circle of the job's DXF documents has the name.</summary>
        public bool DoesDxfCircleNameExist(string arg0)
        {
            return dxfDocuments.Exists(d => System.Linq.Enumerable.Contains(d.GetCircleNames(), arg0, System.StringComparer.OrdinalIgnoreCase));
        }
        /// <summary>The job's road lines.</summary>
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPolyline> GetAllRoadPolylines()
        {
            return polylines.FindAll(l => l.Type == global::Brimeto.SCS900.Data.DataManagement.PolylineType.Road);
        }
        /// <summary>The job's utility runs: its utility lines (each its own run), the inspection's runs and its active run.</summary>
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCUtilityRunPolyline> GetAllUtilityRunPolylines()
        {
            var runs = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<global::Brimeto.SCS900.Framework.Data.IGCUtilityRunPolyline>(InspectionDataManager.UtilityLines()));
            if (InspectionDataManager.ActiveRunPolyline != null && !runs.Contains(InspectionDataManager.ActiveRunPolyline))
            {
                runs.Add(InspectionDataManager.ActiveRunPolyline);
            }

            return runs;
        }
        /// <summary>The job's control points inside the extents (all when the extents are empty).</summary>
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPoint> GetControlPoints(global::Brimeto.Notelib.NLExtents arg0)
        {
            return GetAllPoints(arg0).FindAll(p => p.IsControlPoint());
        }
        /// <summary>The job's design surface (none loaded unless a test sets one).</summary>
        public global::Brimeto.SCS900.Framework.Data.IDesignSurface DesignSurface { get; set; } = new global::Brimeto.SCS900.Framework.Data.DesignSurface();
        public global::Brimeto.SCS900.Framework.Data.IDesignSurface GetDesignSurface()
        {
            return DesignSurface;
        }
        /// <summary>The job's DXF document of arcs (added with AddDocument), or null.</summary>
        public object GetDxfArcDoc()
        {
            return dxfDocuments.Find(d => d.DocumentType == GCDocumentType.kDocDesignDXF);
        }

        /// <summary>The job's DXF document of circles (added with AddDocument), or null.</summary>
        public object GetDxfCircleDoc()
        {
            return dxfDocuments.Find(d => d.DocumentType == GCDocumentType.DxfCircle);
        }

        private readonly System.Collections.Generic.List<DxfDocument> dxfDocuments = new System.Collections.Generic.List<DxfDocument>();
        public global::Brimeto.SCS900.Framework.Data.FxlFile GetFxlFile()
        {
            return CodeFile;
        }
        public IGCJobDocument GetJobDoc()
        {
            return JobDocument;
        }
        /// <summary>The job's FXL records: the codes of its lines' header records and of its points.</summary>
        public object GetJobFxlHandler()
        {
            return jobFxlHandler;
        }

        private readonly global::Brimeto.SCS900.Data.JobData.FxlJobFileHandler jobFxlHandler = new global::Brimeto.SCS900.Data.JobData.FxlJobFileHandler();
        public global::Brimeto.SCS900.Framework.Data.SQLite.IGCShapeLayer GetJobPointsLayer()
        {
            return new global::Brimeto.SCS900.Framework.Data.SQLite.GCShapeLayer(string.Empty);
        }
        public System.Collections.Generic.IEnumerable<global::Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion> GetLineInspectionCollection(string arg0, global::Brimeto.SCS900.Framework.Data.IGCUtilityLinePolyline arg1)
        {
            return default;
        }
        /// <summary>The job's utility line with that object id, or null.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCPolyline GetLineObjectFromObjectId(object arg0)
        {
            return System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<global::Brimeto.SCS900.Framework.Data.UtilityLinePolyline>(InspectionDataManager.UtilityLines()), l => Equals(l.ObjectGuid, arg0));
        }
        public int GetLoadTimePoint()
        {
            return default;
        }
        /// <summary>The name after this one (Arc1 first) that no arc or circle of the job has.</summary>
        public string GetNextAvailableDxfArcName(string arg0)
        {
            string name = string.IsNullOrEmpty(arg0) ? "Arc1" : IncrementPointName(arg0);
            while (DoesDxfArcNameExist(name))
            {
                name = IncrementPointName(name);
            }

            return name;
        }

        /// <summary>The name after this one (Circle1 first) that no arc or circle of the job has.</summary>
        public string GetNextAvailableDxfCircleName(string arg0)
        {
            string name = string.IsNullOrEmpty(arg0) ? "Circle1" : IncrementPointName(arg0);
            while (DoesDxfArcNameExist(name))
            {
                name = IncrementPointName(name);
            }

            return name;
        }
        public string GetNextAvailableLineName(object arg0)
        {
            return GetNextAvailableLineName(arg0 == null ? null : arg0.ToString());
        }
        /// <summary>The name itself when no line of the job has it, else the next one counting up its trailing number.</summary>
        public string GetNextAvailableLineName(string arg0)
        {
            string candidate = string.IsNullOrEmpty(arg0) ? "1" : arg0;
            while (GetLineByName(candidate) != null)
            {
                candidate = IncrementPointName(candidate);
            }

            return candidate;
        }
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPoint> GetPoints(global::Brimeto.Notelib.NLExtents arg0)
        {
            return points.FindAll(p => arg0 != null && arg0.IsPointWithinExtents(p.Location));
        }
        private readonly global::Brimeto.SCS900.Framework.Data.ProjectionEngine projectionEngine = new global::Brimeto.SCS900.Framework.Data.ProjectionEngine();

        /// <summary>The job's projection: none until a calibration origin is set on it.</summary>
        public global::Brimeto.SCS900.Framework.Data.IProjectionEngine GetProjectionEngine()
        {
            return projectionEngine;
        }
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPolyline> GetReferenceLines()
        {
            return default;
        }
        /// <summary>The job's road line with this name, or null.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCPolyline GetRoadByName(string arg0)
        {
            return GetAllRoadPolylines().Find(l => l.ToString() == arg0);
        }
        public IGCShapeRoadDocument GetRoadDoc()
        {
            return RoadDocument;
        }
        /// <summary>The job's second design surface (none loaded unless a test sets one).</summary>
        public global::Brimeto.SCS900.Framework.Data.IDesignSurface SecondDesignSurface { get; set; } = new global::Brimeto.SCS900.Framework.Data.DesignSurface();
        public global::Brimeto.SCS900.Framework.Data.IDesignSurface GetSecondDesignSurface()
        {
            return SecondDesignSurface;
        }
        /// <summary>The job's CSV design document of stakeout points (added with AddDocument), or null.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCShapeCsvDocument GetStakeoutDoc()
        {
            return stakeoutDocument;
        }

        private global::Brimeto.SCS900.Framework.Data.IGCShapeCsvDocument stakeoutDocument;
        public int GetStakeoutPointCountForDesignPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
            return GetStakeoutPointsForDesignPoint(arg0).Count;
        }

        /// <summary>The stored points staked to this design point (their DesignPoint record names it), oldest first.</summary>
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPoint> GetStakeoutPointsForDesignPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint designPoint)
        {
            return GetAllPoints(null).FindAll(p => designPoint != null && p != designPoint
                && p[global::Brimeto.SCS900.Framework.Data.PointAttributes.DesignPoint] is global::Brimeto.SCS900.Framework.Data.JOB_DESIGN_POINT record
                && string.Equals(record.wzDesignPointName, designPoint.Name, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The last point staked to this design point, or null.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCPoint GetLastStakeoutPointForDesignPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint designPoint)
        {
            var staked = GetStakeoutPointsForDesignPoint(designPoint);
            return staked.Count == 0 ? null : staked[staked.Count - 1];
        }
        /// <summary>The message that a name of this kind is refused (blank, or in use).</summary>
        public global::Brimeto.Notelib.NLSmartString InvalidNameMsg(global::Brimeto.Notelib.NLSmartString arg0)
        {
            return global::Brimeto.Notelib.NLSmartString.FromFixedText("InvalidNameMsg(" + global::Brimeto.Notelib.NLSmartString.SafeToString(arg0) + ")");
        }
        /// <summary>The message that a name of this kind is refused, with its longest length and the characters it may hold.</summary>
        public global::Brimeto.Notelib.NLSmartString InvalidNameMsg(global::Brimeto.Notelib.NLSmartString arg0, int arg1, object arg2)
        {
            return global::Brimeto.Notelib.NLSmartString.FromFixedText(
                "InvalidNameMsg(" + global::Brimeto.Notelib.NLSmartString.SafeToString(arg0) + ", " + arg1 + ", " + arg2 + ")");
        }
        /// <summary>True while the road of the road settings (the road the road selection left) is one of the job's roads.</summary>
        public bool IsRoadDesign()
        {
            var road = global::Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.GetWorkflowArgs("StakeoutRoadSettingWorkflow")
                .GetData(global::Brimeto.SCS900.Framework.WorkflowArgs.WorkflowArgNames.STAKEOUT_ROADWAY_FILE) as global::Brimeto.SCS900.Framework.Data.IGCAlignment;
            return road != null && GetAllRoadPolylines().Contains(road.PolyLine);
        }
        /// <summary>A road or template name is a file name: not blank, no character a file name cannot hold (and only ValidRoadChars when set).</summary>
        public bool IsValidRoadAlignmentName(string arg0)
        {
            string chars = ValidRoadChars as string;
            return !string.IsNullOrWhiteSpace(arg0)
                && arg0.IndexOfAny(global::Brimeto.Notelib.NLHelper.InvalidFileNameChars) < 0
                && (chars == null || System.Linq.Enumerable.All(arg0, c => chars.IndexOf(c) >= 0));
        }
        public void LinkDesignAndStakeoutPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, global::Brimeto.SCS900.Framework.Data.IGCPoint arg1)
        {
        }
        public void RemoveChangingPoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0)
        {
        }
        /// <summary>True when the segment crosses (not only touches) a segment of one of the job's surface lines (a data group other than a plain line), in plan.</summary>
        public bool SegmentLinesCrossed(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.Notelib.NLLocation arg1)
        {
            return polylines.Exists(l => l[PolylineAttributes.DataGroup] is global::Brimeto.SCS900.Framework.Data.jobDataGroup group
                && group != global::Brimeto.SCS900.Framework.Data.jobDataGroup.Line && SegmentCrosses(arg0, arg1, l));
        }
        /// <summary>True when the segment crosses (not only touches) a segment of the line, in plan.</summary>
        public bool SegmentSelfLinesCrossed(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.Notelib.NLLocation arg1, object arg2)
        {
            var line = arg2 as global::Brimeto.SCS900.Framework.Data.IGCPolyline;
            return line != null && SegmentCrosses(arg0, arg1, line);
        }

        private static bool SegmentCrosses(global::Brimeto.Notelib.NLLocation a, global::Brimeto.Notelib.NLLocation b, global::Brimeto.SCS900.Framework.Data.IGCPolyline line)
        {
            System.Func<global::Brimeto.Notelib.NLLocation, global::Brimeto.Notelib.NLLocation, global::Brimeto.Notelib.NLLocation, double> side = (p, q, r) => (q.x - p.x) * (r.y - p.y) - (q.y - p.y) * (r.x - p.x);
            for (int i = 0; i < line.SegmentCount; i++)
            {
                global::Brimeto.Notelib.NLLocation p = line.GetSegment(i).Point1.Location;
                global::Brimeto.Notelib.NLLocation q = line.GetSegment(i).Point2.Location;
                if (side(p, q, a) * side(p, q, b) < -1e-12 && side(a, b, p) * side(a, b, q) < -1e-12)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>The job points within the radius of (x, y) in plan, nearest first; the type mask is not told apart.</summary>
        public System.Collections.Generic.IEnumerable<global::Brimeto.SCS900.Framework.Data.IGCPoint> SelectPoints(double x, double y, double radius, uint objectTypeMask)
        {
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(
                System.Linq.Enumerable.Where(points, p => p.Location != null && Distance(p.Location, x, y) <= radius),
                p => Distance(p.Location, x, y)));
        }

        private static double Distance(global::Brimeto.Notelib.NLLocation location, double x, double y)
        {
            return System.Math.Sqrt((location.x - x) * (location.x - x) + (location.y - y) * (location.y - y));
        }
        public System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPolyline> SelectPolylines(object arg0, double arg1, double arg2, double arg3)
        {
            return default;
        }
        /// <summary>The run's line becomes the working alignment, as a line does (none for no run).</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCAlignment SelectWorkingAlignment<TRun>(TRun arg0) where TRun : global::Brimeto.SCS900.Framework.Data.IGCUtilityRunPolyline
        {
            return SelectWorkingAlignment(arg0 as global::Brimeto.SCS900.Framework.Data.IGCPolyline);
        }
        public void SetAttributeValue(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, object arg1, bool arg2)
        {
        }
        public void SetAttributeValue(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0, object arg1, object arg2)
        {
        }
        public void SetAttributeValue(object arg0, object arg1, global::Brimeto.SCS900.Framework.Data.jobDataGroup arg2)
        {
        }
        public void SetPolylineAttributeValue(global::Brimeto.SCS900.Framework.Data.IGCPolyline arg0, object arg1, global::Brimeto.SCS900.Framework.Data.jobDataGroup arg2)
        {
        }
        public void UpdateDesignElevations()
        {
        }
        public GCJobDocument DefaultJobDocument { get { return JobDocument; } }
        public InspectionDataManager InspectionDataManager { get; } = new InspectionDataManager();
        public object ObjectStore { get; set; }
        public object OuterBoundary { get; set; }
        public const string SCS900ShapeObjectDBName = "SCS900ShapeObjectDB";
        public const string STRING_FORMAT_GENERAL = "%d";
        public object ValidRoadChars { get; set; }
    }

    public partial class TapHoldHelper
    {
        /// <summary>Takes the line out of the job, and its points (but those to keep) when asked.</summary>
        public static void DeleteLine(global::Brimeto.SCS900.Framework.Data.IGCPolyline arg0, bool arg1, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCPoint> arg2, global::Brimeto.SCS900.Framework.Map.IGCMapManager arg3)
        {
            SCS900ShapeObjectDB.Instance.DeleteJobPolyline(arg0);
            for (int i = 0; arg1 && i < arg0.PointCount; i++)
            {
                if (arg2 == null || !arg2.Contains(arg0.GetPoint(i)))
                {
                    SCS900ShapeObjectDB.Instance.DeletePoint(arg0.GetPoint(i));
                }
            }
        }
        /// <summary>Takes the point out of the job.</summary>
        public static void DeletePoint(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, global::Brimeto.SCS900.Framework.Map.IGCMapManager arg1)
        {
            SCS900ShapeObjectDB.Instance.DeletePoint(arg0);
        }
        /// <summary>
        /// The project's attribute edit of the object's FXL code (a point's code, a line's header record's) when the code has supported
        /// attributes; accepted, they go into the point's record, or those of the line's points (as MeasureFXLMapFeature.TapHoldMenu.cs:113-133 keeps a line's).
        /// </summary>
        public static void EditFeatureAttributes(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg1)
        {
            var handler = (global::Brimeto.SCS900.Data.JobData.FxlJobFileHandler)SCS900ShapeObjectDB.Instance.GetJobFxlHandler();
            var point = arg0 as global::Brimeto.SCS900.Framework.Data.IGCPoint;
            var line = arg0 as global::Brimeto.SCS900.Data.JobData.GCJobPolyline;
            string code = point != null ? point.Code : handler.ReadCodeNameFromPolyHeaderRecord(line);
            global::Brimeto.SCS900.Framework.Data.FxlCode fxlCode;
            if (string.IsNullOrEmpty(code) || !SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(code, out fxlCode))
            {
                return;
            }

            var attributes = new global::Brimeto.SCS900.Framework.Data.FxlCodeAttribute(fxlCode);
            if (attributes.GetSupportedAttributeCount() <= 0)
            {
                return;
            }

            global::Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(global::Brimeto.SCS900.Framework.WorkflowArgs.FxlAttributeEditWorkflowArgs))
                .SetValue(global::Brimeto.SCS900.Framework.WorkflowArgs.FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, global::Brimeto.SCS900.Resources.SCS900Strings.Workflow_Attributes);
            var workflow = global::Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(global::Brimeto.SCS900.Framework.Workflow.WORKFLOW_TYPE.FXL_ATTRIBUTE_EDIT);
            workflow.Args.SetData(global::Brimeto.SCS900.Framework.WorkflowArgs.FxlAttributeEditWorkflowArgs.FxlAttributeData, attributes);
            if (!arg1(workflow))
            {
                return;
            }

            for (int i = 0; i < (point != null ? 1 : line.PointCount); i++)
            {
                handler.EditFxlCodeToPointRecord((point ?? line.GetPoint(i)) as global::Brimeto.SCS900.Data.JobData.GCJobPoint, attributes);
            }
        }
        /// <summary>
        /// The project's point edit on the point: a point manager of the job's points, the point current (under the key the point
        /// manager hands it, PointManagerWorkflow.cs:41, and the edit task's), opened as from the tap and hold (no next or previous).
        /// </summary>
        public static void EditObjectData(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, global::Brimeto.SCS900.Framework.Map.IGCMapManager arg1, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg2)
        {
            var manager = new SCS900PointManager();
            manager.SetCurrentPoint(new PointItem(arg0));
            var args = global::Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.GetWorkflowArgs("PointManagerEditWorkflow");
            args.SetData(string.Empty, manager);
            args.SetData("POINT_MANAGER_ARG", manager);
            var quick = global::Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(global::Brimeto.SCS900.Framework.WorkflowArgs.PointManagerWorkflowArgs));
            quick.SetBoolValue(global::Brimeto.SCS900.Framework.WorkflowArgs.PointManagerWorkflowArgs.AccessFromTapHold, true);
            try
            {
                arg2(global::Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow("PointManagerEditWorkflow"));
            }
            finally
            {
                quick.ResetParamValue(global::Brimeto.SCS900.Framework.WorkflowArgs.PointManagerWorkflowArgs.AccessFromTapHold);
                args.SetData(string.Empty, null);
                args.SetData("POINT_MANAGER_ARG", null);
            }
        }
        /// <summary>A point's data as above; the project has no edit of a line's data.</summary>
        public static void EditObjectData(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0, global::Brimeto.SCS900.Framework.Map.IGCMapManager arg1, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg2)
        {
            if (arg0 is global::Brimeto.SCS900.Framework.Data.IGCPoint point)
            {
                EditObjectData(point, arg1, arg2);
            }
        }
        /// <summary>Adds the job's utility lines that pass within the distance of (x, y) in plan.</summary>
        public static void FindCheckLines(double arg0, double arg1, double arg2, object arg3, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject> arg4, global::Brimeto.SCS900.Framework.Data.IGCUtilityRunPolyline arg5)
        {
            var at = new global::Brimeto.Notelib.NLLocation(arg0, arg1);
            foreach (global::Brimeto.SCS900.Framework.Data.IGCPolyline line in SCS900ShapeObjectDB.Instance.InspectionDataManager.UtilityLines())
            {
                for (int i = 0; i < line.SegmentCount; i++)
                {
                    if (global::Brimeto.SCS900.Framework.Workflow.MapBasedWorkflowTaskWithTopControls.DistanceToSegment(at, line.GetSegment(i)) <= arg2)
                    {
                        arg4.Add((global::Brimeto.SCS900.Framework.Data.IGCShapeObject)line);
                        break;
                    }
                }
            }
        }
        /// <summary>Adds the job's points within the distance of (x, y) in plan, nearest first.</summary>
        public static void FindCheckPoints(double arg0, double arg1, double arg2, object arg3, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject> arg4, global::Brimeto.SCS900.Framework.Data.IGCUtilityRunPolyline arg5)
        {
            var at = new global::Brimeto.Notelib.NLLocation(arg0, arg1);
            arg4.AddRange(System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Where(SCS900ShapeObjectDB.Instance.GetAllPoints(null),
                p => p.Location != null && p.Location.Inverse(at) <= arg2), p => p.Location.Inverse(at)));
        }
        public static void FindLinesAndRoads(object arg0, object arg1, double arg2, object arg3, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject> arg4, bool arg5, bool arg6)
        {
        }
        public static void FindPoints(object arg0, object arg1, double arg2, object arg3, System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject> arg4)
        {
        }
        public static void SelectFeatureCode(global::Brimeto.SCS900.Framework.Data.IGCShapeObject arg0, global::Brimeto.SCS900.UI.IGCUIFactory arg1, global::Brimeto.SCS900.Framework.Map.IGCMapManager arg2, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg3)
        {
        }
        public static bool SelectReferenceLine(global::Brimeto.SCS900.Framework.Map.IGCMapManager arg0, global::Brimeto.SCS900.Framework.Data.IGCPolyline arg1, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg2, bool arg3, global::Brimeto.SCS900.UI.IGCUIFactory arg4)
        {
            return SelectReferenceLine(arg0, arg1, false, arg2, arg3, arg4);
        }
        /// <summary>The line handed in becomes the job's reference line (null clears it); the stand-in shows no settings.</summary>
        public static bool SelectReferenceLine(global::Brimeto.SCS900.Framework.Map.IGCMapManager arg0, global::Brimeto.SCS900.Framework.Data.IGCPolyline arg1, bool arg2, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg3, bool arg4, global::Brimeto.SCS900.UI.IGCUIFactory arg5)
        {
            global::Brimeto.SCS900.Framework.Data.GlobalData.SetReferenceLine(arg1, SCS900ShapeObjectDB.Instance.GetAlignment(arg1));
            return true;
        }
        /// <summary>The general report of the point, as GeneralReportTask.cs:846-849 runs the general report.</summary>
        public static void ShowPointInformation(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg1)
        {
            var workflow = global::Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(global::Brimeto.SCS900.Framework.Workflow.WORKFLOW_TYPE.GENERALREPORT);
            workflow.Args.SetData(global::Brimeto.SCS900.Framework.WorkflowArgs.ArgLabels.REPORT_GENERAL_ARG_TYPE, global::Brimeto.SCS900.Framework.WorkflowArgs.GeneralReportArgs.eGeneralReportType.ePoint);
            workflow.Args.SetData(global::Brimeto.SCS900.Framework.WorkflowArgs.ArgLabels.GENERAL_POINT_ARG_POINT, arg0);
            arg1(workflow);
        }
        /// <summary>Opens the stake report on the staked point (the kind of stake its record's sub type says); true when it showed (a point with no design record has none).</summary>
        public static bool ShowStakeoutReport(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg1)
        {
            if (arg0[global::Brimeto.SCS900.Framework.Data.PointAttributes.DesignPoint] == null)
            {
                return false;
            }

            var workflow = global::Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow("TapHoldStakeoutReport");
            var sub = ((global::Brimeto.SCS900.Framework.Data.JOB_POINT_RECORD_TYPE)arg0[global::Brimeto.SCS900.Framework.Data.PointAttributes.RecordType]).ePointRecSubType;
            ((global::Brimeto.SCS900.Framework.WorkflowArgs.TapHoldStakeMarkingWorkflowArgs)workflow.Args).StakedPointName = global::Brimeto.Notelib.NLSmartString.FromFixedText(arg0.Name);
            workflow.Args.SetData(global::Brimeto.SCS900.Framework.WorkflowArgs.FeatureSetArgs.TapHoldStakeReportType,
                sub == global::Brimeto.SCS900.Framework.Data.jobPointSubType.SUBTYPE_STAKEOUT_SURFACE_POINT ? global::Brimeto.SCS900.Framework.WorkflowArgs.TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToSurface
                : sub == global::Brimeto.SCS900.Framework.Data.jobPointSubType.sptSTAKEOUT ? global::Brimeto.SCS900.Framework.WorkflowArgs.TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToPlane
                : global::Brimeto.SCS900.Framework.WorkflowArgs.TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToPoint);
            arg1(workflow);
            return ((global::Brimeto.SCS900.Framework.Workflow.PanelBasedWorkflow)workflow).HasShownPanel;
        }
        /// <summary>As below, with no finish action (the map manager, cancel and execute handed as objects).</summary>
        public static bool WorkflowProcessTapAndHold(int arg0, object arg1, global::Brimeto.Notelib.NLLocation arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, object arg4, object arg5, object arg6)
        {
            return WorkflowProcessTapAndHold(arg0, arg1, arg2, arg3, arg4, arg5 as System.Action, arg6 as System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool>, null);
        }
        /// <summary>
        /// A workflow's choice from the popup, done as the features do it: deletes the point or the line (asking first, and whether the
        /// line's points go too), shows the point's or the line's information; then runs the finish action. False when not done.
        /// </summary>
        public static bool WorkflowProcessTapAndHold(int arg0, object arg1, global::Brimeto.Notelib.NLLocation arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, object arg4, System.Action arg5, System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflow, bool> arg6, System.Action Enviroment)
        {
            var point = arg1 as global::Brimeto.SCS900.Framework.Data.IGCPoint;
            var line = arg1 as global::Brimeto.SCS900.Framework.Data.IGCPolyline;
            var map = arg4 as global::Brimeto.SCS900.Framework.Map.IGCMapManager;
            System.Func<global::Brimeto.Notelib.NLSmartString, bool> ok = text => arg3.ShowMessageBox(text, global::Brimeto.SCS900.UI.MessageBoxType.OKCancel) == global::Brimeto.SCS900.UI.MessageBoxResultType.OK;
            global::Brimeto.SCS900.Framework.Data.IGCPolyline on;
            if (arg0 == constDeletePoint && point != null)
            {
                var name = global::Brimeto.Notelib.NLSmartString.FromFixedText(point.Name);
                if (!ok(global::Brimeto.SCS900.Resources.SCS900Strings.Warning_DeletePointFormat(name))
                    || SCS900ShapeObjectDB.Instance.IsPointOnLine(point, out on) && !ok(global::Brimeto.SCS900.Resources.SCS900Strings.Warning_DeletePointOnLineFormat(name)))
                {
                    return false;
                }

                DeletePoint(point, map);
            }
            else if (arg0 == constDeleteLine && line != null)
            {
                if (!ok(global::Brimeto.SCS900.Resources.SCS900Strings.Warning_DeleteLineFormat(global::Brimeto.Notelib.NLSmartString.FromFixedText(line.ToString()))))
                {
                    return false;
                }

                DeleteLine(line, ok(global::Brimeto.SCS900.Resources.SCS900Strings.Warning_DeleteAllPointsOnLine), null, map);
            }
            else if (arg0 == constPointInformation && point != null)
            {
                ShowPointInformation(point, arg6);
            }
            else if (arg0 == constLineInformation && line != null)
            {
                var workflow = global::Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(global::Brimeto.SCS900.Framework.Workflow.WORKFLOW_TYPE.wftGeneralReport);
                workflow.Args.SetData(global::Brimeto.SCS900.Framework.WorkflowArgs.GeneralReportWorkflowArgs.ReportTypeString, global::Brimeto.SCS900.Framework.WorkflowArgs.GeneralReportArgs.eGeneralReportType.Line);
                workflow.Args.SetData(global::Brimeto.SCS900.Framework.WorkflowArgs.GeneralReportWorkflowArgs.InfomationObjectString,
                    new global::Brimeto.SCS900.Framework.WorkflowArgs.GeneralReportArgs.GeneralLineInfomation { m_line = line, m_locTap = arg2 });
                arg6(workflow);
            }
            else
            {
                return false;
            }

            Enviroment?.Invoke();
            return true;
        }
        /// <summary>A workflow's tap and hold: the popup below, every point and line near the tap kept.</summary>
        public static void onTapAndHold(global::Brimeto.Notelib.NLLocation arg0, object arg1, object arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, System.Func<int, object, global::Brimeto.Notelib.NLLocation, bool> arg4, System.Func<int, object, bool> arg5)
        {
            onTapAndHold(arg0, arg1 as global::Brimeto.Notelib.NLLocation, (global::Brimeto.SCS900.Framework.Map.IGCMapFrame)arg2, arg3, arg4, arg5, all => true, all => true);
        }
        public static void onTapAndHold(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.Notelib.NLLocation arg1, object arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, object arg4, object arg5, object arg6, object arg7)
        {
        }
        /// <summary>
        /// The host's popup: the nearest job point within the map's pick distance, else the nearest job line within it (each list
        /// through the feature's filter), else the current position within it, else the tapped location; the operations that apply to it and the feature enables, as the
        /// main form's menu (each entry its constant's name without "const"); the chosen one goes back to the feature with the object and the tap.
        /// </summary>
        public static void onTapAndHold(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.Notelib.NLLocation arg1, global::Brimeto.SCS900.Framework.Map.IGCMapFrame arg2, global::Brimeto.SCS900.UI.IGCUIFactory arg3, System.Func<int, object, global::Brimeto.Notelib.NLLocation, bool> arg4, System.Func<int, object, bool> arg5, System.Func<System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject>, bool> arg6, System.Func<System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject>, bool> arg7, bool arg8 = false)
        {
            double pick = arg2.DeviceDistanceToView((int)global::Brimeto.SCS900.Framework.Map.LineThickness.LineThicknessTouch);
            var points = new System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject>(SCS900ShapeObjectDB.Instance.SelectPoints(arg0.x, arg0.y, pick, 0));
            System.Func<global::Brimeto.SCS900.Framework.Data.IGCPolyline, double> away = l => System.Linq.Enumerable.Min(System.Linq.Enumerable.Range(0, l.SegmentCount),
                i => global::Brimeto.SCS900.Framework.Workflow.MapBasedWorkflowTaskWithTopControls.DistanceToSegment(arg0, l.GetSegment(i)));
            var lines = new System.Collections.Generic.List<global::Brimeto.SCS900.Framework.Data.IGCShapeObject>(System.Linq.Enumerable.OrderBy(System.Linq.Enumerable.Where(
                SCS900ShapeObjectDB.Instance.GetAllRegularPolylines(), l => l.SegmentCount > 0 && away(l) <= pick), away));
            arg6(points);
            arg7(lines);
            // The current position: the one the feature hands (its 3D view's), else the one the frame's map shows.
            global::Brimeto.Notelib.NLLocation current = arg1 ?? arg2.Map.GetCurrentLocation();
            object found = System.Linq.Enumerable.FirstOrDefault(points) ?? System.Linq.Enumerable.FirstOrDefault(lines)
                ?? (current != null && current.IsValid() && current.Inverse(arg0) <= pick ? new global::Brimeto.SCS900.Framework.Data.CurrentPositionTempPoint(current) : (object)arg0);
            var items = new System.Collections.Generic.List<object>();
            foreach (System.Reflection.FieldInfo field in typeof(TapHoldHelper).GetFields())
            {
                int id = field.IsLiteral ? (int)field.GetValue(null) : 0;
                if (id > 0 && Applies(id, found) && arg5(id, found))
                {
                    items.Add(arg3.CreateMenuItem(global::Brimeto.Notelib.NLSmartString.FromFixedText(field.Name.Substring("const".Length)), null, 0, (s, e) => arg4(id, found, arg0)));
                }
            }

            arg3.GetMainForm().DisplayMenu(items.ToArray(), global::Brimeto.Notelib.NLSmartString.FromFixedText((found as global::Brimeto.SCS900.Framework.Data.IGCPoint)?.Name ?? found.ToString()));
        }
        /// <summary>
        /// Whether the operation applies to the object: free tap information to a location, mark up issue to the current position,
        /// stake non-roadway surface while a design surface is loaded; the others to a point or a line as they read it.
        /// </summary>
        private static bool Applies(int id, object found)
        {
            var point = found as global::Brimeto.SCS900.Framework.Data.IGCPoint;
            var line = found as global::Brimeto.SCS900.Framework.Data.IGCPolyline;
            global::Brimeto.SCS900.Framework.Data.IGCPolyline on;
            switch (id)
            {
                case constFreeTapInformation: return found is global::Brimeto.Notelib.NLLocation;
                case constMarkUpIssue: return found is global::Brimeto.SCS900.Framework.Data.CurrentPositionTempPoint;
                case constStakeNonRoadSurface: return SCS900ShapeObjectDB.Instance.DesignSurface.IsLoaded();
                case constCheckPoint: return point is global::Brimeto.SCS900.Framework.Data.IGCUtilityObject;
                case constCheckLine: return line is global::Brimeto.SCS900.Framework.Data.IGCUtilityObject;
                case constReinspection: case constRecheckLine: return point != null && (id == constReinspection) == (point is global::Brimeto.SCS900.Framework.Data.IGCUtilityNodePoint)
                    && SCS900ShapeObjectDB.Instance.InspectionDataManager.GetLastCheckedPointForDesign(point) != null;
                case constMakePointCurve: case constMakeLinePoint: return point != null && SCS900ShapeObjectDB.Instance.IsPointOnLine(point, out on)
                    && Equals(point[global::Brimeto.SCS900.Framework.Data.PointAttributes.Curve], true) == (id == constMakeLinePoint);
                case constDeletePoint: case constEditData: case constPointInformation: case constStakePoint: case constStakeoutReport: return point != null;
                case constContinueMeasuring: case constDeleteLine: case constLineInformation: case constStakeLine: return line != null;
                case constSelectAsReferenceLine: case constUnselectRefLine: return line != null && (line == global::Brimeto.SCS900.Framework.Data.GlobalData.ReferencePolyLine) == (id == constUnselectRefLine);
                case constStakeoutRoadway: return line != null && line.Type == PolylineType.Alignment;
                case constEditAttributes: case constSelectFeatureCode: return point != null || line != null;
                default: return false;
            }
        }
        public const int constCheckLine = 1;
        public const int constCheckPoint = 2;
        public const int constContinueMeasuring = 3;
        public const int constDeleteLine = 4;
        public const int constDeletePoint = 5;
        public const int constDisplayMarkUpIssue = 6;
        public const int constEditAttributes = 7;
        public const int constEditControlOrStakeData = 8;
        public const int constEditData = 9;
        public const int constFreeTapInformation = 10;
        public const int constLineInformation = 11;
        public const int constMakeLinePoint = 12;
        public const int constMakePointCurve = 13;
        public const int constMarkUpIssue = 14;
        public const int constPointInformation = 15;
        public const int constRecheckLine = 16;
        public const int constReinspection = 17;
        public const int constSelectAsReferenceLine = 18;
        public const int constSelectFeatureCode = 19;
        public const int constStakeLine = 20;
        public const int constStakeNonRoadSurface = 21;
        public const int constStakePoint = 22;
        public const int constStakeRoadSurface = 23;
        public const int constStakeoutReport = 24;
        public const int constStakeoutRoadway = 25;
        public const int constUnselectRefLine = 26;
        public global::Brimeto.Notelib.NLLocation m_locTap { get; set; }
        public int m_tapID { get; set; }
        public object m_tapObject { get; set; }
    }
}
