/*
 * Builds and validates the settings panel for GPS calibration. When the panel is created, it fills
 * a geoid file combo box from the projection engine, and it fills two tolerance text fields, a
 * point-count combo box and a fixed-scale check box from the shared GPS settings args. On
 * validation it writes the edited values back into those same args. The fields hold the controls
 * from OnCreatePanel until OnValidateData, so OnCreatePanel must run first, and OnAction does no
 * work.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

internal class GpsCalibrationPanelTask : WorkflowPanelTask
{
    /// <summary>
    /// These control references are set in OnCreatePanel and read back in OnValidateData, and they
    /// are null until the panel is created.
    /// </summary>
    private IGCComboBoxControl geoidComboBox;
    private IGCEditableTextControl horizontalToleranceText;
    private IGCEditableTextControl verticalToleranceText;
    private IGCComboBoxControl inclinedPlanePointsComboBox;
    private IGCCheckBoxGroupControl scaleFactorCheckBoxGroup;

    public override NLSmartString TaskName
    {
        get
        {
            // Only the horizontal tolerance is checked for validity, yet the summary shows both
            // the horizontal and the vertical values.
            if (WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH.IsValid)
            {
                return SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_CalibrationTolerances, ToleranceSummary);
            }

            return SCS900Strings.Lbl_CalibrationTolerances;
        }
    }

    private NLSmartString ToleranceSummary
    {
        get { return SCS900Strings.Value_GpsPrecToleranceFormat(WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH.ValueWithUnit, WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.ValueWithUnit); }
    }

    public GpsCalibrationPanelTask(IWorkflowArgs e) : base(e)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // The geo data directory is set before the geoid files are listed further down.
        Brimeto.SCS900.Framework.Data.IProjectionEngine projectionEngine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
        projectionEngine.SetGeoDataDirectory();

        geoidComboBox = UIFactory.CreateComboBoxControl();
        geoidComboBox.LabelText = SCS900Strings.Lbl_GeoidFilename;

        // Index 0 is a fixed entry with empty Text that means no geoid file, so the file at list
        // position z sits at combo index z + 1.
        FormattableText noGeoidItem = new FormattableText();
        noGeoidItem.Text = "";
        noGeoidItem.Value = SCS900Strings.Item_DoNotUseGeoidFile;
        geoidComboBox.AddItem(noGeoidItem);

        List<string> geoidNames = new List<string>();
        List<string> geoidFiles = new List<string>();
        SCS900ShapeObjectDB.Instance.GetProjectionEngine().GetAllGgfFiles(geoidNames, geoidFiles);

        int selectedIndex = 0;
        string usedGeoidFile = string.Empty;
        bool usesGeoid = false;

        // usedGeoidFile stays empty and usesGeoid stays false unless the projection is calibrated.
        if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
        {
            usesGeoid = SCS900ShapeObjectDB.Instance.GetProjectionEngine().ProjectionUsedGeoid(out usedGeoidFile);
        }

        // A calibrated projection selects the geoid it actually used, and otherwise the file name
        // saved in the args is matched, ignoring case under the current culture. With files
        // [a.ggf, b.ggf] and a saved name B.GGF, z = 1 matches and selectedIndex becomes 2. With
        // no match the selection stays on the no-geoid entry, and if several names match, the last
        // one wins.
        for (int z = 0; z < geoidFiles.Count; z++)
        {
            if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
            {
                if (usesGeoid && StringComparer.CurrentCultureIgnoreCase.Compare(geoidFiles[z], usedGeoidFile) == 0)
                {
                    selectedIndex = z + 1;
                }
            }
            else if (StringComparer.CurrentCultureIgnoreCase.Compare(geoidFiles[z], WorkflowArgs.GPSSettingsArgs.GeoidFileName.StringValue) == 0)
            {
                selectedIndex = z + 1;
            }

            FormattableText item = new FormattableText();
            item.Text = geoidNames[z];
            item.Value = NLSmartString.FromFixedText(geoidFiles[z]);
            geoidComboBox.AddItem(item);
        }

        geoidComboBox.SelectedIndex = selectedIndex;
        // When the projection is calibrated, the geoid choice is locked so it cannot differ from
        // the geoid the calibration used.
        if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
        {
            geoidComboBox.Enabled = false;
        }
        else
        {
            geoidComboBox.Enabled = true;
        }

        panel.AddControl(geoidComboBox);

        // Both fields start from the tolerance values with their units, and OnValidateData rejects
        // them only when they are empty.
        horizontalToleranceText = UIFactory.CreateEditableTextControl(true);
        verticalToleranceText = UIFactory.CreateEditableTextControl(true);
        panel.AddControl(horizontalToleranceText);
        panel.AddControl(verticalToleranceText);
        horizontalToleranceText.LabelText = SCS900Strings.Lbl_HorizontalTolerance;
        horizontalToleranceText.ValueText = WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH.ValueWithUnit;
        verticalToleranceText.LabelText = SCS900Strings.Lbl_VerticalTolerance;
        verticalToleranceText.ValueText = WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.ValueWithUnit;

        // The item order fixes the index mapping used below and in OnValidateData: Never means 0
        // points, followed by 3, 4, 5 and 10.
        inclinedPlanePointsComboBox = UIFactory.CreateComboBoxControl();
        inclinedPlanePointsComboBox.LabelText = SCS900Strings.Lbl_NumPointsForInclinedPlaneComps;
        inclinedPlanePointsComboBox.AddItem(SCS900Strings.Item_Never);
        inclinedPlanePointsComboBox.AddItem(NLSmartString.From(3));
        inclinedPlanePointsComboBox.AddItem(NLSmartString.From(4));
        inclinedPlanePointsComboBox.AddItem(NLSmartString.From(5));
        inclinedPlanePointsComboBox.AddItem(NLSmartString.From(10));

        // Any stored count other than 0, 3, 4 or 5 selects the last item, so a value such as 7 is
        // shown as 10 and saved as 10 on validation.
        if (WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane.IntValue == 0)
        {
            inclinedPlanePointsComboBox.SelectedIndex = 0;
        }
        else if (WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane.IntValue == 3)
        {
            inclinedPlanePointsComboBox.SelectedIndex = 1;
        }
        else if (WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane.IntValue == 4)
        {
            inclinedPlanePointsComboBox.SelectedIndex = 2;
        }
        else if (WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane.IntValue == 5)
        {
            inclinedPlanePointsComboBox.SelectedIndex = 3;
        }
        else
        {
            inclinedPlanePointsComboBox.SelectedIndex = 4;
        }

        panel.AddControl(inclinedPlanePointsComboBox);

        // The single check box, at index 0, mirrors UseFixedScale.
        scaleFactorCheckBoxGroup = UIFactory.CreateCheckBoxGroupControl();
        scaleFactorCheckBoxGroup.AddCheckBox(SCS900Strings.Item_SetScaleFactorTo1);
        scaleFactorCheckBoxGroup.SetChecked(0, WorkflowArgs.GPSSettingsArgs.UseFixedScale.BoolValue);
        panel.AddControl(scaleFactorCheckBoxGroup);

        return true;
    }

    /// <summary>
    /// Copies the control values into the GPS settings args and returns false with
    /// Err_NotAValidValue if either tolerance field is empty.
    /// </summary>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        string geoidName = "";
        NLSmartString geoidFileName = NLSmartString.Empty;
        FormattableText selectedGeoid = (FormattableText) geoidComboBox.SelectedItem;

        // The geoid args are written before the tolerance check, so they stay updated even when
        // validation then fails, with the item's Text going to GeoidName and its Value to
        // GeoidFileName.
        if (selectedGeoid != null)
        {
            geoidName = selectedGeoid.Text;
            geoidFileName = selectedGeoid.Value;
            SetParamValue(WorkflowArgs.GPSSettingsArgs.GeoidName, NLSmartString.FromFixedText(geoidName));
            SetParamValue(WorkflowArgs.GPSSettingsArgs.GeoidFileName, geoidFileName);
        }

        if (horizontalToleranceText.ValueText.IsEmpty() || verticalToleranceText.ValueText.IsEmpty())
        {
            errorMsg = SCS900Strings.Err_NotAValidValue;
            return false;
        }

        SetParamValue(WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH, horizontalToleranceText.ValueText);
        SetParamValue(WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV, verticalToleranceText.ValueText);

        // This is the inverse of the mapping in OnCreatePanel, and any index past 3 saves 10.
        if (inclinedPlanePointsComboBox.SelectedIndex == 0)
        {
            SetIntParamValue(WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane, 0);
        }
        else if (inclinedPlanePointsComboBox.SelectedIndex == 1)
        {
            SetIntParamValue(WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane, 3);
        }
        else if (inclinedPlanePointsComboBox.SelectedIndex == 2)
        {
            SetIntParamValue(WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane, 4);
        }
        else if (inclinedPlanePointsComboBox.SelectedIndex == 3)
        {
            SetIntParamValue(WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane, 5);
        }
        else
        {
            SetIntParamValue(WorkflowArgs.GPSSettingsArgs.NumPtTiltPlane, 10);
        }

        SetBoolParamValue(WorkflowArgs.GPSSettingsArgs.UseFixedScale, scaleFactorCheckBoxGroup.IsChecked(0));
        return true;
    }

    /// <summary>
    /// Nothing is done here because the settings are already written during OnValidateData.
    /// </summary>
    protected override bool OnAction()
    {
        return true;
    }
}
