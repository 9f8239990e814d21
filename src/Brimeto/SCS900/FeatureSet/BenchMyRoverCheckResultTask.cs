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
        private NLLocation ng = new NLLocation();
        private NLLocation nh = new NLLocation();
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
            NLLocation nlLocation = (NLLocation)Args.GetData("CalcPos");
            NLLocation nlLocation2 = (NLLocation)Args.GetData("MeasPos");
            ng = nlLocation2;
            nh = nlLocation;
            double num;
            double num2;
            double num3;
            if (!nh.Is1d())
            {
                if (nh.Is3d())
                {
                    num = Math.Abs(ng.x - nh.x);
                    num2 = Math.Abs(ng.y - nh.y);
                    num3 = Math.Abs(ng.z - nh.z);
                }
                else
                {
                    num = Math.Abs(ng.x - nh.x);
                    num2 = Math.Abs(ng.y - nh.y);
                    num3 = NLConstants.MissingValue;
                }
            }
            else
            {
                num3 = Math.Abs(ng.z - nh.z);
                num2 = (num = NLConstants.MissingValue);
            }
            double num4 = NLConstants.MissingValue;
            double num5;
            if (!nh.Is1d())
            {
                if (nh.Is3d())
                {
                    num5 = ng.Inverse(nh);
                    ng.VerticalDistance(nh, out num4);
                    num4 = NLMath.Abs(num4);
                }
                else
                {
                    num5 = ng.Inverse(nh);
                    num4 = NLConstants.MissingValue;
                }
            }
            else
            {
                ng.VerticalDistance(nh, out num4);
                num4 = NLMath.Abs(num4);
                num5 = NLConstants.MissingValue;
            }
            if (num5 != NLConstants.MissingValue)
            {
                ni = (num5 > WorkflowArgs.GPSSettingsArgs.CalibrationToleranceH.DoubleValue);
            }
            if (num4 != NLConstants.MissingValue && WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.DoubleValue != NLConstants.MissingValue)
            {
                ni |= (num4 > WorkflowArgs.GPSSettingsArgs.CalibrationToleranceV.DoubleValue);
            }
            NLSmartString nlsmartString = ni ? SCS900Strings.Info_PosPrecIsOutOfTol : SCS900Strings.Info_PosPrecIsInTol;
            ReportGroupItem reportGroupItem = new ReportGroupItem(0U, null, null);
            if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaNorthing).ToString(num2, false, true));
                reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaEasting).ToString(num, false, true));
            }
            else
            {
                reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaEasting).ToString(num, false, true));
                reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaNorthing).ToString(num2, false, true));
            }
            reportGroupItem.AddItem(SCS900Strings.Lbl_DeltaElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaElevation).ToString(num3, false, true));
            Args.SetData("DispResult", reportGroupItem);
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
            ReportGroupItem reportGroupItem2 = new ReportGroupItem(0U, SCS900Strings.Lbl_DeviationFromControl, null);
            if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaNorthing).ToString(num2, false, true));
                reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaEasting).ToString(num, false, true));
            }
            else
            {
                reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaEasting).ToString(num, false, true));
                reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaNorthing).ToString(num2, false, true));
            }
            reportGroupItem2.AddItem(SCS900Strings.Lbl_DeltaElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaElevation).ToString(num3, false, true));
            ne = UIFactory.CreateReportControl();
            ne.AddReportItem(reportGroupItem2);
            ReportGroupItem reportGroupItem3 = new ReportGroupItem(0U, SCS900Strings.Lbl_SelectOptionToContinue, null);
            ne.AddReportItem(reportGroupItem3);
            panel.AddControl(ne);
            panel.AddControl(UIFactory.CreateStaticNewLineControl());
            nf = UIFactory.CreateRadioButtonGroupControl();
            if (ni)
            {
                nf.AddRadioButton(SCS900Strings.Item_MeasureNewBenchPoint);
            }
            nf.AddRadioButton(SCS900Strings.Item_CheckAnotherPoint);
            nf.AddRadioButton(SCS900Strings.Item_CompleteBenchMyRoverFormat(SCS900Strings.Log_BenchMyRover));
            panel.AddControl(nf);
            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            bool flag = nf.SelectedItem == SCS900Strings.Item_MeasureNewBenchPoint;
            BenchMyRoverSystemCheckOptions value;
            if (flag)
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

        protected override bool OnAction()
        {
            return true;
        }
    }
}
