// Stand-in for the host application: the receiver's measure step of a control point (WORKFLOW_TYPE_MEASUREPROGRESS).
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Measures a control point with the receiver as TsMeasureControlPointWorkflow does with a shot: its panel
    /// asks the name (the job's next free one after the last control point name) and the code; accept stores
    /// the control point at the receiver's last position, with its raw data, and keeps the name and code as the last ones.
    /// </summary>
    public class MeasureProgressWorkflow : SingleTaskWorkflow
    {
        public MeasureProgressWorkflow(IWorkflowArgs args)
            : base(args, new GpsMeasureControlPointTask(args))
        {
        }
    }

    internal class GpsMeasureControlPointTask : WorkflowPanelTask
    {
        private IGCEditableTextControl nameControl;
        private IGCEditableTextControl codeControl;

        public GpsMeasureControlPointTask(IWorkflowArgs args)
            : base(args)
        {
            SetActionButtonText(SCS900Strings.Btn_Measure);
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_MeasureControlPt; }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            nameControl = UIFactory.CreateEditableTextControl();
            nameControl.LabelText = SCS900Strings.Lbl_PointName;
            nameControl.MaxLength = 15;
            nameControl.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(ControlPointArgs.LastCtrlPointName.StringValue));
            panel.AddControl(nameControl);
            codeControl = UIFactory.CreateEditableTextControl();
            codeControl.LabelText = SCS900Strings.Lbl_PointCode;
            codeControl.ValueText = ControlPointArgs.LastCtrlPointCode.Value;
            panel.AddControl(codeControl);
            return true;
        }

        /// <summary>The name as the total station's panel checks it: not empty, valid, and not in use (then the next free one is offered).</summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            string name = nameControl.ValueText.ToString();
            if (nameControl.ValueText.IsEmpty())
            {
                errorMsg = SCS900Strings.Err_ValueCannotBeEmpty;
                return false;
            }

            if (!SCS900ShapeObjectDB.Instance.IsValidPointName(name, true))
            {
                errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point);
                return false;
            }

            if (SCS900ShapeObjectDB.Instance.GetPointByName(name) != null)
            {
                nameControl.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(name));
                errorMsg = SCS900Strings.Err_PtNameExistsNextIsFormat(nameControl.ValueText);
                return false;
            }

            return true;
        }

        protected override bool OnAction()
        {
            NLLocation location = NLLocation.GetInvalidLoc();
            IDeviceData raw;
            if (!GPSInterface.TheReceivers.GetLastMapLocation(ref location) || !GPSInterface.TheReceivers.GetLastRawPosition(out raw))
            {
                ShowErrorMessage(SCS900Strings.Err_CannotMeasure_LocUnknown);
                return false;
            }

            string name = nameControl.ValueText.ToString();
            string code = codeControl.ValueText.ToString();
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            IGCPoint point = db.AppendControlPoint(location, name, code);
            IGCPoint jobPoint = db.CreateJobControlPoint(location, name);
            IShapeAttributeMap attributes = db.CreateAttributeMap(jobPoint);
            attributes[PointAttributes.DataGroup] = jobDataGroup.Surveyed_Boundary_Control;
            attributes[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.Primary_Positional_Data, jobPointSubType.Control_Point, AddPointToDBWorkflow.GetPrecisionType(raw));
            attributes[PointAttributes.Description] = code;
            AddPointToDBWorkflow.SaveRawData(raw, attributes, GPSInterface.TheReceivers.RoverAntennaHeight);
            db.SetAttributeValues(jobPoint, attributes);
            WorkflowManager.Instance.MapManager.GetPlanMap().DrawPointImmediately(point);

            IGCTaskSection section = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_MeasureControlPt, LoggerFlags.Default);
            section.AddText(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(name));
            section.AddNEZ(location);
            section.AddText(SCS900Strings.Lbl_PointCode, NLSmartString.FromFixedText(code));
            section.Save();

            SetParamValue(ControlPointArgs.LastCtrlPointName, NLSmartString.FromFixedText(name));
            SetParamValue(ControlPointArgs.LastCtrlPointCode, NLSmartString.FromFixedText(code));
            return true;
        }
    }
}
