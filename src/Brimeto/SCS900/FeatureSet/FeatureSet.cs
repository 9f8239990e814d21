/*
 * Two workflow tasks that turn user input into points on a selected line. RoadDeflectionTask has
 * the user tap a road and type a station. It checks the station against the road alignment's range
 * and adds a point at zero offset from the alignment at that station. LineOffsetBaseTask is an
 * abstract base that builds a horizontal offset field and a vertical value field (slope, vertical
 * distance, elevation or surface elevation), or a fixed 2D label for some 2D alignments. On
 * validation it copies the entered values into the LineOffsetModel that each subclass supplies.
 * Controls are built lazily during top-control updates, reused on later refreshes, and released in
 * OnDestroy.
 */
using System;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Road-specific version of the deflection step: it supplies a RoadSelectionModel and caches it
    /// in OnInit for use during validation.
    /// </summary>
    class RoadDeflectionTask : DeflectionFromLineStep
    {
        private const double InvalidValue = NLConstants.MissingValue;

        /// <summary>
        /// Set in OnInit by casting DataModel. OnValidateData dereferences it, so OnInit must run
        /// first. If DataModel is not a RoadSelectionModel, the cast yields null and the next line
        /// throws.
        /// </summary>
        private RoadSelectionModel _roadSelectionModel = null;

        protected override Notelib.NLSmartString InitFirstRowText {
            get { return SCS900Strings.Task_DeflectionFromRoad; }
        }

        protected override Notelib.NLSmartString InitSecondRowText {
            get { return SCS900Strings.Lbl_TapARoad; }
        }

        public RoadDeflectionTask(IWorkflowArgs e)
            : base(e)
        {
        }

        /// <summary>
        /// Returns the road model type that OnInit later casts DataModel to.
        /// </summary>
        protected override AlignmentSelectionModel CreateSelectionModel()
        {
            return new RoadSelectionModel();
        }

        protected override void SwitchToPointSelection() //disable road selection and enable point selection
        {
            DisableRoadSelection();
            EnablePointSelection(0, true);
        }

        protected override void SwitchToLineSelection() // disable point selection and enable road selection
        {
            DisablePointSelection();
            EnableRoadSelection();
        }

        protected override void OnInit()
        {
            base.OnInit();

            // Hides the new-line, reverse-line and elevation options and shows the settings
            // button, which leads to OnChangeSetting.
            ShowNewLineButton = false;
            ShowReverseLineButton = false;
            ShouldShowElevationOption = false;
            ShouldShowSettingButton = true;

            _roadSelectionModel = DataModel as RoadSelectionModel;
            _roadSelectionModel.ShapeObjectDB = SCS900ShapeObjectDB.Instance;
        }

        protected override void OnUseList()
        {
            OnUseRoadList();
        }

        /// <summary>
        /// The settings button opens the display-unit change workflow rather than a road-specific
        /// settings screen.
        /// </summary>
        protected override void OnChangeSetting()
        {
            IWorkflow changeWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CHANGE_DISPLAY_UNIT);
            base.ExecuteWorkflow(changeWorkflow);
        }

        /// <summary>
        /// Rejects a null alignment or the missing-value sentinel. A station before the start or
        /// after the end is accepted only if NLMath.IsZeroStationDistance treats the gap as zero,
        /// and it is then snapped to that end through the ref parameter. Example: with a start
        /// station of 100.0, an input that falls within that tolerance becomes exactly 100.0, while
        /// 95.0 returns false.
        /// </summary>
        protected virtual bool ValidateInputStation(ref double stationValue, IGCAlignment alignment)
        {
            IGCAlignment currentAlignment = alignment;

            if (currentAlignment == null)
                return false;

            if (stationValue == InvalidValue)
                return false;

            if (stationValue < currentAlignment.StartStationPoint.Station) // round to the start station of the alignment value
            {
                if (!NLMath.IsZeroStationDistance(stationValue - currentAlignment.StartStationPoint.Station))
                    return false;

                stationValue = currentAlignment.StartStationPoint.Station;
            }
    
            if (stationValue > currentAlignment.EndStationPoint.Station) //round to the end station of the alignment value
            {
                if (!NLMath.IsZeroStationDistance(stationValue - currentAlignment.EndStationPoint.Station))
                    return false;

                stationValue = currentAlignment.EndStationPoint.Station;
            }
            return true;
        }

        /// <summary>
        /// Parses the typed station, validates it against the selected road and adds the matching
        /// point to the model. On failure it reports an out-of-bound error and moves the model
        /// point back to the alignment start. It returns false whenever an error message is set.
        /// With no station control it just updates the data and succeeds.
        /// </summary>
        protected override bool OnValidateData(out Notelib.NLSmartString errorMsg)
        {
            Notelib.NLSmartString tmpErrorMsg = null;
            // The out parameter must be assigned before any return; null means no error.
            errorMsg = tmpErrorMsg;

            IGCEnterStationControl stationControl = enterStationControl;

            if (stationControl != null)
            {
                // The station is turned to text and parsed back with the station formatter, so the
                // value is read in the station display format.
                double stationValue = Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station).FromString(enterStationControl.CurrentStation.ToString());
                if (ValidateInputStation(ref stationValue, _roadSelectionModel.Alignment))
                {
                    // Zero offset gives the location on the alignment itself at the validated
                    // station.
                    Notelib.NLLocation location = _roadSelectionModel.Alignment.GetOffsetLocToOriginal(stationValue, 0);
                    _roadSelectionModel.AddNewPoint(new LocationPoint(location), out errorMsg);
                }
                else
                {
                    // This message is kept; the result of the AddNewPoint call below is not
                    // reported on this path.
                    errorMsg = SCS900Strings.Err_EnteredRoadStationOutOfBound;
                    //reset location for next iteration
                    if (_roadSelectionModel.Alignment != null)
                        _roadSelectionModel.AddNewPoint(new LocationPoint(_roadSelectionModel.Alignment.StartStationPoint.Point), out tmpErrorMsg);
                }

                // AddNewPoint on the success branch can also set errorMsg, so either branch can
                // stop here.
                if (errorMsg != null)
                    return false;

                // Updates the station field to show the model's station point after a successful
                // add.
                RefreshStationDisplay(_roadSelectionModel.StationPoint);
            }

            OnUpdateData();

            return true;
        }
    }

    /// <summary>
    /// Base for tasks that place a point at a horizontal and vertical offset from a line.
    /// Subclasses provide the model through LineOffsetModel. The second top control holds the
    /// horizontal offset, and the third holds either the vertical value or a 2D label.
    /// </summary>
    abstract class LineOffsetBaseTask : PointCreationBaseTask
    {
        private const double InvalidValue = NLConstants.MissingValue;
        /// <summary>
        /// Compared with Define2DObjectElevationArgs.ElevationOption to choose the static 2D
        /// display in the third top control.
        /// </summary>
        private const int TwoDElevationOption = 4;

        /// <summary>
        /// Created on first use in the top-control updates and reused afterwards, so typed text
        /// survives refreshes; all are cleared in OnDestroy.
        /// </summary>
        private IGCEditableTextControl _hOffsetControl = null;
        private IGCEnterSlopeControl _enterSlopeControl = null;
        private IGCLabeledValueControl _vValueControl = null;
        private IGCStaticTextControl _staticNameLeftControl = null;
        private IGCStaticTextControl _staticNameRightControl = null;

        /// <summary>
        /// These flags reach CreateEnterSlopeControl only when the slope control is first built, so
        /// changing them later does not affect an existing control.
        /// </summary>
        private bool _showSlopeValue;
        private bool _showVerticalDistance;
        private bool _showElevation;
        private bool _showSurfaceElevation;

        protected abstract BaseLineStationOffsetModel LineOffsetModel { get; }

        protected bool ShowSlopeValue
        {
            get { return _showSlopeValue; }
            set { _showSlopeValue = value; }
        }

        protected bool ShowVerticalDistance
        {
            get { return _showVerticalDistance; }
            set { _showVerticalDistance = value; }
        }

        protected bool ShowElevation
        {
            get { return _showElevation; }
            set { _showElevation = value; }
        }

        protected bool ShowSurfaceElevation
        {
            get { return _showSurfaceElevation; }
            set { _showSurfaceElevation = value; }
        }

        protected override int NumberOfTopControls   { get {return 3; }}

        protected override Notelib.NLSmartString InitFirstRowText { get { return null; } }
       
        protected override Notelib.NLSmartString InitSecondRowText { get { return null; } }

        public LineOffsetBaseTask(IWorkflowArgs e)
            :base(e)
        {
            ShowSlopeValue = false;
            ShowVerticalDistance = false;
            ShowElevation = false;
            ShowSurfaceElevation = false;
        }

        /// <summary>
        /// The handler is removed before the field is cleared, because the subscription lets the
        /// control keep a reference to this task.
        /// </summary>
        protected override void OnDestroy()
        {
            //Unregister event handlers
            IGCEnterSlopeControl thisEnterSlopeControl = _enterSlopeControl;
            if (thisEnterSlopeControl != null)
                _enterSlopeControl.OnSlopeMethodChanged -= OnSlopeMethodChanged;
                        
            _hOffsetControl = null;
            _enterSlopeControl = null;
            _vValueControl = null;
            _staticNameLeftControl = null;
            _staticNameRightControl = null;
            
            base.OnDestroy();
        }

        /// <summary>
        /// Writes the formatted value to the field and the raw value to the model. It needs
        /// _hOffsetControl to exist, meaning OnUpdateSecondTopControl has already run.
        /// </summary>
        protected void SetHorizontalOffset(double newValue)
        {
            _hOffsetControl.ValueText = Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Default).ToString(newValue);
            LineOffsetModel.HOffset = newValue;
        }

        /// <summary>
        /// The field is seeded once from the model's HOffset; later calls re-add the same instance.
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (_hOffsetControl == null)
            {
                _hOffsetControl = UIFactory.CreateEditableTextControl(true);
                _hOffsetControl.ValueWidthType = UIControlWidthType.Half;
                _hOffsetControl.LabelText = SCS900Strings.Lbl_HorizontalOffset;
                _hOffsetControl.ValueText = Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Default).ToString(LineOffsetModel.HOffset);
            }

            topControl.AddLeftControl(_hOffsetControl);
        }

        /// <summary>
        /// True only for an SCS900PolyAlignment that reports a 2D point; any other alignment type,
        /// or none, gives false.
        /// </summary>
        protected virtual bool HasTwoDPolyAlignment()
        {
            SCS900PolyAlignment polyAlignment = LineOffsetModel.AlignmentSelectionModel.Alignment as SCS900PolyAlignment;
            if (polyAlignment != null && polyAlignment.AlignmentHas2DPoint())
                return true;

            return false;
        }


        /// <summary>
        /// With a 2D poly alignment and the matching elevation option, a read-only label pair
        /// replaces the slope input, so _enterSlopeControl stays null in that case.
        /// </summary>
        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (HasTwoDPolyAlignment() && Define2DObjectElevationArgs.ElevationOption.IntValue == TwoDElevationOption)
            {
                if (_staticNameLeftControl == null)
                {
                    _staticNameLeftControl = UIFactory.CreateStaticTextControl(); 
                    _staticNameLeftControl.StaticText = SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_VerticalOffset);
                }

                topControl.AddLeftControl(_staticNameLeftControl);
                if (_staticNameRightControl == null)
                {
                    _staticNameRightControl = UIFactory.CreateStaticTextControl();
                    _staticNameRightControl.StaticText = SCS900Strings.Lbl_2D;
                }

                topControl.AddRightControl(_staticNameRightControl);
            }
            else
            {
                if (_enterSlopeControl == null)
                {
                    _enterSlopeControl = UIFactory.CreateEnterSlopeControl(
                        true,
                        true,
                        ShowSlopeValue,
                        ShowElevation,
                        ShowVerticalDistance,
                        ShowSurfaceElevation
                        );

                    // The same stored setting is cast to two enum types, and GetSlopeMethod
                    // combines them with the vertical distance setting to pick the starting
                    // method.
                    SlopeDisplayMethodType desiredRatioType        = (SlopeDisplayMethodType)DisplaySlopeValueSettingsArgs.DisplaySlopeFormatType.IntValue;
                    DisplayRatioType ratioType                     = (DisplayRatioType)      DisplaySlopeValueSettingsArgs.DisplaySlopeFormatType.IntValue;
                    VDistanceMethodType displayVDistanceType       = (VDistanceMethodType)   DisplaySlopeValueSettingsArgs.DisplayVDistanceMethodType.IntValue;    

                    _enterSlopeControl.SlopeMethodValue = DisplaySlopeValueSettingsArgs.GetSlopeMethod(desiredRatioType, ratioType, displayVDistanceType);

                    _enterSlopeControl.Slope = LineOffsetModel.Slope;

                    // Seeds only the fields the chosen method uses; any other method gets both the
                    // vertical distance and the elevation.
                    if (_enterSlopeControl.SlopeMethodValue == SlopeMethod.VerticalDistance)
                    {
                        _enterSlopeControl.VDist = LineOffsetModel.VOffset;
                    }
                    else if (_enterSlopeControl.SlopeMethodValue == SlopeMethod.Elevation)
                    {
                        _enterSlopeControl.Elevation = LineOffsetModel.Elevation; 
                    }
                    else
                    {
                        _enterSlopeControl.VDist = LineOffsetModel.VOffset;
                        _enterSlopeControl.Elevation = LineOffsetModel.Elevation;
                    }

                    // Subscribed once, since this sits inside the creation check; the matching
                    // removal is in OnDestroy.
                    _enterSlopeControl.OnSlopeMethodChanged += OnSlopeMethodChanged;
                }

                if (_vValueControl == null)
                {
                    _vValueControl = UIFactory.CreateLabeledValueControl(SCS900Strings.Lbl_VerticalOffset, _enterSlopeControl);
                    _vValueControl.ValueWidthType = UIControlWidthType.Half;
                    _vValueControl.DisplayCheckbox = false;
                }

                // Runs on every update so the label, and the surface elevation when that method is
                // chosen, match the current method.
                UpdateVerticalValueLabel(_enterSlopeControl.SlopeMethodValue);

                topControl.AddLeftControl(_vValueControl);
            }
        }

        /// <summary>
        /// Sets the vertical field's label from the slope method. For surface elevation it also
        /// loads the value from the design surface. Both _vValueControl and _enterSlopeControl must
        /// already exist.
        /// </summary>
        private void UpdateVerticalValueLabel(SlopeMethod slopeMethod)
        {
            switch (slopeMethod)
            {
                case SlopeMethod.Elevation:
                    {
                        _vValueControl.LabelText = SCS900Strings.Lbl_Elevation;
                        break;
                    }

                case SlopeMethod.SurfaceElevation:
                    {
                        _vValueControl.LabelText = SCS900Strings.Lbl_SurfaceElevation;
                        _enterSlopeControl.SurfaceElevation = GetSurfaceElevation();
                        break;
                    }

                default:
                    {
                        _vValueControl.LabelText = SCS900Strings.Lbl_VerticalOffset;
                        break;
                    }
            }
        }

        private void OnSlopeMethodChanged(SlopeMethod slopeMethod)
        {
            UpdateVerticalValueLabel(slopeMethod);
            RefreshTopControls(new TopControlType[] { TopControlType.Second });
        }

        /// <summary>
        /// Looks up the design surface grade at the model's current point. When the lookup fails it
        /// returns the missing-value sentinel, so callers compare with that value and do not get an
        /// exception.
        /// </summary>
        protected double GetSurfaceElevation()
        {
            var designSurface = SCS900ShapeObjectDB.Instance.GetDesignSurface();
            double retVal = InvalidValue;
            if (!designSurface.GetGradeFromSurface(LineOffsetModel.Point.Location, ref retVal))
                retVal = InvalidValue;

            return retVal;
        }

        /// <summary>
        /// Keeps the displayed surface elevation in step after the base class updates the point.
        /// </summary>
        protected override void OnUpdateData()
        {
            base.OnUpdateData();

            if (_enterSlopeControl != null)
            {
                if (_enterSlopeControl.SlopeMethodValue == SlopeMethod.SurfaceElevation)
                {
                    _enterSlopeControl.SurfaceElevation = GetSurfaceElevation();
                }
            }
        }

        /// <summary>
        /// The while loop runs only once and acts as a block that break can leave early. On an
        /// invalid slope entry it exits with an error before the model is touched. Otherwise it
        /// stores the horizontal offset and then the vertical value that the slope method selects.
        /// </summary>
        protected override bool OnValidateData(out Notelib.NLSmartString errorMsg)
        {
            Notelib.NLSmartString tmpErrorMsg = null;

            while (true)
            {
                IGCEnterSlopeControl enterSlopeControl = _enterSlopeControl;

                if (enterSlopeControl != null)
                {
                    // Validate the current slope input if data have been input from keypad (i.e, don't need to press Recalc).
                    if (!_enterSlopeControl.RecalculateSlope())
                    {
                        tmpErrorMsg = SCS900Strings.Err_NotAValidValue; //additional protection against invalid entry
                        break;
                    }
                }

                // The text is parsed without any error check here; what an unparsable entry gives
                // depends on the formatter.
                double distanceValue = Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Default).FromString(_hOffsetControl.ValueText.ToString());

                LineOffsetModel.HOffset = distanceValue;
               
                // Update the control - just to make sure that the displayed value is formatted correctly
                _hOffsetControl.ValueText = Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Default).ToString(LineOffsetModel.HOffset);

                // Only one model field is set per method, so values the other methods set stay as
                // they were.
                if (_enterSlopeControl != null)
                {
                    if (_enterSlopeControl.SlopeMethodValue == SlopeMethod.Elevation)
                    {
                        LineOffsetModel.Elevation = _enterSlopeControl.Elevation;
                    }
                    else if (_enterSlopeControl.SlopeMethodValue == SlopeMethod.NoElevation)
                    {
                        // NoElevation stores the missing-value sentinel as the elevation.
                        LineOffsetModel.Elevation = InvalidValue;
                    }
                    else if (_enterSlopeControl.SlopeMethodValue == SlopeMethod.SurfaceElevation)
                    {
                        LineOffsetModel.Elevation = _enterSlopeControl.SurfaceElevation;
                    }
                    else
                    {
                        double vOfset;
                        // With no vertical distance entered, it is derived from the slope.
                        // Example: HOffset -2.0 and slope 0.05 give 0.1, because Math.Abs keeps
                        // the offset's side from flipping the sign.
                        if (_enterSlopeControl.VDist == InvalidValue)
                        {
                            vOfset = Math.Abs(LineOffsetModel.HOffset) * _enterSlopeControl.Slope;
                        }
                        else
                        {
                            vOfset = _enterSlopeControl.VDist;
                        }

                        LineOffsetModel.VOffset = vOfset;

                        LineOffsetModel.Slope = _enterSlopeControl.Slope;
                    }
                }
                else
                {
                    // With no slope control, as in the 2D label case, the vertical offset is
                    // forced to zero.
                    LineOffsetModel.VOffset = 0.0;
                }

                break;
            }

            // A null message means success, and the return value follows from it.
            errorMsg = tmpErrorMsg;
            return errorMsg == null;
        }
    }
}
