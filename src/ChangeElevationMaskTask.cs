/*
 * Lets the user view and change the receivers' elevation mask through one editable field.
 * OnCreatePanel reads the current mask into ElevationMask and shows it. OnValidateData parses the
 * entered text back into ElevationMask. OnAction sends the stored value to the receivers.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

class ChangeElevationMaskTask : WorkflowPanelTask
{
    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Item_ChangeElevationMask; }
    }

    protected IGCEditableTextControl MaskTextControl;       //IGC Editable Integer Control(ValueText = textbox property)

    //Default Value 10 Degrees
    protected int ElevationMask = 10;


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="args"></param>
    public ChangeElevationMaskTask(IWorkflowArgs args)
        : base(args)
    {

        SetActionButtonText(SCS900Strings.Btn_OK);
    }

    /// <summary>
    /// Sends whatever ElevationMask holds: the value parsed by OnValidateData, or, if that has not
    /// run, the receiver value read when the panel was built.
    /// </summary>
    protected override bool OnAction()
    {
        GPSInterface.TheReceivers.ChangeReceiverElevationMask(ElevationMask);
        return true;
    }

    /// <summary>
    /// The control is kept in MaskTextControl so that OnValidateData can read its text later.
    /// </summary>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        MaskTextControl = UIFactory.CreateEditableTextControl(true);
        MaskTextControl.Enabled = true;
        MaskTextControl.LabelText = SCS900Strings.Lbl_ElevationMask;

        // Initialize UI elements.
        ElevationMask = GPSInterface.TheReceivers.GetElevationMask();
        MaskTextControl.ValueText = NLSmartString.From(ElevationMask);

        panel.AddControl(MaskTextControl);
        return true;
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;

        // Empty text is rejected with Err_NotAValidValue before any parsing is tried.
        if (MaskTextControl.ValueText.IsEmpty())
        {
            errorMsg = SCS900Strings.Err_NotAValidValue;
            return false;
        }

        //Get the converted value back to the field
        ElevationMask = Formatters.Instance.GetIntFormatter(IntFormatTypes.Elevation, new MinMaxValidator<int>(0, 90)).FromString(MaskTextControl.ValueText.ToString());

        // ElevationMask now holds the entry, parsed with the elevation integer formatter and a 0
        // to 90 validator; for example, the text "15" sets it to 15.
        return true;
    }
}
