[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.IO;
    using System.Reflection;

    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Application;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Sounds;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Host;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>
    /// Runs a job through the start, as a user would from the command line, and gives back what it printed.
    /// </summary>
    internal static class HostRun
    {
        public static string Run(params string[] args)
        {
            var output = new StringWriter();
            try
            {
                Assert.Equal(0, Program.Run(args, output));
            }
            finally
            {
                // A job left open (a refused entry) is closed, so that the next test starts clean.
                WorkflowManager.Instance.CloseAll();
            }

            return output.ToString();
        }

        /// <summary>
        /// Puts the stand-in devices and job back as a fresh start finds them (no instrument or
        /// receiver connected, no instrument capability, shot or target height, no station, no site calibration, no lines or utility runs, no road file), for tests that rely on it.
        /// </summary>
        public static void FreshDevicesAndJob()
        {
            InstrumentsInterface.TheInstruments.Disconnect();
            InstrumentsInterface.TheInstruments.ResetStationData();
            InstrumentsInterface.TheInstruments.ResetHAVA();
            InstrumentsInterface.TheInstruments.HR = 0.0;
            foreach (InstrumentCapabilities capability in Enum.GetValues(typeof(InstrumentCapabilities)))
            {
                // A servo (autolock) left by another test keeps a feature from replaying the last shot when it subscribes again.
                InstrumentsInterface.TheInstruments.SetCapability(capability, false);
            }

            GPSInterface.TheReceivers.DisconnectGps();
            SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
            foreach (IGCPolyline line in SCS900ShapeObjectDB.Instance.GetAllRegularPolylines())
            {
                SCS900ShapeObjectDB.Instance.DeleteJobPolyline(line);
            }

            SCS900ShapeObjectDB.Instance.InspectionDataManager.RunPolylines.Clear();

            SCS900ShapeObjectDB.Instance.RoadDocument = null;
        }
    }

    /// <summary>
    /// The feature controller set up as the start sets it up (the stand-in application, Init, the work
    /// order feature activated), for tests that drive features further than the start's one change.
    /// </summary>
    internal sealed class HostController
    {
        private static readonly Assembly FeatureSet = Assembly.Load("Brimeto.SCS900.FeatureSet");

        private readonly object controller;

        /// <param name="setUp">What the host sets up in its application before Init (services it registers).</param>
        public HostController(Action<StandInApplication> setUp = null)
        {
            var application = new StandInApplication { MainForm = MainForm, SoundManager = new SoundManager() };
            setUp?.Invoke(application);
            application.UIFactory = new GCUIFactory(application, MainForm);
            WorkflowManager.Instance.UIFactory = application.UIFactory;
            controller = Activator.CreateInstance(FeatureSet.GetType("Brimeto.SCS900.FeatureSet.FeatureController"));
            object home = Feature("FEATURE_OPEN_WORK_ORDER");
            Call("Init", application, application.UIFactory, MainForm, WorkflowManager.Instance.MapManager, home, home,
                Activator.CreateInstance(FeatureSet.GetType("Brimeto.SCS900.FeatureSet.VersionInfoController")));
            Call("ActivateInitialFeature");
        }

        public GCMainForm MainForm { get; } = new GCMainForm();

        /// <summary>The class name of the feature on top of the stack.</summary>
        public string Top
        {
            get { return Call("GetTopFeature").GetType().Name; }
        }

        /// <summary>A FEATURE_TYPE member by its name.</summary>
        public static object Feature(string name)
        {
            return Enum.Parse(FeatureSet.GetType("Brimeto.SCS900.FeatureSet.FEATURE_TYPE"), name);
        }

        /// <summary>ChangeFeature, StackFeature or PopFeature to that FEATURE_TYPE, as a feature's event calls it; the feature it gives back.</summary>
        public object Change(string method, string feature)
        {
            object args = Activator.CreateInstance(FeatureSet.GetType("FeatureChangeArgs"),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { Feature(feature) }, null);
            return Call(method, controller, args);
        }

        /// <summary>The host closes: every workflow ends and the feature on top lets go.</summary>
        public void Close()
        {
            WorkflowManager.Instance.CloseAll();
            object top = Call("GetTopFeature");
            WorkflowManager.Instance.Invoke(() => top.GetType().GetMethod("Deactivate").Invoke(top, new object[] { false }));
        }

        private object Call(string method, params object[] args)
        {
            object result = null;
            WorkflowManager.Instance.Invoke(() => result = controller.GetType().GetMethod(method).Invoke(controller, args));
            return result;
        }
    }
}
