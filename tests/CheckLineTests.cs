namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;

    using Xunit;

    /// <summary>The check of a utility line from the check start (CheckLineFeature hands the line to CheckLineFeature2).</summary>
    public class CheckLineTests
    {
        [Fact]
        public void TheCheckStartChecksTheShotAgainstTheLinesOwnElevation()
        {
            HostRun.FreshDevicesAndJob();
            List<IGCPoint> before = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents());
            InspectionDataManager inspection = SCS900ShapeObjectDB.Instance.InspectionDataManager;
            string output;
            try
            {
                // W9 runs from 1180 N 3380 E 248 Z to 1260 N 3440 E 258 Z; the instrument at 1234.509 N 3409.924 E shoots 10 m due east.
                output = HostRun.Run("FEATURE_CHECK_LINE", "Utility=W9,1180,3380,248,1260,3440,258", "Station=1234.509,3409.924,255.136,0", "Shot=90,90,10", "Key=Enter");
            }
            finally
            {
                GlobalData.NewCheckObject = null;
                inspection.ActivePolyline = null;
                inspection.ActiveRunPolyline = null;
                inspection.ActiveObject = null;
                SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()).Except(before).ToList().ForEach(SCS900ShapeObjectDB.Instance.DeletePoint);
                HostRun.FreshDevicesAndJob();
            }

            // The shot's foot on W9 lies 67.562 m along it: 1234.049 N 3420.537 E, at the line's own 254.756.
            Assert.Contains("feature: CheckLineFeature", output);
            Assert.Contains("Lbl_DesignPoint | Lbl_Northing: 1234.049 m | Lbl_Easting: 3420.537 m | Lbl_Elevation: 254.756 m", output);
            Assert.Contains("Lbl_DeltaNorthing: 0.460 m | Lbl_DeltaEasting: -0.613 m | Lbl_DeltaElev: 0.380 m | Lbl_DeltaHDist: 0.766 m", output);
            Assert.Matches(@"stored: \S+ N 1234\.049 E 3420\.537 Z 254\.756", output);
        }

        /// <summary>
        /// The check start opens the check of W1 (north from 2000 N 1000 E 100 Z to 2100 N 1000 E 110 Z) at its start station,
        /// before any shot: the top bar shows the design elevation there, 100.000.
        /// </summary>
        [Fact]
        public void TheCheckStartShowsTheDesignElevationAtTheLinesStartStation()
        {
            HostRun.FreshDevicesAndJob();
            InspectionDataManager inspection = SCS900ShapeObjectDB.Instance.InspectionDataManager;
            string output;
            try
            {
                output = HostRun.Run("FEATURE_CHECK_LINE", "Utility=W1,2000,1000,100,2100,1000,110");
            }
            finally
            {
                GlobalData.NewCheckObject = null;
                inspection.ActivePolyline = null;
                inspection.ActiveRunPolyline = null;
                inspection.ActiveObject = null;
                HostRun.FreshDevicesAndJob();
            }

            Assert.Contains("ValueLabelWithValueFormat(Lbl_DesignElevation1_Abbr, 100.000)", output);
        }
    }
}
