/*
 * Shows one point from an IPointManager and lets the user edit its name, code, coordinates and
 * height or elevation, within the limits of the point's type, then saves the changes as an
 * EditedPoint. OnCreatePanel builds every control once. UpdatePointInformation then fills them
 * from the manager's current point, hides all fields and shows only the editable or read-only ones
 * that suit that type. Save posts a callback that sets m_bCanReselectTaskOnBack, clears
 * m_dataEntered and validates, and OnValidateData records in m_dataEntered only the values that
 * differ from the shown point. Going back with unsaved edits, or leaving the height/elevation
 * control after editing it, asks the user whether to discard the change. The FXL code button runs
 * code-picking and attribute workflows and keeps the result in workflow data until the next save
 * or discard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Display3D;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Each editable field is a compound row with a label on the left and, on the right, both an
    /// editable text control and a static text control holding the same value. Whether a field can
    /// be changed depends only on which of the two UpdatePointInformation makes visible.
    /// </summary>
    public class PointManagerEditTask : WorkflowPanelTask
    {
        #region Private Fields

        /// <summary>
        /// Applied only as MaxLength on the name text control; OnValidateData checks names through
        /// IsValidPointName, not against this length.
        /// </summary>
        private const int MAX_POINT_NAME_LENGTH = 15;
        /// <summary>
        /// Marker for an empty or unparsable number. The coordinate and elevation parsers fall back
        /// to it, and NLConstants.IsMissingValue tests for it everywhere except the exact equality
        /// check in UpdatePointInformation.
        /// </summary>
        private const double MISSING_DOUBLE = NLConstants.MissingValue;
        /// <summary>
        /// Key of the workflow data item that OnCreatePanel reads the point manager from.
        /// </summary>
        private const string POINT_MANAGER_ARG = "POINT_MANAGER_ARG";
        /// <summary>
        /// Compared exactly with the application's platform internal name to choose the full-width
        /// layout and handler for the code button.
        /// </summary>
        private const string FIND_BUTTON_PLATFORM_NAME = "PLATFORM_INTERNAL_NAME";
        /// <summary>
        /// Shown as the type label of points of an unrecognised type, and as the code or elevation
        /// text when a read-only point has none.
        /// </summary>
        private const string UNKNOWN_TEXT = "Import_Point";

        /// <summary>
        /// Set when the user agrees to discard unsaved changes in OnValidateData; reset each time
        /// the panel is built.
        /// </summary>
        private bool m_bHaveShownDataWarning = false;
        private IGCCompoundControl m_pointTypeCompoundControl;
        private IGCStaticTextControl m_pointTypeStatic;
        private IGCCompoundControl m_nameCompoundControl;
        private IGCEditableTextControl m_nameTextControl;
        private IGCStaticTextControl m_nameStatic;
        private IGCCompoundControl m_codeCompoundControl;
        private IGCEditableTextControl m_codeTextControl;
        private IGCStaticTextControl m_codeStatic;
        private IGCCompoundControl m_northCompoundControl;
        private IGCEditableTextControl m_northTextControl;
        private IGCStaticTextControl m_northStatic;
        private IGCCompoundControl m_eastCompoundControl;
        private IGCEditableTextControl m_eastTextControl;
        private IGCStaticTextControl m_eastStatic;
        /// <summary>
        /// Holds the FXL code button, which is added only when the FXL file has code lists and a
        /// measurement module is licensed; UpdatePointInformation shows it only through
        /// Displey3dControl.
        /// </summary>
        private IGCButtonGroupControl m_findMenuButtonGroup;
        private IGCStaticSpacerControl m_findSpacer;
        /// <summary>
        /// A single control that edits either antenna/target height or elevation; GetCurrentType
        /// tells which of the two its parsed value means.
        /// </summary>
        private IGCEnterHeightOrElevationControl m_EnterHeightOrElevationControl;
        private IGCCompoundControl m_elevCompoundControl;
        private IGCEditableTextControl m_elevationTextControl;
        private IGCStaticTextControl m_elevStatic;
        private IGCButtonGroupControl m_saveBtnGroup;
        private IGCMainForm m_MainForm;
        private IGCUIFactory m_uiFactory;
        private IGCExpandablePanel m_panel;

        /// <summary>
        /// True only while OnSavePointInformationClicked runs. OnValidateData uses it to pick full
        /// validation over the discard prompt, and ValidateHasTextChanged skips its prompt while it
        /// is set.
        /// </summary>
        private bool m_bCanReselectTaskOnBack = false;
        /// <summary>
        /// The point last shown by UpdatePointInformation; change detection and validation compare
        /// entered text with this point's formatted values.
        /// </summary>
        private IPointItem m_currentPoint;
        /// <summary>
        /// Gives the current point, moves between points and saves edits; it comes from workflow
        /// data through an as-cast in OnCreatePanel.
        /// </summary>
        private IPointManager m_pointManager;

        // All data that the user has entered is tracked in this dictionary
        private Dictionary<ColumnType, object> m_dataEntered = new Dictionary<ColumnType, object>();

        // set while the height/elevation control is being edited
        private bool m_bHeightElevationHasFocus;

        #endregion

        public override NLSmartString TaskName { get { return SCS900Strings.Lbl_EditPoint; } }

        /// <summary>
        /// Lets the caller see whether the user chose to discard edits in a validation since the
        /// panel was last built.
        /// </summary>
        public bool HaveShownDataWarning { get { return m_bHaveShownDataWarning; } }

        #region Constructor

        public PointManagerEditTask(IWorkflowArgs args)
            : base(args)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Function that gets called to build the UI display
        /// </summary>
        /// <param name="panel">IGCExpandablePanel that we should put our controls into</param>
        /// <param name="UIFactory"></param>
        /// <returns>returns true if the panel was succesfully created.</returns>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // Reset on every build so HaveShownDataWarning covers only this showing of the panel.
            m_bHaveShownDataWarning = false;
            // The as-cast gives null when the data item is absent or of another type.
            m_pointManager = GetData(POINT_MANAGER_ARG) as IPointManager;
            UseTaskNameOnly(true);

            m_panel = panel;
            m_uiFactory = UIFactory;
            m_MainForm = m_uiFactory.GetMainForm();

            // The point type row has only a static value, whose text UpdatePointInformation sets
            // from the point type.
            m_pointTypeCompoundControl = UIFactory.CreateCompoundControl();
            IGCStaticTextControl pointTypeLabel = UIFactory.CreateStaticTextControl();
            pointTypeLabel.StaticText = SCS900Strings.Lbl_PointType;
            pointTypeLabel.StaticTextLabel = SCS900Strings.Lbl_PointType;
            m_pointTypeCompoundControl.AddLeftControl(pointTypeLabel);
            m_pointTypeStatic = UIFactory.CreateStaticTextControl();
            m_pointTypeStatic.StaticText = NLSmartString.Empty;
            m_pointTypeCompoundControl.AddRightControl(m_pointTypeStatic);
            panel.AddControl(m_pointTypeCompoundControl);

            m_nameCompoundControl = UIFactory.CreateCompoundControl();
            IGCStaticTextControl nameLabel = UIFactory.CreateStaticTextControl();
            nameLabel.StaticTextLabel = SCS900Strings.Lbl_PointName;
            m_nameCompoundControl.AddLeftControl(nameLabel);
            m_nameTextControl = UIFactory.CreateEditableTextControl();
            // Stops the user from typing names longer than MAX_POINT_NAME_LENGTH characters.
            m_nameTextControl.MaxLength = MAX_POINT_NAME_LENGTH;
            m_nameTextControl.ValueWidthType = UIControlWidthType.UseMaximumWidth;
            m_nameCompoundControl.AddRightControl(m_nameTextControl);
            // HideAllFields hides both right-hand controls of this row, and UpdatePointInformation
            // then shows one of them.
            m_nameStatic = UIFactory.CreateStaticTextControl();
            m_nameStatic.StaticText = NLSmartString.Empty;
            m_nameCompoundControl.AddRightControl(m_nameStatic);
            panel.AddControl(m_nameCompoundControl);

            m_codeCompoundControl = UIFactory.CreateCompoundControl();
            IGCStaticTextControl codeLabel = UIFactory.CreateStaticTextControl();
            codeLabel.StaticTextLabel = SCS900Strings.Lbl_PointCode;
            m_codeCompoundControl.AddLeftControl(codeLabel);
            m_codeTextControl = UIFactory.CreateEditableTextControl();
            m_codeTextControl.ValueWidthType = UIControlWidthType.UseMaximumWidth;
            m_codeCompoundControl.AddRightControl(m_codeTextControl);
            m_codeStatic = UIFactory.CreateStaticTextControl();
            m_codeStatic.StaticText = NLSmartString.Empty;
            m_codeCompoundControl.AddRightControl(m_codeStatic);
            panel.AddControl(m_codeCompoundControl);

            // The spacer and button group always go into the panel, but the button exists only
            // when the FXL file has at least one code list and the AdvancedMeasurement or Measure
            // module is licensed.
            m_findSpacer = UIFactory.CreateStaticSpacerControl();
            m_findMenuButtonGroup = UIFactory.CreateButtonGroupControl();
            if (SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.Count() > 0)
            {
                if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement) ||
                    GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure))
                {
                    // Both branches add a button with the same text, and both handlers just call
                    // OnChangeCode, so only the widths and the handler method differ by platform.
                    if (string.Compare(UIFactory.Application.PlatformInternalName, FIND_BUTTON_PLATFORM_NAME) == 0)
                    {
                        m_findSpacer.AutoWidth = 0;
                        m_findMenuButtonGroup.Width = 1000;
                        m_findMenuButtonGroup.AddButton(SCS900Strings.Btn_SelectFXLCode, OnSelectCode);
                    }
                    else
                    {
                        m_findSpacer.AutoWidth = 50;
                        m_findMenuButtonGroup.AutoWidth = 50;
                        m_findMenuButtonGroup.AddButton(SCS900Strings.Btn_SelectFXLCode, OnCreateGCPointFromCode);
                    }
                }
            }
            panel.AddControl(m_findSpacer);
            panel.AddControl(m_findMenuButtonGroup);

            m_northCompoundControl = UIFactory.CreateCompoundControl();
            IGCStaticTextControl northLabel = UIFactory.CreateStaticTextControl();
            northLabel.StaticTextLabel = SCS900Strings.Lbl_Northing;
            m_northCompoundControl.AddLeftControl(northLabel);
            m_northTextControl = UIFactory.CreateEditableTextControl(true);
            m_northTextControl.ValueWidthType = UIControlWidthType.UseMaximumWidth;
            // Northing, easting and elevation text changes all lead to UpdateSurfaceElevation.
            m_northTextControl.TextChanged += OnNorthingTextChanged;
            m_northCompoundControl.AddRightControl(m_northTextControl);
            m_northStatic = UIFactory.CreateStaticTextControl();
            m_northStatic.StaticText = NLSmartString.Empty;
            m_northCompoundControl.AddRightControl(m_northStatic);

            m_eastCompoundControl = UIFactory.CreateCompoundControl();
            IGCStaticTextControl eastLabel = UIFactory.CreateStaticTextControl();
            eastLabel.StaticTextLabel = SCS900Strings.Lbl_Easting;
            m_eastCompoundControl.AddLeftControl(eastLabel);
            m_eastTextControl = UIFactory.CreateEditableTextControl(true);
            m_eastTextControl.ValueWidthType = UIControlWidthType.UseMaximumWidth;
            m_eastTextControl.TextChanged += OnEastingTextChanged;
            m_eastCompoundControl.AddRightControl(m_eastTextControl);
            m_eastStatic = UIFactory.CreateStaticTextControl();
            m_eastStatic.StaticText = NLSmartString.Empty;
            m_eastCompoundControl.AddRightControl(m_eastStatic);

            // A CoordinateOrder value of 1 puts northing above easting; any other value puts
            // easting first.
            if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                panel.AddControl(m_northCompoundControl);
                panel.AddControl(m_eastCompoundControl);
            }
            else
            {
                panel.AddControl(m_eastCompoundControl);
                panel.AddControl(m_northCompoundControl);
            }

            // Created as a height control; the user can switch it to elevation, and
            // HasHeightOrElevationValueChanged and OnValidateData read GetCurrentType to tell
            // which value was entered.
            m_EnterHeightOrElevationControl = UIFactory.CreateEnterHeightOrElevationControl(DoubleValueType.ePointHeight);
            m_EnterHeightOrElevationControl.LabelText = SCS900Strings.Lbl_AntennaTargetHeight;
            m_EnterHeightOrElevationControl.ValueWidthType = UIControlWidthType.UseMaximumWidth;
            // ValueEditing marks the control as edited and an arrow-button click posts
            // ValidateHasTextChanged; together they drive the discard prompt for this control.
            m_EnterHeightOrElevationControl.ValueEditing += m_EnterHeightOrElevationControl_ValueEditing;
            m_EnterHeightOrElevationControl.OnClickArrowButton += HeightElevationCtrl_LostFocus;
            panel.AddControl(m_EnterHeightOrElevationControl);

            // A separate elevation row used for control points, design points, LLH measured points
            // and unknown points without an elevation; UpdatePointInformation never shows it
            // together with the height control.
            m_elevCompoundControl = UIFactory.CreateCompoundControl();
            IGCStaticTextControl elevLabel = UIFactory.CreateStaticTextControl();
            elevLabel.StaticTextLabel = SCS900Strings.Lbl_Elevation;
            m_elevCompoundControl.AddLeftControl(elevLabel);
            m_elevationTextControl = UIFactory.CreateEditableTextControl(true);
            m_elevationTextControl.ValueWidthType = UIControlWidthType.UseMaximumWidth;
            m_elevationTextControl.TextChanged += OnUpdateElevationFromSurface_TextChanged;
            m_elevCompoundControl.AddRightControl(m_elevationTextControl);
            m_elevStatic = UIFactory.CreateStaticTextControl();
            m_elevStatic.StaticText = NLSmartString.Empty;
            m_elevCompoundControl.AddRightControl(m_elevStatic);
            panel.AddControl(m_elevCompoundControl);

            // The save button posts OnSavePointInformationClicked instead of doing the work inside
            // the click.
            m_saveBtnGroup = UIFactory.CreateButtonGroupControl();
            m_saveBtnGroup.AddButton(SCS900Strings.Btn_Save, eventHandler_SaveButton_Clicked);
            panel.AddControl(m_saveBtnGroup);

            // Fills the new controls and sets their visibility for the current point; it needs
            // m_pointManager, so the data lookup at the top must run first.
            UpdatePointInformation();

            return true;
        }

        protected void m_EnterHeightOrElevationControl_ValueEditing(object sender, EventArgs e)
        {
            // ValidateHasTextChanged prompts only after this flag has been set by an edit, and it
            // clears the flag when it shows the prompt.
            m_bHeightElevationHasFocus = true;
            return;
        }

        /// <summary>
        /// Called when the arrow button of the height/elevation control is clicked.
        /// The entered value is checked once the click has been processed.
        /// </summary>
        protected void HeightElevationCtrl_LostFocus(object sender, EventArgs e)
        {
            // Posting through SafeInvoker runs the check after the arrow click has been handled
            // instead of during it.
            SafeInvoker.BeginInvoke(new EventHandler(ValidateHasTextChanged));
        }

        private bool HasHeightOrElevationValueChanged(double heightCtrlValue)
        {
            // Both sides are formatted with the point-height formatter, so the comparison works on
            // display text: two values that differ only beyond the shown precision count as
            // unchanged.
            NLSmartString heightValue = Formatters.Instance.GetDoubleFormatter(
                            DoubleFormatTypes.ePointHeight).ToString(heightCtrlValue, true);

            // The parsed value is compared with the stored elevation or the antenna/target height,
            // according to the control's current mode; any other mode returns false.
            if (m_EnterHeightOrElevationControl.GetCurrentType() == DoubleValueType.ePointElevation)
            {
                if (heightValue != Formatters.Instance.GetDoubleFormatter(
                            DoubleFormatTypes.ePointHeight).ToString(m_currentPoint.Elevation, true))
                {
                    return true;
                }
            }
            else if ((m_EnterHeightOrElevationControl.GetCurrentType() == DoubleValueType.ePointHeight) &&
                (heightValue != Formatters.Instance.GetDoubleFormatter(
                            DoubleFormatTypes.ePointHeight).ToString(m_currentPoint.AntTargetHeight, true)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when save is clicked.
        /// </summary>
        private void eventHandler_SaveButton_Clicked(object sender, EventArgs e)
        {
            // run the save once the button click has been processed
            SafeInvoker.BeginInvoke(new EventHandler(OnSavePointInformationClicked));
        }

        /// <summary>
        /// Lets the user pick an FXL code and edit its attributes, then shows the picked code and
        /// leaves the result in workflow data for OnValidateData.
        /// </summary>
        protected void OnChangeCode()
        {
            // The picker runs with edit mode and attribute editing turned on; both args are set
            // back to null at the end of a normal run.
            IWorkflow fxltool = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FXLAttribute);
            IFeature polygon;

            fxltool.Args.SetData(FxlAttributeEditWorkflowArgs.FxlAttributeEditMode, true);
            fxltool.Args.SetData(FxlAttributeEditWorkflowArgs.FxlAttributeEditAllowAttributeEdit, true);
            // Explicit cast: Feature_Data must hold an IFeature, or this line throws
            // InvalidCastException.
            polygon = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);

            if (polygon.ExecuteWorkflow(fxltool))
            {
                // Quick_Modifier holds the chosen code. A null result leaves sFXLCode empty, and
                // that empty text is still written to the code controls below.
                object oFXLCode = fxltool.Args.GetData(FxlAttributeEditWorkflowArgs.Quick_Modifier);
                string sFXLCode = string.Empty;

                if (oFXLCode != null)
                {
                    sFXLCode = (string)oFXLCode;
                    // Marks the code as picked for OnValidateData and flags the task data as
                    // changed.
                    SetBoolParamValue(PointManagerWorkflowArgs.FXLCodeUpdated, true);
                    SetData(SCS900Tasks_Common_WorkflowArgs.TaskDataChanged, true);
                }
                // Only look at the attributes of the code if it has been changed and isn't empty.
                if (PointManagerWorkflowArgs.FXLCodeUpdated.BoolValue &&
                    !string.IsNullOrEmpty((string)oFXLCode))
                {
                    FxlCode codeSelected;

                    // FindCode looks the code up in the current FXL file; an unknown code skips
                    // attribute handling, but its text is still shown.
                    if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode((string)oFXLCode, out codeSelected))
                    {
                        IWorkflow FXLAttributeEditWizard;
                        WorkflowArgsQuickModifier wfArgMD;

                        wfArgMD = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
                        wfArgMD.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);

                        // Wraps the found code's attributes; only the supported ones count toward
                        // launching the attribute editor.
                        FxlCodeAttribute fxlCodeAttributes = new FxlCodeAttribute(codeSelected);

                        // Only launch the attribute edit if there are any supported attributes.
                        if (fxlCodeAttributes.GetSupportedAttributeCount() > 0)
                        {
                            FXLAttributeEditWizard = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FxlAttributeEdit);

                            FXLAttributeEditWizard.Args.SetData(FxlAttributeEditWorkflowArgs.FeatureAttributes, fxlCodeAttributes);

                            // Cancelling the attribute editor clears FXLCodeUpdated and returns
                            // before the code text is shown and before the picker args are reset.
                            if (!ExecuteWorkflow(FXLAttributeEditWizard))
                            {
                                SetBoolParamValue(PointManagerWorkflowArgs.FXLCodeUpdated, false);
                                return;
                            }
                        } // endif there are any attributes to edit

                        // Stored even when no attribute editor ran. When the code button is
                        // visible, OnValidateData puts this object, not the code text, into
                        // m_dataEntered.
                        SetData(PointManagerWorkflowArgs.FxlAttributes, fxlCodeAttributes);

                    } // endif the code was found
                } // endif the code was changed

                m_codeTextControl.ValueText = NLSmartString.FromFixedText(sFXLCode);
                m_codeStatic.StaticText = NLSmartString.FromFixedText(sFXLCode);
            } // endif the code workflow completed

            // Reached after the picker finishes, whether or not it succeeded, but not after a
            // cancelled attribute edit.
            fxltool.Args.SetData(FxlAttributeEditWorkflowArgs.FxlAttributeEditMode, null);
            fxltool.Args.SetData(FxlAttributeEditWorkflowArgs.FxlAttributeEditAllowAttributeEdit, null);
        } // end event handler.

        protected void UpdateSurfaceElevation()
        {
        }

        /// <summary>
        /// Returns name unchanged if it is non-empty and found neither in the database nor in
        /// points; otherwise it keeps applying IncrementPointName until both lookups miss. For
        /// example, if "A1" is taken, the candidate becomes IncrementPointName("A1") and is tested
        /// again.
        /// </summary>
        protected string GetNextAvailableName(string name, List<IGCPoint> points)
        {
            // check whether the point name is already in the database or in the list
            bool bExistsInDatabase = SCS900ShapeObjectDB.Instance.GetPointByName(name) != null;
            // The list match ignores case; the database match is whatever GetPointByName does.
            bool bExistsInList = points.Find(delegate(IGCPoint p) { return String.Compare(p.Name, name, true) == 0; }) != null;

            // increment the name until it is unique
            while (string.IsNullOrEmpty(name) || bExistsInList || bExistsInDatabase)
            {
                name = SCS900ShapeObjectDB.Instance.IncrementPointName(name);
                bExistsInDatabase = SCS900ShapeObjectDB.Instance.GetPointByName(name) != null;
                bExistsInList = points.Find(delegate(IGCPoint p) { return String.Compare(p.Name, name, true) == 0; }) != null;
            }
            return name;
        }

        private void eventHandler_Found_Control_Clicked(object sender, System.EventArgs e)
        {
            CatchSelectedPoint();
        }

        void CatchSelectedPoint()
        {
        }

        // Check if the user has changed any of the displayed values of the current point
        public bool HasDataChanged()
        {
            // Returns false when there is no manager. Otherwise it compares each visible editable
            // control with the current point and stops at the first difference.
            IPointManager pointManager = m_pointManager;

            if (pointManager == null)
                return false;

            // Name and code are compared as raw text, so added spaces count as a change here even
            // though OnValidateData trims the name.
            if (m_nameTextControl.Visible && m_nameTextControl.ValueText.ToString() != pointManager.GetCurrentPoint().PointName)
                return true;

            if (m_codeTextControl.Visible && m_codeTextControl.ValueText.ToString() != pointManager.GetCurrentPoint().PointCode)
                return true;

            // Coordinates are compared as display text, so typing 100 where the stored value is
            // shown as 100.000 counts as a change.
            if (m_northTextControl.Visible && m_northTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eNorthRawCoordinate).ToString(m_currentPoint.Northing, true))
                return true;

            if (m_eastTextControl.Visible && m_eastTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eEastRawCoordinate).ToString(m_currentPoint.Easting, true))
                return true;

            // The height control and the elevation row are never shown together, so returning here
            // never skips a visible elevation row.
            if (m_EnterHeightOrElevationControl.Visible)
            {
                double dHeightElevValue;

                // Text that does not parse is not treated as a change.
                if (m_EnterHeightOrElevationControl.Parse(out dHeightElevValue))
                {
                    if (HasHeightOrElevationValueChanged(dHeightElevValue))
                    {
                        return true;
                    }
                }
                return false;
            }
            if (m_elevCompoundControl.Visible && m_elevationTextControl.Visible)
            {
                if (m_elevationTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ePointHeight).ToString(m_currentPoint.Elevation, true))
                    return true;

            }
            return false;
        }

        /// <summary>
        /// Works in two modes chosen by m_bCanReselectTaskOnBack. When the flag is false it only
        /// guards against losing edits. When it is true it parses every visible field, fails with
        /// errorMsg on bad input, and records changed values in m_dataEntered for the save.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            if (m_bCanReselectTaskOnBack == false)
            {
                // not saving: only ask the user when something has been changed
                if (!HasDataChanged())
                    return true;

                // Answering No keeps the user on the panel; any other answer drops the pending FXL
                // code state and lets the caller go on.
                if (ShowYesNoMessage(SCS900Strings.Warning_ChangesNotSaved) == MessageBoxResultType.eNo)
                    return false;

                m_bHaveShownDataWarning = true;
                SetBoolParamValue(PointManagerWorkflowArgs.FXLCodeUpdated, false);
                SetData(PointManagerWorkflowArgs.FxlAttributes, null);
                return true;
            }

            // The point kind decides which missing values are allowed: control points may leave
            // coordinates empty, and control, design and LLH points may leave the elevation row
            // empty.
            bool bIsControlPoint = (m_pointManager.GetCurrentPoint().PointType == PointTypeFilter.eControlPointType);
            bool bIsDesignPoint = (m_pointManager.GetCurrentPoint().PointType == PointTypeFilter.eDesignPointType);
            bool bIsLLHPoint = false;

            // The record type item is optional; without it the point is not treated as LLH.
            if (m_pointManager.GetCurrentPoint().pointRecord[PointAttributes.RecordType] != null)
            {
                bIsLLHPoint = ((JOB_POINT_RECORD_TYPE)m_pointManager.GetCurrentPoint().pointRecord[PointAttributes.RecordType]).ePointRecType == jobPointRecType.PointWithLLH;
            }

            // grab the point we started with so we can detect changes
            IPointItem originalPoint = m_pointManager.GetCurrentPoint();

            // Read even when the name control is hidden, so the uniqueness check further down
            // still works on the control's text.
            string name = m_nameTextControl.ValueText.ToString();
            if (m_nameTextControl.Visible)
            {
                name = name.Trim();
                // The trimmed name must be non-empty and pass IsValidPointName, and it is the
                // trimmed name that gets recorded.
                if (string.IsNullOrEmpty(name) == true || !SCS900ShapeObjectDB.Instance.IsValidPointName(name, false) == true)
                {
                    errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point);
                    return false;
                }
                // Make sure that the name has actually been changed before we say it has been.
                if ((name != originalPoint.PointName))
                {
                    // Add is used throughout, so each column may be added only once per
                    // validation; OnSavePointInformationClicked clears the dictionary before it
                    // validates.
                    m_dataEntered.Add(ColumnType.eName, name);
                }
            }

            #region Point Code
            // When the code button is shown and a code has been picked, the FxlCodeAttribute
            // object from workflow data is stored under ePointCode; otherwise the typed code text
            // is stored if it differs from the original.
            if (m_findMenuButtonGroup.Visible)
            {
                if (PointManagerWorkflowArgs.FXLCodeUpdated.BoolValue)
                {
                    m_dataEntered.Add(ColumnType.ePointCode, GetData(PointManagerWorkflowArgs.FxlAttributes));
                }
                else if (m_codeTextControl.Visible)
                {
                    System.String code = m_codeTextControl.ValueText.ToString();
                    if (code != originalPoint.PointCode)
                    {
                        m_dataEntered.Add(ColumnType.ePointCode, code);
                    }
                }
            }
            else
            {
                if (m_codeTextControl.Visible)
                {
                    System.String code = m_codeTextControl.ValueText.ToString();
                    if (code != originalPoint.PointCode)
                    {
                        m_dataEntered.Add(ColumnType.ePointCode, code);
                    }
                }
            }
            #endregion

            double dNorthing = MISSING_DOUBLE;

            if (m_northTextControl.Visible)
            {
                try
                {
                    // Text that fails to parse becomes MISSING_DOUBLE, so empty text and
                    // unreadable text are handled the same way.
                    dNorthing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eNorthRawCoordinate).FromString(m_northTextControl.ValueText.ToString());
                }
                catch
                {
                    dNorthing = MISSING_DOUBLE;
                }

                // A missing northing fails for any point except a control point; control points go
                // on and are checked as a whole further down.
                if (NLConstants.IsMissingValue(dNorthing))
                {
                    if (!bIsControlPoint)
                    {
                        errorMsg = SCS900Strings.Err_InvalidNumber;
                        return false;
                    }
                }
                else if (m_northTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eNorthRawCoordinate).ToString(m_currentPoint.Northing, true))
                {
                    m_dataEntered.Add(ColumnType.eNorthing, dNorthing);
                }
            }

            double dEasting = MISSING_DOUBLE;
            if (m_eastTextControl.Visible)
            {
                // do easting...
                try
                {
                    dEasting = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eEastRawCoordinate).FromString(m_eastTextControl.ValueText.ToString());
                }
                catch
                {
                    dEasting = MISSING_DOUBLE;
                }

                // The same rule as for northing: control points may leave easting empty, and only
                // a changed text is recorded.
                if (NLConstants.IsMissingValue(dEasting))
                {
                    if (!bIsControlPoint)
                    {
                        errorMsg = SCS900Strings.Err_InvalidNumber;
                        return false;
                    }
                }
                else if (m_eastTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eEastRawCoordinate).ToString(m_currentPoint.Easting, true))
                {
                    m_dataEntered.Add(ColumnType.eEasting, dEasting);
                }
            }

            double dElev = MISSING_DOUBLE;
            if (m_EnterHeightOrElevationControl.Visible)
            {
                double dHeightElevValue = MISSING_DOUBLE;

                // Height and elevation modes follow one rule: the text must parse to a non-missing
                // value, and only a value different from the stored one, compared as raw doubles
                // and not as text, is recorded under eElevation or eAntTargetHeight.
                if (m_EnterHeightOrElevationControl.GetCurrentType() ==
                    DoubleValueType.ePointElevation)
                {
                    if (m_EnterHeightOrElevationControl.Parse(out dHeightElevValue))
                    {
                        if (!NLConstants.IsMissingValue(dHeightElevValue))
                        {
                            if (dHeightElevValue != m_currentPoint.Elevation)
                            {
                                m_dataEntered.Add(ColumnType.eElevation, dHeightElevValue);
                            }
                        }
                        else
                        {
                            errorMsg = SCS900Strings.Err_InvalidNumber;
                            return false;
                        }
                    }
                    else
                    {
                        errorMsg = SCS900Strings.Err_InvalidNumber;
                        return false;
                    }
                }
                else if (m_EnterHeightOrElevationControl.GetCurrentType() ==
                    DoubleValueType.ePointHeight)
                {
                    if (m_EnterHeightOrElevationControl.Parse(out dHeightElevValue))
                    {
                        if (!NLConstants.IsMissingValue(dHeightElevValue))
                        {
                            if (dHeightElevValue != m_currentPoint.AntTargetHeight)
                            {
                                m_dataEntered.Add(ColumnType.eAntTargetHeight, dHeightElevValue);
                            }
                        }
                        else
                        {
                            errorMsg = SCS900Strings.Err_InvalidNumber;
                            return false;
                        }
                    }
                    else
                    {
                        errorMsg = SCS900Strings.Err_InvalidNumber;
                        return false;
                    }
                }
            }
            else if (m_elevationTextControl.Visible)
            {
                try
                {
                    dElev = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ePointHeight).FromString(m_elevationTextControl.ValueText.ToString());
                }
                catch
                {
                    dElev = MISSING_DOUBLE;
                }

                if (NLConstants.IsMissingValue(dElev))
                {
                    // An empty elevation is allowed for control, design and LLH points; any other
                    // kind fails.
                    if (!bIsControlPoint && !bIsDesignPoint && !bIsLLHPoint)
                    {
                        errorMsg = SCS900Strings.Err_InvalidNumber;
                        return false;
                    }
                }
                else if (m_elevationTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ePointHeight).ToString(m_currentPoint.Elevation, true))
                {
                    m_dataEntered.Add(ColumnType.eElevation, dElev);
                }
            }

            // Loads all points so that a changed name can be checked for uniqueness against them.
            IEnumerable<IGCPoint> currpoints = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());

            var points = currpoints.AsEnumerable().ToList().AsEnumerable().ToList<IGCPoint>();

            // if a name was specified make sure that it is unique
            string nextName = GetNextAvailableName(name, points);
            if (nextName != name)
            {
                if (name != originalPoint.PointName)
                {
                    // The suggested name goes into the control so that saving again accepts it.
                    // For example, renaming to an existing "A1" puts IncrementPointName's result
                    // in the field and returns Err_Next_PointFormat naming both names.
                    m_nameTextControl.ValueText = NLSmartString.FromFixedText(nextName);
                    errorMsg = SCS900Strings.Err_Next_PointFormat(NLSmartString.FromFixedText(name), NLSmartString.FromFixedText(nextName));
                    return false;
                }
            }

            #region Control Point, Check to see if Required fields have been entered
            // A control point needs both coordinates or an elevation. For example, empty northing
            // and easting with an elevation of 12.5 passes and records the emptied coordinates as
            // missing, while all three empty fails.
            if (bIsControlPoint)
            {
                if (NLConstants.IsMissingValue(dNorthing) && NLConstants.IsMissingValue(dEasting))
                {
                    if (NLConstants.IsMissingValue(dElev))
                    {
                        errorMsg = getLocationErrorString(ColumnType.eLocation);
                        return false;
                    }

                    // The missing coordinates are recorded only when the field text differs from
                    // the stored value's text, such as when a stored value has been cleared.
                    if (m_northTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eNorthRawCoordinate).ToString(m_currentPoint.Northing, true))
                    {
                        m_dataEntered.Add(ColumnType.eNorthing, dNorthing);
                    }
                    if (m_eastTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eEastRawCoordinate).ToString(m_currentPoint.Easting, true))
                    {
                        m_dataEntered.Add(ColumnType.eEasting, dEasting);
                    }
                }
                else if (NLConstants.IsMissingValue(dElev))
                {
                    if (NLConstants.IsMissingValue(dNorthing) || NLConstants.IsMissingValue(dEasting))
                    {
                        if (NLConstants.IsMissingValue(dNorthing))
                            errorMsg = getLocationErrorString(ColumnType.eNorthing);
                        else
                            errorMsg = getLocationErrorString(ColumnType.eEasting);
                        return false;
                    }

                    if (m_elevationTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ePointHeight).ToString(m_currentPoint.Elevation, true))
                    {
                        m_dataEntered[ColumnType.eElevation] = dElev;
                    }
                }
                else if (NLConstants.IsMissingValue(dNorthing) || NLConstants.IsMissingValue(dEasting))
                {
                    if (NLConstants.IsMissingValue(dNorthing))
                        errorMsg = getLocationErrorString(ColumnType.eNorthing);
                    else
                        errorMsg = getLocationErrorString(ColumnType.eEasting);
                    return false;
                }
            } // endif the point is a control point
            #endregion

            #region Store the Elevation
            // For design points with an elevation and both coordinates, a changed elevation text
            // overwrites the eElevation entry.
            if (bIsDesignPoint && !NLConstants.IsMissingValue(dElev))
            {
                if (NLConstants.IsMissingValue(dNorthing) || NLConstants.IsMissingValue(dEasting))
                {
                    if (NLConstants.IsMissingValue(dNorthing))
                        errorMsg = getLocationErrorString(ColumnType.eNorthing);
                    else
                        errorMsg = getLocationErrorString(ColumnType.eEasting);
                }
                else if (m_elevationTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ePointHeight).ToString(m_currentPoint.Elevation, true))
                {
                    m_dataEntered[ColumnType.eElevation] = dElev;
                }
            }

            // For LLH points, a changed elevation text is recorded and overwrites any earlier
            // eElevation entry.
            if (bIsLLHPoint && !NLConstants.IsMissingValue(dElev))
            {
                if (m_elevationTextControl.ValueText != Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ePointHeight).ToString(m_currentPoint.Elevation, true))
                {
                    m_dataEntered[ColumnType.eElevation] = dElev;
                }
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Returns the error string for a location value that is missing or invalid
        /// </summary>
        /// <param name="invalidValue">the value that is "invalid"</param>
        /// <returns>NLSmartString indicating the error</returns>
        private NLSmartString getLocationErrorString(ColumnType invalidValue)
        {
            // Gives Err_InvalidNumber for every column.
            NLSmartString error = SCS900Strings.Err_InvalidNumber;

            return error;
        }

        protected void UpdatePointInformation()
        {
            // The previous m_currentPoint is kept when the manager returns no current point.
            IPointItem newpoint = m_pointManager.GetCurrentPoint();

            if (newpoint != null)
            {
                m_currentPoint = m_pointManager.GetCurrentPoint();
            }

            // Everything starts hidden, and each branch below shows only the controls for its
            // point type; a point without a record shows nothing.
            HideAllFields();

            if (m_currentPoint.pointRecord == null)
            {
                return;
            }

            // The editable and static controls get the same text, so either can be shown without
            // another refresh.
            m_nameTextControl.ValueText = m_nameStatic.StaticText = NLSmartString.FromFixedText(m_currentPoint.PointName);
            m_codeTextControl.ValueText = m_codeStatic.StaticText = NLSmartString.FromFixedText(m_currentPoint.PointCode);
            m_northTextControl.ValueText = m_northStatic.StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eNorthRawCoordinate).ToString(m_currentPoint.Northing, true);
            m_eastTextControl.ValueText = m_eastStatic.StaticText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.eEastRawCoordinate).ToString(m_currentPoint.Easting, true);
            m_elevStatic.StaticText = m_elevationTextControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ePointHeight).ToString(m_currentPoint.Elevation, true);
            m_EnterHeightOrElevationControl.SetHeightElevation(m_currentPoint.AntTargetHeight, m_currentPoint.Elevation);

            // Control points from a read-only document show static values only and no save button;
            // other control points can edit name, code, coordinates and elevation.
            if (m_currentPoint.PointType == PointTypeFilter.eControlPointType)
            {
                m_pointTypeStatic.StaticText = SCS900Strings.Lbl_ControlPoint;

                if (m_currentPoint.pointRecord.IsControlPoint() &&
                    m_currentPoint.pointRecord.OwnerDocument != null &&
                    m_currentPoint.pointRecord.OwnerDocument.IsReadOnly())
                {
                    // read only control points only display their values
                    m_nameStatic.Visible = true;
                    m_codeStatic.Visible = true;
                    m_northStatic.Visible = true;
                    m_eastStatic.Visible = true;
                    m_elevCompoundControl.VisibleInLayout = true;
                    m_elevStatic.Visible = true;
                }
                else
                {
                    m_nameTextControl.Visible = true;
                    m_codeTextControl.Visible = true;
                    m_northTextControl.Visible = true;
                    m_eastTextControl.Visible = true;
                    m_elevCompoundControl.VisibleInLayout = true;
                    m_elevationTextControl.Visible = true;
                    m_saveBtnGroup.VisibleInLayout = true;
                }

                return;
            }

            if (m_currentPoint.PointType == PointTypeFilter.eDesignPointType)
            {
                // Design points from an import document are read-only and labelled as DXF points;
                // other design points are fully editable.
                if (m_currentPoint.pointRecord.OwnerDocument.DocumentType == GCDocumentType.eImport)
                {
                    m_pointTypeStatic.StaticText = SCS900Strings.Lbl_DXFPoint;
                    m_nameStatic.Visible = true;
                    // An empty code shows UNKNOWN_TEXT in the static control, while the editable
                    // code text stays empty.
                    if (m_currentPoint.PointCode == string.Empty)
                    {
                        m_codeStatic.StaticText = NLSmartString.FromFixedText(UNKNOWN_TEXT);
                    }
                    m_codeStatic.Visible = true;
                    m_northStatic.Visible = true;
                    m_eastStatic.Visible = true;
                    m_elevCompoundControl.VisibleInLayout = true;
                    m_elevStatic.Visible = true;
                    return;
                }

                m_pointTypeStatic.StaticText = SCS900Strings.Lbl_DesignPoint;
                m_nameTextControl.Visible = true;
                m_codeTextControl.Visible = true;
                m_northTextControl.Visible = true;
                m_eastTextControl.Visible = true;
                m_elevCompoundControl.VisibleInLayout = true;
                m_elevationTextControl.Visible = true;
                m_saveBtnGroup.VisibleInLayout = true;
                return;
            }
            else if (m_currentPoint.PointType == PointTypeFilter.eMeasuredPointType)
            {
                m_pointTypeStatic.StaticText = SCS900Strings.Lbl_MeasurePoint;
                // Here isControlPoint is true when the record type is PointWithLLH. Such points
                // edit elevation in the elevation row, and the others use the height/elevation
                // control; the coordinates of measured points are always read-only.
                bool isControlPoint = false;
                if (m_pointManager.GetCurrentPoint().pointRecord[PointAttributes.RecordType] != null)
                {
                    isControlPoint = ((JOB_POINT_RECORD_TYPE)m_pointManager.GetCurrentPoint().pointRecord[PointAttributes.RecordType]).ePointRecType == jobPointRecType.PointWithLLH;
                }

                if (isControlPoint)
                {
                    m_nameTextControl.Visible = true;
                    m_codeTextControl.Visible = true;

                    Displey3dControl();

                    m_northStatic.Visible = true;
                    m_eastStatic.Visible = true;
                    m_elevCompoundControl.VisibleInLayout = true;
                    m_elevationTextControl.Visible = true;
                    m_saveBtnGroup.VisibleInLayout = true;

                    return; // all display changes done
                }

                m_nameTextControl.Visible = true;
                m_codeTextControl.Visible = true;

                Displey3dControl();

                m_northStatic.Visible = true;
                m_eastStatic.Visible = true;
                m_EnterHeightOrElevationControl.VisibleInLayout = true;
                m_saveBtnGroup.VisibleInLayout = true;
                return;
            }
            else if (m_currentPoint.PointType == PointTypeFilter.eParameterPointType)
            {
                // Parameter points get the same layout as measured points without an LLH record,
                // under the stakeout label.
                m_pointTypeStatic.StaticText = SCS900Strings.Lbl_StakeoutPoint;
                m_nameTextControl.Visible = true;
                m_codeTextControl.Visible = true;

                Displey3dControl();

                m_northStatic.Visible = true;
                m_eastStatic.Visible = true;
                m_EnterHeightOrElevationControl.VisibleInLayout = true;
                m_saveBtnGroup.VisibleInLayout = true;
                return;
            }

            // Any other type is read-only. It gets the height control and a save button only when
            // its elevation is not exactly MISSING_DOUBLE.
            m_pointTypeStatic.StaticText = NLSmartString.FromFixedText(UNKNOWN_TEXT);
            m_nameStatic.Visible = true;
            if (m_currentPoint.PointCode == string.Empty)
            {
                m_codeStatic.StaticText = NLSmartString.FromFixedText(UNKNOWN_TEXT);
            }
            m_codeStatic.Visible = true;
            m_northStatic.Visible = true;
            m_eastStatic.Visible = true;

            // Exact equality with the marker, unlike the IsMissingValue checks used elsewhere.
            if (m_currentPoint.Elevation == MISSING_DOUBLE)
            {
                m_elevCompoundControl.VisibleInLayout = true;
                m_elevStatic.StaticText = NLSmartString.FromFixedText(UNKNOWN_TEXT);
                m_elevStatic.Visible = true;
                return;
            }

            m_EnterHeightOrElevationControl.VisibleInLayout = true;
            m_saveBtnGroup.VisibleInLayout = true;
        }

        private void Displey3dControl()
        {
            // Shows the FXL code button when the FXL file has at least one code list and
            // AdvancedMeasurement or Measure is licensed. With three code lists and a licence the
            // button appears at i = 0 and the loop breaks; without a licence all three passes show
            // nothing; with no code lists the loop never runs.
            int iTotalCodeAttributes = SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.Count();
            int i = 0;

            while (iTotalCodeAttributes > i)
            {
                if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement) ||
                    GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure))
                {
                    {
                        m_findSpacer.VisibleInLayout = true;
                        m_findMenuButtonGroup.VisibleInLayout = true;
                        break;
                    }
                }
                i++;
            }
        }

        protected override bool OnAction()
        {
            // A new action never starts in save mode, and the back button is shown so the user can
            // step to earlier points.
            m_bCanReselectTaskOnBack = false;

            ShowBackButton(true);

            return true;
        }

        protected override void OnDestroyPanel()
        {
            base.OnDestroyPanel();
        }

        protected override bool OnBack()
        {
            // The flag is false outside a save, so OnValidateData takes its discard-prompt path,
            // and a No answer stops the move.
            if (!PerformDataValidation())
            {
                return false;
            }

            // Stops when there is no previous point.
            if (!m_pointManager.MovePreviousPoint())
            {
                return false;
            }

            // At the first point the back button is hidden because there is nothing earlier to
            // move to.
            if (m_pointManager.GetIndexOf(m_pointManager.GetCurrentPoint()) == 0)
            {
                ShowBackButton(false);
                RefreshPanelButtons();
            }

            OnUpdateOpenedTaskPanel();

            // Every path returns false; moving between points is done here through the point
            // manager and the panel refresh.
            return false;
        }

        protected override void OnUpdateOpenedTaskPanel()
        {
            // Refreshes the fields for the manager's current point before the panel is redrawn.
            UpdatePointInformation();

            RefreshPanelDisplay();
        }

        #endregion

        #region Private Methods

        private void OnSelectCode(object sender, EventArgs e)
        {
            // Each of the two code-button handlers runs the same code selection; they differ only
            // in the platform layout that added them.
            OnChangeCode();
        }

        private void OnCreateGCPointFromCode(object sender, EventArgs e)
        {
            OnChangeCode();
        }

        private void OnNorthingTextChanged(object sender, EventArgs e)
        {
            UpdateSurfaceElevation();
        }

        private void OnEastingTextChanged(object sender, EventArgs e)
        {
            UpdateSurfaceElevation();
        }

        private void OnUpdateElevationFromSurface_TextChanged(object sender, EventArgs e)
        {
            UpdateSurfaceElevation();
        }

        private bool HasValidElevation(IGCPoint point)
        {
            // True when the point exists and its location has a non-missing z; the cast requires
            // the point to implement INLPointLocation.
            return point != null && !NLConstants.IsMissingValue(((INLPointLocation)point).Location.z);
        }

        private void HideAllFields()
        {
            // The name, code and coordinate rows keep their labels and hide only their value
            // controls, while the find, height, elevation and save rows are removed from the
            // layout.
            m_nameStatic.Visible = false;
            m_nameTextControl.Visible = false;
            m_codeStatic.Visible = false;
            m_codeTextControl.Visible = false;
            m_findSpacer.VisibleInLayout = false;
            m_findMenuButtonGroup.VisibleInLayout = false;
            m_northStatic.Visible = false;
            m_northTextControl.Visible = false;
            m_eastStatic.Visible = false;
            m_eastTextControl.Visible = false;
            m_EnterHeightOrElevationControl.VisibleInLayout = false;
            m_elevCompoundControl.VisibleInLayout = false;
            m_elevStatic.Visible = false;
            m_elevationTextControl.Visible = false;
            m_saveBtnGroup.VisibleInLayout = false;
        }

        /// <summary>
        /// Checks a changed height or elevation value and asks the user whether
        /// the change should be discarded.
        /// </summary>
        private void ValidateHasTextChanged(object sender, EventArgs e)
        {
            // The values and mode are read before parsing so that a Yes answer can write them
            // back.
            double dCurrentHeightCtrlHeight = m_EnterHeightOrElevationControl.GetCurrentHeight();
            double dCurrentHeightCtrlElevation = m_EnterHeightOrElevationControl.GetCurrentElevation();
            DoubleValueType currentType = m_EnterHeightOrElevationControl.GetCurrentType();
            double dValueReturned;

            // Nothing happens when the value is unchanged, when no edit has been made since the
            // last prompt, or while a save is running.
            if (m_EnterHeightOrElevationControl.Parse(out dValueReturned))
            {
                if (!HasHeightOrElevationValueChanged(dValueReturned))
                {
                    return;
                }

                if (!m_bHeightElevationHasFocus || m_bCanReselectTaskOnBack)
                {
                    return;
                }

                // Clearing the flag first means the prompt does not come back until the value is
                // edited again.
                m_bHeightElevationHasFocus = false;
                // Yes writes the height, elevation and mode read at the start back into the
                // control; No closes the drop-down and sets the flag again, so a later arrow click
                // asks again.
                if (ShowYesNoMessage(
                        SCS900Strings.Warning_ChangesNotSaved) == MessageBoxResultType.eYes)
                {
                    // restore old values we are bound to ignore the selection
                    m_EnterHeightOrElevationControl.SetHeightElevation(
                        dCurrentHeightCtrlHeight,
                        dCurrentHeightCtrlElevation);
                    m_EnterHeightOrElevationControl.SetCurrentType(
                        currentType);
                }
                else
                {
                    // this was necessary to prevent an 
                    // infinite loop of un-needed save clicks
                    m_EnterHeightOrElevationControl.
                        CloseDropDown();
                    m_bHeightElevationHasFocus = true;
                }
            }
            else
            {
                // Text that does not parse is reported and the drop-down is closed; the focus flag
                // is left as it was.
                ShowErrorMessage(SCS900Strings.Err_InvalidNumber);
                m_EnterHeightOrElevationControl.CloseDropDown();
            }
        }

        /// <summary>
        /// Called when the save control has been clicked.
        /// Validates the entered data and saves the changed fields of the current point.
        /// </summary>
        private void OnSavePointInformationClicked(object sender, EventArgs e)
        {
            // Switches OnValidateData into full validation for this save.
            m_bCanReselectTaskOnBack = true;

            // Each save starts with no recorded changes, which lets validation use Add for every
            // field.
            m_dataEntered.Clear();

            // validate the data because the user definitly wants to save
            if (!PerformDataValidation())
            {
                // On failure the normal mode is restored so that Back asks about discarding again.
                m_bCanReselectTaskOnBack = false;
                return;
            }

            // it is a good state so we can save it.
            EditedPoint point = new EditedPoint();

            point.originalPoint = m_pointManager.GetCurrentPoint();

            point.changedFields = m_dataEntered;

            // Only height, elevation and code changes mark the task data as changed; name and
            // coordinate edits do not.
            if (m_dataEntered.ContainsKey(ColumnType.eAntTargetHeight) ||
                m_dataEntered.ContainsKey(ColumnType.eElevation) ||
                m_dataEntered.ContainsKey(ColumnType.ePointCode))
            {
                SetData(SCS900Tasks_Common_WorkflowArgs.TaskDataChanged, true);
            }

            m_pointManager.SavePoint(point);

            // Reloads the fields from the manager's current point after saving, so later change
            // checks compare with the saved values.
            UpdatePointInformation();
            RefreshPanelDisplay();

            // The picked code state is used up by this save and cleared, so the next validation
            // reads the typed code text instead.
            SetBoolParamValue(PointManagerWorkflowArgs.FXLCodeUpdated, false);

            SetData(PointManagerWorkflowArgs.FxlAttributes, null);

            m_bCanReselectTaskOnBack = false;
            return;
        }

        #endregion
    }
}
