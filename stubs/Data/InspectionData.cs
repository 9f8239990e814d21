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
    using Brimeto.SCS900.Framework.Data;

    /// <summary>
    /// The utility inspection of the job: the run and object the user checks, and the job's runs.
    /// The job's utility nodes and lines are looked up by name; the stand-in job holds no inspection
    /// records, so lookups of those answer nothing found.
    /// </summary>
    public class InspectionDataManager
    {
        public IGCUtilityRunPolyline ActiveRunPolyline { get; set; }

        /// <summary>The object being checked; a line set here becomes the active inspection line too.</summary>
        public IGCUtilityObject ActiveObject
        {
            get { return activeObject; }
            set { activeObject = value; ActivePolyline = value as IGCInspectionPolyline ?? ActivePolyline; }
        }

        private IGCUtilityObject activeObject;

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

        public SyncDataPoint GetLastCheckedPointForDesign(IGCPoint designPoint)
        {
            return null;
        }

        public bool GetLastCheckedPointForDesign(IGCUtilityNodePoint node, object objectGuid, out Guid reportGuid, out Guid collectionGuid, out Guid checkedPointGuid, out IGCPoint sourcePoint)
        {
            reportGuid = Guid.Empty;
            collectionGuid = Guid.Empty;
            checkedPointGuid = Guid.Empty;
            sourcePoint = null;
            return false;
        }

        public bool IsObjectInspected(object shapeObject)
        {
            return false;
        }

        public bool DoesMeasurementCompleteLastSegmentOfPipe(IGCUtilityLinePolyline pipe, NLLocation location)
        {
            return false;
        }

        public List<SyncDataPoint> GetRunInspectionPipePoints(IGCUtilityRunPolyline run)
        {
            return new List<SyncDataPoint>();
        }

        public bool GetDesignPointInfo(object measuredPoint, out IGCUtilityLinePolyline line, out IGCPoint designPoint, out Guid reportGuid, out Guid collectionGuid, out KeyValuePair<Guid, NLSmartString> reportType)
        {
            line = null;
            designPoint = null;
            reportGuid = Guid.Empty;
            collectionGuid = Guid.Empty;
            reportType = new KeyValuePair<Guid, NLSmartString>(Guid.Empty, null);
            return false;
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
