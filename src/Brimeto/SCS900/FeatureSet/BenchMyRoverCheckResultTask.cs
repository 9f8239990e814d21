/*
 * Checks a measured rover position against a calculated one, decides whether the deviation exceeds
 * the calibration tolerances, and asks the user how to continue. OnCreatePanel reads "CalcPos" and
 * "MeasPos" from the workflow args and computes absolute per-axis deltas and distances, choosing
 * which axes to use from the calculated position's dimension. It then stores an untitled summary
 * under "DispResult" and builds an in- or out-of-tolerance icon and message, a deviation report
 * and a radio group. OnValidateData turns the chosen radio item into an option value written to
 * OutOfToleranceOption, so it relies on the radio group built in OnCreatePanel.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{

    public class BenchMyRoverCheckResultTask : WorkflowPanelTask
    {
        private IGCCompoundControl nb;
        private IGCBitmapControl nc;
        private IGCStaticTextControl nd;
        private IGCReportControl ne;
        private IGCRadioButtonGroupControl nf;
        /// <summary>
        /// OnCreatePanel replaces ng with the measured position and nh with the calculated one, so
        /// the instances created here are not used for the comparison.
        /// </summary>
        private NLLocation ng = new NLLocation();
        private NLLocation nh = new NLLocation();
        /// <summary>
        /// Set in OnCreatePanel to true when either distance exceeds its tolerance; the icon, the
        /// message and whether the re-bench option is offered all depend on it, so it must be
        /// computed before those controls are built.
        /// </summary>
        private bool ni;

        public BenchMyRoverCheckResultTask(IWorkflowArgs args) : base(args)
        {
            ShowCancelButton(false);
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_CheckControlPtResults; }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // Both entries are cast straight to NLLocation, so earlier workflow steps must have
            // stored locations under these keys before this panel is created.
            NLLocation nlLocation = (NLLocation)Args.GetData("CalcPos");
            NLLocation nlLocation2 = (NLLocation)Args.GetData("MeasPos");
            ng = nlLocation2;
            nh = nlLocation;
            double deltaEasting;
            double deltaNorthing;
            double deltaElevation;
            // The calculated position's dimension decides which axes are compared: 3D compares x,
            // y and z, any other non-1D case compares only x and y, and 1D compares only z. Axes
            // not compared get MissingValue. Example in 3D: measured (100.02, 200.00, 50.10)
            // against calculated (100.00, 200.01, 50.00) gives deltas 0.02, 0.01 and 0.10.
            if (!nh.Is1d())
            {
                if (nh.Is3d())
                {
                    deltaEasting = Math.Abs(ng.x - nh.x);
                    deltaNorthing = Math.Abs(ng.y - nh.y);
                    deltaElevation = Math.Abs(ng.z - nh.z);
                }
                else
                {
                    deltaEasting = Math.Abs(ng.x - nh.x);
                    deltaNorthing = Math.Abs(ng.y - nh.y);
                    deltaElevation = NLConstants.MissingValue;
                }
            }
            else
            {
                deltaElevation = Math.Abs(ng.z - nh.z);
                deltaNorthing = (deltaEasting = NLConstants.MissingValue);
            }
            // The same dimension split gives the distances tested against tolerance; the vertical
            // distance is made absolute so only its size is compared, whichever point is higher.
            double verticalDistance = NLConstants.MissingValue;
            double horizontalDistance;
            if (!nh.Is1d())
            {
                if (nh.Is3d())
                {
                    horizontalDistance = ng.Inverse(nh);
                    ng.VerticalDistance(nh, out verticalDistance);
                    verticalDistance = NLMath.Abs(verticalDistance);
                }
                else
                {
                    horizontalDistance = ng.Inverse(nh);
                    verticalDistance = NLConstants.MissingValue;
                }
            }
            else
            {
                ng.VerticalDistance(nh, out verticalDistance);
                verticalDistance = NLMath.Abs(verticalDistance);
                horizontalDistance = NLConstants.MissingValue;
            }
            // The horizontal test runs only when a horizontal distance exists; for a 1D position
            // ni keeps its earlier value, which is false on a new instance. Example: 0.03 against
            // a CalibrationToleranceH of 0.02 sets ni to true.
            if (horizontalDistance != NLConstants.MissingValue)
            {
                ni = (horizontalDistance > WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH.DoubleValue);
            }
            // The vertical test also needs a vertical tolerance to be set, and it ORs into ni so a
            // failure on either axis marks the point out of tolerance; 0.04 against 0.05 leaves ni
            // unchanged.
            if (verticalDistance != NLConstants.MissingValue && WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.DoubleValue != NLConstants.MissingValue)
            {
                ni |= (verticalDistance > WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.DoubleValue);
            }
            NLSmartString nlsmartString = ni ? SCS900Strings.Info_PosPrecIsOutOfTol : SCS900Strings.Info_PosPrecIsInTol;
            // Untitled summary placed in the args under "DispResult". CoordinateOrder 1 lists
            // northing before easting, any other value lists easting first, and elevation is
            // always last.
            ReportGroupItem reportGroupItem = new ReportGroupItem(0U, null, null);
            if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaNorthing).ToString(deltaNorthing, false, true));
                reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaEasting).ToString(deltaEasting, false, true));
            }
            else
            {
                reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaEasting).ToString(deltaEasting, false, true));
                reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaNorthing).ToString(deltaNorthing, false, true));
            }
            reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaElevation).ToString(deltaElevation, false, true));
            Args.SetData("DispResult", reportGroupItem);
            // Icon and message sit side by side in one compound control, both chosen from ni.
            nb = UIFactory.CreateCompoundControl();
            nc = UIFactory.CreateBitmapControl();
            nc.SetBitmap(ni ? SCS900Bitmaps.Out_Of_Tolerance : SCS900Bitmaps.In_Tolerance, true, "resize");
            nd = UIFactory.CreateStaticTextControl();
            nd.IsMultiLine = true;
            nd.HasBorder = false;
            nd.AutoWidth = 85;
            nd.StaticText = nlsmartString;
            nb.AddLeftControl(nc);
            nb.AddLeftControl(nd);
            panel.AddControl(nb);
            // The same deltas again, this time in a titled group shown in the panel's report
            // control.
            ReportGroupItem reportGroupItem2 = new ReportGroupItem(0U, SCS900Strings.Lbl_DeviationFromControl, null);
            if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaNorthing).ToString(deltaNorthing, false, true));
                reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaEasting).ToString(deltaEasting, false, true));
            }
            else
            {
                reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaEasting).ToString(deltaEasting, false, true));
                reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaNorthing).ToString(deltaNorthing, false, true));
            }
            reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaElevation).ToString(deltaElevation, false, true));
            ne = UIFactory.CreateReportControl();
            ne.AddReportItem(reportGroupItem2);
            // A group with only a title, serving as a heading above the radio buttons.
            ReportGroupItem reportGroupItem3 = new ReportGroupItem(0U, SCS900Strings.Lbl_SelectOptionToContinue, null);
            ne.AddReportItem(reportGroupItem3);
            panel.AddControl(ne);
            panel.AddControl(UIFactory.CreateStaticNewLineControl());
            nf = UIFactory.CreateRadioButtonGroupControl();
            // The re-bench item is added only when out of tolerance, so the group holds three
            // items then and two otherwise.
            if (ni)
            {
                nf.AddRadioButton(SCS900Strings.Item_MeasureNewBenchPoint);
            }
            nf.AddRadioButton(SCS900Strings.Item_CheckAnotherPoint);
            nf.AddRadioButton(SCS900Strings.Item_CompleteBenchMyRoverFormat(SCS900Strings.Log_BenchMyRover));
            panel.AddControl(nf);
            return true;
        }

        /// <summary>
        /// Maps the selected text back to an option by comparing it with the same resource strings
        /// used to build the group. The finish string is rebuilt with the same format call so it
        /// matches the added item. Any selection other than re-bench or finish becomes optReCheck.
        /// Validation always succeeds.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            bool measureNewBenchPointSelected = nf.SelectedItem == SCS900Strings.Item_MeasureNewBenchPoint;
            BenchMyRoverSystemCheckOptions value;
            if (measureNewBenchPointSelected)
            {
                value = BenchMyRoverSystemCheckOptions.optReBench;
            }
            else if (nf.SelectedItem == (NLSmartString)SCS900Strings.Item_CompleteBenchMyRoverFormat(SCS900Strings.Log_BenchMyRover))
            {
                value = BenchMyRoverSystemCheckOptions.optFinish;
            }
            else
            {
                value = BenchMyRoverSystemCheckOptions.optReCheck;
            }
            SetIntParamValue(WorkflowArgs.ControlPointArgs.OutOfToleranceOption, (int)value);
            return true;
        }

        /// <summary>
        /// Nothing happens here; the chosen option was already stored during validation.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
    }
}
