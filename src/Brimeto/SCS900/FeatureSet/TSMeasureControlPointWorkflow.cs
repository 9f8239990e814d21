/*
 * Records a surveyed control point measured with a total station. The workflow's constructor
 * registers one panel as both its initial and final task. Validation checks the entered name and
 * code and stores them in fields that OnAction later reads. In OnAction the panel runs either a
 * repeated-shots measurement or a single-shot measurement as child workflows, depending on a flag
 * read from the workflow arguments. It then turns the shot into a station location, appends the
 * point and draws it on the plan map. Finally it stores the point's attributes, writes a logger
 * section and saves the name and code as parameters for the next run.
 */
using System;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;

using PointAtttributes = Brimeto.SCS900.Framework.Data.PointAttributes;
using GCPoint = Brimeto.SCS900.Framework.Data.IGCPoint;
using Feature = Brimeto.SCS900.FeatureSet.IFeature;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The single panel is both initial and final task, so accepting the panel completes the
    /// workflow. The override returns true without further checks.
    /// </summary>
    public class TsMeasureControlPointWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_MeasureControlPt; }
        }

        public TsMeasureControlPointWorkflow(IWorkflowArgs args)
            : base(args)
        {
            //Add tasks...
            WorkflowPanelTask task = new MeasureControlPointPanel(this.Args);
            this.AddInitialTask(task);
            this.SetFinalTask(task);
        }

        /// <summary>
        /// Cancel does nothing beyond the base handling.
        /// </summary>
        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }

        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}

