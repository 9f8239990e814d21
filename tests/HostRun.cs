[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Brimeto.SCS900.FeatureSet.Tests
{
    using System;
    using System.IO;

    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Host;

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
        /// receiver connected, no station, no site calibration, no lines, no road file), for tests that rely on it.
        /// </summary>
        public static void FreshDevicesAndJob()
        {
            InstrumentsInterface.TheInstruments.Disconnect();
            InstrumentsInterface.TheInstruments.ResetStationData();
            GPSInterface.TheReceivers.DisconnectGps();
            SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
            foreach (IGCPolyline line in SCS900ShapeObjectDB.Instance.GetAllRegularPolylines())
            {
                SCS900ShapeObjectDB.Instance.DeleteJobPolyline(line);
            }

            SCS900ShapeObjectDB.Instance.RoadDocument = null;
        }
    }
}
