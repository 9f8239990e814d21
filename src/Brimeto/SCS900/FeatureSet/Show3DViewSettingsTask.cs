/*
 * Edits three 3D view display widths: control point, stake flag and total station. Each width is
 * kept as a double parameter in View3DDispalySettingsArgs. OnCreatePanel formats each stored value
 * with the distance formatter into an editable text field. OnValidateData parses the three fields
 * with the same formatter and writes them back. Using one formatter type both ways keeps the shown
 * text and the stored units in step.
 */
namespace Brimeto.SCS900.FeatureSet
{
    using Brimeto.Notelib;
    using Brimeto.SCS900.Framework.Converter;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.UI;

    public class Show3DViewSettingsTask : WorkflowPanelTask
    {
        /// <summary>
        /// The three edit controls are assigned in OnCreatePanel and read in OnValidateData, so
        /// validation relies on the panel having been created first.
        /// </summary>
        private IGCEditableTextControl totalStationWidthEditCtrl;
        private IGCEditableTextControl stakeoutFlag3DWidthEditCtrl;
        private IGCEditableTextControl controlPoint3DWidthEditCtrl;

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_3DViewDisplaySettings; }
        }

        public Show3DViewSettingsTask(IWorkflowArgs args)
            : base(args)
        {
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // The DISTANCE formatter is also used in OnValidateData, so text written here parses
            // back under the same rules.
            IDoubleFormatter doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE);

            // Control point width
            this.controlPoint3DWidthEditCtrl = UIFactory.CreateEditableTextControl(true /* enable text readout */);
            // Controls are added in this order, so the panel shows control point, then stake flag,
            // then total station.
            this.controlPoint3DWidthEditCtrl.LabelText = NLSmartString.FromFixedText("Control Point");
            this.controlPoint3DWidthEditCtrl.ValueText = doubleFormatter.ToString(View3DDispalySettingsArgs.ControlPoint3DWidth.DoubleValue, true, true);
            panel.AddControl(this.controlPoint3DWidthEditCtrl);

            // Stake Flag width
            this.stakeoutFlag3DWidthEditCtrl = UIFactory.CreateEditableTextControl(true /* enable text readout */);
            this.stakeoutFlag3DWidthEditCtrl.LabelText = NLSmartString.FromFixedText("Stake Flag");
            this.stakeoutFlag3DWidthEditCtrl.ValueText = doubleFormatter.ToString(View3DDispalySettingsArgs.StakeoutFlag3DWidth.DoubleValue, true, true);
            panel.AddControl(this.stakeoutFlag3DWidthEditCtrl);

            // Total station width
            this.totalStationWidthEditCtrl = UIFactory.CreateEditableTextControl(true /* enable text readout */);
            this.totalStationWidthEditCtrl.LabelText = NLSmartString.FromFixedText("Total Station");
            this.totalStationWidthEditCtrl.ValueText = doubleFormatter.ToString(View3DDispalySettingsArgs.TotalStation3DWidth.DoubleValue, true, true);
            panel.AddControl(this.totalStationWidthEditCtrl);

            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            IDoubleFormatter doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE);

            // Appending string.Empty turns a null ValueText into "" before FromString sees it. The
            // stores run in a different order from the panel layout, but each field is written to
            // its own parameter.
            base.SetDoubleParamValue(View3DDispalySettingsArgs.TotalStation3DWidth, doubleFormatter.FromString(this.totalStationWidthEditCtrl.ValueText + string.Empty));
            base.SetDoubleParamValue(View3DDispalySettingsArgs.ControlPoint3DWidth, doubleFormatter.FromString(this.controlPoint3DWidthEditCtrl.ValueText + string.Empty));
            base.SetDoubleParamValue(View3DDispalySettingsArgs.StakeoutFlag3DWidth, doubleFormatter.FromString(this.stakeoutFlag3DWidthEditCtrl.ValueText + string.Empty));

            // Validation always reports success with a null error message. The parsed widths have
            // already been stored by this point.
            return true;
        }

        protected override bool OnAction()
        {
            return true;
        }
    }
}
