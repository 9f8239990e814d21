/*
 * Runs single workflows with HostRun and checks what they write back into their args: a measured
 * surface file and 3D objects, save-object params, FXL attribute values and code picks, and a
 * point picked from a list. JobPointsAndArgs is the shared helper: it puts named points and a
 * bounded pad into the singleton job database and fetches the args object the WorkflowManager
 * keeps for a workflow class. Each test seeds that args object before HostRun.Run and reads
 * results back from the same instance afterwards, so the seeding must come first. Job state is
 * shared between tests; only the surface test resets it with FreshDevicesAndJob.
 */
namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Map;

    using Xunit;

    /// <summary>What the workflow tests share: points put into the stand-in job, params set before a run.</summary>
    internal static class JobPointsAndArgs
    {
        /// <summary>
        /// Each get creates a new quick modifier over BaseWorkflowArgs; a setter call on it changes
        /// the shared param value, such as SaveObjectWorkflowArgs.LastObjectType.
        /// </summary>
        public static WorkflowArgsQuickModifier Params
        {
            get { return WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(BaseWorkflowArgs)); }
        }

        /// <summary>The args the host keeps for a workflow class (the workflow runs with them).</summary>
        public static IWorkflowArgs ArgsOf(string workflowClass)
        {
            // Loads the FeatureSet assembly by name before the WorkflowManager is asked for the
            // args of a class it defines.
            System.Reflection.Assembly.Load("Brimeto.SCS900.FeatureSet");
            return WorkflowManager.Instance.GetWorkflowArgs(workflowClass);
        }

        /// <summary>Puts a point into the job (replacing one of the same name).</summary>
        public static IGCPoint PutPoint(string name, double easting, double northing, double elevation, bool control = false)
        {
            // Deleting by name first means a point of that name left by another test is replaced,
            // not duplicated.
            SCS900ShapeObjectDB.Instance.DeletePoint(SCS900ShapeObjectDB.Instance.GetPointByName(name));
            // NLLocation takes easting, northing, elevation in that order.
            var location = new NLLocation(easting, northing, elevation);
            return control
                ? SCS900ShapeObjectDB.Instance.CreateJobControlPoint(location, name)
                : SCS900ShapeObjectDB.Instance.CreateJobPoint(location, name);
        }

        /// <summary>A 40 m by 30 m pad from (<paramref name="origin"/>, <paramref name="origin"/>): its boundary line in the job through its corners (10 Z), and its centre (18 Z); points PREFIX1 to PREFIX5.</summary>
        public static void PutPad(string prefix, double origin)
        {
            var boundary = new JobPolyline { Name = prefix + "L" };
            // The fifth slot starts as null so the array can be initialised inline, then takes the
            // first corner so the loop closes the ring.
            IGCPoint[] corners =
            {
                PutPoint(prefix + "1", origin, origin, 10), PutPoint(prefix + "2", origin + 40, origin, 10),
                PutPoint(prefix + "3", origin + 40, origin + 30, 10), PutPoint(prefix + "4", origin, origin + 30, 10), null,
            };
            corners[4] = corners[0];
            // Pairs each corner with the one before it: 1-2, 2-3, 3-4, 4-1, four segments. With
            // origin 60000 the corners are (60000, 60000), (60040, 60000), (60040, 60030), (60000,
            // 60030) and the centre is (60020, 60015, 18).
            for (int i = 1; i < corners.Length; i++)
            {
                boundary.AddSegment(new JobSegment(corners[i - 1], corners[i]));
            }

            SCS900ShapeObjectDB.Instance.AddJobPolyline(boundary);
            PutPoint(prefix + "5", origin + 20, origin + 15, 18);
        }
    }

    public class GenerateMeasuredSurfaceTests
    {
        [Fact]
        public void TheSurfaceInsideTheBoundaryIsStoredAndThe3DObjectsAreHandedOn()
        {
            HostRun.FreshDevicesAndJob();
            // The 5 cm horizontal tolerance is what places the stake 3 cm off its design point in
            // tolerance.
            JobPointsAndArgs.Params.SetDoubleValue(StakeoutSettingArgs.HorizontalTolerance, 0.05);
            JobPointsAndArgs.PutPoint("GMC1", 3001.0, 4001.0, 12.0, true);
            IGCPoint design = JobPointsAndArgs.PutPoint("GMD1", 3010.0, 4010.0, 20.0);
            IGCPoint staked = JobPointsAndArgs.PutPoint("GMS1", 3010.03, 4010.0, 20.25);
            var record = new ShapeAttributeMap();
            // This record links the staked point GMS1 to its design point GMD1, giving the design
            // E, N and elevation it was staked against.
            record[PointAttributes.DesignPoint] = new JOB_DESIGN_POINT { wzDesignPointName = "GMD1", dDesignE = 3010.0, dDesignN = 4010.0, dDesignElv = 20.0 };
            SCS900ShapeObjectDB.Instance.SetAttributeValues(staked, record);

            // A 40 m by 30 m pad far from the other points: its boundary line through its corners, and its centre.
            JobPointsAndArgs.PutPad("GMB", 60000);
            try
            {
                IWorkflowArgs args = JobPointsAndArgs.ArgsOf("GenerateMeasuredSurfaceTTMWorkflow");
                // Cleared so that the path read below is the one this run stored.
                args.SetData(ArgKeys.MEASURED_SURFACE_PATH, null);

                string output = HostRun.Run("GenerateMeasuredSurfaceTTMWorkflow");

                // Inside the boundary the surface is the four triangles from the centre to the pad's sides.
                Assert.Contains("finished: Accepted", output);
                Assert.DoesNotContain("Err_", output);
                string[] surface = File.ReadAllLines((string)args.GetData(ArgKeys.MEASURED_SURFACE_PATH));
                // Five points are the four pad corners plus its centre; the control point, design
                // and stake lie outside the boundary and are left out of the surface.
                Assert.Equal(new[] { "points 5", "faces 4" }, surface.Where(l => l.StartsWith("points") || l.StartsWith("faces")));
                Assert.Contains("60020 60015 18", surface);

                // The 3D view is handed the control point and the stake (3 cm off: within 5 cm) at its staked height.
                var objects = (List<View3D_MapObject>)args.GetData(ArgKeys.DESGIN_POINTS);
                Assert.Contains(objects, o => o.ObjectType == View3D_MapObjectTypes.ControlPoint && o.X == 3001.0f && o.Z == 12.0f);
                // The stake object carries the design easting 3010.0, not the staked 3010.03, but
                // the staked height 20.25.
                Assert.Contains(objects, o => o.ObjectType == View3D_MapObjectTypes.StakePointInTolerance && o.X == 3010.0f && o.Z == 20.25f);
            }
            finally
            {
                HostRun.FreshDevicesAndJob();
            }
        }
    }

    public class SetSaveObjectArgsTests
    {
        [Fact]
        public void AcceptSetsTheSaveObjectTypeFromTheArgs()
        {
            // Seeded opposite to the expected result (object type 1, point type 0, only current
            // type false), so each assertion below shows the run changed it.
            JobPointsAndArgs.Params.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, 1);
            JobPointsAndArgs.Params.SetIntValue(SaveObjectWorkflowArgs.LastPointType, 0);
            JobPointsAndArgs.Params.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, false);

            // Its three keys are hidden strings, which the decoder gives back unchanged (all empty):
            // one value answers "is point", "is surface" and "show only this type".
            JobPointsAndArgs.ArgsOf("SetSaveObjectArgsWorkflow").SetData(string.Empty, true);

            string output = HostRun.Run("SetSaveObjectArgsWorkflow");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal(0, SaveObjectWorkflowArgs.LastObjectType.IntValue);
            Assert.Equal(4, SaveObjectWorkflowArgs.LastPointType.IntValue);
            Assert.True(SaveObjectWorkflowArgs.ShowOnlyCurrentType.BoolValue);
        }
    }

    public class FxlAttributeEditTests
    {
        /// <summary>A record of the code TREE (required species of 8 letters at most, height 0 to 50), handed to the workflow.</summary>
        private static FxlCodeAttribute TreeRecord()
        {
            var code = new FxlCode("TREE", FXLFILE_FEATURE.FXLFT_POINT);
            code.AppendAttribute(new FXLStringAttribute { m_sName = "Species", m_nMaxLength = 8, m_eKeyinProperties = FXLAttribute.KeyinProperties.Required });
            code.AppendAttribute(new FXLDoubleAttribute { m_sName = "Height", m_dMinValue = 0.0, m_dMaxValue = 50.0, m_eKeyinProperties = FXLAttribute.KeyinProperties.Required });
            var record = new FxlCodeAttribute(code);
            // The record is handed over by reference, so the values the run enters are read back
            // from this same instance.
            JobPointsAndArgs.ArgsOf("FxlAttributeEditWorkflow").SetData(FxlAttributeEditWorkflowArgs.FxlAttributeData, record);
            return record;
        }

        [Fact]
        public void EnteredValuesAreKeptInTheRecord()
        {
            FxlCodeAttribute record = TreeRecord();

            string output = HostRun.Run("FxlAttributeEditWorkflow", "Species=Oak", "Height=12.5");

            Assert.Contains("finished: Accepted", output);
            record.GetAttribute(0, out FXLAttribute species);
            record.GetAttribute(1, out FXLAttribute height);
            Assert.Equal("Oak", ((FXLStringAttribute)species).GetUserValue());
            Assert.Equal(12.5, ((FXLDoubleAttribute)height).GetUserValue());
            // The entry 12.5, with one decimal place, leaves the attribute's precision at 1.
            Assert.Equal(1, ((FXLDoubleAttribute)height).m_nPrecision);
        }

        [Theory]
        [InlineData("Species=Eucalyptus", "Err_TextLongerThanMaxFormat")]
        [InlineData("Height=80", "Err_ValueOutsideMinMaxRangeFormat")]
        [InlineData("Height=tall", "Err_InvalidNumber")]
        public void ValuesTheAttributeDoesNotTakeAreRefused(string entry, string message)
        {
            TreeRecord();

            // Valid entries come first so that the last entry, the bad one, is the only refusal
            // and keeps the workflow open.
            string output = HostRun.Run("FxlAttributeEditWorkflow", "Species=Oak", "Height=12.5", entry);

            Assert.Contains(message, output);
            Assert.Contains("still open", output);
        }
    }

    public class FxlCodeListEditTests
    {
        /// <summary>The job's code list holds the point code TREE and the line code KERB; the workflow is asked to select one.</summary>
        private static IWorkflowArgs CodeListWithTwoCodes(bool pointCodesOnly)
        {
            FxlFile codes = SCS900ShapeObjectDB.Instance.GetFxlFile();
            // Clears the singleton job's code list, so only these two codes exist for the run.
            codes.m_CodeLists.Clear();
            codes.m_CodeLists.Add(new FxlCode("TREE", FXLFILE_FEATURE.FXLFT_POINT));
            codes.m_CodeLists.Add(new FxlCode("KERB", FXLFILE_FEATURE.FXLFT_LINESTRING));
            IWorkflowArgs args = JobPointsAndArgs.ArgsOf("FxlCodeListEditWorkflow");
            // Puts the workflow in select mode and clears the last edited code, so the value
            // checked afterwards is the one this run picked.
            args.SetData(WorkflowArgsData.DATA_SELECT_FXL_CODE, true);
            args.SetData(WorkflowArgsData.DATA_FXL_POINT_CODE_ONLY, pointCodesOnly);
            args.SetData(WorkflowArgsData.DATA_LAST_EDITED_FXL_CODE, null);
            return args;
        }

        [Fact]
        public void TheCodePickedInTheListIsHandedBack()
        {
            IWorkflowArgs args = CodeListWithTwoCodes(false);

            // An entry with an empty label picks the list item named KERB.
            string output = HostRun.Run("FxlCodeListEditWorkflow", "=KERB");

            Assert.Contains("finished: Accepted", output);
            Assert.Equal("KERB", args.GetData(WorkflowArgsData.DATA_LAST_EDITED_FXL_CODE));
        }

        [Fact]
        public void PointCodesOnlyLeavesLineCodesOutAndAcceptWantsACode()
        {
            CodeListWithTwoCodes(true);

            // No code is picked, so Accept is refused with Warn_SelectFXLCode and the workflow
            // stays open.
            string output = HostRun.Run("FxlCodeListEditWorkflow");

            Assert.Contains("TREE", output);
            Assert.DoesNotContain("KERB", output);
            Assert.Contains("Warn_SelectFXLCode", output);
            Assert.Contains("still open", output);
        }
    }

    public class SelectPointListItemTests
    {
        [Fact]
        public void ThePointPickedInTheListIsHandedBack()
        {
            JobPointsAndArgs.PutPoint("LP1", 500.0, 600.0, 7.0);
            IGCPoint second = JobPointsAndArgs.PutPoint("LP2", 510.0, 620.0, 8.0);
            IWorkflowArgs args = JobPointsAndArgs.ArgsOf("SelectPointListItemWorkflow");
            // The value is stored as a uint (1u).
            args.SetData(CrossDataKeys.IGCSRSID, 1u);
            args.SetData(CrossDataKeys.HasPointExcludeModelOutFlag, false);
            // Cleared before the run so the Assert.Same below can only pass if the run stored LP2.
            args.SetData(CrossDataKeys.SelectedPoint, null);

            string output = HostRun.Run("SelectPointListItemWorkflow", "=LP2");

            Assert.Contains("*LP2", output);
            Assert.Contains("finished: Accepted", output);
            Assert.Same(second, args.GetData(CrossDataKeys.SelectedPoint));
        }
    }
}
