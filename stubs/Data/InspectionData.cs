// Stand-in for the host application: the utility inspection data of the job (the run and object being checked).
namespace Brimeto.SCS900.Framework.Data
{
    using Brimeto.Notelib;

    /// <summary>A measured point of a utility inspection.</summary>
    public interface IGCInspectionPoint : IGCPoint
    {
    }

    /// <summary>A line seen point by point, without changing it.</summary>
    public interface IGCReadonlyPolyline
    {
        int PointCount { get; }

        bool Closed { get; }

        double StationOrigin { get; }

        IGCPoint GetPoint(int index);
    }

    /// <summary>The utility line being inspected: its stations and its first and last segment.</summary>
    public interface IGCInspectionPolyline : IGCPolyline
    {
        new double StationOrigin { get; }

        double EndStation { get; }

        IGCSegment FirstSegment { get; }

        IGCSegment LastSegment { get; }
    }

    public partial interface IGCUtilityRunPolyline : IGCReadonlyPolyline
    {
        double EndStation { get; }

        double Station(NLLocation location);
    }

    public partial interface IGCUtilityObject
    {
        string NetworkName { get; }

        object DisplayObjectTypeString { get; }
    }
}

namespace Brimeto.SCS900.Data.DataManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.Notelib;
    using Brimeto.SCS900.DataModel;
    using Brimeto.SCS900.Framework.Data;

    /// <summary>A point a check saved in the job: the checked point, or the check's design point.</summary>
    public class InspectionPoint : JobPoint, IGCInspectionPoint
    {
        public InspectionPoint(string name, NLLocation location)
            : base(name, location, false)
        {
        }
    }

    /// <summary>
    /// The utility inspection of the job: the run and object the user checks, the job's runs, and the checks saved.
    /// The job's utility nodes and lines are looked up by name; a design object's last check is the last one kept for it.
    /// </summary>
    public class InspectionDataManager
    {
        /// <summary>A check kept: the design object checked, the line it lies on (none for a node), the checked point and the ids it was saved under.</summary>
        private sealed class Check
        {
            public IGCShapeObject Design;
            public IGCUtilityLinePolyline Line;
            public IGCPoint Point;
            public Guid Report;
            public Guid Collection;
            public Guid PointId;
            public Guid Issue;
            public KeyValuePair<Guid, NLSmartString> ReportType;
        }

        private readonly List<Check> checks = new List<Check>();

        public IGCUtilityRunPolyline ActiveRunPolyline { get; set; }

        private IGCUtilityObject activeObject;

        /// <summary>The object being checked; a utility line is the line being inspected too (none for a node).</summary>
        public IGCUtilityObject ActiveObject { get { return activeObject; } set { activeObject = value; ActivePolyline = value as IGCInspectionPolyline; } }

        public IGCInspectionPolyline ActivePolyline { get; set; }

        public List<IGCUtilityRunPolyline> RunPolylines { get; } = new List<IGCUtilityRunPolyline>();

        /// <summary>The runs that hold the object.</summary>
        public List<IGCUtilityRunPolyline> GetRunsOfSelectedObject(object selected)
        {
            return RunPolylines.FindAll(r => r.ContainsObject(selected as IGCShapeObject));
        }

        /// <summary>The job's utility lines: its lines that are utility lines, and the runs of the inspection that are lines.</summary>
        internal IEnumerable<IGCPolyline> UtilityLines()
        {
            return SCS900ShapeObjectDB.Instance.GetAllRegularPolylines().OfType<IGCUtilityLinePolyline>().OfType<IGCPolyline>()
                .Concat(RunPolylines.OfType<IGCPolyline>()).Distinct();
        }

        public IGCUtilityNodePoint GetUtilityNodeByName(string name)
        {
            return SCS900ShapeObjectDB.Instance.GetAllPoints(null).OfType<IGCUtilityNodePoint>().FirstOrDefault(n => string.Equals(n.ToString(), name, StringComparison.OrdinalIgnoreCase));
        }

        public IGCUtilityLinePolyline GetUtilityLinePolylineByName(string name)
        {
            return UtilityLines().OfType<IGCUtilityLinePolyline>().FirstOrDefault(l => string.Equals(l.ToString(), name, StringComparison.OrdinalIgnoreCase));
        }

        public IGCUtilityRunPolyline GetUtilityRunPolylineByName(string name)
        {
            return RunPolylines.Find(r => r.Description == name);
        }

        public IGCShapeObject GetNextUncheckedObject(object run)
        {
            return null;
        }

        public IGCPoint GetOriginClosestMeasuredPointOnActivePipe()
        {
            return null;
        }

        /// <summary>
        /// Keeps the check that the saver stored: handed the report of a check kept, it re-checks that report's design object;
        /// else it opens a new report on the node, or on the design point saved for it. The checked point refers to the node or line checked.
        /// </summary>
        internal void Keep(CheckJobPointSaver saver, IGCPoint designPoint, IGCPoint checkedPoint)
        {
            Check earlier = checks.FindLast(c => c.Report == saver.SyncID);
            var node = saver.CheckPoint.OriginalObject as IGCUtilityNodePoint;
            var line = saver.CheckPoint.OriginalObject as UtilityLinePolyline;
            checks.Add(new Check
            {
                Design = earlier != null ? earlier.Design : (IGCShapeObject)node ?? designPoint ?? saver.CheckPoint.DesignPoint,
                Line = line,
                Point = checkedPoint,
                Report = saver.SyncID != Guid.Empty ? saver.SyncID : Guid.NewGuid(),
                Collection = saver.CheckPoint.InspectionCollectionGuid,
                PointId = saver.ResultId,
                Issue = saver.IssueId,
                ReportType = new KeyValuePair<Guid, NLSmartString>(saver.CheckReportType, NLSmartString.FromFixedText(saver.StructureName)),
            });
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            IShapeAttributeMap attributes = db.CreateAttributeMap(checkedPoint);
            attributes[PointAttributes.VclDesignRef] = new JOB_VCL_OBJ_REF { gObject = line != null ? line.ObjectGuid : node != null ? node.ObjectGuid : Guid.Empty };
            db.SetAttributeValues(checkedPoint, attributes);
        }

        /// <summary>The last check kept of the design object, or null.</summary>
        private Check LastCheck(object design)
        {
            return design == null ? null : checks.FindLast(c => ReferenceEquals(c.Design, design));
        }

        /// <summary>The last check of the design point: the checked point, its report and collection; null when it was never checked.</summary>
        public SyncDataPoint GetLastCheckedPointForDesign(IGCPoint designPoint)
        {
            Check last = LastCheck(designPoint);
            return last == null ? null : new SyncDataPoint { DesignPoint = designPoint, Point = last.Point, SyncId = last.Report, IssueId = last.Issue };
        }

        /// <summary>The node's last check: its report, collection, checked point id and checked point; false (empty ids) when it was never checked.</summary>
        public bool GetLastCheckedPointForDesign(IGCUtilityNodePoint node, object objectGuid, out Guid reportGuid, out Guid collectionGuid, out Guid checkedPointGuid, out IGCPoint sourcePoint)
        {
            Check last = LastCheck(node);
            reportGuid = last != null ? last.Report : Guid.Empty;
            collectionGuid = last != null ? last.Collection : Guid.Empty;
            checkedPointGuid = last != null ? last.PointId : Guid.Empty;
            sourcePoint = last?.Point;
            return last != null;
        }

        /// <summary>True when a check was kept of the object, or on it (a line).</summary>
        public bool IsObjectInspected(object shapeObject)
        {
            return checks.Exists(c => ReferenceEquals(c.Design, shapeObject) || ReferenceEquals(c.Line, shapeObject));
        }

        public bool DoesMeasurementCompleteLastSegmentOfPipe(IGCUtilityLinePolyline pipe, NLLocation location)
        {
            return false;
        }

        public List<SyncDataPoint> GetRunInspectionPipePoints(IGCUtilityRunPolyline run)
        {
            return new List<SyncDataPoint>();
        }

        /// <summary>The last check of the design point on a line: the line, the checked point, its report, collection and report type; false when it was never checked.</summary>
        public bool GetDesignPointInfo(object measuredPoint, out IGCUtilityLinePolyline line, out IGCPoint designPoint, out Guid reportGuid, out Guid collectionGuid, out KeyValuePair<Guid, NLSmartString> reportType)
        {
            Check last = LastCheck(measuredPoint);
            line = last?.Line;
            designPoint = last?.Point;
            reportGuid = last != null ? last.Report : Guid.Empty;
            collectionGuid = last != null ? last.Collection : Guid.Empty;
            reportType = last != null ? last.ReportType : new KeyValuePair<Guid, NLSmartString>(Guid.Empty, null);
            return last != null;
        }

        public bool GetReportTypeOfLastMeasuredPoint(out KeyValuePair<Guid, NLSmartString> reportType, out bool isPointAttached)
        {
            reportType = new KeyValuePair<Guid, NLSmartString>(Guid.Empty, null);
            isPointAttached = false;
            return false;
        }

        public bool GetNextRecheckObject(IGCShapeObject measuredObject, out SyncDataPoint next)
        {
            next = null;
            return false;
        }
    }

    public partial class GCJobDocument
    {
        /// <summary>Makes the job's issue items of the inspections; the stand-in job has none.</summary>
        public bool GenerateTAMIssueItems()
        {
            return false;
        }
    }
}
