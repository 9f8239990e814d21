// Stand-in for the host application: the road surface model the road selection makes for the road surface feature.
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Model
{
    /// <summary>
    /// A staked road point: the stake report of the measured position against the design location a road model computed,
    /// and what the road features store with the point from it (BaseStakeoutRoadFeature.cs:1735-1790): the design point,
    /// the cut/fill and its tolerances, and the design and measured station and offset.
    /// </summary>
    public class RoadStakedPoint : global::Brimeto.SCS900.DataModel.BaseStakeoutModel
    {
        private readonly IStakeoutRoadModel road;

        public RoadStakedPoint(IStakeoutRoadModel road, NLLocation measured)
            : base(new LocationPoint(road.GetStakeoutLoc(measured)))
        {
            this.road = road;
            StakePtName = road.StakePtName;
        }

        public override global::Brimeto.SCS900.Framework.Data.Report GenerateReport(NLLocation measured)
        {
            global::Brimeto.SCS900.Framework.Data.Report report = base.GenerateReport(measured);
            NLLocation design = DesignPoint.Location;
            NLLocation onSection;
            road.WorkingXSection.XSectionPlane.MapPointOntoXSection(design, out onSection);
            attributes[PointAttributes.DesignPoint] = new JOB_DESIGN_POINT { dDesignE = design.x, dDesignN = design.y, dDesignElv = design.z };
            attributes[PointAttributes.CutFillTolerances] = new JOB_CUTFILL_TOLERANCE
            {
                dHighTolerance = global::Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.HighTolerance.DoubleValue,
                dLowTolerance = global::Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.LowTolerance.DoubleValue,
            };
            attributes[PointAttributes.DesignStationOffset] = new JOB_STATIONOFFSET { dStation = road.WorkingStation.Station, dOffset = onSection.x };
            attributes[PointAttributes.MeasuredStationOffset] = new JOB_STATIONOFFSET
            {
                dStation = road.MeasuredStation == null ? NLConstants.MissingValue : road.MeasuredStation.Station, dOffset = road.MeasuredStationOffset,
            };
            return report;
        }
    }

    /// <summary>
    /// Stakes the road's surface on the working cross-section: the point of the cross-section at the measured
    /// position's offset, at the design elevation the template gives there (the cross-section holds the template
    /// placed on the alignment at its station). A position beyond the template has none.
    /// </summary>
    public class RoadSurfaceStakeModel : global::Brimeto.SCS900.DataModel.BaseStakeoutModel, IStakeoutRoadSurfaceModel
    {
        public RoadSurfaceStakeModel(IGCXSection crossSection)
        {
            WorkingXSection = crossSection;
        }

        public IGCXSection WorkingXSection { get; }

        public StationPoint WorkingStation
        {
            get { return new StationPoint(WorkingXSection.StationLoc, WorkingXSection.Station); }
        }

        /// <summary>Square to the alignment at the working station, to its right.</summary>
        public double WorkingStationAzimuth
        {
            get { return NLMath.Mod2PI(((XSectionPlane)WorkingXSection.XSectionPlane).Azimuth + System.Math.PI / 2); }
        }

        public StationPoint MeasuredStation { get; set; }

        public double MeasuredStationOffset { get; set; }

        public override NLLocation GetStakeoutLoc(NLLocation measured)
        {
            NLLocation onSection;
            if (measured == null || !WorkingXSection.XSectionPlane.MapPointOntoXSection(measured, out onSection))
            {
                return NLLocation.GetInvalidLoc();
            }

            NLLocation design = WorkingXSection.GetOffsetLoc(onSection.x);
            return NLConstants.IsMissingValue(design.z) ? NLLocation.GetInvalidLoc() : design;
        }

        public override bool IsPointStakeable(NLLocation measured)
        {
            return GetStakeoutLoc(measured).IsValid();
        }

        public NLLocation GetStakeoutLoc(NLLocation measured, object intervalMode)
        {
            return GetStakeoutLoc(measured);
        }

        private RoadStakedPoint staked;

        public override global::Brimeto.SCS900.Framework.Data.Report GenerateReport(NLLocation measured)
        {
            staked = new RoadStakedPoint(this, measured);
            return staked.GenerateReport(measured);
        }

        public global::Brimeto.SCS900.Framework.Data.Report GenerateReport(NLLocation measured, object intervalMode)
        {
            return GenerateReport(measured);
        }

        public override object GetStakedPtAttribute(object attribute)
        {
            return staked == null ? null : staked.GetStakedPtAttribute(attribute);
        }

        public object CreateNewStakeoutRoadModel(object crossSection)
        {
            return new RoadSurfaceStakeModel((IGCXSection)crossSection);
        }

        public object CreateNewStakeoutSurfaceRoadModel(object crossSection)
        {
            return CreateNewStakeoutRoadModel(crossSection);
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory, IGCXSection crossSection)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetPlanMapObjects(NLLocation measured, IGCUIFactory factory, object intervalMode)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetXSectionMapObjects(NLLocation measured, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetXSectionMapObjects(NLLocation measured, IGCXSection crossSection, IGCUIFactory factory)
        {
            return new List<IMapObject>();
        }

        public List<IMapObject> GetXSectionMapObjects(NLLocation measured, IGCUIFactory factory, object intervalMode)
        {
            return new List<IMapObject>();
        }

        public bool IsStakeoutPointInTolerance(NLLocation design, NLLocation measured, out double station, out double offset)
        {
            station = NLConstants.MissingValue;
            offset = NLConstants.MissingValue;
            return false;
        }
    }
}
