/*
 * Shows and stores the offset line settings in a workflow panel. OnCreatePanel builds controls for
 * horizontal offset, direction, vertical offset by distance or slope, and a record checkbox, and
 * fills each one from the static OffsetLineWorkflowArgs parameters. OnValidateData reads the
 * controls back into those parameters, so it depends on OnCreatePanel having created the controls
 * first.
 */
using System;

using Brimeto.Notelib;
using Brimeto.SCS900.Resources;

using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Persistence.Measurements;
using Brimeto.SCS900.Framework.Cogo.PointsMath;

class OffsetLinePanelTask : WorkflowPanelTask
{
    IGCEditableTextControl hOffset;
    IGCComboBoxControl directionCb;
    IGCCheckBoxGroupControl recordMeasuredCoordinates;
    IGCEnterSlopeControl heightOffsetControl;
    protected IGCLabeledValueControl VerticalOffsetControl;
    public OffsetLinePanelTask(IWorkflowArgs argIn)
        : base(argIn)
    {

    }

    public override Brimeto.Notelib.NLSmartString TaskName
    {
        get 
        {
            return SCS900Strings.Workflow_OffsetLineSettings;
        }
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        //Intializing Offset controls
        this.hOffset = UIFactory.CreateEditableTextControl(true);
        this.hOffset.LabelText = SCS900Strings.Lbl_HorizontalOffset;
        // Shows the absolute value, so a left offset stored as negative reappears as a positive
        // distance.
        this.hOffset.ValueText = OffsetLineWorkflowArgs.HOffset.AbsoluteValueWithUnit;
        panel.AddControl(this.hOffset);

        this.directionCb = UIFactory.CreateComboBoxControl();
        this.directionCb.WidthType = UIControlWidthType.Short;
        this.directionCb.LabelText = SCS900Strings.HorizontalOffsetDirection;
        this.directionCb.AddItem(SCS900Strings.Left);
        this.directionCb.AddItem(SCS900Strings.Right);

        // The item order sets the direction code: index 0 is Left and 1 is Right.
        this.directionCb.SelectedIndex = OffsetLineWorkflowArgs.OffsetDirection.IntValue;
        panel.AddControl(this.directionCb);

        // Initializing height offset control
        this.heightOffsetControl = UIFactory.CreateEnterSlopeControl(true, true);
        // The slope control is wrapped in a labelled control, and only the wrapper is added to the
        // panel.
        this.VerticalOffsetControl = UIFactory.CreateLabeledValueControl(SCS900Strings.Lbl_VerticalOffset, this.heightOffsetControl);
        this.heightOffsetControl.VDist = OffsetLineWorkflowArgs.VOffsetDist.DoubleValue;
        this.heightOffsetControl.Slope = OffsetLineWorkflowArgs.VOffsetSlope.DoubleValue;
        this.VerticalOffsetControl.ValueWidthType = UIControlWidthType.LongUsingTotal;
        this.VerticalOffsetControl.DisplayCheckbox = false;
        // The stored integer is cast back to the slope method that OnValidateData saved.
        this.heightOffsetControl.SlopeMethodValue = (Brimeto.SCS900.UI.SlopeMethod)OffsetLineWorkflowArgs.VOffsetFormatType.IntValue;
        panel.AddControl(this.VerticalOffsetControl);

        this.recordMeasuredCoordinates = UIFactory.CreateCheckBoxGroupControl();
        this.recordMeasuredCoordinates.AddCheckBox(SCS900Strings.Lbl_RecordMeasuredLine);
        recordMeasuredCoordinates.SetChecked(0, OffsetLineWorkflowArgs.RecordPoint.BoolValue);
        panel.AddControl(this.recordMeasuredCoordinates);
        return true;
    }

    /// <summary>
    /// Returns true for any non-null point and false for null.
    /// </summary>
    private bool CheckTrue(IGCPoint point)
    {
        if (point != null)
        {
            return true;
        }
        return false;
    }

    protected override bool OnValidateData(out Brimeto.Notelib.NLSmartString errorMsg)
    {
        errorMsg = NLSmartString.Empty;

        SetIntParamValue(OffsetLineWorkflowArgs.OffsetDirection, this.directionCb.SelectedIndex);

        SetParamValue(OffsetLineWorkflowArgs.HOffset, this.hOffset.ValueText);
        // Invalid slope input rejects the panel, but the direction and horizontal offset have
        // already been stored at this point.
        bool Valid = heightOffsetControl.RecalculateSlope();
        if (Valid == false)
        {
            errorMsg = SCS900Strings.Err_NotAValidValue;
            return false;
        }
        // Left is stored as a negative offset: entering 2.5 with Left gives HOffset -2.5.
        if (OffsetLineWorkflowArgs.OffsetDirection.IntValue == 0)
            SetDoubleParamValue(OffsetLineWorkflowArgs.HOffset, OffsetLineWorkflowArgs.HOffset.DoubleValue * -1);
        SetIntParamValue(OffsetLineWorkflowArgs.VOffsetFormatType, (int)this.heightOffsetControl.SlopeMethodValue);

        SetDoubleParamValue(OffsetLineWorkflowArgs.VOffsetDist, heightOffsetControl.VDist);
        SetDoubleParamValue(OffsetLineWorkflowArgs.VOffsetSlope, heightOffsetControl.Slope);
        // An entered vertical distance is used directly. Otherwise the vertical offset is derived
        // from the slope, using the absolute horizontal offset so a left offset keeps the slope's
        // sign: HOffset -2.5 and slope 0.02 give 0.05.
        if (heightOffsetControl.VDist != NLConstants.MissingValue)
            SetDoubleParamValue(OffsetLineWorkflowArgs.VOffset, heightOffsetControl.VDist);
        else
            SetDoubleParamValue(OffsetLineWorkflowArgs.VOffset, Math.Abs(OffsetLineWorkflowArgs.HOffset.DoubleValue) * heightOffsetControl.Slope);
        SetBoolParamValue(OffsetLineWorkflowArgs.RecordPoint, recordMeasuredCoordinates.IsChecked(0));
        return true;
    }

    /// <summary>
    /// Does no further work, because the parameters were already written during validation.
    /// </summary>
    protected override bool OnAction()
    {
        return true;
    }

}
