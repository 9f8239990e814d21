/*
 * Two asynchronous commands turn a list of source points into new points, each with its own name.
 * CreatePointsCommand stores each point as a job point in the shape database and gives it a
 * description, the calculated data group, a record type and, when valid, an FXL code.
 * WriteStakeoutPointsCommand instead builds stakeout points in memory and then writes the whole
 * stakeout list to a CSV document in one pass. Both commands append each handled source point to a
 * list the caller supplies. After each point, both take the next name from the owner task, passing
 * it the points collected so far. Neither command can be cancelled.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Geometry.CoordinateConversion;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Geometry.CoordinateSystem;
using Brimeto.SCS900.Framework.Geometry.Transforms;

namespace Brimeto.SCS900.FeatureSet
{
    internal class CreatePointsCommand : AsynchronousCommand
    {
        /// <summary>
        /// The caller's list is filled in place: each source point is appended as it is processed,
        /// and the list is handed to the owner when the next name is chosen.
        /// </summary>
        public List<IGCPoint> CreatedPoints;
        
        /// <summary>
        /// Holds the name for the next point and is overwritten after each one, so after execution
        /// it holds the name that follows the last name used.
        /// </summary>
        private string pointNamePart2;

        List<IGCPoint> sourcePoints;
        string sDescPart2;
        FxlCodeAttribute data;
        private AddNewPointsElevationTask owner;

        /// <summary>
        /// Cancel stays disabled and OnCancel refuses, because the loop in OnExecute never checks
        /// for cancellation.
        /// </summary>
        public override bool IsCancelEnabled
        {
            get
            {
                return false;
            }
        }

        public override bool HideCancelButton
        {
            get
            {
                return true;
            }
        }
        
        public CreatePointsCommand(AddNewPointsElevationTask owner, List<IGCPoint> sourcePoints, List<IGCPoint> createdPoints, string sPointNamePart2, string sDescPart2, FxlCodeAttribute data)
            : base(owner)
        {
            this.owner = owner;
            this.sourcePoints = sourcePoints;
            this.CreatedPoints = createdPoints;
            this.pointNamePart2 = sPointNamePart2;
            this.sDescPart2 = sDescPart2;
            this.data = data;
        }

        protected override bool OnStart()
        {
            UpdateWaitMessageBox(SCS900Strings.Wait_CreatingPoints);
            return true;
        }

        protected override bool OnCancel()
        {
            return false;
        }

        protected override bool OnExecute()
        {            
            bool showProgressBar = true;
            ShowProgressBar(showProgressBar);

            IGCPoint shapePoint1 = null;
            foreach (IGCPoint point3 in this.sourcePoints)
            {
                // The point is created at the source location under the current name. Its
                // attributes are then filled into a map and written back with a single
                // SetAttributeValues call.
                shapePoint1 = SCS900ShapeObjectDB.Instance.CreateJobPoint(point3.Location, pointNamePart2);
                CreatedPoints.Add(point3);
                IShapeAttributeMap attributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(shapePoint1);
                attributeMap[PointAttributes.Description] = this.sDescPart2;
                attributeMap[PointAttributes.DataGroup] = jobDataGroup.CalculatedData;
                attributeMap[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.PointLocation, jobPointSubType.CalcedUserByPointCode, jobPrecisionType.RawPrecisionInterim);
                SCS900ShapeObjectDB.Instance.SetAttributeValues(shapePoint1, attributeMap);
                // An FXL code is attached only when data is given and valid and the job's handler
                // is an FxlJobFileHandler; otherwise the point keeps only the attributes set
                // above.
                if ((data != null) && data.IsDataValid())
                {
                    FxlJobFileHandler jobFxlHandler = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
                    if (jobFxlHandler != null)
                        jobFxlHandler.AddFxlCodeToPointRecord((GCJobPoint)shapePoint1, data);
                }
                // For example, if the first point is created under name A, the second point uses
                // whatever the owner returns for A and the list so far.
                pointNamePart2 = owner.GetAvailablePointName(pointNamePart2, CreatedPoints, null);
            }
            this.ShowProgressBar(false);
            return true;            
        }

        protected override bool OnFinish()
        {
            return true;
        }
    }
    internal class WriteStakeoutPointsCommand : AsynchronousCommand
    {
        private AddNewPointsElevationTask owner;
        private IGCShapeCsvDocument doc;
        private List<IGCPoint> stakeoutPoints;
        private List<IGCPoint> sourcePoints;
        private List<IGCPoint> processedPoints;
        private string pointName;
        private string pointDescription;

        public override bool IsCancelEnabled
        {
            get
            {
                return false;
            }
        }

        public override bool HideCancelButton
        {
            get
            {
                return true;
            }
        }

        public WriteStakeoutPointsCommand(AddNewPointsElevationTask owner, IGCShapeCsvDocument doc,
                    List<IGCPoint> sourcePoints, List<IGCPoint> processedPoints, List<IGCPoint> stakeoutPoints, 
                    string point_name, string point_description)
            : base(owner)
        {
            this.owner = owner;
            this.doc = doc;
            this.sourcePoints = sourcePoints;
            this.processedPoints = processedPoints;
            this.stakeoutPoints = stakeoutPoints;
            this.pointName = point_name;
            this.pointDescription = point_description;
        }

        protected override bool OnStart()
        {
            UpdateWaitMessageBox(SCS900Strings.Wait_CreatingPoints);
            return true;
        }

        protected override bool OnCancel()
        {
            return false;
        }

        protected override bool OnExecute()
        {
            bool showProgressBar = true;
            ShowProgressBar(showProgressBar);

            IGCPoint shapePoint1 = null;
            // This first pass only builds points in memory; nothing reaches the document until
            // every source point has a stakeout point.
            foreach (IGCPoint point3 in this.sourcePoints)
            {
                shapePoint1 = new StakeoutShapePoint(null, point3.Location, this.pointName,
                                                     this.pointDescription);
                processedPoints.Add(point3);
                stakeoutPoints.Add(shapePoint1);
                pointName = owner.GetAvailablePointName(pointName, stakeoutPoints, null);
            }

            doc.StartWritingPoints();

            // Every point in stakeoutPoints is written here, including any the caller placed in
            // the list beforehand, not only the points created above.
            foreach (IGCPoint point4 in stakeoutPoints)
            {
                // A point without an owner document is written from its location, its Name and
                // Description attributes and the database's object store; a point with an owner
                // document is passed to WritePoint whole.
                if (point4.OwnerDocument == null)
                {
                    doc.WritePoint(point4.Location, (string)point4[PointAttributes.Name]
                       , (string)point4[PointAttributes.Description]
                       , SCS900ShapeObjectDB.Instance.ObjectStore);
                }
                else
                {
                    doc.WritePoint(point4);
                }
            }
            // All writes sit between StartWritingPoints and EndWritingPoints, so the list reaches
            // the document in one bracketed pass.
            doc.EndWritingPoints(true);

            this.ShowProgressBar(false);

            return true;
        }

        protected override bool OnFinish()
        {
            return true;
        }
        
    }
}
