namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Linq;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>What the host does that jobs rest on: entry errors, the regional settings, the instrument's search window and calibration, positions and names.</summary>
    public class StandInRulesTests
    {
        /// <summary>
        /// Finds the control labelled label on the active workflow's current panel and types value
        /// into it; the cast throws InvalidCastException if that panel is not a GCExpandablePanel.
        /// </summary>
        private static void Enter(string label, string value)
        {
            WorkflowRun.Enter(((GCExpandablePanel)WorkflowManager.Instance.ActiveWorkflow.CurrentPanel).Find(label), value);
        }

        /// <summary>
        /// Degrees, minutes and seconds to radians: 30°00'10" is 30 + 10/3600 = 30.0027778°, about
        /// 0.5236472 rad.
        /// </summary>
        private static double Dms(int degrees, int minutes, int seconds)
        {
            return NLMath.DEG2RAD(degrees + (minutes / 60.0) + (seconds / 3600.0));
        }

        [Fact]
        public void AWordForANumberIsShownAndThePanelTakesANumberAfter()
        {
            IWorkflow workflow = WorkflowRun.Start("RefLineSettingsWorkflow");
            try
            {
                // The task turns the param's refusal into FormatInvalidValueException, the formatter's is its own.
                Enter("Lbl_LineStartStation", "abc");
                // With "abc" in the start station this Accept is refused and the workflow stays
                // open, so the next entries land on the same panel.
                workflow.Accept();
                Enter("Lbl_LineStartStation", "10");
                Enter("Lbl_HorizontalOffset", "abc");
                workflow.Accept();

                Assert.Contains("Error] Err_NotAValidValue", WorkflowRun.Messages());
                Assert.Contains("Error] Err_InvalidNumber", WorkflowRun.Messages());
                // Neither refusal finished the workflow; only the valid offset entered below lets
                // Accept succeed.
                Assert.False(workflow.IsFinished);

                Enter("Lbl_HorizontalOffset", "2.5");
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
            }
            finally
            {
                WorkflowRun.CloseAll();
            }
        }

        [Fact]
        public void TheRegionalTabListsTheInstalledLanguages()
        {
            string output = HostRun.Run("SystemSettingsWorkflow", "Tabs=Task_Regional", "Lbl_SelectApplicationLanguage=Deutsch");

            Assert.Contains("Lbl_SelectApplicationLanguage: Deutsch", output);
            Assert.Contains("finished: Accepted", output);
            // The language chosen by its display name is stored as its two-letter code.
            Assert.Equal("de", SystemSettingsArgs.ActiveDisplayLanguage.StringValue);
        }

        [Fact]
        public void TheSearchWindowBetweenTwoMeasuredCornersIsSetOnTheInstrument()
        {
            Instrument.ConnectServo();
            IWorkflow workflow = WorkflowRun.Start("DefineSearchWindowWorkflow");
            try
            {
                Instrument.MeasureSearchWindowCorners();
                workflow.Accept();

                Assert.Equal(WorkflowResult.Accepted, workflow.Result);
                Assert.Contains("SearchWindow 0.174533 0.698132 1.396263 1.658063", Instrument.TS.SentCommands);
            }
            finally
            {
                WorkflowRun.CloseAll();
            }
        }

        [Fact]
        public void CalibrationComputesTheCollimationAndTrackerErrorsFromTheTwoFaces()
        {
            Instrument.ConnectServo();
            // Compensator on, a small levelling tilt and lock on a target are set before the
            // workflow starts, since it reads the instrument state when it opens.
            Instrument.TS.SetCompensatorState(true);
            Instrument.TS.HandLevelingData(0.0001, -0.0002);
            Instrument.TS.SetLockedOnTarget(true);
            IWorkflow workflow = WorkflowRun.Start("TsCalibrationWorkflow");
            try
            {
                // The levelled instrument balances and finds its tilt offset (it turns itself).
                Instrument.Shot(Dms(30, 0, 10), Dms(85, 0, 20), 50.0);
                workflow.Accept();
                Assert.Contains("Msg_CalibrationComplete", WorkflowRun.Messages());

                // Three readings in face one, three in face two: (HA1 - (HA2 - 180°)) / 2 = 5", (VA1 + VA2 - 360°) / 2 = 10".
                Enter("Lbl_NumberOfMeasurements", "3");
                // Shots 0 to 2 reuse the face one reading 30°00'10" / 85°00'20"; at shot 3 the
                // face two reading 210° / 275° is handed in: H (30°00'10" - 30°) / 2 = 5", V
                // (85°00'20" + 275° - 360°) / 2 = 10".
                for (int shot = 0; shot < 6; shot++)
                {
                    if (shot == 3)
                    {
                        Instrument.Shot(Dms(210, 0, 0), Dms(275, 0, 0), 50.0);
                    }

                    workflow.Accept();
                }

                Assert.Contains("Txt_NewValues | Lbl_Hcollimation: 0°00'05\" | Lbl_Vcollimation: 0°00'10\"", Gps.Panel());
                workflow.Accept();

                // The tracker flips between the shots last handed in each face: -10" and 3".
                Instrument.Shot(Dms(210, 0, 20), Dms(275, 0, 6), 50.0);
                Instrument.Shot(Dms(30, 0, 0), Dms(85, 0, 0), 50.0);
                workflow.Accept();

                Assert.Contains("Txt_TrackerCollimation; Txt_OldValues | Lbl_Hcollimation: 0°00'00\" | Lbl_Vcollimation: 0°00'00\"; Txt_NewValues | Lbl_Hcollimation: -0°00'10\" | Lbl_Vcollimation: 0°00'03\"", Gps.Panel());
            }
            finally
            {
                WorkflowRun.CloseAll();
            }
        }

        [Fact]
        public void ARoadNameWithACharacterADeviceFileNameCannotHoldIsRefused()
        {
            // The asterisk is the character refused; the workflow stays open and shows the
            // invalid-name message.
            string output = HostRun.Run("CreateRoadwayAlignmentWorkflow", "Lbl_RoadName_Abbr=A*B");

            Assert.Contains("InvalidNameMsg(Substring_Road", output);
            Assert.Contains("still open", output);
        }

        [Fact]
        public void APointWithNoElevationShowsAQuestionMarkInTheElevationBox()
        {
            // Reuses the point if an earlier run left it, else creates a control point whose
            // elevation is NLConstants.MissingValue.
            IGCPoint point = SCS900ShapeObjectDB.Instance.GetPointByName("0000NOELEV")
                ?? SCS900ShapeObjectDB.Instance.CreateJobControlPoint(new NLLocation(500, 600, NLConstants.MissingValue), "0000NOELEV");
            var manager = new SCS900PointManager();
            var args = new BaseWorkflowArgs();
            // The same manager is stored under two keys, the empty string and "POINT_MANAGER_ARG".
            args.SetData(string.Empty, manager);
            args.SetData("POINT_MANAGER_ARG", manager);
            try
            {
                StepByStepRun.Open("PointManagerEditWorkflow", args);
                // A control point's edit keeps the height or elevation box out of its layout (hidden): the box itself.
                GCEnterHeightOrElevationControl box = StepByStepRun.Panel().AllControls().OfType<GCEnterHeightOrElevationControl>().Single();
                StepByStepRun.Enter(box, "elevation");

                Assert.Equal("ePointElevation ?", box.Display);
            }
            finally
            {
                StepByStepRun.CloseAll();
                SCS900ShapeObjectDB.Instance.DeletePoint(point);
            }
        }

        [Fact]
        public void TheOfficeLinkGetsTheReceiversPositionInDegrees()
        {
            HostRun.FreshDevicesAndJob();
            IProjectionEngine engine = SCS900ShapeObjectDB.Instance.GetProjectionEngine();
            // Ties the grid position given as 2000, 1000 at 500 height to 46.5° N, 7.25° E and
            // applies it to the coordinate system, so a receiver at that grid point maps back to
            // those degrees.
            engine.LocalizationInitialization(NLMath.DEG2RAD(46.5), NLMath.DEG2RAD(7.25), 500.0, 2000.0, 1000.0, true, false, false, "SITE", 0, string.Empty, string.Empty);
            engine.LocalizationApplyAdjustmentToCoordinateSystem("SITE", string.Empty, 0);
            var link = new OfficeLink();
            // The callback registers the link as the IEventServicesClient service while the host
            // builds, so the host pushes positions to this instance.
            var host = new HostController(application => application.Services.Register<IEventServicesClient>(link));
            try
            {
                GPSInterface.TheReceivers.Connect();
                // NLLocation takes easting first, so (1000, 2000, 500) is the point the
                // localization tied to 46.5°, 7.25°; a valid fix with 8 satellites is what the
                // host forwards.
                GPSInterface.TheReceivers.HandPosition(new gpsRawData { m_bValidData = true, m_dHt = 500.0, m_iNumSatsUsedInPos = 8 }, new NLLocation(1000, 2000, 500));

                Assert.Equal(46.5, link.CurrentPosition.Value.Latitude, 9);
                Assert.Equal(7.25, link.CurrentPosition.Value.Longitude, 9);
            }
            finally
            {
                host.Close();
                HostRun.FreshDevicesAndJob();
            }
        }

        /// <summary>The office link the host registers: it keeps the position it is handed.</summary>
        private sealed class OfficeLink : IEventServicesClient
        {
            /// <summary>
            /// Written by the host; stays null until a position arrives.
            /// </summary>
            public EventServicePosition? CurrentPosition { get; set; }

            public EventServiceStatuses Status
            {
                get { return EventServiceStatuses.NotConnected; }
            }

            public int SuccessiveFailedAttemptsCount
            {
                get { return 0; }
            }

            /// <summary>
            /// Empty accessors drop every subscription, and Status never changes from NotConnected,
            /// so no handler ever runs.
            /// </summary>
            public event Action<IEventServicesClient> StatusChanged
            {
                add { }
                remove { }
            }
        }
    }
}
