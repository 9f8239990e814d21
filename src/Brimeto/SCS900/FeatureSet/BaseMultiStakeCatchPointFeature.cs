using System;
using System.Drawing;


using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.Logger;


namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
    /// A base class for feature workflows for multi stake catch point automation.
	/// </summary>
	public abstract class BaseMultiStakeCatchPointFeature : BaseMeasurePointFeature
    {
		/// <summary>
		/// Size of detail draw goggle window.
		/// </summary>
        public const double DETAILMODE_DISTANCE = 2.0;

        /// <summary>
        /// Backing field of property 'DetailModeDrawOperation'.
        /// </summary>
        private IGCDetailModeDrawOperation m_detailModeDrawOperation;

        /// <summary>
        /// Gets the Detail Drawing Operation object of this instance.
        /// </summary>
        protected IGCDetailModeDrawOperation DetailModeDrawOperation
        {
            get
            {
                return m_detailModeDrawOperation;
            }
        }

        /// <summary>
        /// Stakeout model shared by catch point and staking feature.
        /// </summary>
        protected IStakeoutMultiStakeCatchpointModel StakeModel;

        private const string CORNER_ALIGNMENT_NAME = "CornerAlignment";

		/// <summary>
		/// Top Bar 1 text
		/// </summary>
		protected StringParam m_TopBar1;

		/// <summary>
		/// Top Bar 2 text
		/// </summary>
		protected StringParam m_TopBar2;

        /// <summary>
        /// Cancel key button.
        /// </summary>
        protected IGCBitmapButtonControl m_cancelKey;

        /// <summary>
        /// Backing field of the property 'WorkingAlignment'.
        /// </summary>
        private IGCAlignment m_hingeAlignment;

        /// <summary>
        /// The alignment used as the working alignment.
        /// </summary>
        protected IGCAlignment WorkingAlignment
        {
            get { return m_hingeAlignment; }
            set { m_hingeAlignment = value; }
        }

        /// <summary>
        /// Determines whether the current ahead/back offset is within the detail mode distance.
        /// </summary>
        /// <returns>
        /// True, if the ahead/back offset is known and within the detail mode distance.
        /// </returns>
		public bool IsSelectedXSection()
		{
			if (!NLConstants.IsMissingValue(m_dAheadBack) &&
				Math.Abs(m_dAheadBack) <= DETAILMODE_DISTANCE)
				return true;

			return false;
		}

        /// <summary>
        /// The current vertical offset from the current target location.
        /// </summary>
        protected double m_dAheadBack = NLConstants.MissingValue;

        /// <summary>
        /// The current horizontal offset from the current target location.
        /// </summary>
        protected double m_dInOrOut = NLConstants.MissingValue;

        /// <summary>
        /// Current station point on current alignment.
        /// </summary>
        protected double m_dCurrentStation = NLConstants.MissingValue;

        /// <summary>
        /// The current offset from the current station point.
        /// </summary>
        protected double m_dCurrentOffset = NLConstants.MissingValue;

        /// <summary>
        /// Catch point current screen's display elevation height.
        /// </summary>
        protected double m_dCatchPointTopOfStake = NLConstants.MissingValue;

        /// <summary>
        /// The azimuth of the catch point corner line, taken from the small angle entered in the previous workflow.
        /// </summary>
        private double m_dCatchPointCornerAzimuth = NLConstants.MissingValue;

        /// <summary>
        /// The azimuth of the stake point corner line, taken from the large angle entered in the previous workflow.
        /// </summary>
        private double m_dStakePointCornerAzimuth = NLConstants.MissingValue;

        /// <summary>
        /// Working Station Point
        /// </summary>
        protected StationPoint m_WorkingStation = StationPoint.InvalidStationPoint;

        /// <summary>
        /// Backing field for catch point station azimuth.
        /// </summary>
        protected double m_dCatchPtStationAzimuth = NLConstants.MissingValue;

        /// <summary>
        /// Backing field for catch point station location.
        /// </summary>
        protected NLLocation m_catchPtStationLoc = NLLocation.GetInvalidLoc();

        /// <summary>
        /// The design station taken from the previous feature.
        /// </summary>
        private double m_dDesignStation = NLConstants.MissingValue;

        /// <summary>
        /// The design offset taken from the previous feature.
        /// </summary>
        private double m_dDesignOffset = NLConstants.MissingValue;

        /// <summary>
        /// The measured station taken from the previous feature.
        /// </summary>
        private double m_dMeasuredStation = NLConstants.MissingValue;

        /// <summary>
        /// The measured offset taken from the previous feature.
        /// </summary>
        private double m_dMeasuredOffset = NLConstants.MissingValue;

        /// <summary>
        /// Constructor
        /// </summary>
        public BaseMultiStakeCatchPointFeature()
            : base()
		{
		}

		/// <summary>
        /// Gets the report items to show for staking.
		/// </summary>
        protected virtual uint GetReportItems
		{
			get
			{
				return 26444u;
			}
		}

		/// <summary>
		/// Callback to notify change of top of stake height and/or cut fill tolerances.
		/// </summary>
		protected override void OnDesignElevationChange()
		{
		}

        /// <summary>
        /// Handles the initializion logics of activation.
        /// </summary>
        /// <param name="previousMode">Previous active feature workflow.</param>
        /// <param name="workflow">The working catch point workflow.</param>
        /// <returns>True if successful; otherwise False.</returns>
        protected virtual bool Initialize(IFeature previousMode, IWorkflow workflow)
        {
            WorkflowArgsQuickModifier argsModifier =
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutCatchPointSettingWorkflowArgs));

            argsModifier.SetBoolValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPFeatureSuccess, false);
            if (null == (previousMode as IStakeoutCatchPointFeature).CatchPointModel)
                return false;

            if ((previousMode as IStakeoutCatchPointFeature).CatchPointModel is StakeoutPointOrLineDataModel)
            {
                m_dMeasuredStation = ((StakeoutPointOrLineDataModel)(previousMode as IStakeoutCatchPointFeature).CatchPointModel).MeasuredStation;

                m_dDesignStation = ((StakeoutPointOrLineDataModel)(previousMode as IStakeoutCatchPointFeature).CatchPointModel).DesignStation;

                m_dMeasuredOffset = ((StakeoutPointOrLineDataModel)(previousMode as IStakeoutCatchPointFeature).CatchPointModel).MeasuredOffset;

                m_dDesignOffset = ((StakeoutPointOrLineDataModel)(previousMode as IStakeoutCatchPointFeature).CatchPointModel).DesignOffset;
            }

            WorkingAlignment = workflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_ALINGMENT)
                as IGCAlignment;

            if (null != WorkingAlignment)
            {
                StationPoint lastStationPoint =
                    workflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTSTATIONLOC)
                    as StationPoint;
                if (null != lastStationPoint
                    && !NLConstants.IsMissingValue(lastStationPoint.Station))
                {
                    m_WorkingStation = lastStationPoint;

                    NLLocation hingeLocation;
                    double dAzimuth;
                    if (WorkingAlignment.GetOffsetLoc(m_WorkingStation,
                            0, out hingeLocation, out dAzimuth))
                    {
                        m_dCatchPtStationAzimuth = NLMath.Mod2PI(dAzimuth);
                        m_catchPtStationLoc = hingeLocation;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Initializes the feature workflow
        /// </summary>
        /// <param name="application">Application framework.</param>
        /// <param name="mapManager">Map framework.</param>
        /// <param name="featureController">Feature controller.</param>
        public override void Init(IApplication application, IGCMapManager mapManager,
                                    IFeatureController featureController)
        {
            base.Init(application, mapManager, featureController);
            m_addFeatureButton = false;
            IWorkflow catchWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_CATCHPOINT_SETTING);
			m_TopBar1 = catchWorkflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR1) as StringParam;
			m_TopBar2 = catchWorkflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTTOPBAR2) as StringParam;

            m_dCatchPointCornerAzimuth = m_dStakePointCornerAzimuth = NLConstants.MissingValue;

            //Last performed small angle.
            if (null != catchWorkflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_SMALL_ANGLE))
            {
                m_dCatchPointCornerAzimuth = (double)catchWorkflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_SMALL_ANGLE);
            }

            //Last performed large angle.
            if (null != catchWorkflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_LARGE_ANGLE))
            {
                m_dStakePointCornerAzimuth = (double)catchWorkflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_CORNER_LARGE_ANGLE);
            }
        }
		#region Activation/Deactivation
        /// <summary>
        /// Makes this feature the active measuring device.
        /// </summary>
        /// <returns>True if activated else false.</returns>
        public override bool Activate(IFeature pPreviousMode)
        {
            if (null == pPreviousMode)
                return false;

            bool bResult = base.Activate(pPreviousMode);
            if (!bResult)
                return false;

            IGCAlignment alignment = SCS900ShapeObjectDB.Instance.GetWorkingAlignment();

            IWorkflow catchWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_CATCHPOINT_SETTING);

            bool bInitialized = Initialize(pPreviousMode, catchWorkflow);
            if (!bInitialized)
            {
                ExitFeature(false);
                return false;
            }

            AddCancelButton();

            UpdateViewText();

            // Create Vertical Detail Mode Drawing Operations
            if (m_detailModeDrawOperation == null)
            {
                bool IsRobotic = false;
                if (InstrumentsInterface.TheInstruments.ConnectedToInstrument &&
					InstrumentsInterface.TheInstruments.IsInRemoteMode())
					IsRobotic = true;
                m_detailModeDrawOperation = UIFactory.CreateDetailModeDrawOperation(IsRobotic);
                m_detailModeDrawOperation.CurrentMapFrame = this.CurrentMapFrame();
            }
            MapManager.GetPlanMap().AddDrawingOperations(m_detailModeDrawOperation);

            m_detailModeDrawOperation.AddEnableDetailModeChangeListener(MapManager.GetPlanMap());
			if (null != WorkingAlignment)
			{
				if (WorkingAlignment.PolyLine.Type == PolylineType.Arc)
				{
					if (null == WorkingAlignment.OffsetPolyline)
						SetMapAlignment(CORNER_ALIGNMENT_NAME, WorkingAlignment.PolyLine.ConvertToPolySeg(), WorkingAlignment.GetTangentStations());
					else
						SetMapAlignment(CORNER_ALIGNMENT_NAME, WorkingAlignment.OffsetPolyline.PolyLine.ConvertToPolySeg(), WorkingAlignment.GetTangentStations());
				}
				else
					SetMapAlignment(CORNER_ALIGNMENT_NAME, WorkingAlignment.PolyLine.ConvertToPolySeg(), WorkingAlignment.GetTangentStations(),
						WorkingAlignment.GetXSectionLines());
			}

			return true;
		}

        /// <summary>
        /// Makes this device non-active.
        /// </summary>
        /// <param name="bFromWorkflow">Set to True if the calling method is SCS900Workflow,
        /// else set to False.</param>
        /// <returns>True if successful else false.</returns>
		public override bool Deactivate(bool bFromWorkflow)
		{
            this.RemoveMapAlignment(CORNER_ALIGNMENT_NAME);
            RemoveTempObjects();
            RemoveCancelButton();
            if (m_detailModeDrawOperation != null)
            {               
                m_detailModeDrawOperation.RemoveEnableDetailModeChangeListener(MapManager.GetPlanMap());
                MapManager.GetPlanMap().RemoveDrawingOperations(m_detailModeDrawOperation);
            }
            m_mainForm.ShowMapButtons();
            m_mainForm.SetViewText(NLSmartString.Empty);
            m_mainForm.SetCatchPointText(NLSmartString.Empty);

            m_dCatchPointCornerAzimuth = NLConstants.MissingValue;
            m_dStakePointCornerAzimuth = NLConstants.MissingValue;

			return base.Deactivate(bFromWorkflow);
		}

        /// <summary>
        /// Called when device is re-activated.
        /// </summary>
        /// <returns>True if reactivate succeeds.</returns>
        public override bool Reactivate()
        {
            if (!base.Reactivate())
                return false;

            AddCancelButton();
            UpdateViewText();
            if (m_detailModeDrawOperation != null)
            {
                MapManager.GetPlanMap().AddDrawingOperations(m_detailModeDrawOperation);
                m_detailModeDrawOperation.AddEnableDetailModeChangeListener(MapManager.GetPlanMap());
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Property to indicate whether view switching from Plan to XS or vice-versa is supported.
        /// </summary>
        protected override bool SupportsSwitchView
        {
            get { return false; }
        }

        /// <summary>
        /// Update the text on the top bar and the statusbar.
        /// </summary>
        protected virtual void UpdateViewText()
        {
        }


        /// <summary>
        /// Method to switch from plan to XS or vice-versa
        /// </summary>
        /// <returns></returns>
        protected override bool  SwitchView()
        {
            if(!base.SwitchView())
                return false;

            UpdateViewText();
            return true;
        }

        /// <summary>
        /// Do not set reference alignment on activate for stake out(staking & catch point)
        /// </summary>
        protected override bool SetReferenceAlignmentOnActivate(IFeature pPreviousMode)
        {
            return true;
        }

		/// <summary>
		/// Add the left bar items.
		/// </summary>
		protected override void AddLeftBars()
		{
            if (MapOptionArgs.ShowLightBar.BoolValue)
            {
                if (m_lightBar == null)
                    m_lightBar = m_UIFactory.CreateLightbar();
                m_lightBar.RefreshDisplay();
                m_mainForm.AddLightbar(m_lightBar);
            }
        }

		/// <summary>
		/// Add the top control items for the form.
		/// </summary>
		protected override void AddTopControls()
		{
            SetEnterKeyText();            
            PopulateTopBars(m_TopBar1, m_TopBar2);
		}

		/// <summary>
		/// Add the map frame to the main from.
		/// </summary>
		protected override void AddMapFrames()
		{
			_currentMapFrame = CreateMapFrame(MapManager.GetPlanMap());
            m_mainForm.AddMapFrame(_currentMapFrame);

			_currentMapFrame.SetConverter(Converters.Instance);  // set display converter container

            _currentMapFrame.mousePositionUpdateHandler += new MousePositionUpdateEventHandler(HandleNewMousePosition);
			if (_currentMapFrame != null)
                _currentMapFrame.EnableBorderlessBackgroundBitmap(false);
		}

		#region Stake Point
        /// <summary>
        /// Stake the current Point
        /// </summary>
        /// <param name="rawPos">Data from the position device</param>
        /// <param name="shotLocation">The shot Location</param>
        /// <returns>Returns true on success.</returns>
        protected virtual bool StakePoint(IDeviceData rawPos, NLLocation shotLocation)
        {
            IStakeoutCatchPointModel CatchPointModel = StakeModel.RefCatchPointModel;

            if (null == CatchPointModel)
                return false;

            if (false == CatchPointModel.IsPointStakeable(shotLocation))
                return false;

            double dTopOfStake;
            if (false == PromptForTopOfStakeMeasurement(shotLocation.z, out dTopOfStake))
                return false;

            if (false == ShowReportWorkflow(shotLocation, dTopOfStake))
                return false;

            return true;
        }

        /// <summary>
        /// Creates the name of the next available design point.
        /// </summary>
        protected virtual string DesignPointName
        {
            get { return SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(StakeoutConstants.STAKED_CP_PREFIX); }
        }

        /// <summary>
        /// Determines whether the measure device is in stakeout mode.
        /// </summary>
        /// <returns>
        /// True if the device is stakeout mode.
        /// </returns>
        protected override bool IsStakeout()
        {
            return true;
        }

        /// <summary>
        /// Gets the default name for the point to be staked.
        /// </summary>
        /// <returns>
        /// The staked point name created from the design point name.
        /// </returns>
        protected override string GetDefautlStakeoutPointName()
        {
            return CreateStakedPointName(DesignPointName).ToString();
        }


        /// <summary>
        /// Creates the catch design point.
        /// </summary>
        /// <param name="name">Name for this design point.</param>
        /// <param name="location">Location for this design point.</param>
        /// <returns>
        /// The design point just created.
        /// </returns>
        protected IGCPoint CreateCatchDesignPoint(String name, NLLocation location)
        {
            IGCPoint designPoint = SCS900ShapeObjectDB.Instance.CreateJobPoint(location, name);

            IShapeAttributeMap desginPointAttributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(designPoint);
            desginPointAttributeMap[PointAttributes.DataGroup] = jobDataGroup.design_subgroup;
            SCS900ShapeObjectDB.Instance.SetAttributeValues(designPoint, desginPointAttributeMap);

            return designPoint;
        }

        /// <summary>
        /// Updates the work order database, report and map when the point is saved.
        /// </summary>
        /// <param name="CatchPointModel">The model for the stake out point that is being saved.</param>
        /// <returns>
        /// True if the point is successfully written.
        /// </returns>
        protected virtual bool WriteStakeoutPointRecord(IStakeoutCatchPointModel CatchPointModel)
        {
            //Catch point specific variables.
            IWorkflow catchPointWorkflow = WorkflowManager.Instance.CreateWorkflow(
                    WORKFLOW_TYPE.STAKEOUT_CATCHPOINT_SETTING);
            IDeviceData rawPos;
            IGCAlignment workingAlignment;
            IGCPoint exstingPoint;
            jobPointRecType recordType;
            jobPointSubType subRecordType;
            IGCPoint measuredPoint = null;
            IGCPoint catchPointPoint = null;

            recordType = (jobPointRecType)catchPointWorkflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_RECTYPE);
            rawPos = catchPointWorkflow.Args.GetData(
                StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTRAWPOS)
                as IDeviceData;

            exstingPoint = catchPointWorkflow.Args.GetData(
                StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_EXISTING_POINT)
                as IGCPoint;

            subRecordType =
                (jobPointSubType) catchPointWorkflow.Args.GetData(
                    StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_SUBRECTYPE);

            NLLocation measuredLoc = catchPointWorkflow.Args.GetData(
                StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTLOC)
                as NLLocation;

            workingAlignment = catchPointWorkflow.Args.GetData(
                StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_ALINGMENT)
                as IGCAlignment;

            if (m_dCatchPointTopOfStake != NLConstants.MissingValue)
                CatchPointModel.TopOfStake = m_dCatchPointTopOfStake;

            StationPoint measuredStationPoint;
            double measuredOffset;

            if (null != workingAlignment
                && CatchPointModel is IStakeoutRoadModel
                && workingAlignment.GetStationOffsetOfPoint(
                    measuredLoc,
                    out measuredStationPoint,
                    out measuredOffset, false)
                )
            {
                ((IStakeoutRoadModel)CatchPointModel).MeasuredStation = measuredStationPoint;
                ((IStakeoutRoadModel)CatchPointModel).MeasuredStationOffset = measuredOffset;
            }

            if (null != workingAlignment
                && CatchPointModel is StakeoutPointOrLineDataModel)
            {
                if (m_dMeasuredStation != NLConstants.MissingValue)
                    ((StakeoutPointOrLineDataModel)CatchPointModel).MeasuredStation = m_dMeasuredStation;

                if (m_dMeasuredOffset != NLConstants.MissingValue)
                    ((StakeoutPointOrLineDataModel)CatchPointModel).MeasuredOffset = m_dMeasuredOffset;

                if (m_dDesignStation != NLConstants.MissingValue)
                    ((StakeoutPointOrLineDataModel)CatchPointModel).DesignStation = m_dDesignStation;

                if (m_dDesignOffset != NLConstants.MissingValue)
                    ((StakeoutPointOrLineDataModel)CatchPointModel).DesignOffset = m_dDesignOffset;

            }



            m_application.SoundManager.PlayAsyncSound(SoundType.SOU_MEASUREDONE);


            Report catcReport = CatchPointModel.GenerateReport(measuredLoc); //Self-contained units
            // When point stake is successful, the result are always saved in the database

            try
            {
                using (IGCMapBatchedUpdateDrawing batchMapUpdater = MapManager.GetPlanMap().CreateJobUpdator())
                {
                    batchMapUpdater.StartUpdateDrawing(null);


                    IShapeAttributeMap catchPointAttributeMap;
                    catchPointPoint = SCS900ShapeObjectDB.Instance.CreateJobPoint(
                        measuredLoc,
                        CatchPointModel.StakePtName.ToString());

                    catchPointAttributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap(catchPointPoint);


                    catchPointAttributeMap[PointAttributes.DataGroup] = jobDataGroup.catchpoint_subgroup;

                    if (null != CatchPointModel.GetStakedPtAttribute(PointAttributes.Description))
                    {
                        catchPointAttributeMap[PointAttributes.Description] =
                            CatchPointModel.StakePtCode.ToString();
                    }


                    JOB_DESIGN_POINT designPoint =
                        (JOB_DESIGN_POINT)CatchPointModel.GetStakedPtAttribute(PointAttributes.DesignPoint);

                    if (string.IsNullOrEmpty(designPoint.wzDesignPointName)
                        || designPoint.wzDesignPointName == CatchPointModel.StakePtName.ToString())
                    {
                        designPoint.wzDesignPointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(
                           StakeoutConstants.STAKED_CP_PREFIX);
                    }

                    catchPointAttributeMap[PointAttributes.DesignPoint] = designPoint;

                    catchPointAttributeMap[PointAttributes.RecordType] =
                        new JOB_POINT_RECORD_TYPE(
                    recordType,
                        subRecordType,
                        AddPointToDBWorkflow.GetPrecisionType(rawPos));

                    //set raw data, pole height...
                    AddPointToDBWorkflow.SaveRawData(rawPos, catchPointAttributeMap, GetCurrentPoleHeight());

                    AddPointToDBWorkflow.SaveWorkOrderAttributes(catchPointAttributeMap);


                    // add in the device details
                    AddPointToDBWorkflow.SaveDeviceDetails(rawPos, catchPointAttributeMap);

                    if (null != workingAlignment)
                        AddPointToDBWorkflow.SaveWorkingAlignmentInfo(catchPointAttributeMap, workingAlignment);

                    measuredPoint =
                        CreateCatchDesignPoint(designPoint.wzDesignPointName,
                        new NLLocation(designPoint.dDesignE, designPoint.dDesignN, designPoint.dDesignElv));
                    SCS900ShapeObjectDB.Instance.AddStakeoutPoint(measuredPoint);
                    SCS900ShapeObjectDB.Instance.LinkDesignAndStakeoutPoint(measuredPoint,
                                                                            catchPointPoint);

                    if (null != exstingPoint)
                    {
                        JOB_STAKEOUT_REFPT StakeoutReferPt = new JOB_STAKEOUT_REFPT();
                        StakeoutReferPt.wzPointName = exstingPoint.Name;
                        StakeoutReferPt.dAzimuth = CatchPointModel.HingeAzimuth;
                        StakeoutReferPt.dHOffset = 0;
                        StakeoutReferPt.dVOffset = 0;
                        catchPointAttributeMap[PointAttributes.StakeRefPoint] = StakeoutReferPt;
                    }

                    catchPointAttributeMap[PointAttributes.CutFill] =
                        CatchPointModel.GetStakedPtAttribute(PointAttributes.CutFill);

                    JOB_CUTFILL_TOLERANCE tol = (JOB_CUTFILL_TOLERANCE)CatchPointModel.GetStakedPtAttribute(PointAttributes.CutFillTolerances);
                    AddPointToDBWorkflow.SaveCutFillTolerances(catchPointAttributeMap,
                                            tol.dHighTolerance, tol.dLowTolerance, tol.eTolerance);

                    AddPointToDBWorkflow.SaveDesignInfo(catchPointAttributeMap,
                        FeatureID);

                    if (null != CatchPointModel.GetStakedPtAttribute(PointAttributes.TopOfStakeElv))
                    {
                        catchPointAttributeMap[PointAttributes.TopOfStakeElv] =
                                        CatchPointModel.GetStakedPtAttribute(PointAttributes.TopOfStakeElv);
                    }

                    if (null != CatchPointModel.GetStakedPtAttribute(PointAttributes.DesignStationOffset))
                    {
                        catchPointAttributeMap[PointAttributes.DesignStationOffset] =
                                        CatchPointModel.GetStakedPtAttribute(PointAttributes.DesignStationOffset);
                    }

                    if (null != workingAlignment)
                    {
                        StationPoint SP;
                        JOB_STATIONOFFSET StationOffset = new JOB_STATIONOFFSET();

                        if (workingAlignment.GetStationOffsetOfPoint(
                                                ((INLPointLocation)catchPointPoint).Location,
                                                out SP,
                                                out StationOffset.dOffset,
                                                workingAlignment.PolyLine.Type == PolylineType.Arc))
                        {
                            StationOffset.dStation = SP.Station;
                            catchPointAttributeMap[PointAttributes.MeasuredStationOffset] =
                                StationOffset;
                        }
                    }
                    else
                    {
                        if (null != CatchPointModel.HingeLocation)
                        {
                            JOB_STATIONOFFSET StationOffset = new JOB_STATIONOFFSET();

                            StationOffset.dOffset = CatchPointModel.HingeLocation.Inverse(measuredLoc);
                            StationOffset.dStation = NLConstants.MissingValue;

                            catchPointAttributeMap[PointAttributes.MeasuredStationOffset] =
                                StationOffset;
                            catchPointAttributeMap[PointAttributes.DesignStationOffset] =
                                StationOffset;
                        }
					}
					if (null != CatchPointModel.HingeLocation)
					{
						JOB_STAKEOUT_HINGEPT hp = new JOB_STAKEOUT_HINGEPT();
						hp.dAzimuth = CatchPointModel.HingeAzimuth;
						hp.dHingePtE = CatchPointModel.HingeLocation.x;
						hp.dHingePtElv = CatchPointModel.HingeLocation.z;
						hp.dSlope = CatchPointModel.SlopeUsed(measuredLoc);
						hp.dHingePtN = CatchPointModel.HingeLocation.y;
						hp.bLeft = CatchPointModel.WorkingSlope.IsLeftDirection();
						catchPointAttributeMap[PointAttributes.HingePoint] = hp;
					}

                    SCS900ShapeObjectDB.Instance.SetAttributeValues(catchPointPoint, catchPointAttributeMap);

                    if (null != CatchPointModel.FxlAttribute && CatchPointModel.FxlAttribute.IsDataValid())
                    {
                        FxlJobFileHandler FxlHandler
                            = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
                        if (null != FxlHandler)
                            FxlHandler.AddFxlCodeToPointRecord((GCJobPoint)catchPointPoint, CatchPointModel.FxlAttribute);
                    }


                    batchMapUpdater.FinishUpdateDrawing();
                }

                //Log Report to NHT file.
                NLSmartString logSectionHeading = (NLSmartString)catchPointWorkflow.Args.GetData(
                    StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LOG_SECTION);
                IGCTaskSection logSection =
                    GCDocumentManager.Instance.TaskLogger.StartSection(logSectionHeading,
                                                                       LoggerFlags.LogAttributes);
                if (null != logSection)
                {
                    StakeModel.GenerateExtraLogInformation(catcReport);
                    foreach (ReportGroupItem item in catcReport.GetReportGroupItems())
                    {
                        logSection.AddReportGroupItem(item);
                    }

                    logSection.Save();
                }

                catcReport.Dispose();
            }
            finally
            {
                if (null != catcReport)
                    catcReport.Dispose();
            }

            return null != catchPointPoint;
        }

        /// <summary>
        /// Show the Next workflow
        /// </summary>
        /// <param name="shotLoc">The current shot location</param>
        /// <param name="dTopOfStake">The current TOS elevation</param>
        /// <returns>Returns true on success.</returns>
        protected virtual bool ShowReportWorkflow(NLLocation shotLoc, double dTopOfStake)
        {
            IStakeoutCatchPointModel CatchPointModel = StakeModel.RefCatchPointModel;

            // Initialize the Staked Point Name
			CatchPointModel.StakePtName = NLSmartString.Empty;
            CatchPointModel.StakePtCode = NLSmartString.FromFixedText(string.Empty);
			CatchPointModel.TopOfStake = dTopOfStake;

			using (Report StakeReport = StakeModel.GenerateReport(shotLoc))
			{
				// Launch workflow to show point to stake, point description, and report
                IWorkflow stakeWorkflow =
                    (StakeReport.HasDiagram)
                        ? WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKE_ROAD_RESULT)
                        : WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKE_SIMPLE_POINT_AND_LINE_RESULT);

                stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.STAKE_NAME, CatchPointModel.StakePtName);
                stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.STAKE_DESIGN_CODE, CatchPointModel.StakePtCode);

                if (StakeMarkingWorkflowArgs.UseDesignName.IntValue == 0)
                {
                    CatchPointModel.StakePtCode = stakeWorkflow.Args.GetData(StakeMarkingWorkflowArgs.STAKE_CODE) as NLSmartString;
                }
                stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.STAKE_CODE, CatchPointModel.StakePtCode);
                stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.STAKE_DESIGN_POINT_NAME,
                    (NLSmartString)NLSmartString.FromFixedText(DesignPointName));

				stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.STAKE_ITEM_LIST, GetReportItems);
				stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.REPORT, StakeReport);
                stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEOUT_MODEL, StakeModel);
                stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.STAKE_LOCATION, shotLoc);

                if (!ExecuteWorkflow(stakeWorkflow))
                    return false;

                CatchPointModel.StakePtName = stakeWorkflow.Args.GetData(StakeMarkingWorkflowArgs.STAKE_NAME) as NLSmartString;
                CatchPointModel.StakePtCode = stakeWorkflow.Args.GetData(StakeMarkingWorkflowArgs.STAKE_CODE) as NLSmartString;
                bool bUseFxlCode = true;
                if (this is BatterRailStakeoutFeature)
                {
                    BatterRailStakeCatchPointModel ymodel = StakeModel as BatterRailStakeCatchPointModel;
                    if (ymodel.StakeState == BatterRailStakeCatchPointModel.BatterRailStakeType.None)
                        bUseFxlCode = false;
                }

                if (bUseFxlCode)
				{
                    stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.STAKE_FXLCODE, null);

					// we can open fxl workflow to get fxl attribute, as user required
					// we must check if the new entered description in par with ones in FXL
					if (!StakeMarkingWorkflowArgs.LastStkCodeEntered.BoolValue)
					{
                        if (!string.IsNullOrEmpty(CatchPointModel.StakePtCode.ToString()))
						{
							FxlCode code;
                            if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(CatchPointModel.StakePtCode.ToString(), out code))
							{
								WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
								argsModifier.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
								FxlCodeAttribute fxlCode = new FxlCodeAttribute(code);

								if (fxlCode.GetSupportedAttributeCount() > 0)
								{
									IWorkflow fxlWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FXL_ATTRIBUTE_EDIT);
									fxlWorkflow.Args.SetData(FxlAttributeEditWorkflowArgs.FXL_ATTRIBUTE, fxlCode);
									if (!ExecuteWorkflow(fxlWorkflow))
										return false;
								}

								stakeWorkflow.Args.SetData(StakeMarkingWorkflowArgs.STAKE_FXLCODE, fxlCode);
							}
						}
					}
                    CatchPointModel.FxlAttribute = stakeWorkflow.Args.GetData(StakeMarkingWorkflowArgs.STAKE_FXLCODE)
						as FxlCodeAttribute;
				}
                return true;

			}
		}
		#endregion

		/// <summary>
        /// Adds any temporary objects at the specified location.
        /// It only adds in Plan view.
		/// </summary>
		/// <param name="loc">Location where to add the temporary objects.</param>
		protected override void AddTempObjects(NLLocation loc)
		{
			IStakeoutMultiStakeCatchpointModel catchPointModel = StakeModel;
			if (null == catchPointModel)
				return;

			IGCMapFrame mapFrame = CurrentMapFrame();
            if (null == mapFrame)
                return;

            if (IsInXSView)
                return;

			// Plan View
            AddCornerLineTempObjects();
			foreach (IMapObject mapObject in StakeModel.GetPlanMapObjects(loc, UIFactory))
				MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(mapObject);

            //Add reference point plus line temp object into to the map
            AddReferencePointTempObjects(loc);
		}

        /// <summary>
        /// Add temp map objects for corner lines if entered.
        /// </summary>
        private void AddCornerLineTempObjects()
        {
            IStakeoutMultiStakeCatchpointModel stakeModel = StakeModel;
            if (null == stakeModel)
                return;

            IStakeoutCatchPointModel CatchPointModel = StakeModel.RefCatchPointModel;
            if (null == CatchPointModel)
                return;

            if (m_dCatchPointCornerAzimuth == NLConstants.MissingValue)
                return;

            if (m_dStakePointCornerAzimuth == NLConstants.MissingValue)
                return;

            //Catch Point Corner
            MapInfiniteLine Line = new MapInfiniteLine();
            Line.Azimuth = m_dCatchPointCornerAzimuth;
            Line.StartLocation = StakeModel.RefCatchPointModel.HingeLocation;
            Line.SelectFlag = true;

            Line.Color = Color.Orange;

            MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(Line);

            //Final point Corner
            MapInfiniteLine startLine = new MapInfiniteLine();
            startLine.Azimuth = m_dStakePointCornerAzimuth;
            startLine.StartLocation = StakeModel.RefCatchPointModel.HingeLocation;
		    startLine.SelectFlag = true;

            startLine.Color = Color.Orange;
		    MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(startLine);
        }

        /// <summary>
        /// Event handler to position updates from IPositionDevice (GPS, TS, Virtual, etc.)
        /// </summary>
        /// <param name="data">Data from the position device.</param>
        /// <param name="lastData">Last Data from the position device.</param>
        /// <param name="newLoc">The shot Location</param>
		public override void PositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
		{
            IStakeoutMultiStakeCatchpointModel CatchPointModel = StakeModel;

            if (null != CatchPointModel)
            {
                double dCurrentStation = NLConstants.MissingValue;
                double dCurrentOffset = NLConstants.MissingValue;
                double dAheadBack = NLConstants.MissingValue;
                double dInOut = NLConstants.MissingValue;

                if (null != WorkingAlignment)
                {
                    StationPoint stationPoint = StationPoint.InvalidStationPoint;
                    double dOffset = NLConstants.MissingValue;

                    if (true == WorkingAlignment.GetStationOffsetOfPoint(newLoc,
                        out stationPoint, out dOffset, true))
                    {
                        dCurrentStation = stationPoint.Station;
                        dCurrentOffset = dOffset;

                        //Update the heading and sight distance.
                        UpdateDirectionInformation(newLoc, out dAheadBack, out dInOut);
                    }
                }
                    
                //Update station and offset text.
                m_dCurrentStation = dCurrentStation;
                m_dCurrentOffset = dCurrentOffset;
                m_dAheadBack = dAheadBack;
                m_dInOrOut = dInOut;
            }
            else
            {
                m_dCurrentStation = m_dAheadBack = m_dInOrOut =
                    m_dCurrentOffset = NLConstants.MissingValue;
            }

            base.PositionUpdated(data, lastData, newLoc);
			ToggleDetailModeIfNeeded(newLoc);
		}

        /// <summary>
        /// Update the stake point value based on the raw input from the position device.
        /// </summary>
        /// <param name="shotLocation">The shot Location</param>
        /// <param name="rawPosData">Data from the position device</param>
        /// <returns>Returns false on failure.</returns>
        protected bool PreMeasurePoint(NLLocation shotLocation, IDeviceData rawPosData)
        {
            if (null == shotLocation)
                return false;

            if (rawPosData.GetDataType() == DeviceDataType.GPS)
            {
                GpsDeviceData gpsRawData = (GpsDeviceData)rawPosData;
                if (false == EnsureGpsRawDataValid(gpsRawData))
                    return false;
            }

            StakeoutPointOrLineDataModel stakePoint = StakeModel.RefCatchPointModel as StakeoutPointOrLineDataModel;
            if (null != stakePoint)
            {
                stakePoint.MeasuredOffset = m_dCurrentOffset;
                stakePoint.MeasuredStation = m_dCurrentStation;
            }

            return true;
        }

		/// <summary>
		/// Resets the form for a new shot
		/// </summary>
		protected override void OnCancel()
		{
            IsCancelled = true;
			ExitFeature(false);
		}

		/// <summary>
		/// Update the following bearing and range
		/// </summary>
        /// <param name="newLoc">The new location.</param>
        /// <param name="dAheadBack">Out: The amount to move ahead (positive) or back (negative) from the given station.</param>
        /// <param name="dInOut">Out: The amount to move in (positive) or out (negative) from the given station.</param>
        protected void UpdateDirectionInformation(NLLocation newLoc, out double dAheadBack, out double dInOut)
        {
        	double dCurrentOffset  = 0.0;
        	double dAzimuth = NLConstants.MissingValue;
        	bool drivingOnLeft = false;
        	dAheadBack = NLConstants.MissingValue;
        	dInOut     = NLConstants.MissingValue;
            
            if (null != WorkingAlignment)
            {
                StationPoint stationPoint = StationPoint.InvalidStationPoint;

                if (!WorkingAlignment.GetStationOffsetOfPoint(newLoc,
                    out stationPoint, out dCurrentOffset, true))
                {
                    return;
                }

                if (NLConstants.IsMissingValue(m_dCatchPtStationAzimuth))
                    return;

                drivingOnLeft = (dCurrentOffset < 0);
                dAzimuth = m_dCatchPtStationAzimuth;
                if (drivingOnLeft)
                    dAzimuth = NLMath.Mod2PI(dAzimuth + NLMath.PI);

                NLLocation Vertex;
                NLMath.LineXLine(m_catchPtStationLoc, dAzimuth,
                    newLoc, NLMath.Mod2PI(dAzimuth + NLMath.PI / 2),
                    out Vertex);

                Vertex = new NLLocation(Vertex.x, Vertex.y, newLoc.z);
                dAheadBack = computeVerticalOffset(m_catchPtStationLoc, dAzimuth,
					(dCurrentOffset < 0), newLoc, Vertex);

                if (null != StakeModel.StakingLocation && StakeModel.StakingLocation.IsValid())
                {
                    dInOut = computeHorizontalOffset(m_catchPtStationLoc, StakeModel.StakingLocation, Vertex);
                }
            }
        }


		/// <summary>
		/// Updated cached info about the location.
		/// </summary>
		/// <param name="lastData"></param>
		/// <param name="newLoc"></param>
        protected override void AfterPositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
		{
			base.AfterPositionUpdated(data, lastData, newLoc);

            //Update the horizontal and sight distances.
            UpdateStationOffsetItemValues(newLoc);
            UpdateGuidanceToolBarItemValues(newLoc);
		}

        /// <summary>
        /// Update the station and offset cell values.
        /// </summary>
        /// <param name="newLoc">New location.</param>
		protected void UpdateStationOffsetItemValues(NLLocation newLoc)
		{
            // Update Current Station & Offset value
            m_measuredStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(
                SCS900Strings.Lbl_Station_Abbr, FormatStation(m_dCurrentStation, WorkingAlignment, false));
            m_measuredOffsetCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(
                SCS900Strings.Lbl_Offset_Abbr, FormatHorizontalDistance(m_dCurrentOffset, false, true));

            // Update Design Station
			if (null != m_WorkingStation)  // Stake among alignment case
				m_designStaCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(
                    SCS900Strings.Lbl_DesignStation_Abbr,
                    FormatStation(m_WorkingStation.Station, WorkingAlignment, false));

		}

        /// <summary>
		/// Virtual method for updating values in the navagation toolbar items
        /// </summary>
		/// <param name="newLoc"></param>
		protected virtual void UpdateGuidanceToolBarItemValues(NLLocation newLoc)
		{
            // Update ahead/back and In/Out
            UpdateAheadAndInOut(m_dAheadBack, m_dInOrOut);

            if ((null != StakeModel) &&
                (null != StakeModel.StakingLocation) &&
                StakeModel.StakingLocation.IsValid() &&
                newLoc.IsValid())
            {
                // Update Deltas N-S
                UpdateDeltaNEZInfo(StakeModel.StakingLocation, newLoc);
                UpdateGoInfo(StakeModel.StakingLocation, newLoc);
            }
			else
			{
                // Clear up the invalid items
                UpdateDeltaNEZInfo(null, null);
                UpdateGoInfo(null, null);
			}
		}

        /// <summary>
        /// Sets the Cut/Fill items. 
        /// </summary>
        /// <param name="newLoc">New information.</param>
        protected override void SetCutFillItems(NLLocation newLoc)
        {
            double cutFill2 = NLConstants.MissingValue;
            double thickness = NLConstants.MissingValue;
            double designElevation1 = NLConstants.MissingValue;
            double designElevation2 = NLConstants.MissingValue;
            double designDelta = NLConstants.MissingValue;

			// Get the grade of the second surface at this location
			SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetGradeFromSurface(newLoc,
				(SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue,
				MeasurementSettingWorkflowArgs.SecondSurfaceOffset.DoubleValue, ref designElevation2);

			cutFill2 = NLMath.ComputeCutFill(designElevation2, newLoc.z);

            // Get surface information if available
            bool isSecondSurfaceLoaded = SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded();

			if (isSecondSurfaceLoaded)
			{
				SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().GetThicknessToSurface(
					newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SecondSurfaceOffsetType.IntValue,
					ref thickness);
            }
            else
            {
				if (SCS900ShapeObjectDB.Instance.GetDesignSurface().IsLoaded() &&
					SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
				{
					SCS900ShapeObjectDB.Instance.GetDesignSurface().GetThicknessToSurface(
						newLoc, (SurfaceOffsetType)MeasurementSettingWorkflowArgs.SurfaceOffsetType.IntValue,
						ref thickness);
				}
			}

			//Now set the labels.
            m_designElevation2Ctrl.Text = 
                SCS900Strings.ValueLabelWithValueFormat(
                SCS900Strings.Lbl_DesignElevation2_Abbr, 
                FormatHorizontalDistance(designElevation2, false, false));
            m_cutFill2Ctrl.CutFillValueWithParam(cutFill2, 2);
            m_thicknessCtrl.Text =
                SCS900Strings.ValueLabelWithValueFormat(
                SCS900Strings.Lbl_Thickness,
                FormatHorizontalDistance(thickness, false, false));

            if(null == StakeModel)
                return;

            NLLocation stakeLocation;
            stakeLocation = ((BaseMultiStakeCatchPointModel)StakeModel).StakingLocation;
            if (null == stakeLocation || !stakeLocation.Is3d())
            {
                stakeLocation = NLLocation.GetInvalidLoc();
            }
            designElevation1 = stakeLocation.z;
            double cutFill1 = NLMath.ComputeCutFill(designElevation1, newLoc.z);

            //Add compare values.
            if (! NLConstants.IsMissingValue(designElevation1) &&
                            ! NLConstants.IsMissingValue(designElevation2))
            {
                designDelta = stakeLocation.z - designElevation2;
            }

            m_designElevation1Ctrl.Text =
                SCS900Strings.ValueLabelWithValueFormat(
                SCS900Strings.Lbl_DesignElevation1_Abbr,
                FormatHorizontalDistance(stakeLocation.z, false, false));
            m_cutFill1Ctrl.CutFillValueWithParam(cutFill1, 1);
            m_designDeltaCtrl.CutFillValueWithParam(designDelta, 3);

        }

		/// <summary>
        /// Arrow indicator to Go North/East if there is a valid target 
        /// location inside the box else a displayed with a red X through it.
		/// </summary>
		/// <param name="newLoc">New position</param>
		/// <param name="targetLoc">Target position</param>
        /// <returns>True if shows the arrow.</returns>
		protected override bool ShowGoNorthEast(NLLocation newLoc, NLLocation targetLoc)
		{
            if (null == newLoc || !newLoc.IsValid()
                || null == targetLoc || !targetLoc.IsValid())
            {
                return false;
            }

            double dist = newLoc.Inverse(targetLoc);

            if (dist >= DETAILMODE_DISTANCE)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Virtual method for updating/showing temporary objects.
        /// </summary>
        /// <param name="newLoc">The new location.</param>
        protected override void UpdateTempObjects(NLLocation newLoc)
        {
            RemoveTempObjects();
            AddTempObjects(newLoc);
            if (IsInXSView)
            {
                MapManager.GetXSectionMap().RedrawTemporaryObjects(new Rectangle(), true);
            }
            else
            {
                MapManager.GetPlanMap().RedrawTemporaryObjects(new Rectangle(), true);
            }
        }

		/// <summary>
		/// Save the staked point and Return to VDTU workflow
		/// </summary>
		/// <param name="bStatus">True if success; otherwise False.</param>
		protected void ExitFeature(bool bStatus)
		{
			// Handle the save point or not
			if (true == bStatus)
				bStatus = WriteStakeoutPointRecord(StakeModel.RefCatchPointModel);

			WorkflowArgsQuickModifier stakeArgsModifier =
				WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(StakeoutCatchPointSettingWorkflowArgs));

			stakeArgsModifier.SetBoolValue(StakeoutCatchPointSettingWorkflowArgs.StakeCPFeatureSuccess, bStatus);

			//Go back to VDTU Workflow
			SwitchMode(FEATURE_TYPE.DATA_MEASURE);
		}

        /// <summary>
        /// Sets the text for the enter key label.
        /// </summary>
        protected override void SetEnterKeyText()
        {
            m_enterKey.Text = SCS900Strings.Btn_Stake;
        }

        /// <summary>
        /// Gets the status bar item to use for the feature.
        /// </summary>
        /// <returns>
        /// The status bar item to use for the feature;
        /// otherwise null.
        /// </returns>
        protected override IGCStatusBarItem GetFeatureStatusItem()
        {
            return null;
        }

        /// <summary>
        /// Gets the status bar item to use for the feature.
        /// </summary>
        /// <returns>
        /// The status bar item to use for the feature;
        /// otherwise null.
        /// </returns>
        protected override IGCStatusBarItem GetFeatureStatusItem1()
        {
            return null;
        }

        /// <summary>
        /// Determines if the Detail mode should be toggled.
        /// This is called for every position update.
        /// Checks if the current position is valid, if so the detail mode is toggled on and off based on the current position and target
		/// location.
        /// </summary>
        /// <param name="newLoc">The new position</param>
        protected virtual void ToggleDetailModeIfNeeded(NLLocation newLoc)
        {
            if (!newLoc.IsValid())
            {
                return;
            }

			IGCDetailModeDrawOperation detailMode = DetailModeDrawOperation;
			if (null == detailMode)
				return;

			IStakeoutMultiStakeCatchpointModel catchPointModel = StakeModel;
			if (!IsInXSView && null != catchPointModel)
			{
				NLLocation targetLoc = StakeModel.StakingLocation;
				if (null != targetLoc && targetLoc.IsValid() &&
					newLoc.Inverse(targetLoc) < DETAILMODE_DISTANCE)
				{
					if (DetailModeDrawOperation.Enable == false)
						DetailModeDrawOperation.Enable = true;

					DetailModeDrawOperation.TargetLocation = targetLoc;
					DetailModeDrawOperation.UserLocation = newLoc;

					if ((IsInstrumentConnected() && InstrumentsInterface.TheInstruments.StationSetupValid) &&
						!DetailModeDrawOperation.IsTotalStationReady)
					{
						DetailModeDrawOperation.InstLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;
					}
					return;
				}
			}

            if (DetailModeDrawOperation.Enable)
            {
                DetailModeDrawOperation.Enable = false;
            }
			DetailModeDrawOperation.UserLocation = newLoc;
		}

        /// <summary>
        /// Computes the ahead/back distance from the current position along the line through the catch intersection.
        /// </summary>
        /// <param name="catchIntectionLoc">Location of position0 the alignment intersects perpendicular to pt2CutLowPt</param>
        /// <param name="catchIntectionAzimuth">Azimuth of the line the cut or fill is in</param>
        /// <param name="drivingOnLeft">True if currently driving left of the alignment</param>
        /// <param name="newLoc">Current sighting location</param>
        /// <param name="perpIntersectionLoc">The location of the perpendicular point to the cut fill line being evaluated (eg cut or fill).</param>
        /// <returns>The signed ahead/back distance.</returns>
        private double computeVerticalOffset(NLLocation catchIntectionLoc,
                                    double catchIntectionAzimuth, bool drivingOnLeft,
			NLLocation newLoc, NLLocation perpIntersectionLoc)
		{
            if (!newLoc.IsValid() || !perpIntersectionLoc.IsValid())
            {
                return NLConstants.MissingValue;
            }

			double dHoritonalOffset = newLoc.Inverse(perpIntersectionLoc);

			NLLocation sightLoc;
			NLMath.SideType side;
			sightLoc = catchIntectionLoc.Traverse2D(catchIntectionAzimuth, 100);

			side = NLMath.SideOfLineEx(newLoc, catchIntectionLoc, sightLoc);
			if (side == NLMath.SideType.Colinear)
			{
				return 0.0;  // avoid negative 0.0 value
			}
			if (side == NLMath.SideType.Right)
			{
				if (drivingOnLeft)
			        return -dHoritonalOffset;
				else
					return dHoritonalOffset;
			}

			if (drivingOnLeft)
				return dHoritonalOffset;
			else
				return -dHoritonalOffset;
		}

        /// <summary>
        /// Computes a Go in/out using 3 points.
        /// Define the 3 points as: 
        ///  - pt1  The projected point from the alignment line
        ///  - pt2  The rod position
        ///  - pt3  the point we are computing the go-out number to.
        ///  </summary>
        /// <param name="pt1">The projected point from the alignment line</param>
        /// <param name="pt2">The rod position</param>
        /// <param name="pt3">The point we are computing the go-out number to.</param>
        /// <returns>The signed go in/out distance.</returns>
        double computeHorizontalOffset(NLLocation pt1, NLLocation pt2, NLLocation pt3)
        {
            if (!pt1.IsValid() || !pt2.IsValid() || !pt3.IsValid())
            {
                return NLConstants.MissingValue;
            }

			double dHypo  = pt1.Inverse(pt3);
			double dHypo3 = pt1.Inverse(pt2);
			double dHypo2 = pt2.Inverse(pt3);

			if (true == NLMath.IsZeroDistance(dHypo2))
				return 0.0;

			if (dHypo < dHypo2 && dHypo2 > dHypo3)
				return -(dHypo3 + dHypo);
			if (dHypo < dHypo3)
				return dHypo2;
			return -dHypo2;
		}

		#region UI Event Handlers
        /// <summary>
        /// Handles the cancel button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        protected override void cancelClicked(object sender, EventArgs e)
        {
            OnCancel();
        }
		#endregion

    }
}
