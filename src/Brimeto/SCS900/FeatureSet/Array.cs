/*
 * Builds a workflow panel where the user either sets an elevation to a new value or enters an
 * offset, and writes the choice back into the workflow data. The panel task reads its initial
 * value and flags from that shared data when the panel is created, shows them in a two-option
 * radio group and stores the result again during validation. The workflow runs this single task as
 * both its first and last step.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Testing;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Localization;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Guidance;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Features;
using Brimeto.SCS900.Framework.GPS;
using Brimeto.SCS900.Framework.ColorAssignments;
using Brimeto.SCS900.Framework.Analytics;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.Data.Job;
using Brimeto.SCS900.Survey;
using Brimeto.SCS900.Framework.Coordinates;
using Brimeto.SCS900.Hardware.GPS;
using Brimeto.SCS900.Features;
using Brimeto.SCS900.DataModel;

using Brimeto.SCS900.Framework.Cordova;

using Brimeto.SCS900.Resources;

/// <summary>
/// Reads all its inputs from workflow data with GetData and returns results only through SetData in
/// OnValidateData.
/// </summary>
internal class StakeElevationTask : WorkflowPanelTask
{
	/// <summary>
	/// Index 0 is the change-to option and index 1 the offset option; OnValidateData depends on
	/// this order.
	/// </summary>
	protected IGCRadioButtonGroupControl ElevationOptions;

	protected IGCStaticTextControl PromptText;

	protected IGCEditableTextControl ChangeValueInput;

	protected IGCEditableTextControl OffsetValueInput;

	public override NLSmartString TaskName => SCS900Strings.Item_StakePointElevetion;

	public StakeElevationTask(IWorkflowArgs e) : base(e)
	{
		SetActionButtonText(SCS900Strings.Btn_OK);
	}

	/// <summary>
	/// No work is done here, because OnValidateData has already stored the entered value.
	/// </summary>
	protected override bool OnAction()
	{
		return true;
	}

	protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
	{
		PromptText = UIFactory.CreateStaticTextControl();
		// The cast requires this data entry to hold a double; any other value throws.
		PromptText.StaticText = SCS900Strings.Lbl_OriginalPointPromptFormat(Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance3D).ToString((double)GetData(XorStringDecoder.Decode("ZYX_<b", 62441))));
		PromptText.IsMultiLine = true;
		panel.AddControl(PromptText);
		ElevationOptions = UIFactory.CreateRadioButtonGroupControl();
		ElevationOptions.AddRadioButton(SCS900Strings.Lbl_ChangeElevationTo);
		ChangeValueInput = UIFactory.CreateEditableTextControl(true);
		((IGCLabeledControl)ChangeValueInput).ValueWidthType = UIControlWidthType.ExtendedMediumWidth;
		// AttachControls uses the index of the radio button just added, so each input must be
		// attached right after its button.
		ElevationOptions.AttachControls(0, ChangeValueInput);
		ElevationOptions.AddRadioButton(SCS900Strings.Lbl_OffsetElevation);
		OffsetValueInput = UIFactory.CreateEditableTextControl(true);
		((IGCLabeledControl)OffsetValueInput).ValueWidthType = UIControlWidthType.ExtendedMediumWidth;
		ElevationOptions.AttachControls(1, OffsetValueInput);
		// The same stored value prefills only one input. When the flag is false it goes into the
		// change field in relative-height format with option 0 selected. Otherwise it goes into
		// the offset field as a distance with option 1 selected.
		if (!(bool)GetData(XorStringDecoder.Decode("YXW_<c", 63436)))
		{
			ChangeValueInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.RelativeHeightRange3D).ToString((double)GetData(XorStringDecoder.Decode("WVU_<e", 61645)));
			ElevationOptions.SelectedIndex = 0;
		}
		else
		{
			OffsetValueInput.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance3D).ToString((double)GetData(XorStringDecoder.Decode("WVU_<e", 61645)));
			ElevationOptions.SelectedIndex = 1;
		}
		// This flag overrides the choice above: option 0 is forced and the offset button is
		// disabled.
		if ((bool)GetData(XorStringDecoder.Decode("XWV_<d", 60499)))
		{
			ElevationOptions.SelectedIndex = 0;
			ElevationOptions.EnableRadioButton(1, enable: false);
		}
		// This entry may be missing, so it is checked for null before the cast. Cancel is hidden
		// only when the entry is present and true.
		if (GetData(XorStringDecoder.Decode("YXW_*}", 58150)) != null && (bool)GetData(XorStringDecoder.Decode("YXW_*}", 58150)))
		{
			ShowCancelButton(show: false);
		}
		panel.AddControl(ElevationOptions);
		return true;
	}

	protected override bool OnValidateData(out NLSmartString errorMsg)
	{
		double value = default(double);
		IDataValidation doubleValidator = Validators.Instance.GetDoubleValidator(DoubleValidateTypes.AllowAnyValue);
		if (ElevationOptions.SelectedIndex == 0 && !doubleValidator.Validate(((object)ChangeValueInput.ValueText).ToString()))
		{
			errorMsg = SCS900Strings.Err_NotAValidValue;
			return false;
		}
		// Any selection other than 0 takes its text from the offset input.
		string text = ((ElevationOptions.SelectedIndex != 0) ? ((object)OffsetValueInput.ValueText).ToString() : ((object)ChangeValueInput.ValueText).ToString());
		if (!doubleValidator.Validate(((object)text).ToString()))
		{
			errorMsg = SCS900Strings.Err_NotAValidValue;
			return false;
		}
		// The text from both options is parsed with the distance formatter.
		value = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Distance3D).FromString(text);
		SetData(XorStringDecoder.Decode("WVU_<e", 61645), value);
		// For example, choosing offset and entering 0.5 stores 0.5 and true, so reopening the
		// panel prefills the offset field with option 1 selected.
		SetData(XorStringDecoder.Decode("YXW_<c", 63436), (ElevationOptions.SelectedIndex == 1) ? true : false);
		errorMsg = null;
		return true;
	}
}

namespace Brimeto.SCS900.FeatureSet
{
    public class ChangeStakeElevationWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName { get { return SCS900Strings.Item_StakePointElevetion; } }

        public ChangeStakeElevationWorkflow(IWorkflowArgs args)
            : base(args)
        {
            // The same task instance is both initial and final, so the workflow is this one panel.
            var task = new StakeElevationTask(args);
            AddInitialTask(task);
            SetFinalTask(task);
        }
        
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
