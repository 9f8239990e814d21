/*
 * Collects control points one at a time from a form panel and appends each valid one to the shape
 * object database. The point type combo (1D, 2D or 3D) decides which coordinate fields show and
 * which elevation sources the elevation type combo offers. Elevation comes from a keyed-in value,
 * a selected existing point, or the design surface at the entered easting and northing.
 * OnValidateData parses and checks every field and rejects names already used in the database or
 * in the shared m_ExistingPoints list, to which each saved point is added. OnAction then clears
 * the form for the next entry, and m_UpdatingPointType silences elevation-type events while the
 * elevation combo is being rebuilt.
 */
namespace Brimeto.SCS900.FeatureSet {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework;
    using Brimeto.SCS900.Framework.Converter;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.FeatureSet.CommonControls;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.UI;

    public class AddControlPointsTask : WorkflowPanelTask {

        /// <summary>
        /// Sentinel for an absent coordinate; values start as this and NLConstants.IsMissingValue
        /// is how every parse or lookup failure is detected.
        /// </summary>
        private const double MissingValue = NLConstants.MissingValue;

        #region UI Controls
        private IGCComboBoxControl m_PointTypeCombo;
        private IGCEditableTextControl m_NameEdit;
        private IGCEditableTextControl m_CodeEdit;
        private IGCEditableTextControl m_YEdit;
        private IGCEditableTextControl m_XEdit;
        private IGCComboBoxControl m_ElevTypeCombo;
        private SelectPointControl m_SelPtCtrl;
        private IGCEditableTextControl m_ElevEdit;
        private IGCEditableTextControl m_ElevValue;
        private IGCStaticTextControl m_Msg;

        private IGCMainForm m_MainForm;
        private IGCUIFactory m_UIFactory;

        /// <summary>
        /// Kept so event handlers can call RefreshDisplay after changing control visibility.
        /// </summary>
        private IGCExpandablePanel m_panel;
        #endregion

        #region Variable::m_UpdatingPointType
        // variable for storing information of if we're updating the PointType controls
        // if it's true, we should avoid handling the OnSelectedItemChanged message
        private bool m_UpdatingPointType;
        #endregion

        #region Variable::m_ExistingPoints
        // variable for storing point list, which is used to check name conflict
        private List<IGCPoint> m_ExistingPoints;
        #endregion

        public override NLSmartString TaskName {
            get { return SCS900Strings.Workflow_AddControlPoint; }
        }

        // index of the 1D item in the point type combo, -1 if 1D points are not allowed
        private int OneDimensionIndex {
            get { return (bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D) ? 0 : -1; }
        }

        /// <summary>
        /// The combo holds [1D, 2D, 3D] when ALLOW_1D is true and [2D, 3D] otherwise, so 2D is
        /// index 1 or 0 and 3D is index 2 or 1; ALLOW_1D must be stored as a bool for the cast to
        /// succeed.
        /// </summary>
        private int TwoDimensionIndex {
            get { return (bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D) ? 1 : 0; }
        }

        private int ThreeDimensionIndex {
            get { return (bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D) ? 2 : 1; }
        }

        /// <summary>
        /// The action button saves the current point and the cancel button closes the task.
        /// </summary>
        public AddControlPointsTask(IWorkflowArgs args)
            : base(args) {
            SetActionButtonText(SCS900Strings.Btn_Save);
            SetCancelButtonText(SCS900Strings.Btn_Close);
        }

        #region Interface::WorkflowPanelTask
        /// <summary>
        /// Builds every control in display order and wires the handlers. ALL_POINTS must hold a
        /// List&lt;IGCPoint&gt;; with the `as` cast anything else leaves m_ExistingPoints null, and
        /// the later name checks call Find and Add on it.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory) {
            m_ExistingPoints = GetData(AddEditPointsWorkflowArgs.ALL_POINTS) as List<IGCPoint>;
            UseTaskNameOnly(true);

            m_panel = panel;
            m_UIFactory = UIFactory;
            m_MainForm = m_UIFactory.GetMainForm();

