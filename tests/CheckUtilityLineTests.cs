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
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(CheckSettingArgs)).SetBoolValue(CheckSettingArgs.CheckLineIsFixedInterval, false);
            InstrumentsInterface instrument = InstrumentsInterface.TheInstruments;
            foreach (InstrumentCapabilities capability in Enum.GetValues(typeof(InstrumentCapabilities)))
            {
                instrument.SetCapability(capability, false);
            }

            instrument.HR = 0.0;
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            InspectionDataManager inspection = SCS900ShapeObjectDB.Instance.InspectionDataManager;
            string output;
            try
            {
                // The utility line W1 runs north from 1000 E 2000 N 100 Z; the instrument at 990 E 2010 N 100 Z shoots 7 m due east: 997 E 2010 N 100 Z.
                output = HostRun.Run("FEATURE_CHECK_POINT_MAP", "Utility=W1,2000,1000,100,2100,1000,110", "Station=2010,990,100,0", "Shot=90,90,7", "Key=Enter");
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

            // Enter confirms the check (dN 0, dE -3, dHDist 3; the 3D line's own elevation at station 10 is 101: dElev -1) and stores the shot and the line's point.
            Assert.Contains("Lbl_DeltaNorthing: 0.000 m | Lbl_DeltaEasting: -3.000 m | Lbl_DeltaElev: -1.000 m | Lbl_DeltaHDist: 3.000 m", output);
            Assert.Matches(@"stored: \S+ N 2010\.000 E 997\.000 Z 100\.000", output);
            Assert.Matches(@"stored: \S+ N 2010\.000 E 1000\.000 Z 101\.000", output);
        }
    }
}
