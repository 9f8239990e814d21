/*
 * Two attribute editors build form controls for an attribute and check the user's input back into
 * it. Each constructor fills its controls from the attribute's user value, falling back to the
 * default. GetUIControls hands the controls to the form in display order, and ApplyValue is called
 * later to validate and commit. The integer editor parses its text with the shared integer
 * formatter and enforces optional min/max limits. The file editor shows only the file name and
 * gets its path from a file-selection workflow that the owning feature runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

// Attribute parameter
internal class IntegerAttributeControl : AttributeControl
{
    /// <summary>
    /// Created in the constructor; holds the typed text that ApplyValue parses later.
    /// </summary>
    protected IGCEditableTextControl ValueTextControl = null;
    protected NLSmartString ToSmartString(int value)
    {
        return NLSmartString.From(value);
    }
    public IntegerAttributeControl(IGCUIFactory uiFactory, FXLAttribute attr) : base(uiFactory, attr)
    {
        ValueTextControl = uiFactory.CreateEditableTextControl(true);
        ValueTextControl.LabelText = (NLSmartString)NLSmartString.FromFixedText(attr.m_sName);
        ValueTextControl.ValueWidthType = UIControlWidthType.Small;
        FXLIntegerAttribute iAttr = (FXLIntegerAttribute)DataAttribute;
        // A user value wins over the default. If neither exists, the box starts blank, and
        // ApplyValue rejects that as an invalid number.
        if (iAttr.IsUserValueAvailable())
        {
            ValueTextControl.ValueText = ToSmartString(iAttr.GetUserValue());
        }
        else if (!iAttr.IsDefaultValueEmpty())
        {
            ValueTextControl.ValueText = ToSmartString(iAttr.m_nDefaultValue);
        }
    }

    public override IEnumerable<IGCUIControl> GetUIControls()
    {
        yield return ValueTextControl;
    }

    public override bool ApplyValue(out NLSmartString errorMessage)
    {
        errorMessage = NLSmartString.Empty;

        FXLIntegerAttribute iAttr = (FXLIntegerAttribute)DataAttribute;
        IDoubleFormatter formatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Integer);
        double iValue;
        // Any parse exception becomes the missing-value sentinel, so unparseable text and empty
        // text take the same error path below.
        try
        {
            iValue = formatter.FromString(ValueTextControl.ValueText.ToString());
        }
        catch (Exception)
        {
            iValue = NLConstants.MissingValue;
        }
        if (NLConstants.IsMissingValue(iValue))
        {
            errorMessage = SCS900Strings.Err_InvalidNumber;
            // Invalid input clears any stored user value, while an out-of-range value below leaves
            // the old user value in place.
            DataAttribute.DeleteUserValue();
            return false;
        }
        if (iAttr.HasValuelimit())
        {
            // Bounds are inclusive: with min 1 and max 10, input 10 passes and 11 fails.
            if (iValue < iAttr.m_nMinValue || iValue > iAttr.m_nMaxValue)
            {
                errorMessage = SCS900Strings.Err_ValueOutsideMinMaxRangeFormat(
                NLSmartString.From(iAttr.m_nMinValue),
                NLSmartString.From(iAttr.m_nMaxValue));
                return false;
            }
        }
        // The value is cast to int and stored only after every check has passed.
        iAttr.SetUserValue((int)iValue);
        return true;
    }

}

// Attribute parameter
internal class FileAttributeControl : AttributeControl
{
    /// <summary>
    /// Full path; the text box shows only its Path.GetFileName part, so a path ending in
    /// "\\a\\b.txt" shows "b.txt".
    /// </summary>
    protected string filePath;
    protected IGCStaticTextControl labelControl;
    protected IGCEditableTextControl fileNameControl;
    protected IGCBitmapButtonControl browseButton;
    protected IGCStaticNewLineControl newLineControl;
    protected IFeature feature;
    public FileAttributeControl(IGCUIFactory uiFactory, FXLAttribute attr, IFeature feature) : base(uiFactory, attr)
    {
        FXLFileAttribute fAttr = DataAttribute as FXLFileAttribute;
        filePath = fAttr.m_sDefault;
        if (fAttr.IsUserValueAvailable()) filePath = fAttr.GetUserValue();
        this.feature = feature;

        labelControl = uiFactory.CreateStaticTextControl();
        labelControl.AutoWidth = 25;
        labelControl.StaticText = (NLSmartString)NLSmartString.FromFixedText(attr.m_sName);

        fileNameControl = uiFactory.CreateEditableTextControl();
        fileNameControl.AutoWidth = 65;
        fileNameControl.ValueWidthType = UIControlWidthType.XXSmall;
        fileNameControl.ReadOnly = true;
        if (!string.IsNullOrEmpty(filePath)) fileNameControl.ValueText = (NLSmartString)NLSmartString.FromFixedText(Path.GetFileName(filePath));
        // The box is read-only, so an edit attempt is deferred with BeginInvoke; focus then moves
        // to the browse button and the picker opens after the current event finishes.
        fileNameControl.ValueEditing += (o, e) =>
        {
            uiFactory.GetActiveForm().BeginInvoke((Action)(() =>
            {
                browseButton.Focus();
                SelectFile();
            }));
        };

        browseButton = uiFactory.CreateFileBrowseBitmapControl();
        browseButton.AutoWidth = 10;
        browseButton.Click += (o, e) => SelectFile();

        newLineControl = uiFactory.CreateStaticNewLineControl();
    }

    protected void SelectFile()
    {
        // Builds the picker's start folder from the project path, the selected site and a name
        // built around the selected work order's value.
        var proUnits = Path.Combine(AllSiteSettings.ProjectPath, OpenWOWorkflowArgs.SelectedSite.StringValue);
        proUnits = Path.Combine(proUnits, XorStringDecoder.Decode("", 59145) + OpenWOWorkflowArgs.SelectedWorkOrder.Value + XorStringDecoder.Decode("", 63597));
        IWorkflow flow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ElectronicAsBuiltDescandentWorkflow1);

        flow.Args.SetData(XorStringDecoder.Decode("", 58006), false);
        flow.Args.SetData(XorStringDecoder.Decode("", 62868), true);
        flow.Args.SetData(XorStringDecoder.Decode("", 60001), new List<string> { XorStringDecoder.Decode("", 60393) });
        flow.Args.SetData(XorStringDecoder.Decode("", 58363), new List<NLSmartString> { SCS900Strings.Filter_All_Files });
        flow.Args.SetData(XorStringDecoder.Decode("", 62415), proUnits);
        // The current path is passed in only when one exists, under the same key the result is
        // read from below.
        if (!string.IsNullOrEmpty(filePath)) flow.Args.SetData(XorStringDecoder.Decode("", 58335), filePath);
        // The result is read right after this call, so the call must return only once the workflow
        // has finished.
        feature.ExecuteWorkflow(flow);
        var filepath = (string)flow.Args.GetData(XorStringDecoder.Decode("", 58335));
        // An empty or missing result, such as a cancelled selection, keeps the previous path and
        // display text.
        if (!string.IsNullOrEmpty(filepath))
        {
            filePath = filepath;
            if (!string.IsNullOrEmpty(filePath)) fileNameControl.ValueText = (NLSmartString)NLSmartString.FromFixedText(Path.GetFileName(filePath));
        }
    }
    public override IEnumerable<IGCUIControl> GetUIControls()
    {
        yield return labelControl;
        yield return fileNameControl;
        yield return browseButton;
        yield return newLineControl;
    }

    /// <summary>
    /// Reports success with an empty message in every case.
    /// </summary>
    public override bool ApplyValue(out NLSmartString errorMessage)
    {
        errorMessage = NLSmartString.Empty;
        return true;
    }
}
