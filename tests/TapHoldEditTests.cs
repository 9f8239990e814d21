namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;

    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.WorkflowArgs;

    using Xunit;

    /// <summary>The map's tap and hold in a feature, from the start: edit a point's data, edit its FXL attributes.</summary>
    public class TapHoldEditTests : IDisposable
    {
        public TapHoldEditTests()
        {
            HostRun.FreshDevicesAndJob();
        }

        /// <summary>Takes the tests' points out of the job again.</summary>
        public void Dispose()
        {
            foreach (IGCPoint point in new[] { "TE_P", "TE_Q", "TE_T", "TE_N" }.Select(SCS900ShapeObjectDB.Instance.GetPointByName).Where(p => p != null))
            {
                SCS900ShapeObjectDB.Instance.DeletePoint(point);
            }

            HostRun.FreshDevicesAndJob();
        }

        [Fact]
        public void EditThePointsData()
        {
            // The point edit opens on the held point (a job point: a design point), as from the tap and hold; saved and closed, the job point has the new name, code and elevation.
            string output = HostRun.Run("FEATURE_EXISTING_FXL_MAP", "Point=TE_P,5000,5000,10", "Hold=5000,5000", "Menu=EditData",
                "Lbl_PointName=TE_Q", "Lbl_PointCode=KERB", "Lbl_Elevation=12.5", "Button=Btn_Save", "Cancel", "Hold=5000,5000", "Menu=PointInformation");

            Assert.Contains("Lbl_PointInformation | Lbl_PointName: TE_Q | Lbl_PointCode: KERB | ", output);
            Assert.Matches(@"Lbl_(Easting: 5000\.000 m \| Lbl_Northing: 5000\.000|Northing: 5000\.000 m \| Lbl_Easting: 5000\.000) m \| Lbl_Elevation: 12\.500 m", output);
            Assert.False(PointManagerWorkflowArgs.AccessFromTapHold.BoolValue);
        }

        /// <summary>Takes the start's codes (Code=) out of the job's FXL file again.</summary>
        private static void ForgetTheCodes()
        {
            SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.RemoveAll(c => c.GetCodeName().StartsWith("TE_", StringComparison.Ordinal));
        }

        [Fact]
        public void EditThePointsAttributes()
        {
            // The job's code TE_TREE has the attributes Species and Height; the point TE_T is given it by its edit, then its attributes are edited.
            try
            {
                string output = HostRun.Run("FEATURE_EXISTING_FXL_MAP", "Code=TE_TREE,Species,Height", "Point=TE_T,5050,5050,20", "Hold=5050,5050", "Menu=EditData",
                    "Lbl_PointCode=TE_TREE", "Button=Btn_Save", "Cancel", "Hold=5050,5050", "Menu=EditAttributes", "Species=Oak", "Height=12.5", "Accept",
                    "Hold=5050,5050", "Menu=PointInformation");

                // The point's information shows the attributes kept with it.
                Assert.Contains("Lbl_PointName: TE_T | Lbl_PointCode: TE_TREE | ", output);
                Assert.Contains("Lbl_Elevation: 20.000 m; Lbl_FxlInfo | Species: Oak | Height: 12.5", output);
            }
            finally
            {
                ForgetTheCodes();
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("TE_NONE")]
        [InlineData("TE_BARE")]
        public void NoCodeOfTheJobWithAttributesOpensNoAttributes(string code)
        {
            // No code, a code the job's FXL file does not hold, a code without attributes: nothing to edit.
            try
            {
                string output = HostRun.Run("FEATURE_EXISTING_FXL_MAP", "Code=TE_BARE", "Point=TE_N,5080,5080,20", "Hold=5080,5080", "Menu=EditData",
                    "Lbl_PointCode=" + code, "Button=Btn_Save", "Cancel", "Hold=5080,5080", "Menu=EditAttributes");

                Assert.DoesNotContain("[Workflow_Attributes]", output);
            }
            finally
            {
                ForgetTheCodes();
            }
        }
    }
}
