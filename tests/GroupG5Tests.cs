namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.Reflection;

    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.UI;

    using Xunit;

    /// <summary>The feature stack, driven as the host drives the feature controller.</summary>
    public class FeatureStackTests
    {
        private static readonly Assembly FeatureSet = Assembly.Load("Brimeto.SCS900.FeatureSet");

        private readonly object controller;

        public FeatureStackTests()
        {
            HostRun.FreshDevicesAndJob();
            var application = new Brimeto.SCS900.Framework.Application.StandInApplication { MainForm = new GCMainForm(), SoundManager = new Brimeto.SCS900.Framework.Sounds.SoundManager() };
            application.UIFactory = new GCUIFactory(application, application.MainForm);
            WorkflowManager.Instance.UIFactory = application.UIFactory;
            controller = Activator.CreateInstance(FeatureSet.GetType("Brimeto.SCS900.FeatureSet.FeatureController"));
            object home = Feature("FEATURE_OPEN_WORK_ORDER");
            Call("Init", application, application.UIFactory, application.MainForm, WorkflowManager.Instance.MapManager, home, home,
                new Brimeto.SCS900.Framework.Utilities.ComponentController());
            Call("ActivateInitialFeature");
        }

        [Fact]
        public void StackedFeatureGoesOnTopAndPopBringsBackTheOneBelow()
        {
            InstrumentsInterface.TheInstruments.Connect();
            try
            {
                Assert.Equal("MeasureControlPointFeature", Call("StackFeature", controller, Change("FEATURE_MEASURE_CP")).GetType().Name);
                Assert.Equal("MeasureControlPointFeature", Top());

                // Changing to FEATURE_POP pops the stacked feature.
                Assert.Equal("OpenWorkOrderFeature", Call("ChangeFeature", controller, Change("FEATURE_POP")).GetType().Name);
                Assert.Equal("OpenWorkOrderFeature", Top());

                // The last feature is never popped: there is no going back to the main screen.
                Assert.Null(Call("PopFeature", controller, Change("FEATURE_POP")));
                Assert.Equal("OpenWorkOrderFeature", Top());
            }
            finally
            {
                InstrumentsInterface.TheInstruments.Disconnect();
            }
        }

        [Fact]
        public void AFeatureTypeWithNoFeatureIsNotStacked()
        {
            Assert.Null(Call("StackFeature", controller, Change("ftStakeout")));
            Assert.Equal("OpenWorkOrderFeature", Top());
        }

        private static object Feature(string name)
        {
            return Enum.Parse(FeatureSet.GetType("Brimeto.SCS900.FeatureSet.FEATURE_TYPE"), name);
        }

        private static object Change(string feature)
        {
            return Activator.CreateInstance(FeatureSet.GetType("FeatureChangeArgs"),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { Feature(feature) }, null);
        }

        private string Top()
        {
            return Call("GetTopFeature").GetType().Name;
        }

        private object Call(string method, params object[] args)
        {
            object result = null;
            WorkflowManager.Instance.Invoke(() => result = controller.GetType().GetMethod(method).Invoke(controller, args));
            return result;
        }
    }
}
