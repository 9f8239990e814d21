// Stand-in for the host application: the measure mode's settings step (WF_ExecuteTransient).
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// The step the features open when the measure mode changes (BaseMeasureFeature.MeasureMenuActions.cs:176-260), the mode under
    /// ARG_KEY.MEASUREMODE: for a moving mode (walking, vehicle) its panel asks the distance and the elevation change at
    /// which a point is stored, and accept keeps them (MovingMeasurementSettingArgs.Density and ElevationChange, which the
    /// features read); any other mode has nothing to ask, and the step ends at once.
    /// </summary>
    public class MeasureModeSettingsWorkflow : SingleTaskWorkflow
    {
        public MeasureModeSettingsWorkflow(IWorkflowArgs args)
            : base(args, new MovingMeasurementSettingsTask(args))
        {
        }

        internal override void OnStartRun()
        {
            object mode = Args.GetData(ARG_KEY.MEASUREMODE);
            if (Equals(mode, MEASUREMODE.WALKING) || Equals(mode, MEASUREMODE.VEHICLE))
            {
                base.OnStartRun();
            }
            else
            {
                Finish(WorkflowResult.Accepted);
            }
        }
    }

    internal class MovingMeasurementSettingsTask : WorkflowPanelTask
    {
        private IGCEditableTextControl densityControl;
        private IGCEditableTextControl elevationChangeControl;

        public MovingMeasurementSettingsTask(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Btn_Settings; }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            densityControl = UIFactory.CreateEditableTextControl(true);
            densityControl.LabelText = SCS900Strings.Lbl_HorizontalInterval;
            densityControl.ValueText = MovingMeasurementSettingArgs.Density.Value;
            panel.AddControl(densityControl);
            elevationChangeControl = UIFactory.CreateEditableTextControl(true);
            elevationChangeControl.LabelText = SCS900Strings.Lbl_VerticalInterval;
            elevationChangeControl.ValueText = MovingMeasurementSettingArgs.ElevationChange.Value;
            panel.AddControl(elevationChangeControl);
            return true;
        }

        protected override bool OnAction()
        {
            SetParamValue(MovingMeasurementSettingArgs.Density, densityControl.ValueText);
            SetParamValue(MovingMeasurementSettingArgs.ElevationChange, elevationChangeControl.ValueText);
            return true;
        }
    }
}
