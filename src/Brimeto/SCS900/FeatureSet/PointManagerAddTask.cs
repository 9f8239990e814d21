/*
 * Collects a new point's type, name, code, coordinates and elevation source in a workflow panel,
 * checks them, and passes the finished point back through the workflow args. OnCreatePanel builds
 * the controls and wires their events. Changing the point type rebuilds the list of elevation
 * sources and shows or hides controls, and m_bSettingsLoaded stops that rebuild from re-entering
 * the elevation-source handler. Typing coordinates refreshes a surface-elevation preview.
 * OnValidateData does all parsing and checking, renames a duplicate name and fails once, then
 * builds a control or stakeout point, adds it to the ALL_POINTS list and sets SELECTED_POINT;
 * OnAction does nothing.
 */
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Configurations;
using Brimeto.SCS900.Framework.Configurations.DataMembers;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.IGCMessenger;
using Brimeto.SCS900.Framework.Utility;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using System.Collections.Generic;
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.FeatureSet.CommonControls;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Workflow panel task for adding a new point.
    /// </summary>
    public class PointManagerAddTask : WorkflowPanelTask
    {
        IGCComboBoxControl m_PointClassCombo;
        IGCEditableTextControl m_PointNameTextBox;
        IGCEditableTextControl m_PointDescriptionTextBox;
        IGCEditableTextControl m_NorthingTextBox;
        IGCEditableTextControl m_EastingTextBox;
        IGCComboBoxControl m_GetPointElevationCombo;
        SelectPointControl m_SelectPointControl;
        IGCEditableTextControl m_ElevationTextBox;
        /// <summary>
        /// Read-only display of an elevation taken from a selected point or from the design
        /// surface. It is kept separate from m_ElevationTextBox, which holds a keyed-in value.
        /// </summary>
        IGCEditableTextControl m_PointElevationTextBox;
        IGCStaticTextControl m_Label_Surface;
        IGCMainForm m_MainForm;
        IGCUIFactory m_UIFactory;
        IGCExpandablePanel m_Panel;
        /// <summary>
        /// True only while OnPointTypeChanged rebuilds the elevation-source combo, so that
        /// OnGetPointElevationTypeChanged ignores the selection changes the rebuild causes.
        /// </summary>
        bool m_bSettingsLoaded;
        /// <summary>
        /// List taken from ALL_POINTS. Duplicate-name checks read it, and each successful
        /// validation appends the new point to it.
        /// </summary>
        List<IGCPoint> m_AllPoints;

        /// <summary>
        /// Name of the current task.
        /// </summary>
        public override Notelib.NLSmartString TaskName => SCS900Strings.Workflow_AddNewPoint;

        /// <summary>
        /// Indexes of the items in the point type combobox.
        /// </summary>
        private int m_1DControlPointIndex => (bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D) ? 0 : -1;
        /// <summary>
        /// Each property reads ALLOW_1D again and unboxes it as bool, so that arg must hold a bool.
        /// Without 1D the 1D index is -1, which matches no item, so every 1D branch is skipped and
        /// the other indexes shift down by one: 3D control is 2 with ALLOW_1D and 1 without. The
        /// order must match the AddItem order in OnCreatePanel. When ControlPointsOnly leaves out
        /// the stakeout items, the stakeout indexes point past the last item and never match.
        /// </summary>
        private int m_2DControlPointIndex => (bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D) ? 1 : 0;
        private int m_3DControlPointIndex => (bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D) ? 2 : 1;
        private int m_2DStakeoutPointIndex => (bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D) ? 3 : 2;
        private int m_3DStakeoutPointIndex => (bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D) ? 4 : 3;

        /// Constructor.
        public PointManagerAddTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Runs on every northing or easting edit and when the elevation source changes. It returns
        /// early unless the elevation combo is shown and set to extract_from_surface.
        /// </summary>
        protected void UpdateSurfaceElevation()
        {
            if (!m_GetPointElevationCombo.VisibleInLayout)
                return;
            if (((GetPointElevationTypeFormatWrapper)m_GetPointElevationCombo.SelectedItem).Value != GetPointElevationType.extract_from_surface)
                return;

            double northing = 0;
            double easting = 0;
            // Starts as MissingValue, so when there is no surface or no grade, the preview shows
            // the formatter's text for a missing value.
            double elevation = NLConstants.MissingValue;
            try
            {
                // The empty catch swallows parse failures of half-typed text, so the TextChanged
                // handlers never throw.
                northing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing).FromString(m_NorthingTextBox.ValueText.ToString());
                easting = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting).FromString(m_EastingTextBox.ValueText.ToString());
            }
            catch { }
            // NLLocation takes easting first (x) and northing second (y). GetDesignSurface is
            // checked for null before its grade is read.
            if (!NLConstants.IsMissingValue(northing) && !NLConstants.IsMissingValue(easting) && SCS900ShapeObjectDB.Instance.GetDesignSurface() != null)
                SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(new NLLocation(easting, northing), ref elevation);

            m_PointElevationTextBox.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(elevation, false);

            // Road subgrade takes precedence over the check surface offset. When both are zero the
            // label is not touched and keeps its previous text.
            if (StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue != 0)
                m_Label_Surface.StaticText = SCS900Strings.Msg_SurfaceOffsetFormat(StakeoutRoadSettingWorkflowArgs.RoadSubgrade.ValueWithUnit);
            else if (CheckSettingArgs.SurfaceOffset.DoubleValue != 0)
                m_Label_Surface.StaticText = SCS900Strings.Msg_SurfaceOffsetFormat(CheckSettingArgs.SurfaceOffset.ValueWithUnit);
        }

        protected void OnGetPointElevationTypeChanged()
        {
            // Skips the work while the combo is being rebuilt; OnPointTypeChanged updates the
            // visibility itself afterwards.
            if (m_bSettingsLoaded)
                return;
            UpdateElevationType();
        }
        protected void UpdateElevationType()
        {
            GetPointElevationType getElevationType = ((GetPointElevationTypeFormatWrapper)m_GetPointElevationCombo.SelectedItem).Value;

            // Visibility is set first. Then only the two extract sources need a value computed;
            // key_in and ignore_elevation need none.
            UpdateElevationControlsVisibility(getElevationType);

            switch (getElevationType)
            {
                case GetPointElevationType.extract_from_surface:
                    UpdateSurfaceElevation();
                    break;
                case GetPointElevationType.extract_from_point:
                    UpdateElevationForPoint();
                    break;
            }
            m_Panel.RefreshDisplay();
        }

        /// <summary>
        /// Find a point name that is not identical to the existing point
        /// </summary>
        protected string GetNextAvailableName(string name, List<IGCPoint> points)
        {
            // An empty name counts as taken, so it is always incremented. A name is free only when
            // the shape database has no point with that name and the given list has no
            // case-insensitive match. The loop ends only once IncrementPointName yields such a
            // name.
            string incrementedName = name;
            //
            //The following searches the existing points.
            //If we find the name, we need to increment the name until
            //the name does not exist.

            bool bFoundPointByName = SCS900ShapeObjectDB.Instance.GetPointByName(incrementedName) != null;
            // points must not be null. Find returns null when no name matches.
            bool bFoundNameInViewStates = points.Find(point => string.Compare(point.Name, incrementedName, true) == 0) != null;

            while (string.IsNullOrEmpty(incrementedName) || bFoundNameInViewStates || bFoundPointByName)
            {
                incrementedName = SCS900ShapeObjectDB.Instance.IncrementPointName(incrementedName);
                bFoundPointByName = SCS900ShapeObjectDB.Instance.GetPointByName(incrementedName) != null;
                bFoundNameInViewStates = points.Find(point => string.Compare(point.Name, incrementedName, true) == 0) != null;
            }

            return incrementedName;
        }

        /// <summary>
        /// Create the UI cpmponent.
        /// </summary>
        /// <returns> true if the panel is able to create; otherwise false.</returns>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // The `as` cast gives null when ALL_POINTS is not a List<IGCPoint>, and later uses of
            // m_AllPoints would then throw.
            List<IGCPoint> points = GetData(AddEditPointsWorkflowArgs.ALL_POINTS) as List<IGCPoint>;
            m_AllPoints = points;
            // set the flag to use this task's name only, not the calling workflow's name
            this.UseTaskNameOnly(true);

            m_Panel = panel;
            m_UIFactory = UIFactory;
            m_MainForm = m_UIFactory.GetMainForm();
            m_PointClassCombo = UIFactory.CreateComboBoxControl();
            m_PointClassCombo.LabelText = SCS900Strings.Lbl_ControlPointType;
            // Items are added in the order the index properties assume. ControlPointsOnly leaves
            // out the two stakeout entries.
            if ((bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D))
            {
                if (PointManagerWorkflowArgs.ControlPointsOnly.BoolValue)
                {
                    m_PointClassCombo.AddItem(SCS900Strings.Item_1DControlPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_2DControlPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_3DControlPoint);
                }
                else
                {
                    m_PointClassCombo.AddItem(SCS900Strings.Item_1DControlPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_2DControlPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_3DControlPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_2DStakeoutPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_3DStakeoutPoint);
                }
            }
            else
            {
                if (PointManagerWorkflowArgs.ControlPointsOnly.BoolValue)
                {
                    m_PointClassCombo.AddItem(SCS900Strings.Item_2DControlPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_3DControlPoint);
                }
                else
                {
                    m_PointClassCombo.AddItem(SCS900Strings.Item_2DControlPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_3DControlPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_2DStakeoutPoint);
                    m_PointClassCombo.AddItem(SCS900Strings.Item_3DStakeoutPoint);
                }
            }
            // The default type is 3D control. The handler is attached only after this assignment,
            // so OnPointTypeChanged does not run here, before the elevation controls it uses
            // exist.
            m_PointClassCombo.SelectedIndex = m_3DControlPointIndex;
            m_PointClassCombo.OnSelectedItemChanged += PointClassCombo_OnSelectedItemChanged;

            panel.AddControl(m_PointClassCombo);

            m_PointNameTextBox = UIFactory.CreateEditableTextControl();
            m_PointNameTextBox.LabelText = SCS900Strings.Lbl_PointName;
            // Point names are limited to 15 characters.
            m_PointNameTextBox.MaxLength = 15;
            m_PointNameTextBox.ValueWidthType = UIControlWidthType.Medium;
            panel.AddControl(m_PointNameTextBox);
            m_PointDescriptionTextBox = UIFactory.CreateEditableTextControl();
            m_PointDescriptionTextBox.LabelText = SCS900Strings.Lbl_PointCode;
            m_PointDescriptionTextBox.ValueWidthType = UIControlWidthType.Medium;
            panel.AddControl(m_PointDescriptionTextBox);

            m_NorthingTextBox = UIFactory.CreateEditableTextControl(true);
            m_NorthingTextBox.LabelText = SCS900Strings.Lbl_Northing;
            m_NorthingTextBox.ValueWidthType = UIControlWidthType.Medium;
            m_NorthingTextBox.TextChanged += NorthingTextBox_TextChanged;
            m_EastingTextBox = UIFactory.CreateEditableTextControl(true);
            m_EastingTextBox.LabelText = SCS900Strings.Lbl_Easting;
            m_EastingTextBox.ValueWidthType = UIControlWidthType.Medium;
            m_EastingTextBox.TextChanged += EastingTextBox_TextChanged;
            // A CoordinateOrder of 1 puts northing above easting. Any other value puts easting
            // first.
            if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                panel.AddControl(m_NorthingTextBox);
                panel.AddControl(m_EastingTextBox);
            }
            else
            {
                panel.AddControl(m_EastingTextBox);
                panel.AddControl(m_NorthingTextBox);
            }

            m_GetPointElevationCombo = UIFactory.CreateComboBoxControl();
            m_GetPointElevationCombo.LabelText = SCS900Strings.Lbl_PointElevation;
            // Fills the sources from the point-class selection, so it must follow the
            // SelectedIndex assignment above. Index 0 then selects the first source, which is
            // key_in for the default 3D type.
            RefreshElevationTypeControl();
            m_GetPointElevationCombo.SelectedIndex = 0;
            m_GetPointElevationCombo.OnSelectedItemChanged += new EventHandler(m_GetPointElevationCombo_OnSelectedItemChanged);
            panel.AddControl(m_GetPointElevationCombo);

            m_ElevationTextBox = UIFactory.CreateEditableTextControl(true);
            m_ElevationTextBox.LabelText = SCS900Strings.Lbl_Elevation;
            m_ElevationTextBox.ValueWidthType = UIControlWidthType.Medium;
            panel.AddControl(m_ElevationTextBox);

            // ElevationFilter is passed as the filter, so a point passes only when it has an
            // elevation. Cancelling inside the selector cancels this whole task through
            // OnCancelSelectPoint.
            m_SelectPointControl = SelectPointControl.Create(UIFactory, this, ElevationFilter, OnCancelSelectPoint);
            m_SelectPointControl.NewSelectedPoint += OnSelectPointChanged;
            panel.AddControl(m_SelectPointControl.Control);

            m_PointElevationTextBox = UIFactory.CreateEditableTextControl();
            m_PointElevationTextBox.LabelText = SCS900Strings.Lbl_Elevation;
            m_PointElevationTextBox.ValueWidthType = UIControlWidthType.Medium;
            m_PointElevationTextBox.ValueTextColor = Color.DarkGray;
            m_PointElevationTextBox.ReadOnly = true;
            panel.AddControl(m_PointElevationTextBox);
            m_Label_Surface = UIFactory.CreateStaticTextControl();
            m_Label_Surface.IsMultiLine = true;
            panel.AddControl(m_Label_Surface);
            // UpdateVisibility must come first, because UpdateElevationControlsVisibility reads
            // the elevation combo's VisibleInLayout, which UpdateVisibility sets.
            UpdateVisibility(m_PointClassCombo.SelectedIndex);
            UpdateElevationControlsVisibility(((GetPointElevationTypeFormatWrapper)m_GetPointElevationCombo.SelectedItem).Value);

            return true;
        }

        private void OnSelectPointChanged(object sender, EventArgs e)
        {
            UpdateElevationForPoint();
        }

        private void UpdateElevationForPoint()
        {
            // Formats the selector's elevation into the read-only display. It runs when a point is
            // picked and when the source changes to extract_from_point.
            double selectedElevation = m_SelectPointControl.SelectedElevation;

            m_PointElevationTextBox.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(selectedElevation, false);
        }

        private bool ElevationFilter(IGCPoint pt)
        {
            // A point passes when it exists and its z is not the missing-value marker.
            return pt != null && !NLConstants.IsMissingValue(pt.Location.z);
        }

        /// <summary>
        /// Perform the scheemantics for updating and changing the UI
        /// when the user changes the point type.
        /// </summary>
        protected void OnPointTypeChanged()
        {
            // Raised before the rebuild so that the RemoveAll, AddItem and selection changes below
            // do not run UpdateElevationType.
            m_bSettingsLoaded = true;
            GetPointElevationTypeFormatWrapper currentSelectedElevationType = (GetPointElevationTypeFormatWrapper)m_GetPointElevationCombo.SelectedItem;
            RefreshElevationTypeControl();
            // Tries to keep the previous source. If it is not in the new list, for example after
            // switching to a 2D type whose only source is ignore_elevation, nothing stays selected
            // and the first entry is chosen.
            m_GetPointElevationCombo.SelectedItem = currentSelectedElevationType;
            if (m_GetPointElevationCombo.SelectedItem == null)
                m_GetPointElevationCombo.SelectedIndex = 0;
            m_bSettingsLoaded = false;
            // Visibility is updated after the flag is cleared. UpdateElevationType is not called
            // here, so the surface or point preview is not recomputed when the type changes.
            UpdateVisibility(m_PointClassCombo.SelectedIndex);
            UpdateElevationControlsVisibility(((GetPointElevationTypeFormatWrapper)m_GetPointElevationCombo.SelectedItem).Value);
            m_Panel.RefreshDisplay();
        }

        protected void RefreshElevationTypeControl()
        {
            // 1D gets key_in and extract_from_point. 2D control and 2D stakeout get only
            // ignore_elevation. 3D control and 3D stakeout get key_in and extract_from_point, plus
            // extract_from_surface only when a design surface exists and reports HasDesignSurface.
            m_GetPointElevationCombo.RemoveAll();

            if (m_PointClassCombo.SelectedIndex == m_1DControlPointIndex)
            {
                m_GetPointElevationCombo.AddItem(new GetPointElevationTypeFormatWrapper(GetPointElevationType.key_in));
                m_GetPointElevationCombo.AddItem(new GetPointElevationTypeFormatWrapper(GetPointElevationType.extract_from_point));
            }
            else if (m_PointClassCombo.SelectedIndex == m_2DControlPointIndex || m_PointClassCombo.SelectedIndex == m_2DStakeoutPointIndex)
                m_GetPointElevationCombo.AddItem(new GetPointElevationTypeFormatWrapper(GetPointElevationType.ignore_elevation));
            else
            {
                m_GetPointElevationCombo.AddItem(new GetPointElevationTypeFormatWrapper(GetPointElevationType.key_in));
                m_GetPointElevationCombo.AddItem(new GetPointElevationTypeFormatWrapper(GetPointElevationType.extract_from_point));
                if (SCS900ShapeObjectDB.Instance.GetDesignSurface() != null && SCS900ShapeObjectDB.Instance.GetDesignSurface().HasDesignSurface())
                    m_GetPointElevationCombo.AddItem(new GetPointElevationTypeFormatWrapper(GetPointElevationType.extract_from_surface));
            }
        }

        protected void UpdateElevationControlsVisibility(GetPointElevationType getElevType)
        {
            // When the combo is hidden, as for 2D types, every elevation input and display is
            // hidden, whatever source is passed.
            if (!m_GetPointElevationCombo.VisibleInLayout)
            {
                m_ElevationTextBox.VisibleInLayout = false;
                m_SelectPointControl.Control.VisibleInLayout = false;
                m_PointElevationTextBox.VisibleInLayout = false;
                m_Label_Surface.VisibleInLayout = false;
                return;
            }

            switch (getElevType)
            {
                case GetPointElevationType.key_in:
                    m_ElevationTextBox.VisibleInLayout = true;
                    m_SelectPointControl.Control.VisibleInLayout = false;
                    m_PointElevationTextBox.VisibleInLayout = false;
                    m_Label_Surface.VisibleInLayout = false;
                    break;
                case GetPointElevationType.ignore_elevation:
                    m_ElevationTextBox.VisibleInLayout = false;
                    m_SelectPointControl.Control.VisibleInLayout = false;
                    m_PointElevationTextBox.VisibleInLayout = false;
                    m_Label_Surface.VisibleInLayout = false;
                    break;
                case GetPointElevationType.extract_from_point:
                    m_ElevationTextBox.VisibleInLayout = false;
                    m_SelectPointControl.Control.VisibleInLayout = true;
                    m_PointElevationTextBox.VisibleInLayout = true;
                    m_Label_Surface.VisibleInLayout = false;
                    break;
                // Reached for extract_from_surface. It shows the read-only preview and the offset
                // label, and no input control.
                default:
                    m_ElevationTextBox.VisibleInLayout = false;
                    m_SelectPointControl.Control.VisibleInLayout = false;
                    m_PointElevationTextBox.VisibleInLayout = true;
                    m_Label_Surface.VisibleInLayout = true;
                    break;
            }
        }

        /// <summary>
        /// Updates the visibility of the coordinate controls for the given point type.
        /// </summary>
        /// <param name="iPointType"></param>
        protected void UpdateVisibility(int iPointType)
        {
            // A 1D point has no horizontal position, so northing and easting are hidden and only
            // the elevation controls stay.
            if (iPointType == m_1DControlPointIndex)
            {
                this.m_NorthingTextBox.VisibleInLayout = false;
                this.m_EastingTextBox.VisibleInLayout = false;
                this.m_GetPointElevationCombo.VisibleInLayout = true;
            }
            else if (iPointType == m_2DControlPointIndex || iPointType == m_2DStakeoutPointIndex)
            {
                this.m_NorthingTextBox.VisibleInLayout = true;
                this.m_EastingTextBox.VisibleInLayout = true;
                this.m_GetPointElevationCombo.VisibleInLayout = false;
            }
            else
            {
                this.m_NorthingTextBox.VisibleInLayout = true;
                this.m_EastingTextBox.VisibleInLayout = true;
                // This may show the key-in box for a source that doesn't use it. Each caller shown
                // follows with UpdateElevationControlsVisibility, which sets the final state.
                this.m_ElevationTextBox.VisibleInLayout = true;
                this.m_GetPointElevationCombo.VisibleInLayout = true;
            }
        }

        /// <summary>
        /// Ensures that the UI component meets the requirements
        /// for the application to continue to the next
        /// application step.
        /// </summary>
        /// <param name="errorMsg">Text message to alert the user of an
        /// any errors.</param>
        /// <returns>true if validation; false if not.</returns>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            string pad = m_PointNameTextBox.ValueText.ToString();
            string code = m_PointDescriptionTextBox.ValueText.ToString();

            // The trimmed name is both validated and stored on the new point.
            pad = pad.Trim();
            if (string.IsNullOrEmpty(pad))
            {
                errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point);
                return false;
            }
            else
            {
                if (!(SCS900ShapeObjectDB.Instance.IsValidPointName(pad, false)))
                {
                    errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point);
                    return false;
                }
            }

            double northing = NLConstants.MissingValue;
            try
            {
                // 1D points skip coordinate parsing. Northing and easting then stay MissingValue
                // and go into the point's x and y as missing.
                if (m_PointClassCombo.SelectedIndex != m_1DControlPointIndex)
                    northing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing).FromString(m_NorthingTextBox.ValueText.ToString());
            }
            catch
            {
                northing = NLConstants.MissingValue;
            }
            // A parse exception and a parse that yields the missing-value marker both end in
            // Err_InvalidNumber.
            if (m_PointClassCombo.SelectedIndex != m_1DControlPointIndex && NLConstants.IsMissingValue(northing))
            {
                errorMsg = SCS900Strings.Err_InvalidNumber;
                return false;
            }

            double easting = NLConstants.MissingValue;
            try
            {
                if (m_PointClassCombo.SelectedIndex != m_1DControlPointIndex)
                    easting = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting).FromString(m_EastingTextBox.ValueText.ToString());
            }
            catch
            {
                easting = NLConstants.MissingValue;
            }
            if (m_PointClassCombo.SelectedIndex != m_1DControlPointIndex && NLConstants.IsMissingValue(easting))
            {
                errorMsg = SCS900Strings.Err_InvalidNumber;
                return false;
            }
            double elevation = NLConstants.MissingValue;
            try
            {
                // The three control types and 3D stakeout share the same source handling. 2D
                // stakeout falls to the final else and gets no elevation. For 2D control the combo
                // holds only ignore_elevation, so its elevation is missing too.
                if (m_PointClassCombo.SelectedIndex == m_1DControlPointIndex || m_PointClassCombo.SelectedIndex == m_2DControlPointIndex || m_PointClassCombo.SelectedIndex == m_3DControlPointIndex)
                {
                    switch (((GetPointElevationTypeFormatWrapper)m_GetPointElevationCombo.SelectedItem).Value)
                    {
                        case GetPointElevationType.key_in:
                            // A key-in parse that throws is caught by the outer catch and reported
                            // as Err_InvalidNumber.
                            elevation = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).FromString(m_ElevationTextBox.ValueText.ToString());
                            break;
                        case GetPointElevationType.ignore_elevation:
                            elevation = NLConstants.MissingValue;
                            break;
                        case GetPointElevationType.extract_from_point:
                            {
                                IGCPoint point = m_SelectPointControl.SelectedPoint;
                                if (point == null)
                                {
                                    errorMsg = SCS900Strings.Err_PointForElevationNotExist;
                                    return false;
                                }
                                else
                                {
                                    // A selected point without an elevation is rejected rather
                                    // than stored with a missing z.
                                    elevation = point.Location.z;
                                    if (!NLConstants.IsMissingValue(elevation))
                                        break;
                                    errorMsg = SCS900Strings.Err_PointForElevationNoElevation;
                                    return false;
                                }
                            }
                        // Reached for extract_from_surface. A null surface makes the call throw,
                        // the inner catch absorbs it, and elevation stays missing, which gives
                        // Err_FailExtractElevationFromSurface instead of Err_InvalidNumber.
                        default:
                            elevation = NLConstants.MissingValue;

                            try
                            {
                                SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(new NLLocation(easting, northing), ref elevation);
                            }
                            catch { }

                            if (!NLConstants.IsMissingValue(elevation))
                                break;
                            errorMsg = SCS900Strings.Err_FailExtractElevationFromSurface;
                            return false;
                    }
                }
                else if (m_PointClassCombo.SelectedIndex == m_3DStakeoutPointIndex)
                {
                    switch (((GetPointElevationTypeFormatWrapper)m_GetPointElevationCombo.SelectedItem).Value)
                    {
                        case GetPointElevationType.key_in:
                            elevation = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).FromString(m_ElevationTextBox.ValueText.ToString());
                            break;
                        case GetPointElevationType.ignore_elevation:
                            elevation = NLConstants.MissingValue;
                            break;
                        case GetPointElevationType.extract_from_point:
                            {
                                IGCPoint point = m_SelectPointControl.SelectedPoint;
                                if (point == null)
                                {
                                    errorMsg = SCS900Strings.Err_PointForElevationNotExist;
                                    return false;
                                }
                                else
                                {
                                    elevation = point.Location.z;
                                    if (!NLConstants.IsMissingValue(elevation))
                                        break;
                                    errorMsg = SCS900Strings.Err_PointForElevationNoElevation;
                                    return false;
                                }
                            }
                        default:
                            elevation = NLConstants.MissingValue;

                            try
                            {
                                SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(new NLLocation(easting, northing), ref elevation);
                            }
                            catch { }

                            if (!NLConstants.IsMissingValue(elevation))
                                break;
                            errorMsg = SCS900Strings.Err_FailExtractElevationFromSurface;
                            return false;
                    }
                }
                else
                    elevation = NLConstants.MissingValue;
            }
            catch
            {
                errorMsg = SCS900Strings.Err_InvalidNumber;
                return false;
            }

            // The name is checked last, so the field is changed only when everything else is
            // valid. If the typed name is taken, the next free name is written into the box and
            // validation fails with a message naming both. Confirming again passes if that name is
            // still free.
            string alter_pad = GetNextAvailableName(pad, m_AllPoints);
            if (alter_pad != pad)
            {
                m_PointNameTextBox.ValueText = NLSmartString.FromFixedText(alter_pad);
                errorMsg = SCS900Strings.Err_Next_PointFormat(NLSmartString.FromFixedText(pad), NLSmartString.FromFixedText(alter_pad));
                return false;
            }
            IGCPoint newPoint = null;
            if (m_PointClassCombo.SelectedIndex == m_1DControlPointIndex || m_PointClassCombo.SelectedIndex == m_2DControlPointIndex || m_PointClassCombo.SelectedIndex == m_3DControlPointIndex)
            {
                // The document argument is null and the location order is easting, northing,
                // elevation. The two flags tell later steps that a control point is being added.
                newPoint = new ControlShapePoint((IGCShapeObjectDocument)null, new NLLocation(easting, northing, elevation), pad, code);
                SetBoolParamValue(AddEditPointsWorkflowArgs.IsAddingOrEditingPoint, true);
                SetBoolParamValue(AddEditPointsWorkflowArgs.IsControlPoint, true);
            }
            else
            {
                // A stakeout point needs a selected design. When none is selected, a new-design
                // workflow runs first, and if it does not succeed, validation fails without
                // creating a point.
                if (string.IsNullOrEmpty(OpenWOWorkflowArgs.SelectedDesign.StringValue))
                {
                    IWorkflow newDesignWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.NEW_DESIGN);
                    newDesignWorkflow.Args.SetData("DESIGNTYPE", SCS900Strings.Lbl_CreateNewDesignForStakeoutPoint);

                    if (!ExecuteWorkflow(newDesignWorkflow))
                        return false;
                }
                newPoint = new StakeoutShapePoint((IGCShapeObjectDocument)null, new NLLocation(easting, northing, elevation), pad, code);
                SetBoolParamValue(AddEditPointsWorkflowArgs.IsAddingOrEditingPoint, true);
                SetBoolParamValue(AddEditPointsWorkflowArgs.IsControlPoint, false);
            }
            // Appending here lets later name checks in this session see the new point.
            m_AllPoints.Add(newPoint);
            SetData(AddEditPointsWorkflowArgs.SELECTED_POINT, newPoint);

            return true;
        }

        /// <summary>
        /// When the OK button is clicked.  In this implementation,
        /// there is no activity.
        /// </summary>
        /// <returns> true if the functionality succeded; any errors will be reported
        /// using IGCMessenger.</returns>
        protected override bool OnAction()
        {
            // All work happens in OnValidateData, so confirming only succeeds.
            return true;
        }

        private void PointClassCombo_OnSelectedItemChanged(object sender, EventArgs e)
        {
            OnPointTypeChanged();
        }

        private void NorthingTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateSurfaceElevation();
        }

        private void EastingTextBox_TextChanged(object sender, EventArgs e)
        {
            UpdateSurfaceElevation();
        }

        private void m_GetPointElevationCombo_OnSelectedItemChanged(object sender, EventArgs e)
        {
            OnGetPointElevationTypeChanged();
        }

        void OnCancelSelectPoint()
        {
            // Cancelling in the point selector cancels this task.
            SendCancelEvent();
        }
    }
}
