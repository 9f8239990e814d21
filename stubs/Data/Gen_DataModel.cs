// Stand-in for the host application: members of Brimeto.SCS900.DataModel that the feature set calls.
namespace Brimeto.SCS900.DataModel
{
    public partial class AlignmentSelectionModel
    {
        public bool AddNewLine(global::Brimeto.SCS900.Framework.Data.SCS900Polyline arg0, out global::Brimeto.Notelib.NLSmartString arg1)
        {
            return AddNewLine((global::Brimeto.SCS900.Framework.Data.IGCPolyline)arg0, out arg1);
        }
        /// <summary>Selects the line: its alignment, tangent points and start station.</summary>
        public override bool AddNewLine(global::Brimeto.SCS900.Framework.Data.IGCPolyline arg0, out global::Brimeto.Notelib.NLSmartString arg1)
        {
            arg1 = null;
            if (arg0 == null || arg0.PointCount == 0)
            {
                return false;
            }
            Polyline = arg0;
            Alignment = global::Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetAlignment(arg0);
            TangentPoints = Alignment.GetTangentStations();
            StationPoint = Alignment.StartStationPoint;
            return true;
        }
        public override bool IsReadyToSave
        {
            get { return Alignment != null; }
        }
        protected override string Title
        {
            get { return string.Empty; }
        }
        protected override System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, double>> Results()
        {
            return new System.Collections.Generic.KeyValuePair<string, double>[0];
        }
        public void ReverseAlignment()
        {
        }
        public global::Brimeto.SCS900.Framework.Data.IGCAlignment Alignment { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPolyline Polyline { get; set; }
        public bool ShouldShowStation { get; set; }
        public global::Brimeto.SCS900.Framework.Data.StationPoint StationPoint { get; set; }
        public System.Collections.Generic.Dictionary<global::Brimeto.SCS900.Framework.Data.StationPoint, global::Brimeto.SCS900.Framework.Data.AlignmentPointType> TangentPoints { get; set; }
    }

    public partial class BaseStakeoutModel
    {
        public static object CreateStakedPointNameGroupItem(object arg0, object arg1)
        {
            return default;
        }
    }

    public partial class CheckMeasurement
    {
        /// <summary>A measured location (the offset and side of an offset measurement are not applied: both locations are the one measured).</summary>
        public CheckMeasurement(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.SCS900.UI.CheckMeasurementType arg1, double arg2, object arg3)
        {
            Location = arg0;
            OriginalLocation = arg0;
        }
        public global::Brimeto.Notelib.NLLocation Location { get; set; }
        public global::Brimeto.Notelib.NLLocation OriginalLocation { get; set; }
    }

    public partial class CheckReportDataModel
    {
        public CheckReportDataModel(string arg0, global::Brimeto.Notelib.NLLocation arg1, bool arg2)
        {
            DesignPointName = arg0;
        }
        public string BuildCriteriaText(global::Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion arg0)
        {
            return default;
        }
        public void SetAllowUserToOffsetMeasurement(global::Brimeto.Notelib.NLSmartString arg0)
        {
        }
        public System.Func<global::Brimeto.SCS900.Framework.Workflow.IWorkflowArgs, global::Brimeto.SCS900.Framework.Data.IGCPoint> CreateCheckPointHandler { get; set; }
        public string DesignPointName { get; set; }
        public bool InspectionComplete { get; set; }
        public double? MeasuredBearingToEntrance { get; set; }
        public double? MeasuredDiameter { get; set; }
        public double? MeasuredDistanceToEntrance { get; set; }
        public double? MeasuredLength { get; set; }
        public global::Brimeto.SCS900.DataModel.CheckMeasurement MeasuredLocation { get; set; }
        public double? MeasuredOrientation { get; set; }
        public double? MeasuredWidth { get; set; }
        public global::Brimeto.SCS900.UI.CheckMeasurementType MeasurementType { get; set; }
        public double PipeMeasuredSlope { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint PreviousInspectionPoint { get; set; }
        public object RimElevation { get; set; }
        public bool TieMeasurementToLastReport { get; set; }
    }

