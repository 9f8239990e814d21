namespace Brimeto.SCS900.FeatureSet
{
    using System;
    using System.Collections.Generic;
    using Brimeto.Notelib;
    using Brimeto.SCS900;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.DataModel;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Converter;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Model;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.UI;

    /// <summary>
    ///This class handles the floor point task for manhole entrance task
    /// </summary>
    public class ManholeFloorPointTask : ManholeInspectionTask
    {
        #region Class Private Fields

        /// <summary>
        /// Storage for the location of the known center of the base plate
        /// </summary>
        protected NLLocation m_bcManholeCenterLoc;

        /// <summary>
        /// Storage for the allowable distance from the known center of the base plate to the desired measured point
        /// </summary>
        protected double m_bcManholeCenterTolerance;

        /// <summary>
        /// Storage for the known radius of the base plate;
        /// </summary>
        protected double m_bcManholeRadius;

        /// <summary>
        /// Storage for the allowable distance from the known edge of the base plate to the desired measured point
        /// </summary>
        protected double m_bcManholeRadiusTolerance;

        /// <summary>
        /// Storage for the known center of the cover plate
        /// </summary>
        protected NLLocation m_bcManholeCoverCenterLoc;

        /// <summary>
        /// Storage for the known radius of the cover plate;
        /// </summary>
        protected double m_bcManholeCoverRadius;

        /// <summary>
        /// Storage for the allowable distance from the known edge of the cover plate to the desired measured point
        /// </summary>
        protected double m_bcManholeCoverRadiusTolerance;

        /// <summary>
        /// Storage for the known width of the junction box
        /// </summary>
        protected double m_bcBoxWidth;

        /// <summary>
        /// Storage for the known length of the junction box
        /// </summary>
        protected double m_bcBoxLength;

        /// <summary>
        /// Storage for the known orientation of the junction box
        /// </summary>
        protected double m_bcBoxOrientation;

        /// <summary>
        /// UI drop down control for the floor tape offset
        /// </summary>
        private IGCDropDownMenuControl dropDownControl;

        /// <summary>
        /// text offset edit box
        /// </summary>
        private IGCEditableTextControl offsetEditControl;

        /// <summary>
        /// The data model for the inspection
        /// </summary>
        private ManholeInspectionModel m_DataModel;

        /// <summary>
        /// Refers to the current workflow controller
        /// </summary>
        private PanelBasedWorkflow m_PanelBasedWorkflow;

        #endregion

        #region Class Protected Properties

        /// <summary>
        /// This property is the instance of the data model
        /// </summary>
        protected override IManholeInspectionModel DataModel
        {
            get
            {
                return m_DataModel;
            }
        }

        /// <summary>
        ///This property gets the first row text to display in the help guideline
        /// </summary>
        protected override NLSmartString InitFirstRowText
        {
            get
            {
                if (m_DataModel != null)
                {
                    switch (m_DataModel.CurrentManholeType)
                    {
                        case ManholeInspectionModel.ManholeType.ManholeCylinderEccentric:
                            return Resources.SCS900Strings.Title_EccentricCylinder;

                        case ManholeInspectionModel.ManholeType.JunctionBoxConcentric:   //for concentric junction box
                            return Resources.SCS900Strings.Title_ConcentricJunctionBox;

                        case ManholeInspectionModel.ManholeType.JunctionBoxEccentric:    //for eccentric junction box
                            return Resources.SCS900Strings.Title_EccentricJunctionBox;

                        case ManholeInspectionModel.ManholeType.ManholeCylinderConcentric:
                        default:
                            return Resources.SCS900Strings.Title_ConcentricCylinder;
                    }
                }

                return Resources.SCS900Strings.Title_ConcentricCylinder;
            }
        }

        /// <summary>
        /// This property determines the Second row text to display in the help guideline
        /// </summary>
        protected override NLSmartString InitSecondRowText
        {
            get
            {
                if (this.m_DataModel != null)
                {
                    if (this.m_DataModel.CurrentManholeType == ManholeInspectionModel.ManholeType.JunctionBoxConcentric
                        || this.m_DataModel.CurrentManholeType == ManholeInspectionModel.ManholeType.JunctionBoxEccentric)   //for junction box
                    {
                        return Resources.SCS900Strings.Prompt_MeasureOuterPtFormat(NLSmartString.From(1));
                    }
                    else
                    {
                        return Resources.SCS900Strings.Prompt_MeasureOuterEdgePt;
                    }
                }
                else
                {
                    return Resources.SCS900Strings.Prompt_MeasureOuterEdgePt;
                }
            }
        }
        #endregion

        #region Class Private Properties

        /// <summary>
        /// This property is the PanelBasedWorkflow property for the current workflow 
        /// </summary>
        private PanelBasedWorkflow ManholePanelBasedWorkflow
        {
            get
            {
                return m_PanelBasedWorkflow;
            }

            set
            {
                m_PanelBasedWorkflow = value;
            }
        }
        #endregion

        /// <summary>
        /// The location picked from the map
        /// </summary>
        protected NLLocation m_currentLocation = NLLocation.GetInvalidLoc();

        /// <summary>
        /// This is the constructor of the ManholeFloorPointTask
        /// </summary>
        /// <param name="args">The task arguments</param>
        /// <param name="panelWorkflow">The workflow controller</param>
        public ManholeFloorPointTask(IWorkflowArgs args, ManholeWorkflow panelWorkflow)
            : base(args)
        {
            ManholePanelBasedWorkflow = panelWorkflow;
            UpdateButtons();
        }

        /// <summary>
        /// This property is the cached bearing to the entrance calculated on manhole entrance
        /// </summary>
        public double? MeasuredBearingToEntrance
        {
            get 
            {
                return m_DataModel.MeasuredBearingToEntrance;
            }
        }

        /// <summary>
        /// This property is the cached distance to the entrance calculated on manhole enterance
        /// </summary>
        public double? MeasuredDistanceToEntrance
        {
            get
            {
                return m_DataModel.MeasuredDistanceToEntrance;
            }
        }

        /// <summary>
        /// This method updates the action button text based on the measurement type
        /// </summary>
        protected void UpdateButtons()
        {
            NLSmartString actionText;

            if (m_DataModel != null && m_DataModel.IsReadyToSave && m_DataModel.FirstPoint != null)
            {
                actionText = Resources.SCS900Strings.Btn_Accept;
            }
            else if (m_DataModel != null && dropDownControl != null && dropDownControl.SelectedIndex == 1)
            {
                actionText = Resources.SCS900Strings.Btn_Accept;
            }
            else
            {
                actionText = Resources.SCS900Strings.Btn_Measure;
            }

            SetActionButtonText(actionText);

            ManholePanelBasedWorkflow.SetActionButtonText(actionText);

            RefreshPanelButtons();
        }

        /// <summary>
        /// This method saves the point location data in the job file
        /// </summary>
        /// <param name="syncId">The sync id used to sync the points</param>
        /// <param name="resultId">The result id used to sync the points</param>
        /// <param name="reportArgs">Arguments used to generate report if need</param>
        /// <param name="checkReportDataModel">Model used to generate the report</param>
        /// <returns>The point saved in the db</returns>
        public IGCPoint SaveJobData(Guid syncId, Guid resultId, IWorkflowArgs reportArgs, CheckReportDataModel checkReportDataModel)
        {
            if (m_DataModel != null)
            {
                ManholePtInfo floorPtInfo;
                if (m_DataModel.CurrentManholeType == ManholeInspectionModel.ManholeType.JunctionBoxConcentric
                    || m_DataModel.CurrentManholeType == ManholeInspectionModel.ManholeType.JunctionBoxEccentric)
                {
                    floorPtInfo = new ManholePtInfo();
                    floorPtInfo.MeasuredPosRawData = null;
                    floorPtInfo.MeasuredLocation = m_DataModel.ManholeCenterMeasuredLoc;
                    floorPtInfo.DescriptionSuffix = Resources.SCS900Strings.Value_CheckPtDesc_JBFloor;
                    floorPtInfo.Name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName("mhfloor");
                    return SaveJobPointData(floorPtInfo, reportArgs, true, syncId, resultId, FEATURE_TYPE.FEATURE_TYPE_JUNCTION_BOX_FLOOR_CHECK_POINT, checkReportDataModel);
                }
                else
                {
                    floorPtInfo = new ManholePtInfo();
                    floorPtInfo.MeasuredPosRawData = null;
                    floorPtInfo.MeasuredLocation = m_DataModel.ManholeCenterMeasuredLoc;
                    floorPtInfo.DescriptionSuffix = Resources.SCS900Strings.Value_CheckPtDesc_ManFloor;
                    floorPtInfo.Name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName("mhfloor");

                    if (m_DataModel.CurrentManholeType == ManholeInspectionModel.ManholeType.ManholeCylinderEccentric)
                    {
                        return SaveJobPointData(floorPtInfo, reportArgs, true, syncId, resultId, FEATURE_TYPE.FEATURE_TYPE_ECCENTRIC_BASE_PLATE_CHECK_POINT, checkReportDataModel);
                    }

                    return SaveJobPointData(floorPtInfo, reportArgs, true, syncId, resultId, FEATURE_TYPE.FEATURE_TYPE_BASE_PLATE_CHECK_POINT, checkReportDataModel);
                }
            }

            ManholePtInfo manholePtInfo;
            manholePtInfo = new ManholePtInfo();
            manholePtInfo.MeasuredPosRawData = null;
            manholePtInfo.MeasuredLocation = m_DataModel.ManholeCenterMeasuredLoc;
            manholePtInfo.DescriptionSuffix = Resources.SCS900Strings.Value_CheckPtDesc_ManFloor;
            manholePtInfo.Name = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName("mhfloor");
            return SaveJobPointData(manholePtInfo, reportArgs, true, syncId, resultId, FEATURE_TYPE.FEATURE_TYPE_BASE_PLATE_CHECK_POINT, checkReportDataModel);
        }

        /// <summary>
        /// The name of the task
        /// </summary>
        public override NLSmartString TaskName
        {
            get
            {
                if (m_DataModel != null)
                {
                    switch (m_DataModel.CurrentManholeType)
                    {
                        case ManholeInspectionModel.ManholeType.ManholeCylinderEccentric:
                            return Resources.SCS900Strings.Title_EccentricCylinder;

                        case ManholeInspectionModel.ManholeType.JunctionBoxConcentric:
                            return Resources.SCS900Strings.Title_ConcentricJunctionBox;

                        case ManholeInspectionModel.ManholeType.JunctionBoxEccentric:
                            return Resources.SCS900Strings.Title_EccentricJunctionBox;

                        case ManholeInspectionModel.ManholeType.ManholeCylinderConcentric:
                        default:
                            return Resources.SCS900Strings.Title_ConcentricCylinder;
                    }
                }
                
                return Resources.SCS900Strings.Title_ConcentricCylinder;
            }
        }

        /// <summary>
        /// The number of controls to be put in the first row.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get 
            {
                return 2;
            }
        }

        /// <summary>
        /// The measured location of the manhole center
        /// </summary>
        internal NLLocation ManholeCenterLocation
        {
            get
            {
                return m_DataModel.ManholeCenterMeasuredLoc;
            }
        }

        /// <summary>
        /// This method add controls to the first top row control. Subclass need to override it to extend.
        /// </summary>
        /// <param name="topControl">the first row control.</param>
        /// <param name="UIFactory">UI factory to create UI</param>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateFirstTopControl(topControl, UIFactory);

            if (this.ShouldShowHelpButton == true)
            {
                this.AddHelpButton(topControl, UIFactory);
            }

            // Add reset button to first top control
            if (ShouldShowResetButton)
            {
                this.AddResetButton(topControl, UIFactory);
            }
        }

        /// <summary>
        /// This method add controls to the second top row control. Subclass need to override it to extend.
        /// </summary>
        /// <param name="topControl">the second row control.</param>
        /// <param name="UIFactory">UI factory to create UI</param>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (this.dropDownControl == null)
            {
                this.dropDownControl = UIFactory.CreateDropDownMenuControl();
                this.dropDownControl.AddItem(Resources.SCS900Strings.Prompt_MeasureFloorPt);
                this.dropDownControl.AddItem(Resources.SCS900Strings.Prompt_EnterTapeOffset);
                this.dropDownControl.OnSelectedItemChanged += new EventHandler(DropDownSelectedItemChanedHandler);

                this.dropDownControl.TextDisplayPositionType = TextDisplayPositionType.AlwaysAsDropDownControlTitle;
                this.dropDownControl.SelectedIndex = 0;
                this.dropDownControl.WidthType = UIControlWidthType.TwoThird;
            }

            topControl.AddLeftControl(this.dropDownControl);

            // In the case text offset mode
            if (this.dropDownControl.SelectedIndex == 1)
            {
                if (this.offsetEditControl == null)
                {
                    this.offsetEditControl = UIFactory.CreateEditableTextControl(true);
                    
                    this.offsetEditControl.ValueWidthType = UIControlWidthType.Third;
                    this.offsetEditControl.ValueEdited += new EventHandler(OffsetChangedHandler);
                }

                offsetEditControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatMeters).ToString(this.m_DataModel.FloorTapeOffset, true, true);
                topControl.AddRightControl(offsetEditControl);
                ShouldShowResetButton = false;
            }

            this.RefreshTopControls(TopControlType.SecondRow);
        }

        /// <summary>
        /// The event handler for dropdown selectable item changed
        /// </summary>
        /// <param name="sender">the sender of this event</param>
        /// <param name="e">The arguments for this event</param>
        private void DropDownSelectedItemChanedHandler(object sender, EventArgs e)
        {
            if (this.m_DataModel == null || this.dropDownControl == null)
            {
                return;
            }

            if (this.dropDownControl.SelectedIndex == 0)
            {
                if (m_DataModel.IsReadyToSave && m_DataModel.FirstPoint != null)
                {
                    this.m_DataModel.ShowPoint = true;
                    ShouldShowResetButton = true;
                }
            }
            else
            {
                this.m_DataModel.ShowPoint = false;
                ShouldShowResetButton = false;
            }

            UpdateMeasurementControls();
        }

        /// <summary>
        /// The event handler for offset value changed
        /// </summary>
        /// <param name="sender">the sender of this event</param>
        /// <param name="e">The arguments for this event</param>
        private void OffsetChangedHandler(object sender, EventArgs e)
        {
            if (dropDownControl == null || this.offsetEditControl == null)
            {
                return;
            }

            try
            {
                UpdateFloorTapeOffset();
            }
            catch(NullReferenceException)
            {
                throw;
            }
            catch
            {
                return;
            }

            RefreshTopControls(TopControlType.SecondRow);
            UpdateButtons();
        }

        /// <summary>
        /// This method stores the floor tape offset entered in the offset edit box
        /// </summary>
        private void UpdateFloorTapeOffset()
        {
            if (this.dropDownControl == null)
            {
                return;
            }

            this.m_DataModel.FloorTapeOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatMeters).FromString(offsetEditControl.ValueText.ToString());
        }

        /// <summary>
        /// This method is to add the help button into the first top control.
        /// </summary>
        /// <param name="topControl">The top control to put the help button.</param>
        /// <param name="UIFactory">UI factory to create UI</param>
        protected void AddHelpButton(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (this.m_helpButtonCtrl == null)
            {
                this.m_helpButtonCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.HelpButton);

                this.m_helpButtonCtrl.Visible = true;
                this.m_helpButtonCtrl.Click += new EventHandler(ShowHelp);
            }

            // Only add the help button if the row does not already contain it
            if (!topControl.ContainsControl(m_helpButtonCtrl))
            {
                topControl.AddRightControl(this.m_helpButtonCtrl);
            }
        }

        /// <summary>
        /// This method is to add the reset button into the first top control.
        /// </summary>
        /// <param name="topControl">The top control to put the reset button.</param>
        /// <param name="UIFactory">UI factory to create UI</param>
        protected void AddResetButton(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (this.m_resetButtonCtrl == null)
            {
                this.m_resetButtonCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Reset);

                this.m_resetButtonCtrl.Visible = true;
                this.m_resetButtonCtrl.Click += new EventHandler(ResetMeasurementHandler);
            }

            // Only add the reset button if the row does not already contain it
            if (!topControl.ContainsControl(m_resetButtonCtrl))
            {
                topControl.AddRightControl(this.m_resetButtonCtrl);
            }
        }

        /// <summary> 
        /// This method is to handle the help button click event.
        /// </summary>
        /// <param name="sender">The object which call this method.</param>
        /// <param name="e">Arguments of this method.</param>
        private void ShowHelp(object sender, EventArgs e)
        {
            if (m_DataModel == null)
            {
                return;
            }

            //Display Help Dialog
            IWorkflow task = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_DIALOGS_USER_GUIDE);
            task.Args.SetData(ManholeInspectionSettingsArgs.MeasurementTypeKey, ManholeInspectionSettingsArgs.MeasurementType.FloorPoint);
            
            ExecuteWorkflow(task);
        }

        /// <summary>
        /// It is used for handling the reset button click event.
        /// </summary>
        /// <param name="sender">object class type that refers to the object which had triggered the event</param>
        /// <param name="e">class type event</param>
        private void ResetMeasurementHandler(object sender, EventArgs e)
        {
            if (this.m_DataModel == null)
            {
                return;
            }

            m_DataModel.Reset();
            ShouldShowResetButton = false;
            UpdatePlanObjects();

            // Updates the buttons
            UpdateButtons();
        }

        /// <summary>
        /// This method updates the map, the buttons and the top controls after the measurement mode changed
        /// </summary>
        private void UpdateMeasurementControls()
        {
            if (m_DataModel == null)
            {
                return;
            }

            if (m_DataModel.IsIntialState)
            {
                ShouldShowResetButton = false;
            }

            UpdatePlanObjects();
            UpdateButtons();
            UpdateTopControls(TopControlType.FirstRow);
            UpdateTopControls(TopControlType.SecondRow);
        }
    
        #region Events

        /// <summary>
        /// This method is called after a new point is recorded on the map
        /// </summary>
        /// <param name="loc">New position</param>
        /// <param name="handled">whether or not it is handled already.</param>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            base.OnNewMapPosition(loc, ref handled);

            InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition(loc);
            GPSInterface.TheReceivers.UpdateMouseClickedPosition(loc);

            if (this.m_DataModel == null)
            {
                return;
            }

            if (m_DataModel.IsIntialState)
            {
                return;
            }

            if (dropDownControl.SelectedIndex == 1)
            {
                return;
            }

            NLLocation nearPoints = null;
            double nearDistance = double.MaxValue;
            double delta;

            if (m_DataModel.FirstPoint != null)
            {
                //have a point to search near
                delta = m_DataModel.FirstPoint.Location.Inverse(loc);

                if (delta <= SearchRadius && delta < nearDistance)
                {
                    nearPoints = m_DataModel.FirstPoint.Location;
                    nearDistance = delta;
                }
            }

            // Search for a nearby point
            if (nearPoints != null && m_DataModel.FirstPoint != null)
            {
                if (object.ReferenceEquals(nearPoints, m_DataModel.FirstPoint.Location))
                {
                    // Ask the user if they want to measure the point again
                    if (ShowYesNoMessage(Resources.SCS900Strings.Prompt_MeasureFloorPtAgain) == MessageBoxResultType.Yes)
                    {
                        ResetMeasurementHandler(null, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// This method is called before this task activates
        /// </summary>
        protected override void OnInit()
        {
            this.m_DataModel = new ManholeInspectionModel(1);

            this.m_DataModel.CurrentMeasurementType = ManholeInspectionModel.MeasurementType.PointMeasurementAuto;

            this.m_DataModel.CurrentManholeType = (ManholeInspectionModel.ManholeType)this.Args.GetData(ManholeInspectionSettingsArgs.ManholeInspectionType);

            this.m_bcManholeCoverCenterLoc = (NLLocation)this.Args.GetData(ManholeInspectionSettingsArgs.CoverCenter);
            this.m_DataModel.ManholeCoverMeasuredLoc = this.m_bcManholeCoverCenterLoc;

            this.m_bcManholeCenterLoc = (NLLocation)this.Args.GetData(ManholeInspectionSettingsArgs.BaseCenter);
            this.m_DataModel.ManholeCenterMeasuredLoc = this.m_bcManholeCenterLoc;

            this.m_bcManholeCenterTolerance = (double)this.Args.GetData(ManholeInspectionSettingsArgs.BaseCenterRadiusToleranceKey);

            this.m_bcManholeCoverRadius = (double)this.Args.GetData(ManholeInspectionSettingsArgs.CoverRadius);
            this.m_DataModel.ManholeCoverMeasuredRadius = this.m_bcManholeCoverRadius;

            this.m_bcManholeCoverRadiusTolerance = (double)this.Args.GetData(ManholeInspectionSettingsArgs.CoverRadiusToleranceKey);

            if (this.m_DataModel.CurrentManholeType == ManholeInspectionModel.ManholeType.ManholeCylinderConcentric
                    || this.m_DataModel.CurrentManholeType == ManholeInspectionModel.ManholeType.ManholeCylinderEccentric)
            {
                this.m_bcManholeRadius = (double)this.Args.GetData(ManholeInspectionSettingsArgs.BaseRadius); 
                this.m_DataModel.ManholeMeasuredRadius = this.m_bcManholeRadius;
                this.m_bcManholeRadiusTolerance = (double)this.Args.GetData(ManholeInspectionSettingsArgs.BaseRadiusToleranceKey);
            }

            if (this.m_DataModel.CurrentManholeType == ManholeInspectionModel.ManholeType.JunctionBoxConcentric
                || this.m_DataModel.CurrentManholeType == ManholeInspectionModel.ManholeType.JunctionBoxEccentric)
            {
                this.m_bcBoxWidth = (double)this.Args.GetData(ManholeInspectionSettingsArgs.BoxWidth);
                this.m_bcBoxLength = (double)this.Args.GetData(ManholeInspectionSettingsArgs.BoxLength);
                this.m_bcBoxOrientation = (double)this.Args.GetData(ManholeInspectionSettingsArgs.BoxOrientation);

                this.m_DataModel.BoxMeasuredWidth = this.m_bcBoxWidth;
                this.m_DataModel.BoxMeasuredLength = this.m_bcBoxLength;
                this.m_DataModel.BoxOrientation = this.m_bcBoxOrientation;
            }

            if (this.m_DataModel.IsIntialState)
            {
                ShouldShowResetButton = false;

                List<IGCPoint> points = base.GetData(ManholeInspectionTask.ManholeInspectionPointsKey) as List<IGCPoint>;
                foreach (IGCPoint point in points)
                {
                    this.m_DataModel.AddDisplayPoint(point);
                }
            }

            base.OnInit();

            UpdateButtons();
        }

        /// <summary>
        /// This method is called before this task is destroyed
        /// </summary>
        protected override void OnDestroy()
        {
            this.m_DataModel = null;
            this.offsetEditControl = null;
            this.dropDownControl = null;

            base.OnDestroy();
        }

        /// <summary>
        /// This method is called when the cancel button is pressed.
        /// </summary>
        protected override void OnCancel()
        {
            if (m_DataModel != null)
            {
                m_DataModel.Reset();
            }   
        }

        /// <summary>
        /// This method is called when the back button is pressed. This allows tha task to optionally handle the
        /// button press and perform whatever action is required. Most tasks do not need to implement this
        /// virtual function.
        /// </summary>
        /// <returns>true, if the GUI host should end the task and workflow; false if the task wants to handle the back
        /// navigation.</returns>
        protected override bool OnBack()
        {
            if (m_DataModel != null)
            {
                List<IGCPoint> points = new List<IGCPoint>();
                switch (this.m_DataModel.CurrentManholeType)
                {
                    case ManholeInspectionModel.ManholeType.JunctionBoxConcentric:
                        points = base.GetData(ManholeInspectionTask.ManholeInspectionPointsKey) as List<IGCPoint>;
                        if (points.Count == 6)
                        {
                            points.RemoveRange(3, 3);
                        }

                        break;

                    case ManholeInspectionModel.ManholeType.JunctionBoxEccentric:
                        points = base.GetData(ManholeInspectionTask.ManholeInspectionPointsKey) as List<IGCPoint>;
                        if (points.Count == 6)
                        {
                            points.RemoveRange(3, 3);
                        }

                        break;

                    default:
                        points = base.GetData(ManholeInspectionTask.ManholeInspectionPointsKey) as List<IGCPoint>;
                        if (points.Count == 4)
                        {
                            points.RemoveAt(3);
                        }

                        break;
                }

                base.Args.SetData(ManholeInspectionTask.ManholeInspectionPointsKey, points);

                this.m_DataModel.Reset();
            }

            return true; 
        }

        /// <summary>
        /// This method initialization in the map manager is completed.
        /// </summary>
        /// <param name="map">The current map control.</param>
        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);
        }

        /// <summary>
        /// This method checks if the data input to the task is valid and report any errors found.
        /// </summary>
        /// <param name="errorMsg">The reported errors</param>
        /// <returns>True if the data input is valid; false if errors are found</returns>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            double floorOffset;

            if (this.m_DataModel != null)
            {
                if (this.dropDownControl != null)
                {
                    if (this.dropDownControl.SelectedIndex == 1)
                    {
                        if (offsetEditControl != null)
                        {
                            errorMsg = NLSmartString.Empty;

                            floorOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatMeters).FromString(offsetEditControl.ValueText.ToString());

                            if (floorOffset < 0)
                            {
                                errorMsg = Resources.SCS900Strings.Err_TheValueCanNotBeNegative;
                                return false;
                            }
                            else if (floorOffset == 0)
                            {
                                errorMsg = Resources.SCS900Strings.Err_NotAValidValue;
                                return false;
                            }

                            return true;
                        }

                        errorMsg = null;
                        return true;
                    }
                }
            }

            errorMsg = null;
            return true;
        }

        /// <summary>
        /// This method is called when the right arrow key is pressed on the guideline panel.  Most tasks do not need to
        /// implement this method.
        /// </summary>
        /// <returns>true , if the workflow should end; false, if the workflow should continue</returns>
        protected override bool OnAction()
        { 
            double manualZValue;

            if (!this.MeasureFloorPoint())
            {
                return false;
            }

            NLLocation nlPoint = this.m_DataModel.ManholeCenterMeasuredLoc;
            manualZValue = (double)this.Args.GetData(ManholeInspectionSettingsArgs.BaseHeight);

            if (manualZValue == NLConstants.MissingValue)
            {
                manualZValue = 0;
            }

            if (this.dropDownControl.SelectedIndex == 0)
            {
                manualZValue = this.m_DataModel.FirstMeasuredPoint.Location.z;
            }
            else
            {
                manualZValue -= this.m_DataModel.FloorTapeOffset;
            }
             
            this.m_DataModel.ManholeCenterMeasuredLoc = new NLLocation(nlPoint.x, nlPoint.y, manualZValue);

            if (((ManholeWorkflow)this.ManholePanelBasedWorkflow).HasValidCheckPoint())
            {
                return true;
            }

            if (this.dropDownControl.SelectedIndex == 1)
            {
                manualZValue += this.m_DataModel.FloorTapeOffset;

                this.m_DataModel.ManholeCenterMeasuredLoc = new NLLocation(nlPoint.x, nlPoint.y, manualZValue);
            }

            return false;
        }

        /// <summary>
        /// This method measures the floor point at the current location unless the measurement is already complete.
        /// </summary>
        /// <returns>true, if the floor point is ready to be used; false otherwise</returns>
        private bool MeasureFloorPoint()
        {
            if (this.m_DataModel == null)
            {
                return false;
            }

            if (m_DataModel.IsReadyToSave && m_DataModel.FirstPoint != null && dropDownControl.SelectedIndex == 0)
            {
                return true;
            }

            if (this.dropDownControl != null)
            {
                if (offsetEditControl != null && this.dropDownControl.SelectedIndex == 1)
                {
                    return true;
                }
            }

            NLLocation currentLocation = MapManager.GetPlanMap().GetCurrentLocation();
            if (currentLocation != null && currentLocation.IsValid() && currentLocation.Is3d())
            {
                m_currentLocation = currentLocation;
            }
            else
            {
                ShowErrorMessage(Resources.SCS900Strings.Err_CannotMeasure_LocUnknown);
                return false;
            }

            m_DataModel.ReplaceCurrentIndexPoint(new LocationPoint(m_currentLocation), false);
            if (!this.PerformMeasuringAction())
            {
                m_DataModel.ReplaceCurrentIndexPoint(null, true);
                return false;
            }

            if (m_DataModel.IsReadyToSave && m_DataModel.FirstPoint != null && dropDownControl.SelectedIndex == 0)
            {
                m_DataModel.ShowPoint = true;
            }

            ShouldShowResetButton = true;

            UpdatePlanObjects();

            // Update the buttons
            UpdateButtons();
            UpdateTopControls(TopControlType.FirstRow);
            UpdateTopControls(TopControlType.SecondRow);

            return false;
        }

        /// <summary>
        /// This method performs a measurement action.
        /// </summary>
        /// <returns>false, if measurement is not completed</returns>
        protected override bool PerformMeasuringAction()
        {
            NLLocation measuredLocation = new NLLocation();
            IDeviceData lastRawPosition;

            if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                if (GPSInterface.TheReceivers.currentMeasureMode() == MEASUREMODE.MEASUREMODE_STATIC)
                {
                    if (ConnectGPSArgs.DataLoggingEnabled.BoolValue)
                    {
                        IWorkflow measureOffsetsWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_MEASURE_OFFSETS_POINT);

                        measureOffsetsWorkflow.Args.SetData(ConnectGPSArgs.IsManholeInspectionMeasurementArg, true);
                        measureOffsetsWorkflow.Args.SetData(ConnectGPSArgs.DataLoggingPointName, SaveObjectWorkflowArgs.LastPointName.StringValue);
                        if (!ExecuteWorkflow(measureOffsetsWorkflow))
                        {
                            return false;
                        }
                    }

                    IWorkflow staticMeasurementWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_CONNECT_GPS_STATIC_MEASUREMENT);
                    staticMeasurementWorkflow.Args.SetData(ConnectGPSArgs.DataLoggingPointName, ConnectGPSArgs.DataLoggingPointName.StringValue);

                    if (!ExecuteWorkflow(staticMeasurementWorkflow))
                    {
                        return false;
                    }

                    GPSInterface.TheReceivers.GetLastStaticMapLocation(ref measuredLocation);
                    GPSInterface.TheReceivers.GetLastStaticRawPosition(out lastRawPosition);
                }
                else
                { 
                    GPSInterface.TheReceivers.GetLastMapLocation(ref measuredLocation);
                    GPSInterface.TheReceivers.GetLastRawPosition(out lastRawPosition);
                }

                if (lastRawPosition.GetDataType() == DeviceDataType.GPSDeviceData)
                {
                    GpsDeviceData deviceData = (GpsDeviceData)lastRawPosition;
                    if (deviceData.GPSData.m_iNumSatsUsedInPos < 4)
                    {
                        ShowErrorMessage(Resources.SCS900Strings.Msg_NotEnoughSVs);
                        return false;
                    }
                }

                m_DataModel.ReplaceMeasuredCurrentIndexPoint(new LocationPoint(measuredLocation), lastRawPosition, false);

                return true;
            }

            ShowErrorMessage(Resources.SCS900Strings.Err_FailedToMeasure);
            return false;
        }
        
        /// <summary>
        /// This handler handles the tap and hold operations
        /// </summary>
        /// <param name="id">The feature type id</param>
        /// <param name="tappedObject">The feature data model</param>
        /// <param name="locTap">The tap location</param>
        /// <returns>true if the feature is handled</returns>
        protected bool TapHoldProcess(int id, object tappedObject, NLLocation locTap)
        {
            return TapHoldHelper.WorkflowProcessTapAndHold(id, tappedObject, locTap, this.GetUIFactory(), this.m_mapManager, new Action(base.SendCancelEvent), new Func<IWorkflow, bool>(base.ExecuteWorkflow), null);
        }

        /// <summary>
        /// The handler to determine how to handle the tap and hold operation when encountering different kinds of features
        /// </summary>
        /// <param name="id">The feature type id</param>
        /// <param name="tappedObject">The feature data model</param>
        /// <returns>True if it is not search line or not not measure line</returns>
        protected virtual bool EnableTapHoldOperation(int id, object tappedObject)
        {
            if (id == TapHoldHelper.constStakeLine)
            {
                return false;
            }

            if (id == TapHoldHelper.constStakePoint)
            {
                return false;
            }

            if (id == TapHoldHelper.constCheckLine)
            {
                return false;
            }

            if (id == TapHoldHelper.constCheckPoint)
            {
                return false;
            }

            if (id == TapHoldHelper.constContinueMeasuring)
            {
                return false;
            }
            
            if (id == TapHoldHelper.constStakeoutRoadway)
            {
                return false;
            }

            if (id == TapHoldHelper.constStakeRoadSurface)
            {
                return false;
            }

            if (id == TapHoldHelper.constStakeNonRoadSurface)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method is called after tap and hold
        /// </summary>
        /// <param name="tapLoc">The location tapped</param>
        protected override void OnTapAndHold(NLLocation tapLoc)
        {
            TapHoldHelper.onTapAndHold(tapLoc, null, this.CurrentMapControl.MapFrame, this.GetUIFactory(),
                new Func<int, object, NLLocation, bool>(TapHoldProcess),
                new Func<int, object, bool>(EnableTapHoldOperation));
        }
        #endregion
    }
}