            m_PointTypeCombo = UIFactory.CreateComboBoxControl();
            m_PointTypeCombo.LabelText = SCS900Strings.Lbl_ControlPointType;
            if (((bool)GetData(AddEditPointsWorkflowArgs.ALLOW_1D))) {
                m_PointTypeCombo.AddItem((INLFormattableSmartString)SCS900Strings.Item_1DControlPoint);
                m_PointTypeCombo.AddItem((INLFormattableSmartString)SCS900Strings.Item_2DControlPoint);
            }
            else
                m_PointTypeCombo.AddItem((INLFormattableSmartString)SCS900Strings.Item_2DControlPoint);
            m_PointTypeCombo.AddItem((INLFormattableSmartString)SCS900Strings.Item_3DControlPoint);
            // 3D is the default; it is selected before the change handler is attached, so
            // OnPointTypeChanged does not run while m_ElevTypeCombo is still null.
            m_PointTypeCombo.SelectedIndex = ThreeDimensionIndex;
            m_PointTypeCombo.OnSelectedItemChanged += new EventHandler(Onm_PointTypeCombo_OnSelectedItemChanged);
            panel.AddControl(m_PointTypeCombo);

            m_NameEdit = UIFactory.CreateEditableTextControl();
            m_NameEdit.LabelText = SCS900Strings.Lbl_PointName;
            m_NameEdit.ValueWidthType = UIControlWidthType.TwoColumn;//to make edit box bigger
            // Point names are capped at 15 characters in the edit box.
            m_NameEdit.MaxLength = 15;
            panel.AddControl(m_NameEdit);

            m_CodeEdit = UIFactory.CreateEditableTextControl();
            m_CodeEdit.LabelText = SCS900Strings.Lbl_PointCode;
            m_CodeEdit.ValueWidthType = UIControlWidthType.TwoColumn;
            panel.AddControl(m_CodeEdit);

            m_YEdit = UIFactory.CreateEditableTextControl(true);
            m_YEdit.LabelText = SCS900Strings.Lbl_Northing;
            m_YEdit.ValueWidthType = UIControlWidthType.TwoColumn;
            // Every keystroke in either coordinate box recomputes the surface elevation preview.
            m_YEdit.TextChanged += new EventHandler(Onm_YEdit_OnValueTextChanged);

            m_XEdit = UIFactory.CreateEditableTextControl(true);
            m_XEdit.LabelText = SCS900Strings.Lbl_Easting;
            m_XEdit.ValueWidthType = UIControlWidthType.TwoColumn;
            m_XEdit.TextChanged += new EventHandler(Onm_XEdit_OnValueTextChanged);

            // Only the order in which the two boxes are added changes; both keep their own labels
            // and handlers.
            if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1) { // northing first
                panel.AddControl(m_YEdit);
                panel.AddControl(m_XEdit);
            }
            else { // default is easting first
                panel.AddControl(m_XEdit);
                panel.AddControl(m_YEdit);
            }


            m_ElevTypeCombo = UIFactory.CreateComboBoxControl();
            m_ElevTypeCombo.LabelText = SCS900Strings.Lbl_PointElevation;
            // The items depend on the point type already selected, so the point type combo must be
            // created and set first; index 0 is chosen before the handler is attached for the same
            // reason as above.
            RefreshElevationTypeControl();
            m_ElevTypeCombo.SelectedIndex = 0;
            m_ElevTypeCombo.OnSelectedItemChanged += new EventHandler(Onm_ElevTypeCombo_OnSelectedItemChanged);
            panel.AddControl(m_ElevTypeCombo);

            m_ElevEdit = UIFactory.CreateEditableTextControl(true);
            m_ElevEdit.LabelText = SCS900Strings.Lbl_Elevation;
            m_ElevEdit.ValueWidthType = UIControlWidthType.TwoColumn;
            panel.AddControl(m_ElevEdit);

            // The selector only lists points that pass ShowPointCriteria, and its cancel path
            // closes the whole task through OnCancel.
            m_SelPtCtrl = SelectPointControl.Create(UIFactory, this, ShowPointCriteria, new Action(OnCancel));
            m_SelPtCtrl.NewSelectedPoint += new EventHandler(Onm_SelPtCtrl_NewSelectedPoint);
            panel.AddControl(m_SelPtCtrl.Control);