    public partial class RoadSelectionModel
    {
        public void AddNewPoint(object arg0, out global::Brimeto.Notelib.NLSmartString arg1)
        {
            arg1 = default;
        }
        /// <summary>The cross-section of the road at the selected station.</summary>
        public global::Brimeto.SCS900.Framework.Data.IGCXSection GetXSection()
        {
            return Alignment == null || StationPoint == null ? null : Alignment.GetXSection(StationPoint);
        }
        public object ShapeObjectDB { get; set; }
    }

    public partial interface IStakeoutPointLine
    {
        /// <summary>The azimuth along which the slope runs out from the hinge.</summary>
        double HingeAzimuth { get; }

        /// <summary>The hinge the slope runs out from.</summary>
        global::Brimeto.Notelib.NLLocation HingeLocation { get; }

        /// <summary>The slope staked from the hinge (cut or fill, with the side it runs to).</summary>
        global::Brimeto.SCS900.Framework.Data.IXSectionSlope Slope { get; }
    }

    public partial class StakeoutCatchPointModel
    {
        private readonly IStakeoutPointLine feature;

        /// <summary>The model of the catch point feature <paramref name="arg0"/>, which stakes <paramref name="arg1"/>.</summary>
        public StakeoutCatchPointModel(object arg0, global::Brimeto.SCS900.Framework.Data.IGCPoint arg1, bool arg2)
            : base(arg1, null, arg2)
        {
            feature = arg0 as IStakeoutPointLine;
        }

        /// <summary>The hinge azimuth of the feature that made the model, as it stands.</summary>
        public override double HingeAzimuth
        {
            get { return feature != null ? feature.HingeAzimuth : base.HingeAzimuth; }
        }

        /// <summary>The hinge of the feature that made the model, as it stands.</summary>
        public override global::Brimeto.Notelib.NLLocation HingeLocation
        {
            get { return feature != null ? feature.HingeLocation : base.HingeLocation; }
        }

        /// <summary>The slope the feature that made the model stakes, as it stands.</summary>
        public override global::Brimeto.SCS900.Framework.Data.IXSectionSlope WorkingSlope
        {
            get { return feature != null ? feature.Slope : base.WorkingSlope; }
        }

        /// <summary>The working slope's rise over run (fill negative), as the plain catch point record stores the feature's slope.</summary>
        public override double SlopeUsed(global::Brimeto.Notelib.NLLocation arg0)
        {
            var slope = WorkingSlope as global::Brimeto.SCS900.Framework.Data.SingleNodeXSectionSlope;
            return slope != null ? slope.Slope : base.SlopeUsed(arg0);
        }

        /// <summary>
        /// In tolerance when the shot <paramref name="arg1"/> lies closer to the target <paramref name="arg0"/> than the stake's horizontal
        /// tolerance (StakeoutSettingArgs.HorizontalTolerance, as GenerateMeasuredSurfaceCommand.cs:230 judges a stake); the deltas of the
        /// shot from the target: across the cross-section (right of the hinge azimuth positive) and along it (away from the hinge positive).
        /// </summary>
        public bool IsStakeoutPointInTolerance(global::Brimeto.Notelib.NLLocation arg0, global::Brimeto.Notelib.NLLocation arg1, out double arg2, out double arg3)
        {
            double dE = arg1.x - arg0.x, dN = arg1.y - arg0.y;
            arg2 = dE * System.Math.Cos(HingeAzimuth) - dN * System.Math.Sin(HingeAzimuth);
            arg3 = dE * System.Math.Sin(HingeAzimuth) + dN * System.Math.Cos(HingeAzimuth);
            return System.Math.Sqrt(dE * dE + dN * dN) < global::Brimeto.SCS900.Framework.WorkflowArgs.StakeoutSettingArgs.HorizontalTolerance.DoubleValue;
        }
    }
}
