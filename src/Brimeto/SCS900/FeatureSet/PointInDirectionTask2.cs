using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.PointCreation;
using Brimeto.SCS900.PointInDirection;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Utility.Unit;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.FeatureSet.Utilities.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet.Configurations;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Creates a point at a deflection angle, horizontal offset and vertical offset
    /// from the selected point.
    /// </summary>
    internal class PointInDirectionTask2 : PointCreationBaseTask
    {
        // Marks a value that has not been set
        private const double UndefinedValue = NLConstants.MissingValue;

        // The UI elements
        private IGCStaticTextControl _offsetLabelCtrl;
        private IGCEditableTextControl _offsetAngleCtrl;
        private IGCBitmapButtonControl _ImgRightCtrl;
        private IGCBitmapButtonControl _ImgLeftCtrl;
        private IGCEditableTextControl _offsetStaRangeCtrl;
        private IGCEnterSlopeControl _offsetElevationMethodCtrl;
        private IGCLabeledValueControl _offsetElevationCompoundCtrl;
        private IGCStaticTextControl _offsetElevationStaticLabelCtrl;
        private IGCStaticTextControl _ElevElementDetermineInd;

        PointInDirectionModel _model;


        /// <summary>
        /// Returns the number of top controls
        /// </summary>
        protected override int NumberOfTopControls { get { return 3; } }

        /// <summary>
        /// Returns the text of the first row
        /// </summary>
        protected override NLSmartString InitFirstRowText
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the text of the second row
        /// </summary>
        protected override NLSmartString InitSecondRowText
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the data model object required for the cogo control
        /// </summary>
        protected override Brimeto.SCS900.Framework.Model.ICogoModel DataModel
        {
            get
            {
                return _model;
            }
        }

        /// <summary>
        /// The Constructor
        /// </summary>
        /// <param name="e"></param>
        public PointInDirectionTask2(Brimeto.SCS900.Framework.Workflow.IWorkflowArgs e)
            : base(e)
        {
        }

        /// <summary>
        /// Override called when the task is initialized - intialize the data
        /// and controls.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();
            _model = GetData(WorkflowData.FAR_POINT_IN_DIRECTION_MODEL) as PointInDirectionModel;
            _model.Reset();
            OnUpdateData();
        }

        /// <summary>
        /// Called when the task is destroyed.  
        /// </summary>
        protected override void OnDestroy()
        {
            // Set the model for garbage collection
            _ImgRightCtrl = null;
            _ImgLeftCtrl = null;
            _offsetAngleCtrl = null;
            _offsetLabelCtrl = null;
            _offsetStaRangeCtrl = null;
            _offsetElevationCompoundCtrl = null;
            _offsetElevationMethodCtrl = null;
            _model = null;
            _offsetElevationStaticLabelCtrl = null;
            _ElevElementDetermineInd = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Handles updates when there is a new point selected
        /// </summary>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            base.OnNewMapPosition(loc, ref handled);

            // Update the range and angle values
            _offsetAngleCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.PointInDirection_DeflectionAngle).ToString(_model.DeflectionAngle,true);
            _offsetAngleCtrl.ValueWidthType = UIControlWidthType.OneLineContentWidth;
            _offsetStaRangeCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.General3DCoordinate).ToString(_model.HOffset);
            _offsetStaRangeCtrl.ValueWidthType = UIControlWidthType.OneLineContentWidth;

            handled = true;
        }

        #region UI Updates


        /// <summary>
        /// Used to initialize the controls
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (null == _offsetLabelCtrl)
            {
                _offsetLabelCtrl = UIFactory.CreateStaticTextControl();
            }
            _offsetLabelCtrl.StaticText = SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_DeflectionAngle);
            topControl.AddLeftControl(_offsetLabelCtrl);

            if (null == _offsetAngleCtrl)
            {
                _offsetAngleCtrl = UIFactory.CreateEditableTextControl(true);                
                _offsetAngleCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.PointInDirection_DeflectionAngle).ToString(_model.DeflectionAngle,true);
            }
            topControl.AddRightControl(_offsetAngleCtrl);

            // Create the image buttons too
            if (null == _ImgRightCtrl)
            {
                _ImgRightCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.PointInDirection_ArrowRight);
                _ImgRightCtrl.Click += new EventHandler(this.OnRImageButtonClick);
            }
            topControl.AddRightControl(_ImgRightCtrl);

            // left arrow
            if (null == _ImgLeftCtrl)
            {
                _ImgLeftCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.PointInDirection_ArrowLeft);
                _ImgLeftCtrl.Click += new EventHandler(this.OnLImageButtonClick);
            }
            topControl.AddRightControl(_ImgLeftCtrl);
        }

        /// <summary>
        /// Decreases the deflection angle by 90 degrees
        /// </summary>
        private void OnRImageButtonClick(object sender, EventArgs e)
        {
            _model.DeflectionAngle -= Math.PI / 2.0;

            // show new deflection angle
            _offsetAngleCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.PointInDirection_DeflectionAngle).ToString(_model.DeflectionAngle, true);

            OnUpdateData();
        }

        /// <summary>
        /// Increases the deflection angle by 90 degrees
        /// </summary>
        private void OnLImageButtonClick(object sender, EventArgs e)
        {
            _model.DeflectionAngle += Math.PI / 2.0;

            // show new deflection angle
            _offsetAngleCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.PointInDirection_DeflectionAngle).ToString(_model.DeflectionAngle,true);

            OnUpdateData();
        }


        /// <summary>
        /// Used to initialize the controls
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (null == _offsetStaRangeCtrl)
            {
                _offsetStaRangeCtrl = UIFactory.CreateEditableTextControl(true);
                _offsetStaRangeCtrl.LabelText = SCS900Strings.Lbl_HorizontalOffset;
                _offsetStaRangeCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.General3DCoordinate).ToString(_model.HOffset);
            }
            topControl.AddLeftControl(_offsetStaRangeCtrl);
        }

        /// <summary>
        /// Updates the bottom top control.        
        /// </summary>
        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // 2D points only show the 2D indicator unless the elevation option allows an offset
            if (!_model.PointSelectionModel.Point.Location.Is3d()
                && Define2DObjectElevationArgs.ElevationOption.IntValue == 4)
            {
                if (null == _offsetElevationStaticLabelCtrl)
                {
                    _offsetElevationStaticLabelCtrl = UIFactory.CreateStaticTextControl();
                    _offsetElevationStaticLabelCtrl.StaticText = SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_VerticalOffset);
                }
                topControl.AddLeftControl(_offsetElevationStaticLabelCtrl);

                if (_ElevElementDetermineInd == null)
                {
                    _ElevElementDetermineInd = UIFactory.CreateStaticTextControl();
                    _ElevElementDetermineInd.StaticText = SCS900Strings.Lbl_2D;
                }
                topControl.AddRightControl(_ElevElementDetermineInd);
                return;
            }

            if (null == _offsetElevationMethodCtrl)
            {
                _offsetElevationMethodCtrl = UIFactory.CreateEnterSlopeControl(true, true);

                // Initial value for slope is 1
                _offsetElevationMethodCtrl.VDist = _model.VOffset;
                _offsetElevationMethodCtrl.Slope = 1;
                _offsetElevationMethodCtrl.SlopeMethodValue = SlopeMethod.Slope_1_to_N;
            }

            // Now bundle them together
            if (null == _offsetElevationCompoundCtrl)
            {
                _offsetElevationCompoundCtrl = UIFactory.CreateLabeledValueControl(SCS900Strings.Lbl_VerticalOffset, _offsetElevationMethodCtrl);
                _offsetElevationCompoundCtrl.DisplayCheckbox = false;
                _offsetElevationCompoundCtrl.ValueWidthType = UIControlWidthType.OneLineContentWidth;
            }
            topControl.AddLeftControl(_offsetElevationCompoundCtrl);
        }
        #endregion

        #region Data Update and Validation

        /// <summary>
        /// Data validation
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            double offsetDist;

            // Ensure we know there is no error and we can proceed
            if (false == base.OnValidateData(out errorMsg))
            {
                return false;
            }

            // Set the deflection angle
            _model.DeflectionAngle
                = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.PointInDirection_DeflectionAngle).FromString(
                _offsetAngleCtrl.ValueText.ToString());

            _offsetAngleCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.PointInDirection_DeflectionAngle).ToString(_model.DeflectionAngle,true);

            // Positive slope argument needed
            if (_offsetElevationMethodCtrl != null && false == _offsetElevationMethodCtrl.RecalculateSlope())
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }

            _model.HOffset
                = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.General3DCoordinate).FromString(
                _offsetStaRangeCtrl.ValueText.ToString());

            _offsetStaRangeCtrl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.General3DCoordinate).ToString(_model.HOffset);

            if (_offsetElevationMethodCtrl != null)
            {
                if (_offsetElevationMethodCtrl.VDist == UndefinedValue)
                {
                    // calculate vertical offset based on slope.
                    offsetDist = Math.Abs(_model.HOffset) * _offsetElevationMethodCtrl.Slope;
                }
                else
                {
                    offsetDist = _offsetElevationMethodCtrl.VDist;
                }
            }
            else
            {
                // No vertical offset control, so no vertical offset
                offsetDist = 0.0;
            }

            if (offsetDist != _model.VOffset)
            {
                _model.VOffset = offsetDist;
            }

            // Update the data model
            OnUpdateData();

            return true;
        }

        /// <summary>
        /// Update the data model
        /// </summary>
        protected override void OnUpdateData()
        {
            // Nothing to calculate without a point
            if (_model.PointSelectionModel.Point == null)
            {
                return;
            }
          
            _model.CreatePointInDirection();

            // Update the UI
            base.OnUpdateData();
        }

        /// <summary>
        /// If the model has a new point, the log it
        /// </summary>
        protected override bool OnAction()
        {
            // Ensure we actually have a new point to log
            IGCPoint newPoint = _model.Point;

            // Ensure there is a new point
            if (newPoint == null)
                return false;

            // Check to see if the distance between the new and original point is so close they 
            // will not be shown in plan view.
            double distanceOrigToNewPoint = _model.Point.Location.Inverse(_model.PointSelectionModel.OriginalOriginPoint.Location);
            // Distances up to half a foot need confirmation
            if (distanceOrigToNewPoint <= 0.1524)
            {
                double elevVariance = UndefinedValue;
                if (_model.Point.Location.z != UndefinedValue && _model.PointSelectionModel.Point.Location.z != UndefinedValue)
                {
                    // both are 3d points so the elevation difference is known
                    elevVariance = _model.Point.Location.z - _model.PointSelectionModel.Point.Location.z;
                }
                NLSmartString displayDist = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.General3DCoordinate).ToString(distanceOrigToNewPoint, false, true);
                NLSmartString displayElevVariance = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(elevVariance, false, true);

                if (MessageBoxResultType.Yes != ShowYesNoMessage(SCS900Strings.Msg_PointCloseToOriginalPointFormat(displayDist,displayElevVariance)))
                {
                    return false;
                }
            }

            List<IGCPoint> _pointArray = new List<IGCPoint>();
            IGCPoint p = new LocationPoint(_model.Point.Location);
            _pointArray.Add(p);

            // Adjust elevation by the vertical offset
            AdjustPointsElev(ref _pointArray, false, true, _model.VOffset);

            Framework.Workflow.IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(Framework.Workflow.WORKFLOW_TYPE.POINT_SAVING);
            workflow.Args.SetData(WorkflowData.POINT_SAVING_POINTS, _pointArray);
            workflow.Args.SetData(WorkflowData.WORKFLOW_CALLER_MAP, CurrentMap as IGCAlignmentBasedMap);

            if (!ExecuteWorkflow(workflow))
            {
                return false;
            }

            List<IGCPoint> locPointList = workflow.Args.GetData(WorkflowData.LOADED_POINTS) as List<IGCPoint>;

            if (locPointList.Count == 0 || locPointList[0] == null)
            {
                return false;
            }

            NLSmartString addPointMessage;
            if (_model.PointSelectionModel.AddNewPoint(locPointList[0], out addPointMessage, false))
            {
                // Reset the task
                _model.Reset();

                // Update the controls
                OnUpdateData();
            }
            return false;
        }

        #endregion

    }
}
