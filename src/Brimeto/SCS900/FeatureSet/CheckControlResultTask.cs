/*
 * Compares a measured control point with its calculated position, shows whether the deviation is
 * within the calibration tolerances, and lets the user ask to check another point. OnCreatePanel
 * reads "CalcPos" and "MeasPos" from the workflow args and derives absolute per-axis deltas and
 * distances from the calculated position's dimension. It stores an untitled summary under
 * "DispResult" and shows an icon, a message, a titled deviation report and a single checkbox.
 * OnValidateData copies that checkbox back to CheckAnotherPt, so it depends on OnCreatePanel
 * having created the checkbox.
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

    public class CheckControlResultTask : WorkflowPanelTask
    {
        private IGCCompoundControl mt;
        private IGCBitmapControl mu;
        private IGCStaticTextControl mv;
        private IGCReportControl mw;
        private IGCCheckBoxGroupControl mx;
        private NLLocation my = new NLLocation();
        private NLLocation mz = new NLLocation();
        /// <summary>
        /// True after OnCreatePanel when a distance exceeds its tolerance; it selects only the icon
        /// and message, not which controls are offered.
        /// </summary>
        private bool na;

        public CheckControlResultTask(IWorkflowArgs args) : base(args)
        {
            ShowCancelButton(false);
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_CheckControlPtResults; }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // Cast directly, so the workflow must already hold NLLocation values under these keys.
            NLLocation nlLocation = (NLLocation)Args.GetData("CalcPos");
            NLLocation nlLocation2 = (NLLocation)Args.GetData("MeasPos");
            my = nlLocation2;
            mz = nlLocation;
            double deltaEasting;
            double deltaNorthing;
            double deltaElevation;
            // 3D compares all three axes, 1D only z, and any other case only x and y; the rest
            // become MissingValue. Example in 2D: measured (10.05, 20.00) against calculated
            // (10.00, 20.03) gives easting 0.05, northing 0.03 and a missing elevation.
            if (!mz.Is1d())
            {
                if (mz.Is3d())
                {
                    deltaEasting = Math.Abs(my.x - mz.x);
                    deltaNorthing = Math.Abs(my.y - mz.y);
                    deltaElevation = Math.Abs(my.z - mz.z);
                }
                else
                {
                    deltaEasting = Math.Abs(my.x - mz.x);
                    deltaNorthing = Math.Abs(my.y - mz.y);
                    deltaElevation = NLConstants.MissingValue;
                }
            }
            else
            {
                deltaElevation = Math.Abs(my.z - mz.z);
                deltaNorthing = (deltaEasting = NLConstants.MissingValue);
            }
            // Distances follow the same split; the vertical one is made absolute so its sign
            // cannot pass a tolerance test.
            double verticalDistance = NLConstants.MissingValue;
            double horizontalDistance;
            if (!mz.Is1d())
            {
                if (mz.Is3d())
                {
                    horizontalDistance = my.Inverse(mz);
                    my.VerticalDistance(mz, out verticalDistance);
                    verticalDistance = NLMath.Abs(verticalDistance);
                }
                else
                {
                    horizontalDistance = my.Inverse(mz);
                    verticalDistance = NLConstants.MissingValue;
                }
            }
            else
            {
                my.VerticalDistance(mz, out verticalDistance);
                verticalDistance = NLMath.Abs(verticalDistance);
                horizontalDistance = NLConstants.MissingValue;
            }
            // Skipped for a 1D position, leaving na at its earlier value, false on a new instance.
            // Example: 0.01 against a CalibrationToleranceH of 0.02 gives false.
            if (horizontalDistance != NLConstants.MissingValue)
            {
                na = (horizontalDistance > WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH.DoubleValue);
            }
            // Applied only when a vertical tolerance is set; the OR means a failure on either axis
            // marks the point out of tolerance.
            if (verticalDistance != NLConstants.MissingValue && WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.DoubleValue != NLConstants.MissingValue)
            {
                na |= (verticalDistance > WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.DoubleValue);
            }
            NLSmartString nlsmartString = na ? SCS900Strings.Info_PosPrecIsOutOfTol : SCS900Strings.Info_PosPrecIsInTol;
            // CoordinateOrder 1 puts northing before easting and any other value easting first,
            // with elevation last; the group is left in the args under "DispResult".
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
            // Icon and message are joined in one compound control and chosen from na.
            mt = UIFactory.CreateCompoundControl();
            mu = UIFactory.CreateBitmapControl();
            mu.SetBitmap(na ? SCS900Bitmaps.Out_Of_Tolerance : SCS900Bitmaps.In_Tolerance, true, "resize");
            mv = UIFactory.CreateStaticTextControl();
            mv.IsMultiLine = true;
            mv.HasBorder = false;
            mv.AutoWidth = 85;
            mv.StaticText = nlsmartString;
            mt.AddLeftControl(mu);
            mt.AddLeftControl(mv);
            panel.AddControl(mt);
            // The same deltas in a titled group for on-screen display.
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
            mw = UIFactory.CreateReportControl();
            mw.AddReportItem(reportGroupItem2);
            panel.AddControl(mw);
            panel.AddControl(UIFactory.CreateStaticNewLineControl());
            // The only checkbox is at index 0; its starting state is the value currently held in
            // CheckAnotherPt.
            mx = UIFactory.CreateCheckBoxGroupControl();
            mx.AddCheckBox(SCS900Strings.Item_CheckAnotherPoint);
            mx.SetChecked(0, WorkflowArgs.ControlPointArgs.CheckAnotherPt.BoolValue);
            panel.AddControl(mx);
            return true;
        }

        /// <summary>
        /// Writes the checkbox at index 0 back to CheckAnotherPt; nothing here can fail, so it
        /// returns true.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            SetBoolParamValue(WorkflowArgs.ControlPointArgs.CheckAnotherPt, mx.IsChecked(0));
            return true;
        }

        /// <summary>
        /// No work here; the choice was stored during validation.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
    }
}
