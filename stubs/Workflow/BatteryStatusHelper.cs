// Stand-in for the host application: the battery and phone status shown in a workflow's status bar.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// The battery status item of a workflow, and what the host knows about batteries and the phone.
    /// Headless there is no battery: the controller runs on external power (level unknown, -1) until the
    /// start or a test sets a state; the receiver's level is the one it last reported.
    /// </summary>
    public class BatteryStatusHelper : IWorkflowStatusItem
    {
        private static readonly object Sync = new object();
        private static int controllerBatteryLevel = -1;
        private static bool controllerOnExternalPower = true;
        private static int gpsBatteryLevel = -1;
        private static bool phoneTurnedOn;
        private static uint phoneBars;

        public BatteryStatusHelper(PanelBasedWorkflow workflow, bool showGpsBattery)
        {
            Workflow = workflow;
            ShowGpsBattery = showGpsBattery;
        }

        public PanelBasedWorkflow Workflow { get; }

        public bool ShowGpsBattery { get; }

        /// <summary>True between Setup and Cleanup.</summary>
        public bool IsShown { get; private set; }

        /// <summary>Updates the status item while the workflow shows it (as the host's timer would).</summary>
        public System.Windows.Forms.Timer m_TimerForUpdatingBatteryStatus = new System.Windows.Forms.Timer();

        public void Setup()
        {
            IsShown = true;
        }

        public void Cleanup()
        {
            IsShown = false;
            m_TimerForUpdatingBatteryStatus.Enabled = false;
        }

        public void SubscribeEvents(bool subscribe)
        {
            m_TimerForUpdatingBatteryStatus.Enabled = subscribe;
        }

        /// <summary>Sets the controller's battery: level in percent (-1 unknown) and whether it runs on external power.</summary>
        public static void SetControllerBatteryStatus(int level, bool onExternalPower)
        {
            lock (Sync)
            {
                controllerBatteryLevel = level;
                controllerOnExternalPower = onExternalPower;
            }
        }

        public static void GetControllerBatteryStatus(out int level, out bool charging)
        {
            lock (Sync)
            {
                level = controllerBatteryLevel;
                charging = controllerOnExternalPower;
            }
        }

        /// <summary>The receiver's battery level in percent as it last reported (-1: none connected).</summary>
        public static void SetGPSBatteryStatus(int level)
        {
            lock (Sync)
            {
                gpsBatteryLevel = level;
            }
        }

        public static int GetGPSBatteryStatus()
        {
            lock (Sync)
            {
                return gpsBatteryLevel;
            }
        }

        /// <summary>Sets the phone (mobile network) state: on or off, and its signal bars.</summary>
        public static void SetPhoneStatus(bool turnedOn, uint bars)
        {
            lock (Sync)
            {
                phoneTurnedOn = turnedOn;
                phoneBars = bars;
            }
        }

        public static bool IsPhoneTurnedOn()
        {
            lock (Sync)
            {
                return phoneTurnedOn;
            }
        }

        /// <summary>The signal bars of the phone; the builder gets the operator text (none headless).</summary>
        public static void GetPhoneSignal(StringBuilder operatorName, ref uint bars)
        {
            lock (Sync)
            {
                bars = phoneTurnedOn ? phoneBars : 0;
            }
        }

        /// <summary>The lines of the controller's battery status (empty when the level is unknown).</summary>
        public static List<NLSmartString> GetControllerBatteryStatusText()
        {
            int level;
            bool charging;
            GetControllerBatteryStatus(out level, out charging);
            List<NLSmartString> lines = new List<NLSmartString>();
            if (level >= 0)
            {
                lines.Add(NLSmartString.FromFixedText(level.ToString(CultureInfo.InvariantCulture) + "%" + (charging ? " (charging)" : string.Empty)));
            }

            return lines;
        }

        /// <summary>The receiver's battery status (empty when it reported none).</summary>
        public static NLSmartString GetDeviceBatteryStatusText()
        {
            int level = GetGPSBatteryStatus();
            return level >= 0
                ? NLSmartString.FromFixedText(level.ToString(CultureInfo.InvariantCulture) + "%")
                : NLSmartString.Empty;
        }

        /// <summary>The mobile network status (empty while the phone is off).</summary>
        public static NLSmartString GetWanStatus()
        {
            lock (Sync)
            {
                return phoneTurnedOn
                    ? NLSmartString.FromFixedText(phoneBars.ToString(CultureInfo.InvariantCulture) + " bars")
                    : NLSmartString.Empty;
            }
        }

        /// <summary>The user taps a battery item of the status bar (headless: nothing opens).</summary>
        public static void BatteryStatusItemClicked(object sender, int itemNo)
        {
        }

        /// <summary>Shows the current levels on a status bar battery item.</summary>
        public static void UpdateBatteryItem(IGCStatusBarBatteryItem item, bool gpsConnected)
        {
        }
    }
}
