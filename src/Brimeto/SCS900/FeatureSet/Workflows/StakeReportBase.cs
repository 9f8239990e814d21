/*
 * Builds a stake report for a point that has already been staked out and shows it in report
 * panels. OnInit reads the report type from the workflow data and looks up the staked measured
 * point by name. It then chooses a data model for that report type (point or line, side slope,
 * catch point, surface, plane, design road or road surface) and calls its GenerateReport to fill
 * m_Report. The report decides the panel layout: a table alone, or table and diagram tabs whose
 * default comes from GlobalData.bStakeReportDiagram, a flag that OnWorkflowCancel updates.
 * Catch-point reports using the single-stake method set the offset-to-nail setting to zero while
 * generating and then put the saved value back.
 */
using System;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Model;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class StakeReportBase : FeaturePanelBasedWorkflow
    {
        public Report m_originalReport;
        /// <summary>
        /// Design point the measurement was staked against. Most branches of OnInit set it, but the
        /// design-road, road-surface and centerline catch-point paths leave it unset.
        /// </summary>
        public IGCPoint m_stakeoutDesignPoint;
        /// <summary>
        /// Measured point looked up by the staked point name from Args; every report branch reads
        /// its attributes.
        /// </summary>
        public IGCPoint m_stakedMeasurePoint;
        public BasePositionMapModel m_Model;
        /// <summary>
        /// Report built by OnInit. It is dereferenced after the branches, so each branch that does
        /// not return false must assign it.
        /// </summary>
        public Report m_Report;
        /// <summary>
        /// If the workflow data holds no report type, this keeps its previous value, which is the
        /// enum's zero value on a new instance.
        /// </summary>
        public TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType m_ReportType;
        public JOB_POINT_RECORD_TYPE m_PointSubType;

        public StakeReportBase(IWorkflowArgs args)
            : base(args)
        {}
        /// <summary>
        /// Uses the title supplied in the args, and falls back to the generic stake report string
        /// when that title is null.
        /// </summary>
        public override NLSmartString WorkflowName
        {
            get
            {
                return ((TapHoldStakeMarkingWorkflowArgs)Args).StakeReportTitle ?? SCS900Strings.Workflow_StakeReport;
            }
        }

        /// <summary>
        /// Records whether the diagram tab was active when the workflow was cancelled, so the next
        /// report opens on the same tab. If there is no active task, the flag keeps its old value.
        /// </summary>
        protected override bool OnWorkflowCancel()
        {
            WorkflowPanelTask wpt = GetActiveTask();
            if (wpt != null)
            {
                if (wpt is DiagramPanelTask)
                {
                    GlobalData.bStakeReportDiagram = true;
                }
                else
                {
                    GlobalData.bStakeReportDiagram = false;
                }
            }
            return base.OnWorkflowCancel();
        }

        /// <summary>
        /// Builds m_Report for the current report type and then registers the panel tasks. It
        /// returns false, before any task is added, when a side-slope or catch-point report lacks
        /// the hinge point attribute or the centerline report comes back null.
        /// </summary>
        protected override bool OnInit()
        {
            NLLocation point = null;
            StakeoutPointOrLineDataModel pointLineDataModel = null;
            object reportType = GetData(FeatureSetArgs.TapHoldStakeReportType);
            if (reportType != null)
            {
                m_ReportType = (TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType)reportType;
            }
            // The staked point is found by name in the shape database, not taken from the args
            // directly.
            m_stakedMeasurePoint = SCS900ShapeObjectDB.Instance.GetPointByName(((TapHoldStakeMarkingWorkflowArgs)Args).StakedPointName.ToString());
            // Point report: the design point is looked up by the name stored in the measured
            // point's DesignPoint attribute. The location passed to the model is built from the
            // stored design coordinates, not from the looked-up point.
            if (m_ReportType == TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToPoint)
            {
                JOB_DESIGN_POINT designPoint = (JOB_DESIGN_POINT)m_stakedMeasurePoint[Brimeto.SCS900.Framework.Data.PointAttributes.DesignPoint];
                m_stakeoutDesignPoint = SCS900ShapeObjectDB.Instance.GetPointByName(designPoint.wzDesignPointName);
                point = new NLLocation(designPoint.dDesignE, designPoint.dDesignN, designPoint.dDesignElv);
                pointLineDataModel = new StakeoutPointOrLineDataModel(m_stakeoutDesignPoint, point, true);
                m_Report = pointLineDataModel.GenerateReport(m_stakedMeasurePoint);
            }
            else if (m_ReportType == TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToRoad)
            {
                // Road side-slope report: the design point is a new StakePoint built from the
                // measured point's attributes, not a point looked up in the database.
                StakePoint stakeoutDesignPoint = new StakePoint();
                
                Object othercontrolvalue = m_stakedMeasurePoint[PointAttributes.StakeRefPoint];
                // Starts from a default value, so wzPointName and dAzimuth read later have default
                // contents when the measured point has no StakeRefPoint attribute.
                JOB_STAKEOUT_REFPT jSTAKEOUT_REFPT = default(JOB_STAKEOUT_REFPT);
                if (othercontrolvalue != null)
                {
                    jSTAKEOUT_REFPT = (JOB_STAKEOUT_REFPT)othercontrolvalue;
                }
                stakeoutDesignPoint.m_name = jSTAKEOUT_REFPT.wzPointName;




                JOB_DESIGN_POINT designPointProperty = (JOB_DESIGN_POINT)m_stakedMeasurePoint[PointAttributes.DesignPoint];
                stakeoutDesignPoint.Location = new NLLocation(designPointProperty.dDesignE, designPointProperty.dDesignN, designPointProperty.dDesignElv);
                m_stakeoutDesignPoint = stakeoutDesignPoint;
                

                // Without a hinge point the slope geometry cannot be built, so OnInit returns
                // false.
                object hingePointAttribute = m_stakedMeasurePoint[PointAttributes.HingePoint];
                if (hingePointAttribute == null)
                {
                    return false;
                }
                JOB_STAKEOUT_HINGEPT hingePoint = (JOB_STAKEOUT_HINGEPT)hingePointAttribute;
                // Only the slope's size is kept, and bLeft alone picks the side. For example,
                // dSlope -0.5 with bLeft true becomes 0.5 with SlopeDirectionType.Left.
                hingePoint.dSlope = Math.Abs(hingePoint.dSlope);
                NLLocation hingeLocation = new NLLocation(hingePoint.dHingePtE, hingePoint.dHingePtN, hingePoint.dHingePtElv);

                // MissingValue marks that no top-of-stake elevation was recorded; the model gets
                // this value when the attribute is absent.
                double dtopofStakeElv = NLConstants.MissingValue;
                object topofstake = m_stakedMeasurePoint[PointAttributes.TopOfStakeElv];
                if (topofstake != null)
                {
                    JOB_TOPOFSTAKE_ELV TopOfStake = (JOB_TOPOFSTAKE_ELV)topofstake;
                    dtopofStakeElv = TopOfStake.dTopOfStkElv;
                }

                // When reference line info exists, the setup uses the hinge point's azimuth.
                // Otherwise the feature uses the stake reference point's azimuth, which is the
                // default when that attribute is missing.
                Object stakeline = m_stakedMeasurePoint[PointAttributes.ReferenceLineInfo];
                StakeoutSideSlopeDataModel model = null;
                if (stakeline != null)
                {
                    StakeoutSetup alignmetStakeoutSlopeObjectModel = new StakeoutSetup(m_stakeoutDesignPoint, hingeLocation, hingePoint.dAzimuth, hingePoint.dSlope, hingePoint.bLeft ? SlopeDirectionType.Left : SlopeDirectionType.Right);
                    model = new StakeoutSideSlopeDataModel(alignmetStakeoutSlopeObjectModel, stakeoutDesignPoint, true);
                }
                else
                {
                    StakeoutSideSlopeFeature stationStakeoutSlopeObjectModel = new StakeoutSideSlopeFeature(m_stakeoutDesignPoint, hingeLocation, jSTAKEOUT_REFPT.dAzimuth, hingePoint.dSlope, hingePoint.bLeft ? SlopeDirectionType.Left : SlopeDirectionType.Right);
                    model = new StakeoutSideSlopeDataModel(stationStakeoutSlopeObjectModel, stakeoutDesignPoint, false);
                }

                model.TopOfStake = dtopofStakeElv;

                m_Report = model.GenerateReport(m_stakedMeasurePoint);
            }
            else if (m_ReportType == TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToRoadHorizontalCatchPoint)
            {
                // Horizontal catch point: a centerline reference line takes the dedicated road
                // catch-point path. Any other line type, or no reference line at all, falls
                // through to the generic hinge-based model below.
                Object stakeline = m_stakedMeasurePoint[PointAttributes.ReferenceLineInfo];
                bool bReturnedFlag = false;
                if (stakeline != null)
                {
                    JOB_REFERENCE_LINE_INFO pRefLineInfo = (JOB_REFERENCE_LINE_INFO)stakeline;
                    if (pRefLineInfo.eLineType == jobReferenceLineType.RefLineTypeCL)
                    {
                        Report testCatchPointReportToRoadCL= GenerateCenterLineCatchPointReport(m_stakedMeasurePoint);
                        if (testCatchPointReportToRoadCL == null)
                        {
                            // A null centerline report aborts initialisation before any panels are
                            // created.
                            return false;//return immediately
                        }
                        m_Report = testCatchPointReportToRoadCL;
                        bReturnedFlag = true;
                    }
                }

                // Reached when there is no reference line or it is not a centerline.
                if(bReturnedFlag == false)
                {
                    StakePoint stakeoutDesignPoint = new StakePoint();
                    // The name stays empty unless a stake reference point attribute supplies one.
                    stakeoutDesignPoint.m_name = "";

                    if (m_stakedMeasurePoint[PointAttributes.StakeRefPoint] != null)
                    {
                        JOB_STAKEOUT_REFPT jSTAKEOUT_REFPT = (JOB_STAKEOUT_REFPT)m_stakedMeasurePoint[PointAttributes.StakeRefPoint];
                        stakeoutDesignPoint.m_name = jSTAKEOUT_REFPT.wzPointName;
                    }

                    JOB_DESIGN_POINT designPoint = (JOB_DESIGN_POINT)m_stakedMeasurePoint[PointAttributes.DesignPoint];
                    stakeoutDesignPoint.Location = new NLLocation(designPoint.dDesignE, designPoint.dDesignN, designPoint.dDesignElv);
                    m_stakeoutDesignPoint = stakeoutDesignPoint;

                    object hingePointAttribute = m_stakedMeasurePoint[PointAttributes.HingePoint];
                    if (hingePointAttribute == null)
                    {
                        return false;
                    }
                    JOB_STAKEOUT_HINGEPT hingePoint = (JOB_STAKEOUT_HINGEPT)hingePointAttribute;
                    hingePoint.dSlope = Math.Abs(hingePoint.dSlope);
                    NLLocation hingeLocation = new NLLocation(hingePoint.dHingePtE, hingePoint.dHingePtN, hingePoint.dHingePtElv);
                    double dtmpOffsetToNail = NLConstants.MissingValue;

                    // For the single-stake method, the current offset-to-nail is saved and the
                    // setting is set to 0 while the report is generated. For example, 0.3 is
                    // saved, 0 is set, the report is built, and 0.3 is written back below. For
                    // other methods dtmpOffsetToNail stays MissingValue and nothing is restored.
                    if (StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue == (int)StakeoutCatchPointSettingWorkflowArgs.StakeoutCatchPointMethod.MethodSingleStakeBaseV)//if this case, we should change the value first
                    {
                        dtmpOffsetToNail =StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue;
                        WorkflowArgsQuickModifier pWorkflowArgsQuickModify = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutCatchPointSettingWorkflowArgs));
                        pWorkflowArgsQuickModify.SetDoubleValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail, 0);
                    }

                    double dTopofStakeElv = NLConstants.MissingValue;
                    object topofstake = m_stakedMeasurePoint[PointAttributes.TopOfStakeElv];
                    if (topofstake != null)
                    {
                        JOB_TOPOFSTAKE_ELV TopOfStake = (JOB_TOPOFSTAKE_ELV)topofstake;
                        dTopofStakeElv = TopOfStake.dTopOfStkElv;
                    }

                    StakeoutCatchPointModel model = null;
                    // Both geometries are passed through IStakeoutPointLine. The boolean given to
                    // the model is true when reference line info exists and false otherwise,
                    // matching which geometry type was built.
                    if (stakeline != null)
                    {
                        StakeoutPointLine alignmetStakeoutSlopeObjectModel = new StakeoutPointLine(m_stakeoutDesignPoint, hingeLocation, hingePoint.dAzimuth, hingePoint.dSlope, hingePoint.bLeft ? SlopeDirectionType.Left : SlopeDirectionType.Right);
                        model = new StakeoutCatchPointModel((IStakeoutPointLine)alignmetStakeoutSlopeObjectModel, m_stakeoutDesignPoint, true);
                    }
                    else
                    {
                        StakeoutLinePoint model2 = new StakeoutLinePoint(m_stakeoutDesignPoint, hingeLocation, hingePoint.dAzimuth, hingePoint.dSlope, hingePoint.bLeft ? SlopeDirectionType.Left : SlopeDirectionType.Right);
                        model = new StakeoutCatchPointModel((IStakeoutPointLine)model2, m_stakeoutDesignPoint, false);
                    }

                    model.TopOfStake = dTopofStakeElv;

                    m_Report = model.GenerateReport(m_stakedMeasurePoint);

                    // The restore runs only when a value was saved above. If the saved value
                    // itself equalled MissingValue, it would not be written back.
                    if (dtmpOffsetToNail != NLConstants.MissingValue)
                    {
                        WorkflowArgsQuickModifier pWorkflowArgsQuickModify = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutCatchPointSettingWorkflowArgs));
                        pWorkflowArgsQuickModify.SetDoubleValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail, dtmpOffsetToNail);
                    }		
                }
            }
            else if (m_ReportType == TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToSurface)
            {
                // Surface report: the model gets the design point looked up by name and is set to
                // the CUT_FILL report type.
                JOB_DESIGN_POINT designPoint = (JOB_DESIGN_POINT)m_stakedMeasurePoint[PointAttributes.DesignPoint];
                m_stakeoutDesignPoint = SCS900ShapeObjectDB.Instance.GetPointByName(designPoint.wzDesignPointName);
                StakeoutSurfaceDataModel surDataModel = new StakeoutSurfaceDataModel(m_stakeoutDesignPoint);
                surDataModel.ReportType = Framework.Model.ReportType.CUT_FILL;
                m_Report = surDataModel.GenerateReport(m_stakedMeasurePoint);
            }
            else if (m_ReportType == TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToPlane)
            {
                // Plane report: built the same way as the surface report, with a plane model and
                // the CUT_FILL type.
                JOB_DESIGN_POINT designPoint = (JOB_DESIGN_POINT)m_stakedMeasurePoint[PointAttributes.DesignPoint];
                m_stakeoutDesignPoint = SCS900ShapeObjectDB.Instance.GetPointByName(designPoint.wzDesignPointName);
                StakeoutPlaneDataModel planeModel = new StakeoutPlaneDataModel(m_stakeoutDesignPoint);
                planeModel.ReportType = Framework.Model.ReportType.CUT_FILL;
                m_Report = planeModel.GenerateReport(m_stakedMeasurePoint);
            }
            else if (m_ReportType == TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToDesignRoad)
            {
                // Design-road and road-surface models are built without feature objects and
                // produce the report from the measured point alone; m_stakeoutDesignPoint is not
                // set on these paths.
                DesignRoadStakeFeatureObjModel designRoadModel = new DesignRoadStakeFeatureObjModel(null);
                m_Report = designRoadModel.GenerateReport(m_stakedMeasurePoint);
            }
            else if (m_ReportType == TapHoldStakeMarkingWorkflowArgs.eTapHoldStakeReportType.TapHoldStakeReportToRoadSurface)
            {
                RoadStakeSurfaceObjModel roadsurfaceModel = new RoadStakeSurfaceObjModel(null, null, null);
                m_Report = roadsurfaceModel.GenerateReport(m_stakedMeasurePoint);
            }
            else
            {
                // Fallback for any other report type. It works like the point report but also
                // passes the top-of-stake elevation, and gives the model false where the point
                // branch gives true.
                JOB_DESIGN_POINT designPoint = (JOB_DESIGN_POINT)m_stakedMeasurePoint[PointAttributes.DesignPoint];
                m_stakeoutDesignPoint = SCS900ShapeObjectDB.Instance.GetPointByName(designPoint.wzDesignPointName);
                double dtopofStakeElv = NLConstants.MissingValue;
                object topofstake = m_stakedMeasurePoint[PointAttributes.TopOfStakeElv];
                if (topofstake != null)
                {
                    JOB_TOPOFSTAKE_ELV TopOfStake = (JOB_TOPOFSTAKE_ELV)topofstake;
                    dtopofStakeElv = TopOfStake.dTopOfStkElv;
                }

                point = new NLLocation(designPoint.dDesignE, designPoint.dDesignN, designPoint.dDesignElv);
                pointLineDataModel = new StakeoutPointOrLineDataModel(m_stakeoutDesignPoint, point, false);

                pointLineDataModel.TopOfStake = dtopofStakeElv;

                m_Report = pointLineDataModel.GenerateReport(m_stakedMeasurePoint);
            }

            // A report without a diagram gets one table panel, which is both the initial and the
            // final task. Each panel is given this workflow as its StakeReport.
            if (!m_Report.HasDiagram)
            {
                StakeReportPanelTask stakeReportView = new StakeReportPanelTask(Args);//only table here
                stakeReportView.StakeReport = this;
                AddInitialTask(stakeReportView);
                SetFinalTask(stakeReportView);
            }
            else
            {
                StakeReportPanelTask stakeReportView = new StakeReportPanelTask(Args);
                stakeReportView.StakeReport = this;

                DiagramPanelTask stakeReportDiagram = new DiagramPanelTask(Args);
                stakeReportDiagram.StakeReport = this;

                // The tab delegate opens the diagram when the last cancel left bStakeReportDiagram
                // set, and the table otherwise.
                WorkflowPanelTask[] tasks = new WorkflowPanelTask[] { stakeReportView, stakeReportDiagram };
                //set the default view
                EnableTabView(tasks,                    
                    delegate { return !GlobalData.bStakeReportDiagram ? stakeReportView : (WorkflowPanelTask)stakeReportDiagram; },
                    false);
            }

            // Base initialisation runs only after the tasks or tab view have been registered.
            return base.OnInit();
        }


        /// <summary>
        /// Builds the catch-point report for a centerline reference line from the measured point
        /// alone. It uses the same save, zero and restore of the single-stake offset-to-nail
        /// setting as the generic catch-point path in OnInit. It may return null, and OnInit treats
        /// that as a failure.
        /// </summary>
        private Report GenerateCenterLineCatchPointReport(IGCPoint measurepoint)
        {
            RoadStakeCatchPointObjModel DesignCatchPointToRoadModel1 = new RoadStakeCatchPointObjModel(null);

            double savedOffsettonail = NLConstants.MissingValue;

            // The method is read once, so the zeroing step and the restore step below see the same
            // setting.
            int tmpMethod = StakeoutCatchPointSettingWorkflowArgs.StakeCPMethod.IntValue;
            if (tmpMethod == (int)StakeoutCatchPointSettingWorkflowArgs.StakeoutCatchPointMethod.MethodSingleStakeBaseV)//if this case, we should change the value first
            {
                savedOffsettonail = StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail.DoubleValue;
                WorkflowArgsQuickModifier pWorkflowArgsQuickModify = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutCatchPointSettingWorkflowArgs));
                pWorkflowArgsQuickModify.SetDoubleValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail, 0);
            }
            // The report is generated while the offset-to-nail is zero for the single-stake
            // method; for other methods the setting is left as it is.
            Report DesignCatchPointReportToRoad = DesignCatchPointToRoadModel1.GenerateReport(measurepoint);

            //modify the value
            if (savedOffsettonail != NLConstants.MissingValue)
            {
                WorkflowArgsQuickModifier pWorkflowArgsQuickModify = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutCatchPointSettingWorkflowArgs));
                pWorkflowArgsQuickModify.SetDoubleValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPSingleVOffsetToNail, savedOffsettonail);
            }

            return DesignCatchPointReportToRoad;
        }



        /// <summary>
        /// Adds no cleanup beyond the base; the report and points stay referenced by this
        /// workflow's fields.
        /// </summary>
        protected override void OnCleanUp()
        {
            base.OnCleanUp();
        }

        /// <summary>
        /// Accepting does nothing beyond the base; the tab-choice flag is updated only on cancel.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }
    }
}
