/*
 * Shows three editable fields prefilled from ConnectGPSArgs: the static measuring time and the
 * last horizontal and vertical GPS precisions. When the panel is validated, it parses the three
 * texts into fields. On action, it writes those values back to ConnectGPSArgs and passes the
 * precisions on to the receivers. OnValidateData reads the controls that OnCreatePanel made, and
 * OnAction stores only what validation parsed, so the three steps depend on running in that order.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The settings of a static GPS measurement: the minimum measuring time and the horizontal and
    /// vertical tolerances that the static measurement that follows holds the positions to.
    /// </summary>
    public class StaticModeSettingsTask : WorkflowPanelTask
    {
        /// <summary>
        /// Created in OnCreatePanel and null until then, so validation needs the panel built first.
        /// </summary>
        private IGCEditableTextControl timeControl;
        private IGCEditableTextControl horzControl;
        private IGCEditableTextControl vertControl;

        /// <summary>
        /// Filled only by OnValidateData from the controls' text; OnAction stores them as they
        /// stand.
        /// </summary>
        private int staticTime;
        private double horzPrecision;
        private double vertPrecision;

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_StaticModeSettings; }
        }

        public StaticModeSettingsTask(IWorkflowArgs args)
            : base(args)
        {
            SetActionButtonText(SCS900Strings.Btn_Next);
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            timeControl = UIFactory.CreateEditableTextControl(true);
            timeControl.LabelText = SCS900Strings.Lbl_MinMeasuringTime;
            // Prefilled with the stored static time, so accepting without edits keeps that value.
            timeControl.ValueText = NLSmartString.From(ConnectGPSArgs.StaticModeTime.IntValue);
            panel.AddControl(timeControl);

            horzControl = UIFactory.CreateEditableTextControl(true);
            horzControl.LabelText = SCS900Strings.Lbl_HorizontalTolerance;
            // Shown with the HorizontalPrecision formatter, the same one OnValidateData parses
            // with, so the text reads back as the same value.
            horzControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalPrecision).ToString(ConnectGPSArgs.LastGpsHorzPrecision.DoubleValue, false, false);
            panel.AddControl(horzControl);

            vertControl = UIFactory.CreateEditableTextControl(true);
            vertControl.LabelText = SCS900Strings.Lbl_VerticalTolerance;
            vertControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalPrecision).ToString(ConnectGPSArgs.LastGpsVertPrecision.DoubleValue, false, false);
            panel.AddControl(vertControl);
            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            // Any empty field stops validation with one generic error before anything is parsed.
            if (timeControl.ValueText.IsEmpty() || horzControl.ValueText.IsEmpty() || vertControl.ValueText.IsEmpty())
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }

            try
            {
                // A text a formatter cannot read throws NLSmartStringException; its message
                // becomes the error shown and validation fails.
                staticTime = Formatters.Instance.GetIntFormatter(IntFormatTypes.UNSIGNED_INT).FromString(timeControl.ValueText.ToString());
                horzPrecision = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.HorizontalPrecision).FromString(horzControl.ValueText.ToString());
                vertPrecision = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.VerticalPrecision).FromString(vertControl.ValueText.ToString());
            }
            catch (NLSmartStringException ex)
            {
                errorMsg = ex.SmartMessage;
                return false;
            }

            return true;
        }

        protected override bool OnAction()
        {
            // The values are written through a quick modifier for ConnectGPSArgs, the same args
            // the fields were prefilled from.
            WorkflowArgsQuickModifier m = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ConnectGPSArgs));
            m.SetIntValue(ConnectGPSArgs.StaticModeTime, staticTime);
            m.SetDoubleValue(ConnectGPSArgs.LastGpsHorzPrecision, horzPrecision);
            m.SetDoubleValue(ConnectGPSArgs.LastGpsVertPrecision, vertPrecision);
            GpsPrecisonToleranceTask.SendPrecisionsToSupportedReceivers();

            // The static measurement that follows reads whether it measures for a datum shift: not here,
            // unless the caller said so.
            if (Args.GetData("StaticModeStartTime") == null)
            {
                // Set only when absent: a value the caller already stored, true or false, is left
                // as it is.
                Args.SetData("StaticModeStartTime", false);
            }

            // Storing has no failing path here; the values were already checked in OnValidateData.
            return true;
        }
    }
}
