/*
 * Builds a plane definition panel with three control groups, one per item of a plane type combo
 * box: level, sloping and three point. OnCreatePanel fills every control from
 * StakeoutPlaneSettingsArgs. OnValidateData reads the controls of the selected type back into
 * those settings and checks the design name. OnAction then works only from the stored settings: it
 * can save the plane as a new design surface and then writes a log section. Point picking goes
 * through selection workflows. Two flags lower the strictness of validation while a pick runs, and
 * _mapHorzOrgPoint carries the origin point between validation, picking and slope calculation.
 */
using System;
using System.Linq;
using System.IO;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.WorkflowArgs.Path;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Workflow.Operation;
using Brimeto.SCS900.Framework.Library;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.MenuHandler.UI;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.DataModel;

/// <summary>
/// Task panel to define a level, sloping or three point plane
/// </summary>
internal class DefinePlaneTask : WorkflowPanelTask
{
    /// <summary>
    /// Stored under the shape database name key in the args of each point picker workflow this task
    /// starts. The value is passed through unchanged.
    /// </summary>
    private const uint PointObjectIdFilter = 0xFFFFD7FF;
    /// <summary>
    /// Marks a slope that has no value. After RecalculateSlope, validation rejects any slope
    /// control whose Slope still equals this value.
    /// </summary>
    private const double HFlagDouble = NLConstants.MissingValue;

    #region Local/private UI variables
    /// <summary>
    /// Sloping plane controls. They are assigned inside CreateSlopingPlaneUI and its helper
    /// builders, which are handed to AttachControls for item 1.
    /// </summary>
    private IGCEditableTextControl     _ptOriginPoint;
    private IGCBitmapButtonControl     _hbnOriginPoint;
    private IGCEditableTextControl     _secondPoint;
    private IGCEditableTextControl     _thirdPoint;
    private IGCEditableTextControl     _txtSurfaceOffset;
    private IGCButtonGroupControl      _groupMeasure;
    private IGCStaticSpacerControl     _staticSpacer;
    private IGCComboBoxControl         _cboPlaneType;
    private IGCEditableTextControl     _txtElevation;
    private IGCBitmapButtonControl     _hnbElevation;
    private IGCStaticTextControl       _lblMainSlope;
    private IGCStaticTextControl       _lblCrossSlope;
    private IGCEnterBearingOrAzimuthControl     _enterDirection;
    private IGCEnterSlopeControl       _enterSlope;
    private IGCLabeledValueControl     _enterSlopeLable;
    private IGCEnterSlopeControl       _enterCrossSlopeLeft;
    private IGCLabeledValueControl     _enterCrossSlopeLeftLable;
    private IGCEnterSlopeControl       _enterCrossSlopeRight;
    private IGCLabeledValueControl     _enterCrossSlopeRightLable;
    private IGCEditableTextControl     _txtOffset;
    private IGCComboBoxControl         _cboOffsetDirection;
    /// <summary>
    /// Three point plane name field. Like _secondPoint and _thirdPoint, it is assigned in
    /// Create3PointPlaneUI, and OnValidateData reads it by name.
    /// </summary>
    private IGCEditableTextControl     _firstPoint;
    private IGCComboBoxControl         _cboSurfaceOffsetType;
    /// <summary>
    /// Sloping plane offset direction: index 0 is above and index 1 is below. Validation negates
    /// the offset when index 1 is selected.
    /// </summary>
    private IGCComboBoxControl         _cboSuraceOffsetDirection;
    private IGCEditableTextControl     _txtSurfaceOffsetFor3PointsPlane;
    /// <summary>
    /// Offset direction for the three point plane. It uses the same 0 above and 1 below convention
    /// as the other direction combos.
    /// </summary>
    private IGCComboBoxControl         _cboSuraceOffsetDirectionFor3PointsPlane;
    private IGCComboBoxControl         _cboSuraceOffsetType;
    /// <summary>
    /// Holds the save-as-design checkbox. Validation and OnAction read it as box 0.
    /// </summary>
    private IGCCheckBoxGroupControl    _grpCheckboxSave;
    private IGCEditableTextControl     _designName;

    /// <summary>
    /// Provide map manager access to query the plan map extents
    /// </summary>
    IGCMapManager                      _mapManager;


    #endregion

    /// <summary>
    /// Origin point object, found by name. It is the start point for the azimuth and slope computed
    /// in SetDirectionFromPoints and UpdateSlopeFromLocation, and the preselection in
    /// OnOriginPickClicked. It is refreshed when the sloping UI is built, on sloping validation and
    /// after an origin pick, and stays null when the name is not found.
    /// </summary>
    private IGCPoint _mapHorzOrgPoint;

    /// <summary>
    /// When false, sloping plane validation returns right after storing the origin point, so
    /// direction picking only needs a valid origin.
    /// </summary>
    private bool _validateSlopeWhenRecieveFromCoordindateCommand = true;
    /// <summary>
    /// When true, three point validation accepts empty point names and does not store the offset.
    /// ValidateTask sets it only for the duration of one PerformDataValidation call.
    /// </summary>
    private bool _skipPointValidation = false;
    /// <summary>
    /// Full path of the .tgc file that OnAction passes to the save command.
    /// </summary>
    private string _designFolderName;
    /// <summary>
    /// Trimmed design name. OnValidateData sets it only after the name passes the empty and
    /// duplicate checks, and OnAction later uses it to create the design folder and file.
    /// </summary>
    private string _newDesignName;


