namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;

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
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(CheckSettingArgs)).SetBoolValue(CheckSettingArgs.CheckLineIsFixedInterval, false);
            GlobalData.NewCheckObject = line;
            GlobalData.NewStakeObject = null;

            // The instrument set up at 990 E 2000 N 100 Z holds a shot 7 m due east: 997 E 2000 N 100 Z.
            InstrumentsInterface instrument = InstrumentsInterface.TheInstruments;
            instrument.Connect();
            foreach (InstrumentCapabilities capability in Enum.GetValues(typeof(InstrumentCapabilities)))
            {
                instrument.SetCapability(capability, false);
            }

            instrument.SetStation(new NLLocation(990, 2000, 100));
            instrument.HI = 0.0;
            instrument.HR = 0.0;
            instrument.HandShot(new TSShotData { m_dAngleRight = Math.PI / 2, m_dZenithAngle = Math.PI / 2, m_dSlopeDistance = 7.0 });
            string output;
            try
            {
                output = HostRun.Run("FEATURE_CHECK_POINT_MAP");
            }
            finally
            {
                instrument.Disconnect();
                GlobalData.NewCheckObject = null;
                inspection.ActivePolyline = null;
                inspection.ActiveRunPolyline = null;
            }

            // The shot 997 E 2000 N lies 3 m off the line, west of its start: on the start's cross section.
            Assert.Contains("feature: CheckLineFeature2", output);
            Assert.Contains("ValueLabelWithValueFormat(Lbl_Back_Abrv, 0.000)", output);
        }
    }
}
