// Stand-in for the host application: the workflow that stores a measured point in the job, and its helpers that fill a point's attributes.
namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>The cut/fill tolerances a point was staked with.</summary>
    public class JOB_CUTFILL_TOLERANCE
    {
        public double dHighTolerance;
        public double dLowTolerance;
        public object eTolerance;
    }
}

namespace Brimeto.SCS900.Data.DataManagement
{
    using System;
    using System.Globalization;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    /// <summary>
    /// Stores the point of its args in the job. The static helpers write the point's attributes
    /// from what the caller hands them.
    /// </summary>
    public class AddPointToDBWorkflow : WorkflowBase
    {
        public AddPointToDBWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("AddPointToDBWorkflow"); }
        }

        /// <summary>Stores the point at once (its callers hide its UI); with no location it is cancelled.</summary>
        internal override void OnStartRun()
        {
            Finish(StorePoint() != null ? WorkflowResult.Accepted : WorkflowResult.Cancelled);
        }

        /// <summary>
        /// Stores a measured point at the args' location, named after the last point name of its kind
        /// (a line point's or a point's, the next free one) plus the suffix, with its sub type and raw data.
        /// </summary>
        private IGCPoint StorePoint()
        {
            NLLocation location = Args.GetData(BaseWorkflowArgs.Point_Location) as NLLocation;
            if (location == null || !location.IsValid())
            {
                return null;
            }

            object nameType = Args.GetData(PointWorkflowArgs.Point_Name_Type);
            string lastName = nameType is PointNameTypes && (PointNameTypes)nameType == PointNameTypes.LINE_POINT
                ? SaveObjectWorkflowArgs.LastLinePointName.StringValue
                : SaveObjectWorkflowArgs.LastPointName.StringValue;
            string name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(lastName + (Args.GetData(BaseWorkflowArgs.Point_Name_Suffix) as string));
            IGCPoint point = SCS900ShapeObjectDB.Instance.CreateJobPoint(location, name);

            IDeviceData raw = Args.GetData(PointWorkflowArgs.Raw_Position) as IDeviceData;
            object subType = Args.GetData(PointWorkflowArgs.Point_Sub_Type);
            IShapeAttributeMap attributes = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);
            attributes[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.Measured,
                subType is jobPointSubType ? (jobPointSubType)subType : default(jobPointSubType), GetPrecisionType(raw));
            attributes[PointAttributes.Curve] = false;
            SaveRawData(raw, attributes, 0.0);
            SCS900ShapeObjectDB.Instance.SetAttributeValues(point, attributes);
            return point;
        }

        internal override void OnUserAccept()
        {
            Finish(WorkflowResult.Accepted);
        }

        internal override void OnUserCancel()
        {
            Finish(WorkflowResult.Cancelled);
        }

        /// <summary>Stores the args' point without showing anything (continuous measuring); true when it was stored.</summary>
        public bool AddPointToDB(ref string lastPointName, ref string lastLinePointName)
        {
            return StorePoint() != null;
        }

        /// <summary>The precision of a position: a total station shot is basic, a receiver's unknown until it says.</summary>
        public static jobPrecisionType GetPrecisionType(IDeviceData deviceData)
        {
            return deviceData != null && deviceData.GetDataType() == DeviceDataType.TS ? jobPrecisionType.PrecisionBasic : jobPrecisionType.Unknown;
        }

        public static void SaveRawData(IDeviceData deviceData, IShapeAttributeMap attributes, double height)
        {
            if (deviceData == null || attributes == null)
            {
                return;
            }

            attributes[deviceData.GetDataType() == DeviceDataType.TS ? PointAttributes.TsRawData : PointAttributes.GpsRawData] = deviceData;
        }

        public static void SaveWorkOrderAttributes(IShapeAttributeMap attributes)
        {
        }

        public static void SaveDeviceDetails(IDeviceData deviceData, IShapeAttributeMap attributes)
        {
        }

        public static void SaveDesignInfo(IShapeAttributeMap attributes, object featureId)
        {
        }

        public static void SaveWorkingAlignmentInfo(IShapeAttributeMap attributes, IGCAlignment alignment)
        {
        }

        public static void SaveWorkingReferencePolylineInfo(IShapeAttributeMap attributes, IGCPolyline line)
        {
            if (attributes != null && line != null)
            {
                attributes[PointAttributes.ReferenceLineInfo] = line.ToString();
            }
        }

        public static void SaveCutFillTolerances(IShapeAttributeMap attributes, double high, double low, object tolerance)
        {
            if (attributes != null)
            {
                attributes[PointAttributes.CutFillTolerances] = new JOB_CUTFILL_TOLERANCE { dHighTolerance = high, dLowTolerance = low, eTolerance = tolerance };
            }
        }

        /// <summary>
        /// Makes the name unique in the job: while a point has it, its trailing number goes up by one
        /// (a name without one gets "1"). True when the name changed.
        /// </summary>
        public static bool FindUniqueConcatenatedPointName(ref string name, string table, string jobId)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            string original = name;
            while (SCS900ShapeObjectDB.Instance.GetPointByName(name) != null)
            {
                int digits = name.Length;
                while (digits > 0 && char.IsDigit(name[digits - 1]))
                {
                    digits--;
                }

                string stem = name.Substring(0, digits);
                string number = name.Substring(digits);
                long value = number.Length == 0 ? 0 : long.Parse(number, CultureInfo.InvariantCulture);
                name = stem + (value + 1).ToString(CultureInfo.InvariantCulture).PadLeft(number.Length, '0');
            }

            return name != original;
        }
    }

    /// <summary>The job database's table names.</summary>
    public static class ProjectDB
    {
        public const string POINTS_TABLE = "Points";
    }
}