/// <summary>
/// Panel that collects a point name and code, then measures and stores a control point. Fields set
/// in OnValidateData are consumed in OnAction.
/// </summary>
internal class MeasureControlPointPanel : WorkflowPanelTask
{
    IGCEditableTextControl m_lbPointName;
    IGCEditableTextControl m_lbPointCode;
    string m_pointName;
    string m_pointCode;
    /// <summary>
    /// Stays false unless the workflow arguments supply the measure-control-point flag when the
    /// panel is created.
    /// </summary>
    bool m_autoMeasure;

    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Task_MeasureControlPt;
        }
    }

    public MeasureControlPointPanel(IWorkflowArgs e)
        : base(e)
    {
        SetActionButtonText(SCS900Strings.Btn_Measure);
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        m_lbPointName = UIFactory.CreateEditableTextControl();

        m_lbPointName.LabelText = SCS900Strings.Lbl_PointName;
        m_lbPointName.ValueWidthType = UIControlWidthType.Fixed;
        m_lbPointName.MaxLength = 15;
        // The proposed name is the next free name after the last stored control point name.
        // Because OnAction saves that name at the end, each run suggests the name that follows the
        // previous point.
        m_lbPointName.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(WorkflowArgs.ControlPointArgs.LastCtrlPointName.StringValue));

        panel.AddControl(m_lbPointName);

        m_lbPointCode = UIFactory.CreateEditableTextControl();

        m_lbPointCode.LabelText = SCS900Strings.Lbl_PointCode;
        m_lbPointCode.ValueWidthType = UIControlWidthType.Fixed;
        m_lbPointCode.ValueText = WorkflowArgs.ControlPointArgs.LastCtrlPointCode.Value;

        panel.AddControl(m_lbPointCode);

        // The argument is optional. A missing entry leaves auto-measure off, and a present one
        // must be a boxed Boolean for the cast.
        if (Args.GetData(WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_MEASURE_CPT) != null)
        {
            m_autoMeasure = (Boolean)Args.GetData(WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_MEASURE_CPT);
        }

        return true;
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        // Check Point Name is correctly formatted
        if (m_lbPointName.ValueText.IsEmpty())
        {
            // The empty and invalid-name failures report through ShowErrorMessage and leave
            // errorMsg null. Only the duplicate-name case returns its text in errorMsg.
            base.ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
            return false;
        }
        if (!SCS900ShapeObjectDB.Instance.IsValidPointName(m_lbPointName.ValueText.ToString(), true))
        {
            base.ShowErrorMessage(SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point));
            return false;
        }

        // Check Point Name not already in use.
        GCPoint existingPoint = SCS900ShapeObjectDB.Instance.GetPointByName(m_lbPointName.ValueText.ToString());
        if (existingPoint != null)
        {
            // On a duplicate, the box is refilled with the next free name and validation fails.
            // The user sees the suggestion and can accept it on the next attempt.
            string newPointName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(m_lbPointName.ValueText.ToString());
            m_lbPointName.ValueText = NLSmartString.FromFixedText(newPointName);
            errorMsg = SCS900Strings.Err_PtNameExistsNextIsFormat(m_lbPointName.ValueText);
            return false;
        }

        // Save the newly entered name & code
        m_pointName = m_lbPointName.ValueText.ToString();
        m_pointCode = m_lbPointCode.ValueText.ToString();
        return true;
    }

    protected override bool OnAction()
    {
        NLLocation location = NLLocation.GetInvalidLoc();
        TSShotData shot = new TSShotData();
        TsDeviceData deviceData;

        if (m_autoMeasure)
        {
            // Auto-measure runs two child workflows in sequence. The repeated-shots result
            // supplies both the main shot and the list of individual shots for the device data.
            IWorkflow measureCtrlPointWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MeasureControlPointWorkflow);
            measureCtrlPointWorkflow.Args.SetData(WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_SMALL_IMAGE, false);
            // If the user aborts or a child workflow fails, the action returns false and nothing
            // is stored.
            if (!ExecuteWorkflow(measureCtrlPointWorkflow))
            {
                return false;
            }

            IWorkflow repShotsWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MeasureRepeatedShotsWorkflow);
            if (!ExecuteWorkflow(repShotsWorkflow))
            {
                return false;
            }

            shot = (TSShotData)repShotsWorkflow.Args.GetData(WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_SHOT_DATA);
            System.Collections.Generic.List<TsRepShotData> repShots = (System.Collections.Generic.List<TsRepShotData>)repShotsWorkflow.Args.GetData(WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_REP_SHOT_DATA);

            deviceData = new TsDeviceData(shot, repShots);
        }
        else
        {
            IWorkflow measureWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MeasureWorkflow);
            measureWorkflow.Args.SetData(WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_SMALL_IMAGE, false);
            // Single-shot mode turns off stacked auto measurement for the child measure workflow.
            measureWorkflow.Args.SetData(WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_STACK_AUTO_MEASURE, false);
            if (!ExecuteWorkflow(measureWorkflow))
            {
                return false;
            }

            shot = (TSShotData)measureWorkflow.Args.GetData(WorkflowArgs.WorkflowArgs.WORKFLOW_ARG_SHOT_DATA);
            deviceData = new TsDeviceData(shot);
        }

        // ComputeHdVd updates the shot in place through ref before the shot is converted to a
        // station location.
        InstrumentsInterface.TheInstruments.ComputeHdVd(ref shot);

        // If the conversion fails, the method stops before any point is written.
        if (!InstrumentsInterface.TheInstruments.ShotToStationLocation(shot, out location))
        {
            return false;
        }

        // The feature passed in the workflow arguments provides the map manager used for drawing.
        Feature feature = (Feature)base.Args.GetData(BaseWorkflowArgs.Feature_Data);

        // The appended point is the one drawn on the map. The separate job point receives the
        // attribute map below.
        GCPoint point = SCS900ShapeObjectDB.Instance.AppendControlPoint(location, m_pointName, m_pointCode);
        // Create GC Point
        GCPoint jobPoint = SCS900ShapeObjectDB.Instance.CreateJobControlPoint(location, m_pointName);

        if (point == null)
        {
            base.ShowErrorMessage(SCS900Strings.Err_FailedToCreatePt);
            return false;
        }
        feature.MapManager.GetPlanMap().DrawPointImmediately(point);

        var attr = SCS900ShapeObjectDB.Instance.CreateAttributeMap(jobPoint);
        attr[PointAtttributes.DataGroup] = jobDataGroup.Surveyed_Boundary_Control;
        // The record type marks a primary positional control point. Its precision type is derived
        // from the device data, which differs between single and repeated shots.
        attr[PointAtttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.Primary_Positional_Data, jobPointSubType.Control_Point, AddPointToDBWorkflow.GetPrecisionType(deviceData));
        attr[PointAtttributes.Description] = m_pointCode;

        double HR = InstrumentsInterface.TheInstruments.HR;
        // Raw shot data is saved together with the instrument's current HR value. The same value
        // is logged as target height below.
        AddPointToDBWorkflow.SaveRawData(deviceData, attr, HR);
        AddPointToDBWorkflow.SaveWorkOrderAttributes(attr);
        AddPointToDBWorkflow.SaveDeviceDetails(deviceData, attr);
        // Attributes are filled first and then written to the job point in one call.
        SCS900ShapeObjectDB.Instance.SetAttributeValues(jobPoint, attr);

        IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_MeasureControlPt, LoggerFlags.Default);
        section.AddText(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(m_pointName));
        section.AddNEZ(location);
        section.AddText(SCS900Strings.Lbl_PointCode, NLSmartString.FromFixedText(m_pointCode));

        // Target height is formatted as an unsigned number with two decimals.
        section.AddText(SCS900Strings.Lbl_TargetHeight, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UnSigned2Dec).ToString(InstrumentsInterface.TheInstruments.HR, false, true));

        section.Save();

        // Storing the name and code lets OnCreatePanel pre-fill the next run.
        SetParamValue(WorkflowArgs.ControlPointArgs.LastCtrlPointName, NLSmartString.FromFixedText(m_pointName));
        SetParamValue(WorkflowArgs.ControlPointArgs.LastCtrlPointCode, NLSmartString.FromFixedText(m_pointCode));

        return true;
    }
}