    /// <summary>
    /// Get task name
    /// </summary>
    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Menu_DefinePlane;
        }
    }

    /// <summary>
    /// Passes the workflow arguments on to the base task. All setup happens in OnCreatePanel.
    /// </summary>
    public DefinePlaneTask(IWorkflowArgs e)
        : base(e)
    {
    }

    #region Create panel

    /// <summary>
    /// Create the expandable panel to contain necessary control and set the default value for everything
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    /// <returns></returns>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // Index returned by AddCheckBox. It is used to clear the box and to attach the name field
        // to it.
        int checkboxIndex;

        // The order in which items are added fixes the plane type codes 0, 1 and 2. The stored
        // PlaneType setting, AttachControls, OnValidateData and OnAction all depend on these
        // codes.
        _cboPlaneType = UIFactory.CreateComboBoxControl();
        _cboPlaneType.LabelText = SCS900Strings.Lbl_PlaneType;
        _cboPlaneType.WidthType = UIControlWidthType.Expand;
        _cboPlaneType.AddItem(SCS900Strings.Txt_LevelPlane);  // index == 0 level
        _cboPlaneType.AddItem(SCS900Strings.Txt_SlopingPlane); // index == 1 sloping
        _cboPlaneType.AddItem(SCS900Strings.Txt_ThreePointPlane); //index == 2 3 point
        // OnPlaneTypeChanged reacts only when the three point item is selected. Other selections
        // change nothing here.
        _cboPlaneType.OnSelectedItemChanged += OnPlaneTypeChanged;
        panel.AddControl(_cboPlaneType);

        // Restores the plane type chosen the last time the task ran.
        _cboPlaneType.SelectedIndex = StakeoutPlaneSettingsArgs.PlaneType.IntValue;

        // Each builder delegate is tied to one item index and creates that group's controls. The
        // fields the builders assign are the ones validation reads later.
        _cboPlaneType.AttachControls(0, () => { return CreateLevelPlaneUI(panel, UIFactory); });
        _cboPlaneType.AttachControls(1, () => { return CreateSlopingPlaneUI(panel, UIFactory); });
        _cboPlaneType.AttachControls(2, () => { return Create3PointPlaneUI(panel, UIFactory); });


        // The automatic start applies only when the three point type is restored and all three
        // stored point names are empty. If any one name is stored, the user must press the pick
        // button instead.
        if (_cboPlaneType.SelectedIndex == 2 &&
            (StakeoutPlaneSettingsArgs.PlaneFirstPoint.Value).IsEmpty() &&
            (StakeoutPlaneSettingsArgs.PlaneSecondPoint.Value).IsEmpty() &&
            (StakeoutPlaneSettingsArgs.PlaneThirdPoint.Value).IsEmpty())
        {
            // Start the point selection once the panel has finished loading.
            SafeInvoker.BeginInvoke(OnPlaneTypeChanged);
        }
        

        // The save option starts unchecked every time the panel opens. The design name field is
        // attached to that box.
        _grpCheckboxSave = UIFactory.CreateCheckBoxGroupControl();
        checkboxIndex = _grpCheckboxSave.AddCheckBox(SCS900Strings.Lbl_SavePlaneAsDesign);
        _grpCheckboxSave.SetChecked(checkboxIndex, false);

        _designName = UIFactory.CreateEditableTextControl();
        _designName.LabelText = SCS900Strings.Lbl_NewDesignName1;
        _designName.ValueWidthType = UIControlWidthType.Expand;

        _grpCheckboxSave.AttachControls(checkboxIndex, _designName);
        panel.AddControl(_grpCheckboxSave);

        // Kept for OnAction, which takes the plan map's full extents as the bounds of a saved
        // surface.
        _mapManager = UIFactory.GetMapManager();
        return true;
    }

    /// <summary>
    /// UI controls for level plane
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    /// <returns></returns>
    private IGCUIControl[] CreateLevelPlaneUI(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // Three slots, in order: elevation, offset size and offset direction.
        IGCUIControl[] controlGroup = new IGCUIControl[3];

        _txtElevation = UIFactory.CreateEditableTextControl(true);
        _txtElevation.LabelText = SCS900Strings.Lbl_PlaneElevation;
        _txtElevation.ValueWidthType = UIControlWidthType.Expand;
        _txtElevation.ValueText = StakeoutPlaneSettingsArgs.PlaneElevation.Value;     
        // The button next to the elevation opens a point picker. OnElevationPickClicked copies the
        // picked point's z into this field.
        _hnbElevation = UIFactory.CreateBitmapButtonControl(UIBitmapButton.LinkedOperation, false);
        _txtElevation.AddBitmapButton(_hnbElevation);
        _hnbElevation.Click += OnElevationPickClicked;
        controlGroup[0] = _txtElevation;

        _txtOffset = UIFactory.CreateEditableTextControl(true);
        _txtOffset.LabelText = SCS900Strings.Lbl_SurfaceOffset;
        _txtOffset.ValueWidthType = UIControlWidthType.Expand;
        // Only the size of the offset is shown, and the sign moves to the direction combo. For
        // example, a stored -0.5 shows 0.5 with Below.
        _txtOffset.ValueText = StakeoutPlaneSettingsArgs.PlaneOffsetValue.AbsValue;
        controlGroup[1] = _txtOffset;

        _cboOffsetDirection = UIFactory.CreateComboBoxControl();
        _cboOffsetDirection.LabelText = SCS900Strings.Lbl_OffsetDirection;
        _cboOffsetDirection.AddItem(SCS900Strings.Value_Above);
        _cboOffsetDirection.AddItem(SCS900Strings.Value_Below);
        _cboOffsetDirection.WidthType = UIControlWidthType.Expand;
        // A negative stored offset selects Below, and zero or positive selects Above.
        // OnValidateData reverses this by negating the typed value when Below is chosen.
        if (StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue < 0)
        {
            _cboOffsetDirection.SelectedIndex = 1;
        }
        else
        {
            _cboOffsetDirection.SelectedIndex = 0;
        }
        controlGroup[2] = _cboOffsetDirection;
        return controlGroup;
    }

    /// <summary>
    /// UI controls  for sloping plane
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    /// <returns></returns>
    private IGCUIControl[] CreateSlopingPlaneUI(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // Ten slots: origin, main slope heading, direction, slope, cross slope heading, left,
        // right, offset, offset direction and offset type.
        IGCUIControl[] controlGroup = new IGCUIControl[10];

        _ptOriginPoint = UIFactory.CreateEditableTextControl();
        _ptOriginPoint.LabelText = SCS900Strings.Lbl_OriginPt;
        _ptOriginPoint.ValueWidthType = UIControlWidthType.Expand;
        _ptOriginPoint.ValueText = StakeoutPlaneSettingsArgs.OriginalPoint.Value;
        // Looks up the stored origin name so that the direction can be picked without picking the
        // origin again. The result is null if no point has that name.
        _mapHorzOrgPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.OriginalPoint.StringValue);
        _hbnOriginPoint = UIFactory.CreateBitmapButtonControl(UIBitmapButton.LinkedOperation, false);
        _ptOriginPoint.AddBitmapButton(_hbnOriginPoint);
        _hbnOriginPoint.Click += OnOriginPickClicked;
        controlGroup[0] = _ptOriginPoint;

        _lblMainSlope = UIFactory.CreateStaticTextControl();
        _lblMainSlope.StaticText = SCS900Strings.Txt_MainSlope;
        _lblMainSlope.TextFontType = UIFontType.Bold;
        controlGroup[1] = _lblMainSlope;
        // The helper builders also assign _enterDirection and _enterSlope, which validation reads.
        controlGroup[2] = CreateDirectionUI(panel, UIFactory);
        controlGroup[3] = CreateSlopeUI(panel, UIFactory);

        _lblCrossSlope = UIFactory.CreateStaticTextControl();
        _lblCrossSlope.StaticText = SCS900Strings.Txt_CrossSlope;
        _lblCrossSlope.TextFontType = UIFontType.Bold;
        controlGroup[4] = _lblCrossSlope;


        // link between cross slope left, main slope and cross slope right
        controlGroup[5] = CreateCrossSlopeLeftUI(panel, UIFactory);
        controlGroup[6] = CreateCrossSlopeRightUI(panel, UIFactory);

        // All three slope controls were just created by the helpers above. Each one is linked to
        // the other two in both directions.
        if (_enterSlope != null && _enterCrossSlopeLeft != null && _enterCrossSlopeRight != null)
        {
            _enterSlope.LinkSlopeMethod(_enterCrossSlopeLeft);
            _enterSlope.LinkSlopeMethod(_enterCrossSlopeRight);
            _enterCrossSlopeLeft.LinkSlopeMethod(_enterSlope);
            _enterCrossSlopeLeft.LinkSlopeMethod(_enterCrossSlopeRight);
            _enterCrossSlopeRight.LinkSlopeMethod(_enterCrossSlopeLeft);
            _enterCrossSlopeRight.LinkSlopeMethod(_enterSlope);
        }

        _txtSurfaceOffset = UIFactory.CreateEditableTextControl(true);
        _txtSurfaceOffset.LabelText = SCS900Strings.Lbl_SurfaceOffset;
        _txtSurfaceOffset.ValueWidthType = UIControlWidthType.Expand;
        // Same size and sign split as the level plane offset.
        _txtSurfaceOffset.ValueText = StakeoutPlaneSettingsArgs.PlaneOffsetValue.AbsValue;
        controlGroup[7] = _txtSurfaceOffset;

        _cboSuraceOffsetDirection = UIFactory.CreateComboBoxControl();
        _cboSuraceOffsetDirection.LabelText = SCS900Strings.Lbl_OffsetDirection;
        _cboSuraceOffsetDirection.AddItem(SCS900Strings.Value_Above);
        _cboSuraceOffsetDirection.AddItem(SCS900Strings.Value_Below);
        _cboSuraceOffsetDirection.WidthType = UIControlWidthType.Expand;

        if (StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue < 0)
        {
            _cboSuraceOffsetDirection.SelectedIndex = 1;
        }
        else
        {
            _cboSuraceOffsetDirection.SelectedIndex = 0;
        }
        controlGroup[8] = _cboSuraceOffsetDirection;

        _cboSurfaceOffsetType = UIFactory.CreateComboBoxControl();
        _cboSurfaceOffsetType.LabelText = SCS900Strings.Lbl_OffsetType;
        _cboSurfaceOffsetType.AddItem(SCS900Strings.Value_Vertical);
        _cboSurfaceOffsetType.AddItem(SCS900Strings.Value_Perpendicular);
        _cboSurfaceOffsetType.WidthType = UIControlWidthType.Expand;
        // Index 0 is vertical and 1 is perpendicular. The value is stored as PlaneOffsetType and
        // cast to SurfaceOffsetType in OnAction.
        _cboSurfaceOffsetType.SelectedIndex = StakeoutPlaneSettingsArgs.PlaneOffsetType.IntValue;
        controlGroup[9] = _cboSurfaceOffsetType;

        return controlGroup;
    }

    /// <summary>
    /// Create direction control
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    private IGCUIControl CreateDirectionUI(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        _enterDirection = UIFactory.CreateEnterBearingOrAzimuthControl();
        _enterDirection .LabelText = SCS900Strings.Lbl_Direction;
        _enterDirection .ValueWidthType = UIControlWidthType.Expand;
        // Loaded from the stored SlopeDirection. Validation writes it back after normalizing it
        // with NLMath.Mod2PI.
        _enterDirection.SetValue(StakeoutPlaneSettingsArgs.SlopeDirection.DoubleValue);

        // The control's pick or measure button calls SetDirectionFromPoints, which fills both this
        // direction and the main slope.
        _enterDirection.EnablePickOrMeasurePointButton(SetDirectionFromPoints);

        return _enterDirection;
    }

    /// <summary>
    /// Create main slope control
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    private IGCUIControl CreateSlopeUI(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        _enterSlope = UIFactory.CreateEnterSlopeControl(true);
        // Preloaded from settings. A direction pick replaces it with the rise over run computed in
        // UpdateSlopeFromLocation.
        _enterSlope.Slope = StakeoutPlaneSettingsArgs.SlopeGrade.DoubleValue;
        // The labeled wrapper is what goes into the panel. The inner slope control stays in a
        // field so that its Slope can be read and set.
        _enterSlopeLable = UIFactory.CreateLabeledValueControl(SCS900Strings.Slope_Prompt, _enterSlope);
        _enterSlopeLable.ValueWidthType = UIControlWidthType.Expand;
        _enterSlopeLable.DisplayCheckbox = false;
        return _enterSlopeLable;
    }

    /// <summary>
    /// Create left cross slope
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    private IGCUIControl CreateCrossSlopeLeftUI(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        _enterCrossSlopeLeft = UIFactory.CreateEnterSlopeControl(true);
        // Left cross slope, loaded from settings. Validation stores it only after the main slope
        // has passed.
        _enterCrossSlopeLeft.Slope = StakeoutPlaneSettingsArgs.CrossSlopeLeft.DoubleValue;
        _enterCrossSlopeLeftLable = UIFactory.CreateLabeledValueControl(SCS900Strings.Left, _enterCrossSlopeLeft);
        _enterCrossSlopeLeftLable.ValueWidthType = UIControlWidthType.Expand;
        _enterCrossSlopeLeftLable.DisplayCheckbox = false;
        return _enterCrossSlopeLeftLable;
    }

    /// <summary>
    /// Create right cross slope
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    private IGCUIControl CreateCrossSlopeRightUI(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        _enterCrossSlopeRight = UIFactory.CreateEnterSlopeControl(true);

        // Right cross slope, loaded from settings. It is checked last of the three slopes.
        _enterCrossSlopeRight.Slope = StakeoutPlaneSettingsArgs.CrossSlopeRight.DoubleValue;
        _enterCrossSlopeRightLable = UIFactory.CreateLabeledValueControl(SCS900Strings.Right, _enterCrossSlopeRight);
        _enterCrossSlopeRightLable.ValueWidthType = UIControlWidthType.Expand;
        _enterCrossSlopeRightLable.DisplayCheckbox = false;
        return _enterCrossSlopeRightLable;
    }

    /// <summary>
    /// UI controls  for sloping plane computed with 3-Poins
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="UIFactory"></param>
    /// <returns></returns>
    private IGCUIControl[] Create3PointPlaneUI(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // Eight slots: three point names, spacer, pick button, offset size, offset direction and
        // offset type.
        IGCUIControl[] controlGroup = new IGCUIControl[8];

        IGCEditableTextControl firstPoint = UIFactory.CreateEditableTextControl();
        firstPoint.LabelText = SCS900Strings.Lbl_FirstPoint;
        firstPoint.ValueWidthType = UIControlWidthType.Expand;
        firstPoint.ValueText = StakeoutPlaneSettingsArgs.PlaneFirstPoint.Value;
        // Assigns the field and the array slot in one statement. The same is done for the other
        // two names.
        controlGroup[0] = _firstPoint = firstPoint;


        IGCEditableTextControl secondPoint = UIFactory.CreateEditableTextControl();
        secondPoint.LabelText = SCS900Strings.Lbl_SecondPoint;
        secondPoint.ValueWidthType = UIControlWidthType.Expand;
        secondPoint.ValueText = StakeoutPlaneSettingsArgs.PlaneSecondPoint.Value;
        controlGroup[1] = _secondPoint = secondPoint;

        IGCEditableTextControl thirdPoint = UIFactory.CreateEditableTextControl();
        thirdPoint.LabelText = SCS900Strings.Lbl_ThirdPoint;
        thirdPoint.ValueWidthType = UIControlWidthType.Expand;
        thirdPoint.ValueText = StakeoutPlaneSettingsArgs.PlaneThirdPoint.Value;
        controlGroup[2] = _thirdPoint = thirdPoint;
        IGCStaticSpacerControl spacer;
        IGCButtonGroupControl measureControl;

        // On any platform other than the default desktop type, the spacer and button each get an
        // AutoWidth of 50. On the desktop, the spacer is 0 and the button gets a fixed Width of
        // 1000.
        if (string.Compare(UIFactory.Application.PlatformInternalName, SCSApp.DefaultDesktopPlatformType) != 0)
        {
            spacer = UIFactory.CreateStaticSpacerControl();
            spacer.AutoWidth = 50;

            measureControl = UIFactory.CreateButtonGroupControl();
            // The button does not pick directly. OnPickOrMeasureClicked queues ValidateTask, which
            // validates first and then starts the point workflow.
            measureControl.AddButton(SCS900Strings.Txt_PickOrMeasure, OnPickOrMeasureClicked);
            measureControl.AutoWidth = 50;
        }
        else
        {
            spacer = UIFactory.CreateStaticSpacerControl();
            spacer.AutoWidth = 0;
            measureControl =UIFactory.CreateButtonGroupControl();
            measureControl.AddButton(SCS900Strings.Txt_PickOrMeasure, OnPickOrMeasureClicked);
            measureControl.Width = 1000;
        }

        controlGroup[3] = _staticSpacer = spacer;
        controlGroup[4] = _groupMeasure = measureControl;


        IGCEditableTextControl surfaceOffset = UIFactory.CreateEditableTextControl(true);
        surfaceOffset.LabelText = SCS900Strings.Lbl_SurfaceOffset;
        surfaceOffset.ValueWidthType = UIControlWidthType.Expand;
        surfaceOffset.ValueText = StakeoutPlaneSettingsArgs.PlaneOffsetValue.AbsValue;
        controlGroup[5] = _txtSurfaceOffsetFor3PointsPlane = surfaceOffset;

        IGCComboBoxControl comOffsetDirection = UIFactory.CreateComboBoxControl();
        comOffsetDirection.LabelText = SCS900Strings.Lbl_OffsetDirection;
        comOffsetDirection.AddItem(SCS900Strings.Value_Above);
        comOffsetDirection.AddItem(SCS900Strings.Value_Below);
        comOffsetDirection.WidthType = UIControlWidthType.Expand;
        // Same sign-to-direction rule as the other two offset direction combos.
        if (StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue < 0)
        {
            comOffsetDirection.SelectedIndex = 1;
        }
        else
        {
            comOffsetDirection.SelectedIndex = 0;
        }
        controlGroup[6] = _cboSuraceOffsetDirectionFor3PointsPlane = comOffsetDirection;

        IGCComboBoxControl comOffsetType = UIFactory.CreateComboBoxControl();
        comOffsetType.LabelText = SCS900Strings.Lbl_OffsetType;
        comOffsetType.AddItem(SCS900Strings.Value_Vertical);
        comOffsetType.AddItem(SCS900Strings.Value_Perpendicular);
        comOffsetType.WidthType = UIControlWidthType.Expand;
        // Restores the offset type shared with the sloping plane. Both read and write the same
        // PlaneOffsetType setting.
        comOffsetType.SelectedIndex = StakeoutPlaneSettingsArgs.PlaneOffsetType.IntValue;
        controlGroup[7] = _cboSuraceOffsetType =comOffsetType;

        return controlGroup;
    }

    /// <summary>
    /// Check the point name is legal
    /// </summary>
    /// <param name="pointName"></param>
    /// <returns></returns>
    protected bool ValidateOriginPoint(string pointName)
    {
        // Checks, in order, that the name is not empty, that a point exists and that its location
        // is 3D. Each failure shows its own message right away and returns false, so the caller
        // does not set errorMsg.
        if (string.IsNullOrEmpty(pointName))
        {
            this.ShowErrorMessage(SCS900Strings.Err_InvalidOriginPoint);
            return false;
        }

        IGCPoint point = SCS900ShapeObjectDB.Instance.GetPointByName(pointName);
        if (point == null)
        {
            this.ShowErrorMessage(SCS900Strings.Err_PointNotExist);
            return false;
        }
        if (!point.Location.Is3d())
        {
            this.ShowErrorMessage(SCS900Strings.Err_InvalidPointType);
            return false;
        }
        return true;
    }

    #endregion 

    #region Validate data before execute the workflow
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        // Stores the plane type before the per-type checks. Values stored before a later check
        // fails stay in the settings.
        errorMsg = null;
        SetIntParamValue(StakeoutPlaneSettingsArgs.PlaneType, _cboPlaneType.SelectedIndex);

        if (_cboPlaneType.SelectedIndex == 0)  //Level plane
        {
            // Elevation text is parsed with the CoordinateAsBase formatter and stored directly,
            // with no range check.
            SetDoubleParamValue(StakeoutPlaneSettingsArgs.PlaneElevation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CoordinateAsBase).FromString(_txtElevation.ValueText.ToString()));
            double offset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CoordinateAsBase).FromString(_txtOffset.ValueText.ToString());
            // Below negates the typed size. For example, 0.25 with Below is stored as -0.25.
            if (_cboOffsetDirection.SelectedIndex == 1)
                offset *= -1;
            SetDoubleParamValue(StakeoutPlaneSettingsArgs.PlaneOffsetValue, offset);
        }
        else if (_cboPlaneType.SelectedIndex == 1)  //Sloping plane
        {
            // The origin is checked before anything sloping is stored. A bad name stops validation
            // with the message already shown.
            string pointName = _ptOriginPoint.ValueText.ToString();
            if(!ValidateOriginPoint(pointName))
                return false;

            // Keep this value status up-to-date when user changed the original point.
            SetParamValue(StakeoutPlaneSettingsArgs.OriginalPoint, _ptOriginPoint.ValueText);
            // Refreshes the cached point so that a direction pick started after typing a new
            // origin uses that new origin.
            _mapHorzOrgPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.OriginalPoint.StringValue);

            // Reached with the flag false only from SetDirectionFromPoints. It returns success
            // without reading the direction, slopes or offset.
            if (!this._validateSlopeWhenRecieveFromCoordindateCommand)
                return true;

            //Get and verify direction value
            double value;
            if (!_enterDirection.Parse(out value))
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }
            // The parsed direction is normalized with NLMath.Mod2PI before it is stored.
            SetDoubleParamValue(StakeoutPlaneSettingsArgs.SlopeDirection, NLMath.Mod2PI(value));


            //Get and verify slope grade values
            if (!_enterSlope.RecalculateSlope() || _enterSlope.Slope == HFlagDouble)
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }
            SetDoubleParamValue(StakeoutPlaneSettingsArgs.SlopeGrade, _enterSlope.Slope);

            if (!_enterCrossSlopeLeft.RecalculateSlope() || _enterCrossSlopeLeft.Slope == HFlagDouble)
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }
            SetDoubleParamValue(StakeoutPlaneSettingsArgs.CrossSlopeLeft, _enterCrossSlopeLeft.Slope);

            if (!_enterCrossSlopeRight.RecalculateSlope() || _enterCrossSlopeRight.Slope == HFlagDouble)
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }
            SetDoubleParamValue(StakeoutPlaneSettingsArgs.CrossSlopeRight, _enterCrossSlopeRight.Slope);

            // Same negation rule as the level plane, then the offset type index is stored.
            double offset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CoordinateAsBase).FromString(_txtSurfaceOffset.ValueText.ToString());
            if (_cboSuraceOffsetDirection.SelectedIndex == 1)
                offset *= -1;
            SetDoubleParamValue(StakeoutPlaneSettingsArgs.PlaneOffsetValue, offset);

            SetIntParamValue(StakeoutPlaneSettingsArgs.PlaneOffsetType, _cboSurfaceOffsetType.SelectedIndex);
        }
        else if (_cboPlaneType.SelectedIndex == 2)  //3 points plane
        {
            // All three lookups are kept so the point objects can be compared later. A point is
            // checked when its name is filled in or when the skip flag is false. So during
            // ValidateTask an empty name passes, but a typed unknown name still fails.
            IGCPoint firstPoint = SCS900ShapeObjectDB.Instance.GetPointByName(_firstPoint.ValueText.ToString());
            if (_firstPoint.ValueText.IsEmpty() == false || _skipPointValidation == false)
            {
                if (firstPoint == null)
                {
                    errorMsg = SCS900Strings.Msg_UnableFindPoint;
                    return false;
                }
                if (!firstPoint.Location.Is3d())
                {
                    errorMsg = SCS900Strings.Err_InvalidPointType;
                    return false;
                }
            }

            // Stored even when empty during a skipped check. The point workflow then sees the
            // current text.
            SetParamValue(StakeoutPlaneSettingsArgs.PlaneFirstPoint, _firstPoint.ValueText);

            IGCPoint secondPoint = SCS900ShapeObjectDB.Instance.GetPointByName(_secondPoint.ValueText.ToString());
            if (_secondPoint.ValueText.IsEmpty() == false || _skipPointValidation == false)
            {
                if (secondPoint == null)
                {
                    errorMsg = SCS900Strings.Msg_UnableFindPoint;
                    return false;
                }
                if (!secondPoint.Location.Is3d())
                {
                    errorMsg = SCS900Strings.Err_InvalidPointType;
                    return false;
                }
                // The == comparison on the interface compares references, so it catches the same
                // point looked up twice. This case shows its message directly instead of setting
                // errorMsg.
                if (firstPoint == secondPoint)
                {
                    this.ShowErrorMessage(SCS900Strings.Err_CantUseSamePoint);
                    return false;
                }
            }

            SetParamValue(StakeoutPlaneSettingsArgs.PlaneSecondPoint, _secondPoint.ValueText);

            IGCPoint thirdPoint = SCS900ShapeObjectDB.Instance.GetPointByName(_thirdPoint.ValueText.ToString());
            if (_thirdPoint.ValueText.IsEmpty() == false || _skipPointValidation == false)
            {
                if (thirdPoint == null)
                {
                    errorMsg = SCS900Strings.Msg_UnableFindPoint;
                    return false;
                }
                if (!thirdPoint.Location.Is3d())
                {
                    errorMsg = SCS900Strings.Err_InvalidPointType;
                    return false;
                }
                // The third point must differ from both the first and the second.
                if (firstPoint == thirdPoint || secondPoint == thirdPoint)
                {
                    errorMsg = SCS900Strings.Err_CantUseSamePoint;
                    return false;
                }
            }

            SetParamValue(StakeoutPlaneSettingsArgs.PlaneThirdPoint, _thirdPoint.ValueText);

            // The offset and offset type are stored only on a full validation, not during the
            // check run before point selection.
            if (this._skipPointValidation == false)
            {
                double offset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CoordinateAsBase).FromString(_txtSurfaceOffsetFor3PointsPlane.ValueText.ToString());
                if (_cboSuraceOffsetDirectionFor3PointsPlane.SelectedIndex == 1)
                    offset *= -1;
                SetDoubleParamValue(StakeoutPlaneSettingsArgs.PlaneOffsetValue, offset);
                SetIntParamValue(StakeoutPlaneSettingsArgs.PlaneOffsetType, _cboSuraceOffsetType.SelectedIndex);
            }
        }

        if (_grpCheckboxSave.IsChecked(0) == true)
        {
            // The name is trimmed first, so a name of only spaces is rejected as empty.
            string designNewDesignResult = _designName.ValueText.ToString().Trim();
            if (string.IsNullOrEmpty(designNewDesignResult))
            {
                errorMsg = SCS900Strings.Err_ValueCannotBeEmpty;
                return false;
            }

            // Looks at the designs of the currently selected site. Their folder names are compared
            // without regard to case, so "Plane1" is rejected if "plane1" exists.
            SCS900Project project = SCS900Project.GetProject(AllSiteSettings.ProjectPath);
            SCS900Design[] designs = project.GetDesigns(OpenWOWorkflowArgs.SelectedSite.StringValue);
            //Check duplicate design name
            for (int i = 0; i < designs.Length; i++)
            {
                if (designs[i].Folder.Equals(designNewDesignResult, StringComparison.OrdinalIgnoreCase))
                {
                    errorMsg = SCS900Strings.Err_DesignAlreadyExists;
                    return false;
                }
            }
            _newDesignName = designNewDesignResult;
        }

        return true;
    }
    #endregion

    #region COmmands

    /// <summary>
    /// Pick or measure a point and take its elevation for the level plane
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnElevationPickClicked(object sender, EventArgs e)
    {
        // Opens a shape picker that requires 3D points and allows measuring. On success, the
        // picked point's z is formatted with the Elevation formatter into the elevation field.
        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Select_Objects_Shape_Picker);
        workflow.Args.SetData(SCS900ShapeObjectDB.SCS900ShapeObjectDBName, PointObjectIdFilter);

        SelectObjectsWorkflowArgs paramsWorkflowArgs = (SelectObjectsWorkflowArgs)workflow.Args;
        paramsWorkflowArgs.NeedToCheckFor3DPoints = true;

        // Clearing the selected item means nothing is preselected, and the picked object is read
        // back from the same key.
        workflow.Args.SetData(SelectObjectsWorkflowArgs.ArgNameItemSelected, null);
        paramsWorkflowArgs.AllowPointMeasuring = true;

        if (ExecuteWorkflow(workflow))
        {
            IGCPoint point = (IGCPoint)workflow.Args.GetData(SelectObjectsWorkflowArgs.ArgNameItemSelected);
            IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation);
            _txtElevation.ValueText = formatter.ToString(point.Location.z);
        }
        // The 3D requirement is cleared whether the workflow succeeded or was cancelled.
        paramsWorkflowArgs.NeedToCheckFor3DPoints = false;
    }

    /// <summary>
    /// Pick or measure the direction point and compute the direction and slope from the origin point
    /// </summary>
    protected void SetDirectionFromPoints()
    {
        // Only the origin point is validated while the direction is picked
        this._validateSlopeWhenRecieveFromCoordindateCommand = false;
        // Runs validation with the slope checks disabled, so only the origin point must be valid.
        // The flag is restored on both paths, before returning or before picking.
        if (!this.PerformDataValidation())
        {
            this._validateSlopeWhenRecieveFromCoordindateCommand = true;
            return;
        }
        this._validateSlopeWhenRecieveFromCoordindateCommand = true;

        // Uses the measure variant of the picker, with measuring and the new point button enabled.
        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Select_Objects_Shape_Picker_Measure);
        workflow.Args.SetData(SCS900ShapeObjectDB.SCS900ShapeObjectDBName, PointObjectIdFilter);
        workflow.Args.SetData(SelectObjectsWorkflowArgs.ArgNameItemSelected, null);

        SelectObjectsWorkflowArgs paramsWorkflowArgs = (SelectObjectsWorkflowArgs)workflow.Args;
        paramsWorkflowArgs.AllowPointMeasuring = true;
        paramsWorkflowArgs.ShowNewButton = true;

        if (ExecuteWorkflow(workflow))
        {
            // This is the direction point, not a plane point. It is the end of the line from the
            // origin.
            IGCPoint firstPoint = (IGCPoint)workflow.Args.GetData(SelectObjectsWorkflowArgs.ArgNameItemSelected);

            if (this._mapHorzOrgPoint != null)
            {
                // The azimuth from the origin location to the picked location is normalized with
                // Mod2PI and shown as the direction. UpdateSlopeFromLocation then sets the main
                // slope along that same line.
                _enterDirection.SetValue(NLMath.Mod2PI(this._mapHorzOrgPoint.Location.Azimuth(firstPoint.Location)));

                UpdateSlopeFromLocation(firstPoint.Location);
            }
        }


    }

  

    /// <summary>
    /// Lauch point select logic
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnPickOrMeasureClicked(object sender, EventArgs e)
    {
        // Queues ValidateTask through SafeInvoker.BeginInvoke instead of running validation and
        // the point workflow inside the click handler.
        SafeInvoker.BeginInvoke(ValidateTask);
    }

    /// <summary>
    /// Pick or measure the origin point
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnOriginPickClicked(object sender, EventArgs e)
    {
        // The cached origin is passed as the selected item, so the picker can start from it.
        // Measuring, 3D checking and the new point button are enabled for this pick.
        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Select_Objects_Shape_Picker);
        workflow.Args.SetData(SCS900ShapeObjectDB.SCS900ShapeObjectDBName, PointObjectIdFilter);
        SelectObjectsWorkflowArgs paramsWorkflowArgs = (SelectObjectsWorkflowArgs)workflow.Args;

        workflow.Args.SetData(SelectObjectsWorkflowArgs.ArgNameItemSelected, this._mapHorzOrgPoint);
        paramsWorkflowArgs.AllowPointMeasuring = true;
        paramsWorkflowArgs.NeedToCheckFor3DPoints = true;
        bool showNewButton = true;
        paramsWorkflowArgs.ShowNewButton = showNewButton;
        if (ExecuteWorkflow(workflow))
        {
            // On success, the field shows the picked point's name and the cache holds the point.
            // Validation uses both when it looks the name up again.
            IGCPoint point = (IGCPoint)workflow.Args.GetData(SelectObjectsWorkflowArgs.ArgNameItemSelected);
            _ptOriginPoint.ValueText = NLSmartString.FromFixedText(point.Name);
            this._mapHorzOrgPoint = point;
        }
        // Both picker options are cleared after the workflow, whether it succeeded or not.
        paramsWorkflowArgs.NeedToCheckFor3DPoints = false;
        paramsWorkflowArgs.ShowNewButton = false;
    }

    /// <summary>
    /// Calculate slope
    /// </summary>
    protected void UpdateSlopeFromLocation(NLLocation pickLocation)
    {
        // Without an origin there is no start point, so the slope is left unchanged.
        IGCPoint pt = this._mapHorzOrgPoint;

        if (pt == null)
        {
            return;
        }

        NLLocation ptLoc = this._mapHorzOrgPoint.Location;

        double vertDist;
        // The vertical difference between the origin and the picked location comes from
        // VerticalDistance.
        ptLoc.VerticalDistance(pickLocation, out vertDist);

        // Horizontal distance from x and y only. For example, origin (100, 200) and pick (103,
        // 204) give 9 + 16 = 25, so hDist is 5. A vertical difference of 0.5 then gives a slope of
        // 0.1.
        double sqr = Math.Pow(pickLocation.x - ptLoc.x, 2) + Math.Pow(pickLocation.y - ptLoc.y, 2);

        double hDist = Math.Sqrt(sqr);
        double slope;

        // A pick directly above or below the origin has no horizontal run. The slope is set to 0
        // instead of dividing by zero.
        if (hDist == 0)
        {
            slope = 0;
        }
        else
        {
            slope = vertDist / hDist;
        }


        _enterSlope.Slope = slope;
        // Recalculates so that the linked cross slope controls see the new main slope.
        _enterSlope.RecalculateSlope();
    }

    /// <summary>
    /// Run the plane point selection and show the selected points
    /// </summary>
    protected void RestorePointFields()
    {
        // Runs the plane point workflow. On success, the three fields are refilled from the stored
        // point name settings. On cancel, they keep their text.
        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Define_Plane_Points);
        if (ExecuteWorkflow(workflow))
        {
            _firstPoint.ValueText = StakeoutPlaneSettingsArgs.PlaneFirstPoint.Value;
            _secondPoint.ValueText = StakeoutPlaneSettingsArgs.PlaneSecondPoint.Value;
            _thirdPoint.ValueText = StakeoutPlaneSettingsArgs.PlaneThirdPoint.Value;
        }
    }

    #endregion

    /// <summary>
    /// Handle combobox on item selected event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void OnPlaneTypeChanged(object sender,EventArgs e)
    {
        // Only the three point type triggers point selection. It is queued so the combo change
        // finishes first.
        if (_cboPlaneType.SelectedIndex == 2)
        {
            SafeInvoker.BeginInvoke(OnRestorePointFields);
        }
    }

    /// <summary>
    /// Validates with the skip flag set, so partly filled names are accepted and stored. Point
    /// selection runs only if that validation passes, and the flag is restored on both paths.
    /// </summary>
    private void ValidateTask(object sender, EventArgs e)
    {
        // Empty points are allowed while the points are being selected
        this._skipPointValidation = true;
        if (!this.PerformDataValidation())
        {
            this._skipPointValidation = false;
            return;
        }
        this._skipPointValidation = false;

        RestorePointFields();
    }

    /// <summary>
    /// Wraps RestorePointFields in an event handler signature so it can be queued through
    /// SafeInvoker.BeginInvoke.
    /// </summary>
    private void OnRestorePointFields(object sender, EventArgs e)
    {
        RestorePointFields();
    }

    protected override bool OnAction()
    {
        // Works from the stored settings that OnValidateData wrote, looking the three point names
        // up again.
        IGCPoint firstPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.PlaneFirstPoint.StringValue);
        IGCPoint secondPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.PlaneSecondPoint.StringValue);
        IGCPoint thirdPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.PlaneThirdPoint.StringValue);

        int planeType = StakeoutPlaneSettingsArgs.PlaneType.IntValue;

        // Missing points stop the action only for the three point type. Other types ignore these
        // lookups.
        if ((firstPoint == null || secondPoint == null || thirdPoint == null) && planeType == 2)
        {
            ShowErrorMessage(SCS900Strings.Msg_UnableFindPoint);
            return false;
        }


        bool saveSurface;
        if(_grpCheckboxSave.IsChecked(0) == true)
        {
            saveSurface = true;
        }
        else
        {
            saveSurface = false;
        }

        if(saveSurface == true)
        {
            IGCAlignmentBasedMap planMap = _mapManager.GetPlanMap();
            // The full extents of the plan map become the bounds passed to whichever generator is
            // built.
            NLExtents ext = planMap.GetFullExtents();
            IPlaneSurfaceGenerator surfaceGenerator=null;

            if (_cboPlaneType.SelectedIndex == 0)
            {
                LevelPlaneSurfaceGenerator generator = new LevelPlaneSurfaceGenerator(ext, StakeoutPlaneSettingsArgs.PlaneElevation.DoubleValue, (SurfaceOffsetType)StakeoutPlaneSettingsArgs.PlaneOffsetType.IntValue, StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue);
                surfaceGenerator = generator;
            }
            else if (_cboPlaneType.SelectedIndex == 1)
            {
                // The origin is looked up again by its stored name to get its location for the
                // sloping generator.
                IGCPoint originalPoint = SCS900ShapeObjectDB.Instance.GetPointByName(StakeoutPlaneSettingsArgs.OriginalPoint.StringValue);
                SlopingPlaneSurfaceGenerator generator = new SlopingPlaneSurfaceGenerator(ext, originalPoint.Location,
                    StakeoutPlaneSettingsArgs.SlopeDirection.DoubleValue,StakeoutPlaneSettingsArgs.SlopeGrade.DoubleValue,
                    StakeoutPlaneSettingsArgs.CrossSlopeLeft.DoubleValue,StakeoutPlaneSettingsArgs.CrossSlopeRight.DoubleValue,
                    (SurfaceOffsetType)StakeoutPlaneSettingsArgs.PlaneOffsetType.IntValue,StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue);
                surfaceGenerator = generator;
            }
            else if (_cboPlaneType.SelectedIndex == 2)
            {
                surfaceGenerator = new ThreePointPlaneSurfaceGenerator(ext, firstPoint.Location, secondPoint.Location, thirdPoint.Location,
                    (SurfaceOffsetType)StakeoutPlaneSettingsArgs.PlaneOffsetType.IntValue, StakeoutPlaneSettingsArgs.PlaneOffsetValue.DoubleValue);
            }

            // If the generator reports its center location is not valid, a workflow asks for one.
            // Cancelling ends the action before any design is created. Otherwise the stored
            // northing and easting are passed in.
            if (surfaceGenerator.IsCenterLocValid == false)
            {
                IWorkflow requestMapCenterPointWf = (IWorkflow)WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.RequestMapCenterLocation);
                bool ret = ExecuteWorkflow(requestMapCenterPointWf);
                if (ret == false)
                {
                    return false;
                }

                surfaceGenerator.SetCenterCoordinate(StakeoutPlaneCenterLocationArgs.PtNorthing.DoubleValue, StakeoutPlaneCenterLocationArgs.PtEasting.DoubleValue);
            }

            SCS900Project project = SCS900Project.GetProject(AllSiteSettings.ProjectPath);
            // Success is judged by whether the returned design directory exists. If it does not,
            // an error naming the design is shown and the action fails.
            string designPath = project.CreateDesign(OpenWOWorkflowArgs.SelectedSite.StringValue, _newDesignName);
            
            if (Directory.Exists(designPath) == false)
            {
                ShowErrorMessage(SCS900Strings.Err_FailCreateDesignFormat(NLSmartString.FromFixedText(_newDesignName)));
                return false;
            }

            // The surface file is the design name plus ".tgc" inside the new design folder, for
            // example Plane1.tgc.
            _designFolderName = Path.Combine(designPath, _newDesignName + ".tgc");

            SavePlaneSurfaceCommand cmd = new SavePlaneSurfaceCommand(this, surfaceGenerator, _designFolderName);
            // Waits for the save command to finish. A failed save returns false before any log
            // section is started.
            RunCommandUntilFinish(cmd);
            if (cmd.IsSuccess == false)
            {
                return false;
            }
            else
            {
                ShowMessageBox(SCS900Strings.Lbl_StakeoutPlaneSaved, MessageBoxType.Information);
            }
        }

        // The log section is written when no surface is saved, or after a save succeeds.
        IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_StakeoutPlaneDefinition, LoggerFlags.Normal);

        section.AddText(SCS900Strings.Lbl_PlaneType, _cboPlaneType.SelectedItem.ToSmartString());
        // Log content follows the stored plane type: elevation, origin and slope values, or the
        // three point names.
        if (StakeoutPlaneSettingsArgs.PlaneType.IntValue == 0)
        {
            section.AddText(SCS900Strings.Lbl_PlaneElevation, StakeoutPlaneSettingsArgs.PlaneElevation.Value);
        }
        else if (StakeoutPlaneSettingsArgs.PlaneType.IntValue == 1)
        {
            section.AddText(SCS900Strings.Lbl_OriginPt, StakeoutPlaneSettingsArgs.OriginalPoint.Value);
            section.AddText(SCS900Strings.Lbl_Direction, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Grade).ToString(StakeoutPlaneSettingsArgs.SlopeDirection.DoubleValue));
            section.AddText(SCS900Strings.Lbl_SlopePercentage, StakeoutPlaneSettingsArgs.SlopeGrade.Value);
            section.AddText(SCS900Strings.Lbl_LeftCrossSlope, StakeoutPlaneSettingsArgs.CrossSlopeLeft.Value);
            section.AddText(SCS900Strings.Lbl_RightCrossSlope, StakeoutPlaneSettingsArgs.CrossSlopeRight.Value);
        }
        else
        {
            section.AddText(SCS900Strings.Lbl_FirstPoint, StakeoutPlaneSettingsArgs.PlaneFirstPoint.Value);
            // Coordinates are logged only for points that were found. The names are logged either
            // way.
            if(firstPoint != null)
                section.AddNEZ(firstPoint.Location);
            section.AddText(SCS900Strings.Lbl_SecondPoint, StakeoutPlaneSettingsArgs.PlaneSecondPoint.Value);
            if(secondPoint != null)
                section.AddNEZ(secondPoint.Location);
            section.AddText(SCS900Strings.Lbl_ThirdPoint, StakeoutPlaneSettingsArgs.PlaneThirdPoint.Value);
            if(thirdPoint != null)
                section.AddNEZ(thirdPoint.Location);
        }

        // The offset is logged with its stored sign, and offset type 0 is logged as vertical, any
        // other as perpendicular.
        section.AddText(SCS900Strings.Lbl_SurfaceOffset, StakeoutPlaneSettingsArgs.PlaneOffsetValue.Value);
        section.AddText(SCS900Strings.Lbl_SurfaceOffsetType, StakeoutPlaneSettingsArgs.PlaneOffsetType.IntValue == 0 ? SCS900Strings.Value_Vertical : SCS900Strings.Value_Perpendicular);
        
        // Saves the section to the task log before the action reports success.
        section.Save();

        return true;
    }
			
}
