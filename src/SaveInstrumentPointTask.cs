/*
 * SaveInstrumentPointTask is a workflow panel that saves the total station's position as a named
 * control point. OnCreatePanel builds fields for name, code and instrument height, prefilled with
 * the next free point name and the last height. OnValidateData checks the name, stores the height
 * in the setup arguments and captures name and code. OnAction depends on those values, so
 * validation must succeed first. OnAction takes a position, lowers it by the height, adds the
 * point and records it as the last station.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Configuration;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Measurement;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Setting;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.ScsLibrary;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.Instrument;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;


internal class SaveInstrumentPointTask : WorkflowPanelTask
{
    public override NLSmartString TaskName { get { return SCS900Strings.Workflow_SaveInstrumentPt; } }

    IGCEditableTextControl _controlPointName;
    IGCEditableTextControl _controlTargetName;
    IGCEditableTextControl _controlInstrumentHeight;

    /// <summary>
    /// Set only by OnValidateData after the name passes every check. OnAction refuses to run while
    /// it is null or empty.
    /// </summary>
    string createStationPointName;
    string createStationPointCode;

    /// <summary>
    /// Opens the total station setup workflow to obtain a measured instrument height.
    /// </summary>
    IGCBitmapButtonControl _instrumentHeightButton = null;

    public SaveInstrumentPointTask(IWorkflowArgs e) : base(e)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // new point name
        string newPointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName("");

        // Input point name
        _controlPointName = UIFactory.CreateEditableTextControl();
        _controlPointName.LabelText = SCS900Strings.Lbl_PointName;
        _controlPointName.ValueText = NLSmartString.FromFixedText(newPointName);
        _controlPointName.ValueWidthType = UIControlWidthType.ControlAndLabel;
        _controlPointName.MaxLength = 15;
        panel.AddControl(_controlPointName);

        // Point code
        _controlTargetName = UIFactory.CreateEditableTextControl();
        // Despite the field's name, this control collects the point code, which validation copies
        // into createStationPointCode.
        _controlTargetName.LabelText = SCS900Strings.Lbl_PointCode;
        _controlTargetName.ValueWidthType = UIControlWidthType.ControlAndLabel;
        panel.AddControl(_controlTargetName);

        // Instrument height
        _controlInstrumentHeight = UIFactory.CreateEditableTextControl(true);
        _controlInstrumentHeight.LabelText = SCS900Strings.Lbl_InstrumentHeight;
        // Prefilled with the last instrument height from the setup arguments, so it becomes the
        // default.
        _controlInstrumentHeight.ValueText = WorkflowArgs.TsSetupArgs.LastHI.ValueWithUnit;
        _controlInstrumentHeight.ValueWidthType = UIControlWidthType.ControlAndLabel;
        _instrumentHeightButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.AddNew, false);
        // The handler replaces this field's text only when the setup workflow succeeds.
        _instrumentHeightButton.Click += OnMeasuredInstrumentHeightClick;
        _controlInstrumentHeight.AddBitmapButton(_instrumentHeightButton);
        panel.AddControl(_controlInstrumentHeight);
        return true;
    }

    /// <summary>
    /// Checks run in order: empty name, invalid characters, existing name. The first two show a
    /// message and return false with errorMsg left at its default. The duplicate case instead
    /// returns its message through errorMsg.
    /// </summary>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = default(NLSmartString);
        if (_controlPointName.ValueText.IsEmpty())
        {
            ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
            return false;
        }
        //Check if the Point Name Char is valid
        if (!SCS900ShapeObjectDB.Instance.IsValidPointName(_controlPointName.ValueText.ToString(), false))
        {
            ShowErrorMessage(SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point));
            return false;
        }

        //if the point name exists, replace it with next available 
        if (SCS900ShapeObjectDB.Instance.GetPointByName(_controlPointName.ValueText.ToString()) != null)
        {
            string nextName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(_controlPointName.ValueText.ToString());
            _controlPointName.ValueText = NLSmartString.FromFixedText(nextName);
            errorMsg = SCS900Strings.Err_PtNameExistsNextIsFormat(_controlPointName.ValueText);
            return false;
        }
        // The name is captured only after every check passes, which is what later allows OnAction
        // to proceed.
        createStationPointName = _controlPointName.ValueText.ToString();

        // save HI
        SetParamValue(WorkflowArgs.TsSetupArgs.LastHI, _controlInstrumentHeight.ValueText);

        // point code
        createStationPointCode = _controlTargetName.ValueText.ToString();

        return true;
    }

    /// <summary>
    ///  Create Station based on _controlPointName.ValueText
    /// </summary>
    protected override bool OnAction()
    {
        if (String.IsNullOrEmpty(createStationPointName))
        {
            return false;
        }

        // use the location passed in with the workflow arguments, if any
        object passedLocation = this.Args.GetData(WorkflowArgParameters.LocationForGCPointCreation);
        NLLocation stationPosition;
        if (passedLocation != null)
            stationPosition = (NLLocation)passedLocation;
        else
        {
            // otherwise use the resection location
            stationPosition = InstrumentsInterface.TheInstruments.GetTsSetupHelper().ResectionLocation;
        }

        // instrument height subtracted.
        stationPosition = new NLLocation(stationPosition.x, stationPosition.y, stationPosition.z - WorkflowArgs.TsSetupArgs.LastHI.DoubleValue);

        // create station point
        IGCPoint station = SCS900ShapeObjectDB.Instance.AppendControlPoint(stationPosition, createStationPointName, createStationPointCode);
        // A null result means the point was not added. The error is shown and the last-station
        // settings keep their previous values.
        if (station == null)
        {
            ShowErrorMessage(SCS900Strings.Err_FailedToCreatePt);
            return false;
        }

        // save station
        SetParamValue(WorkflowArgs.TsSetupArgs.LastStationPt, NLSmartString.FromFixedText(createStationPointName));
        SetParamValue(WorkflowArgs.TsSetupArgs.LastStationPtCode, NLSmartString.FromFixedText(createStationPointCode));
        return true;
    }

    void OnMeasuredInstrumentHeightClick(Object sender, EventArgs e)
    {
        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_TS_SETUP);
        // Only a successful setup workflow refreshes the height field from LastHI. Otherwise the
        // typed value stays.
        if (ExecuteWorkflow(workflow))
        {
            _controlInstrumentHeight.ValueText = WorkflowArgs.TsSetupArgs.LastHI.ValueWithUnit;
        }
    }

}
