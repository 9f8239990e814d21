namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>The check of a utility line: the deltas of the shot to the line being inspected.</summary>
    public class CheckUtilityLineTests
    {
        [Fact]
        public void ReportsTheDeltasOfTheShotToTheLine()
        {
            HostRun.FreshDevicesAndJob();
            var line = new UtilityLinePolyline { Name = "W1", UnitLength = 10.0 };
            line.AddSegment(new JobSegment(new LocationPoint(new NLLocation(1000, 2000, 100), "A"), new LocationPoint(new NLLocation(1000, 2100, 110), "B")));
            InspectionDataManager inspection = SCS900ShapeObjectDB.Instance.InspectionDataManager;
            inspection.ActivePolyline = line;
            inspection.ActiveRunPolyline = line;
            inspection.ActiveObject = line; // as picking the line to check leaves it (BaseFieldWorkFeature.12.cs:38)
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(CheckSettingArgs)).SetBoolValue(CheckSettingArgs.CheckLineIsFixedInterval, false);
            GlobalData.NewCheckObject = line;
            GlobalData.NewStakeObject = null;

            // The instrument set up at 990 E 2010 N 100 Z holds a shot 7 m due east: 997 E 2010 N 100 Z.
            InstrumentsInterface instrument = InstrumentsInterface.TheInstruments;
            instrument.Connect();
            foreach (InstrumentCapabilities capability in Enum.GetValues(typeof(InstrumentCapabilities)))
            {
                instrument.SetCapability(capability, false);
            }

            instrument.SetStation(new NLLocation(990, 2010, 100));
            instrument.HI = 0.0;
            instrument.HR = 0.0;
            instrument.HandShot(new TSShotData { m_dAngleRight = Math.PI / 2, m_dZenithAngle = Math.PI / 2, m_dSlopeDistance = 7.0 });
            string output;
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            List<IGCPoint> stored;
            try
            {
                output = HostRun.Run("FEATURE_CHECK_POINT_MAP", "Key=Enter");
                stored = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList();
            }
            finally
            {
                instrument.Disconnect();
                GlobalData.NewCheckObject = null;
                inspection.ActivePolyline = null;
                inspection.ActiveRunPolyline = null;
                inspection.ActiveObject = null;
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
            }

            // The shot 997 E 2010 N lies 3 m west of the line at station 10 (1000 E 2010 N): due east, 3 m inward, on its cross section.
            Assert.Contains("feature: CheckLineFeature2", output);
            Assert.Contains("topbar: 90.0000° 3.000 | ValueLabelWithValueFormat(Lbl_Back_Abrv, 0.000) | ValueLabelWithValueFormat(Lbl_Inward_Abrv, 3.000)", output);

            // Enter confirms the check (dN 0, dE -3, dHDist 3; the line's point has no elevation) and stores the shot and the line's point.
            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: -3.000 m | Lbl_DeltaElev: ? | Lbl_DeltaHDist: 3.000 m", output);
            Assert.DoesNotContain("failed", output);
            Assert.Contains(stored, p => p.Location.IsEqual(new NLLocation(997, 2010, 100)));
            Assert.Contains(stored, p => p.Location.x == 1000 && p.Location.y == 2010);
        }
    }
}