            m_ElevValue = UIFactory.CreateEditableTextControl();
            m_ElevValue.LabelText = SCS900Strings.Lbl_Elevation;
            m_ElevValue.ValueWidthType = UIControlWidthType.TwoColumn;
            // Read-only display of a derived elevation, filled either from the selected point or
            // from the design surface.
            m_ElevValue.ReadOnly = true;
            m_ElevValue.ValueTextColor = Color.DarkGray;
            panel.AddControl(m_ElevValue);

            m_Msg = UIFactory.CreateStaticTextControl();
            m_Msg.IsMultiLine = true;
            panel.AddControl(m_Msg);

            // No change events fired for the default selections, so visibility is synced
            // explicitly once; the point-type pass must run first because the elevation pass reads
            // m_ElevTypeCombo.VisibleInLayout.
            UpdateVisibility(m_PointTypeCombo.SelectedIndex);
            UpdateElevationControlsVisibility(((GetPointElevationTypeFormatWrapper)m_ElevTypeCombo.SelectedItem).Value);
            return true;
        }

        /// <summary>
        /// Formats the selector's elevation with the Elevation formatter into the read-only value
        /// box.
        /// </summary>
        private void UpdateElevationForSelectedPoint() {
            // update elevation
            double elev = m_SelPtCtrl.SelectedElevation;
            m_ElevValue.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(elev, false);
        }

        /// <summary>
        /// Offers only non-null points that carry a z value, since a point without one cannot
        /// supply an elevation.
        /// </summary>
        bool ShowPointCriteria(IGCPoint point) {
            return point != null && !NLConstants.IsMissingValue(((INLPointLocation)point).Location.z);
        }


        /// <summary>
        /// Rebuilds the elevation type list for the new point type while m_UpdatingPointType
        /// suppresses the handler that RemoveAll, AddItem and SelectedItem would otherwise trigger.
        /// It then tries to keep the previous elevation type. If that type is absent, for example
        /// extract_from_surface when switching from 3D to 1D, whose list is only key_in and
        /// extract_from_point, the combo falls back to index 0.
        /// </summary>
        protected void OnPointTypeChanged() {
            m_UpdatingPointType = true;
            GetPointElevationTypeFormatWrapper currentItem = (GetPointElevationTypeFormatWrapper)m_ElevTypeCombo.SelectedItem;
            RefreshElevationTypeControl();
            m_ElevTypeCombo.SelectedItem = (INLFormattableSmartString)currentItem;
            if (m_ElevTypeCombo.SelectedItem == null) {
                m_ElevTypeCombo.SelectedIndex = 0;
            }
            m_UpdatingPointType = false;

            // Visibility is applied once here, after the flag is cleared, instead of through the
            // suppressed events.
            UpdateVisibility(m_PointTypeCombo.SelectedIndex);
            UpdateElevationControlsVisibility(((GetPointElevationTypeFormatWrapper)m_ElevTypeCombo.SelectedItem).Value);
            m_panel.RefreshDisplay();
        }

        /// <summary>
        /// Refills the elevation source list for the current point type; an index matching none of
        /// the three leaves the combo empty.
        /// </summary>
        protected void RefreshElevationTypeControl() {
            m_ElevTypeCombo.RemoveAll();
            if (m_PointTypeCombo.SelectedIndex == OneDimensionIndex) {
                // 1D points take their elevation from a key in or an existing point
                m_ElevTypeCombo.AddItem((INLFormattableSmartString)new GetPointElevationTypeFormatWrapper(GetPointElevationType.key_in));
                m_ElevTypeCombo.AddItem((INLFormattableSmartString)new GetPointElevationTypeFormatWrapper(GetPointElevationType.extract_from_point));
                return;
            }
            if (m_PointTypeCombo.SelectedIndex == TwoDimensionIndex) {
                // 2D points have no elevation
                m_ElevTypeCombo.AddItem((INLFormattableSmartString)new GetPointElevationTypeFormatWrapper(GetPointElevationType.ignore_elevation));
                return;
            }
            if (m_PointTypeCombo.SelectedIndex != ThreeDimensionIndex)
                return; // shouldn't have that
            m_ElevTypeCombo.AddItem((INLFormattableSmartString)new GetPointElevationTypeFormatWrapper(GetPointElevationType.key_in));
            m_ElevTypeCombo.AddItem((INLFormattableSmartString)new GetPointElevationTypeFormatWrapper(GetPointElevationType.extract_from_point));
            // The surface option is offered only when the database returns a design surface and
            // that surface reports actual design data.
            if (SCS900ShapeObjectDB.Instance.GetDesignSurface() != null && SCS900ShapeObjectDB.Instance.GetDesignSurface().HasDesignSurface())
                m_ElevTypeCombo.AddItem((INLFormattableSmartString)new GetPointElevationTypeFormatWrapper(GetPointElevationType.extract_from_surface));
        }

        /// <summary>
        /// Shows only the controls the chosen elevation source needs. When the combo itself is
        /// hidden, as for 2D points, all elevation controls are hidden whatever the type.
        /// </summary>
        protected void UpdateElevationControlsVisibility(GetPointElevationType getElevType) {
            if (!m_ElevTypeCombo.VisibleInLayout) {
                // if the combo is not visible, then all other elevation controls are not visible
                m_ElevEdit.VisibleInLayout = false;
                m_SelPtCtrl.Control.VisibleInLayout = false;
                m_ElevValue.VisibleInLayout = false;
                m_Msg.VisibleInLayout = false;
                return;
            }

            switch (getElevType) {
                case GetPointElevationType.key_in:
                    m_ElevEdit.VisibleInLayout = true;
                    m_SelPtCtrl.Control.VisibleInLayout = false;
                    m_ElevValue.VisibleInLayout = false;
                    m_Msg.VisibleInLayout = false;
                    break;
                case GetPointElevationType.ignore_elevation:
                    m_ElevEdit.VisibleInLayout = false;
                    m_SelPtCtrl.Control.VisibleInLayout = false;
                    m_ElevValue.VisibleInLayout = false;
                    m_Msg.VisibleInLayout = false;
                    break;
                case GetPointElevationType.extract_from_point:
                    m_ElevEdit.VisibleInLayout = false;
                    m_SelPtCtrl.Control.VisibleInLayout = true;
                    m_ElevValue.VisibleInLayout = true;
                    m_Msg.VisibleInLayout = false;
                    // Refreshes the read-only value so it matches the currently selected point as
                    // soon as it appears.
                    UpdateElevationForSelectedPoint();
                    break;
                // Reached for extract_from_surface; the value box and offset message shown here
                // are filled by UpdateSurfaceElevation.
                default:
                    m_ElevEdit.VisibleInLayout = false;
                    m_SelPtCtrl.Control.VisibleInLayout = false;
                    m_ElevValue.VisibleInLayout = true;
                    m_Msg.VisibleInLayout = true;
                    break;
            }
        }

        private void Onm_ElevTypeCombo_OnSelectedItemChanged(object sender, EventArgs e) {
            OnGetPointElevationTypeChanged();
        }

        /// <summary>
        /// Skips work while OnPointTypeChanged is rebuilding the combo, since its SelectedItem may
        /// be briefly empty or stale.
        /// </summary>
        protected void OnGetPointElevationTypeChanged() {
            if (!m_UpdatingPointType)
                UpdateElevationType();
        }

        /// <summary>
        /// Applies visibility and then refreshes the derived elevation for the two sources that
        /// compute one; key_in and ignore_elevation need no refresh.
        /// </summary>
        protected void UpdateElevationType() {
            GetPointElevationType elevationType = ((GetPointElevationTypeFormatWrapper)m_ElevTypeCombo.SelectedItem).Value;
            UpdateElevationControlsVisibility(elevationType);
            switch (elevationType) {
                case GetPointElevationType.extract_from_point:
                    UpdateElevationForSelectedPoint();
                    break;
                case GetPointElevationType.extract_from_surface:
                    UpdateSurfaceElevation();
                    break;
            }
            m_panel.RefreshDisplay();
        }

        /// <summary>
        /// Shows the coordinate boxes and the elevation type combo for the given point type index.
        /// The 3D branch also shows m_ElevEdit, but callers follow this with
        /// UpdateElevationControlsVisibility, which hides it again unless the type is key_in.
        /// </summary>
        protected void UpdateVisibility(int iPointType) {
            if (iPointType == OneDimensionIndex) {
                m_YEdit.VisibleInLayout = false;
                m_XEdit.VisibleInLayout = false;
                m_ElevTypeCombo.VisibleInLayout = true;
            }
            else if (iPointType == TwoDimensionIndex) {
                m_YEdit.VisibleInLayout = true;
                m_XEdit.VisibleInLayout = true;
                m_ElevTypeCombo.VisibleInLayout = false;
            }
            else {
                m_YEdit.VisibleInLayout = true;
                m_XEdit.VisibleInLayout = true;
                m_ElevEdit.VisibleInLayout = true;
                m_ElevTypeCombo.VisibleInLayout = true;
            }
        }

        private void Onm_YEdit_OnValueTextChanged(object sender, EventArgs e) {
            // calculate surface elevation in case Easting or Northing changes
            UpdateSurfaceElevation();
        }

        private void Onm_XEdit_OnValueTextChanged(object sender, EventArgs e) {
            // calculate surface elevation in case Easting or Northing changes
            UpdateSurfaceElevation();
        }

        /// <summary>
        /// Validates in order: name, northing, easting, elevation, then name uniqueness. Only after
        /// all of these pass is the point created, added to m_ExistingPoints and appended to the
        /// database.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg) {
            errorMsg = null;
            //Name
            string userInputName = m_NameEdit.ValueText.ToString().Trim();
            // The trimmed name is what is checked here and what is later stored.
            if (String.IsNullOrEmpty(userInputName) || !SCS900ShapeObjectDB.Instance.IsValidPointName(userInputName, false)) {
                errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point);
                return false;
            }

            //Code
            string code = m_CodeEdit.ValueText.ToString();

            //Coordinates
            double northing = MissingValue;
            try {
                // 1D points skip coordinate parsing, so both coordinates stay MissingValue and the
                // saved point carries only an elevation.
                if (m_PointTypeCombo.SelectedIndex != OneDimensionIndex)
                    northing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing).FromString(m_YEdit.ValueText.ToString());
            }
            catch {
                northing = MissingValue;
            }
            // A parse exception and a blank or unparsable value both end as MissingValue and give
            // the same invalid-number error.
            if (m_PointTypeCombo.SelectedIndex != OneDimensionIndex) {
                if (NLConstants.IsMissingValue(northing)) {
                    errorMsg = SCS900Strings.Err_InvalidNumber;
                    return false;
                }
            }

            double easting = MissingValue;
            try {
                if (m_PointTypeCombo.SelectedIndex != OneDimensionIndex)
                    easting = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting).FromString(m_XEdit.ValueText.ToString());
            }
            catch {
                easting = MissingValue;
            }
            if (m_PointTypeCombo.SelectedIndex != OneDimensionIndex) {
                if (NLConstants.IsMissingValue(easting)) {
                    errorMsg = SCS900Strings.Err_InvalidNumber;
                    return false;
                }
            }

            //Elevation
            double elevation = MissingValue;
            // The outer catch turns a key_in parse failure into Err_InvalidNumber; every other
            // branch returns its own message.
            try {
                GetPointElevationType elevationtype = ((GetPointElevationTypeFormatWrapper)m_ElevTypeCombo.SelectedItem).Value;
                switch (elevationtype) {
                    case GetPointElevationType.key_in:
                        elevation = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).FromString(m_ElevEdit.ValueText.ToString());
                        break;
                    case GetPointElevationType.ignore_elevation:
                        elevation = MissingValue;
                        break;
                    case GetPointElevationType.extract_from_point:
                        IGCPoint ptSelected = m_SelPtCtrl.SelectedPoint;
                        // Extracting from a point needs a selection, and that point must have a z
                        // value.
                        if (ptSelected == null) {
                            errorMsg = SCS900Strings.Err_PointForElevationNotExist;
                            return false;
                        }
                        elevation = ((INLPointLocation)ptSelected).Location.z;
                        if (NLConstants.IsMissingValue(elevation)) {
                            errorMsg = SCS900Strings.Err_PointForElevationNoElevation;
                            return false;
                        }
                        break;
                    case GetPointElevationType.extract_from_surface:
                    default:
                        elevation = MissingValue;
                        // Only 3D offers this source, so easting and northing are already checked
                        // here. Surface exceptions are swallowed and show up as a missing
                        // elevation.
                        try {
                            SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(new NLLocation(easting, northing), ref elevation); // assume 2d
                        }
                        catch {
                        }
                        if (NLConstants.IsMissingValue(elevation)) {
                            errorMsg = SCS900Strings.Err_FailExtractElevationFromSurface;
                            return false;
                        }
                        break;
                }
            }
            catch {
                errorMsg = SCS900Strings.Err_InvalidNumber;
                return false;
            }

            // If the name is taken, the next free name is written into the box and the save fails
            // with a message naming both names; saving again accepts the suggestion.
            string nextAvailableName = GetNextAvailableName(userInputName, this.m_ExistingPoints);
            if (nextAvailableName != userInputName) {
                m_NameEdit.ValueText = (NLSmartString)NLSmartString.FromFixedText(nextAvailableName);
                errorMsg = SCS900Strings.Err_Next_PointFormat(
                                 (NLSmartString)NLSmartString.FromFixedText(userInputName),
                                 (NLSmartString)NLSmartString.FromFixedText(nextAvailableName));
                return false;
            }
            // The point is built with no owning document. Adding it to m_ExistingPoints lets later
            // names in this session collide with it even before the database is queried.
            ControlShapePoint csp = new ControlShapePoint((IGCShapeObjectDocument)null, new NLLocation(easting, northing, elevation), userInputName, code);
            // store valid control point into the existing point list
            m_ExistingPoints.Add(csp);
            // Name and description are read back from the attributes of the new point rather than
            // from the local variables.
            SCS900ShapeObjectDB.Instance.AppendControlPoint(csp.Location, (string)csp[PointAttributes.Name], (string)csp[PointAttributes.Description]);
            return true;
        }

        /// <summary>
        /// Resets the form for the next point. If the name in the box is now taken, for example one
        /// just saved into m_ExistingPoints, the next free name is pre-filled; otherwise the box is
        /// cleared.
        /// </summary>
        protected override bool OnAction() {
            string nextAvailableName = GetNextAvailableName(m_NameEdit.ValueText.ToString(), this.m_ExistingPoints);
            if (nextAvailableName != m_NameEdit.ValueText.ToString())
                m_NameEdit.ValueText = (NLSmartString)NLSmartString.FromFixedText(nextAvailableName);
            else
                m_NameEdit.ValueText = (NLSmartString)NLSmartString.Empty;
            m_NameEdit.Focus();

            m_CodeEdit.ValueText = (NLSmartString)NLSmartString.Empty;
            m_YEdit.ValueText = (NLSmartString)NLSmartString.Empty;
            m_XEdit.ValueText = (NLSmartString)NLSmartString.Empty;
            m_ElevEdit.ValueText = (NLSmartString)NLSmartString.Empty;
            m_ElevValue.ValueText = (NLSmartString)NLSmartString.Empty;

            // Rebuilds the elevation type list and visibility, so a design surface that has
            // appeared or gone since the last entry is picked up.
            OnPointTypeChanged();
            return false;
        }

        /// <summary>
        /// Reports whether any visible field holds user input. A name counts only when it collides
        /// with an existing point, so a pre-filled free suggestion does not count as a change. The
        /// elevation box counts only when the key_in source is selected.
        /// </summary>
        public bool HasDataChanged() {
            string nextAvailableName = GetNextAvailableName(m_NameEdit.ValueText.ToString(), this.m_ExistingPoints);
            if (m_NameEdit.Visible && !m_NameEdit.ValueText.IsEmpty()) {
                string prePtName = nextAvailableName;
                if (prePtName != null && prePtName != m_NameEdit.ValueText.ToString())
                    return true;
            }
            if (m_CodeEdit.Visible && !m_CodeEdit.ValueText.IsEmpty())
                return true;
            if (m_YEdit.Visible && !m_YEdit.ValueText.IsEmpty())
                return true;
            if (m_XEdit.Visible && !m_XEdit.ValueText.IsEmpty())
                return true;
            if (m_ElevTypeCombo.VisibleInLayout && ((GetPointElevationTypeFormatWrapper)m_ElevTypeCombo.SelectedItem).Value == GetPointElevationType.key_in &&
                                                            m_ElevEdit.Visible && !m_ElevEdit.ValueText.IsEmpty())
                return true;
            return false;
        }
        #endregion

        #region Function Region::Elevation
        /// <summary>
        /// Previews the design surface elevation for the typed easting and northing, but only when
        /// the surface source is selected and visible.
        /// </summary>
        protected void UpdateSurfaceElevation() {
            if (m_ElevTypeCombo.VisibleInLayout) {
                if (((GetPointElevationTypeFormatWrapper)m_ElevTypeCombo.SelectedItem).Value == GetPointElevationType.extract_from_surface) {
                    double Northing = MissingValue;
                    double Easting = MissingValue;
                    double Elevation = MissingValue;
                    try {
                        // Northing is parsed first, so a northing that throws leaves easting
                        // unparsed and MissingValue as well.
                        Northing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing).FromString(m_YEdit.ValueText.ToString());
                        Easting = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting).FromString(m_XEdit.ValueText.ToString());
                    }
                    catch {
                    }

                    // With either coordinate missing or no design surface, Elevation stays
                    // MissingValue and that value is what gets formatted below.
                    if (!NLConstants.IsMissingValue(Northing) && !NLConstants.IsMissingValue(Easting)) {
                        // calculate surface elevation
                        if (SCS900ShapeObjectDB.Instance.GetDesignSurface() != null) {
                            SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(new NLLocation(Easting, Northing), ref Elevation);
                        }
                    }

                    m_ElevValue.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(Elevation, false);

                    // A nonzero road subgrade setting takes precedence over a nonzero check
                    // surface offset; when both are zero, the message text is left unchanged.
                    if (!StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue.Equals(0)) {
                        m_Msg.StaticText = SCS900Strings.Msg_SurfaceOffsetFormat(StakeoutRoadSettingWorkflowArgs.RoadSubgrade.ValueWithUnit);
                    }
                    else if (!CheckSettingArgs.SurfaceOffset.DoubleValue.Equals(0)) {
                        m_Msg.StaticText = SCS900Strings.Msg_SurfaceOffsetFormat(CheckSettingArgs.SurfaceOffset.ValueWithUnit);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the name unchanged when it is non-empty and matches no database point and no
        /// list entry, comparing against the list case-insensitively. Otherwise it applies
        /// IncrementPointName repeatedly until a candidate passes all three tests. An empty name
        /// always goes through at least one increment, and points must not be null.
        /// </summary>
        protected string GetNextAvailableName(string name, List<IGCPoint> points) {
            string candidate = name;
            bool existsInDatabase = SCS900ShapeObjectDB.Instance.GetPointByName(candidate) != null;
            bool existsInList = points.Find(p => string.Compare(p.Name, candidate, true) == 0) != null;
            while (string.IsNullOrEmpty(candidate) || existsInList || existsInDatabase) {
                candidate = SCS900ShapeObjectDB.Instance.IncrementPointName(candidate);
                existsInDatabase = SCS900ShapeObjectDB.Instance.GetPointByName(candidate) != null;
                existsInList = points.Find(p => string.Compare(p.Name, candidate, true) == 0) != null;
            }
            return candidate;
        }

        /// <summary>
        /// Keeps the read-only elevation in step with the point chosen in the selector.
        /// </summary>
        private void Onm_SelPtCtrl_NewSelectedPoint(object sender, EventArgs e) {
            UpdateElevationForSelectedPoint();
        }

        private void Onm_PointTypeCombo_OnSelectedItemChanged(object sender, EventArgs e) {
            OnPointTypeChanged();
        }

        /// <summary>
        /// Passed to the point selector so that its cancel closes this task.
        /// </summary>
        private void OnCancel() {
            SendCancelEvent();
        }
    }
}
