/*
 * Shows the result of a bench check as a read-only report. OnCreatePanel reads the stored point
 * location and the measured rover location from the workflow args. It computes unsigned easting,
 * northing and elevation differences, and which of them are available depends on the stored
 * point's dimension. It then adds a measured-offsets group and an error-checking group that has no
 * items. Validation and the action always succeed and the cancel button is hidden, so the panel
 * only displays values.
 */
using System;
using System.Data;
using System.Windows.Forms;

using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Workflow.Params;
using Brimeto.SCS900.Framework.Measure;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.UI.IncrementButton;
using Brimeto.SCS900.Framework.ModuleData;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.WorkflowArgs;

using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData;

using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Modules;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Configuration;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Preferences;
using Brimeto.SCS900.Map.ProjectionEngine.GeographicLib;

namespace Brimeto.SCS900.FeatureSet
{
    // to compute delta values
    public class BenchMyRoverResultsTask : WorkflowPanelTask
    {
        const double MissingValueDouble = NLConstants.MissingValue;

        IGCCompoundControl m_compoundControl            = null;
        IGCReportControl m_reportControl                = null;
        public override NLSmartString TaskName { get { return SCS900Strings.Log_BenchMyRoverResults; } }

        /// <summary>
        /// These default values are replaced in OnCreatePanel; both args must hold NLLocation
        /// values by then, or the casts fail.
        /// </summary>
        NLLocation m_StHiLocation                   = new NLLocation();
        NLLocation m_RvHiLocation                   = new NLLocation();

        public BenchMyRoverResultsTask(IWorkflowArgs args)
            : base(args)
        {
            ShowCancelButton(false);
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_StHiLocation              = (NLLocation)Args.GetData(ComputeDeltaValuesArgs.StHiPointLocation);
            m_RvHiLocation              = (NLLocation)Args.GetData(ComputeDeltaValuesArgs.RvHiPointLocation);

            // measured offset
            double measuredDeltaE;
            double measuredDeltaN;
            double measuredDeltaZ;

            // A 1D stored point yields only an elevation difference, a 3D point yields all three,
            // and any other point yields horizontal differences only. Elevation also needs a valid
            // vertical component on the rover location. Example: stored (1000.00, 2000.00, 50.00)
            // and measured (999.98, 2000.03, 49.95) give ΔE 0.02, ΔN 0.03 and ΔZ 0.05, with the
            // signs dropped by Math.Abs.
            if (m_StHiLocation.Is1d() == true)
            {
                // Unavailable components stay as the missing-value sentinel and are passed to the
                // formatter unchanged.
                measuredDeltaE          = MissingValueDouble;
                measuredDeltaN          = MissingValueDouble;
                measuredDeltaZ          = m_RvHiLocation.IsVerticalValid() ? Math.Abs(m_StHiLocation.z - m_RvHiLocation.z) : MissingValueDouble;
            }
            else if (m_StHiLocation.Is3d() == true)
            {
                measuredDeltaE          = Math.Abs(m_StHiLocation.x - m_RvHiLocation.x);
                measuredDeltaN          = Math.Abs(m_StHiLocation.y - m_RvHiLocation.y);
                measuredDeltaZ          = m_RvHiLocation.IsVerticalValid() ? Math.Abs(m_StHiLocation.z - m_RvHiLocation.z) : MissingValueDouble;
            }
            else
            {
                measuredDeltaE          = Math.Abs(m_StHiLocation.x - m_RvHiLocation.x);
                measuredDeltaN          = Math.Abs(m_StHiLocation.y - m_RvHiLocation.y);
                measuredDeltaZ          = MissingValueDouble;
            }

            m_compoundControl           = UIFactory.CreateCompoundControl();
            panel.AddControl(m_compoundControl);

			ReportGroupItem group;
            group                       = new ReportGroupItem(0, SCS900Strings.Info_MeasuredOffsets, null);

            // A CoordinateOrder of 1 lists northing before easting; any other value lists easting
            // first, and elevation always comes last.
            if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1) // N/E/Z
            {
                group.AddItem(
                    SCS900Strings.Lbl_DeltaNorthing,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_METRICNORTHING).ToString(measuredDeltaN, false, true));

                group.AddItem(
                    SCS900Strings.Lbl_DeltaEasting,
                   Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_METRICEASTING).ToString(measuredDeltaE, false, true));

            }
            else // E/N/Z
            {
                group.AddItem(
                    SCS900Strings.Lbl_DeltaEasting,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_METRICEASTING).ToString(measuredDeltaE, false, true));
                group.AddItem(
                    SCS900Strings.Lbl_DeltaNorthing,
                    Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_METRICNORTHING).ToString(measuredDeltaN, false, true));
            }

            group.AddItem(
                SCS900Strings.Lbl_DeltaElev,
                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FMT_ELEVATION).ToString(measuredDeltaZ, false, true));


            // The error-checking group is added with its heading only.
            var group2                  = new ReportGroupItem(0, SCS900Strings.Txt_BenchRoverErrorChecking, null);

            m_reportControl             = UIFactory.CreateReportControl();
            m_reportControl.AddReportItem(group);
            m_reportControl.AddReportItem(group2);
            panel.AddControl(m_reportControl);

            return true;
        }

        /// <summary>
        /// The panel takes no input, so validation always passes with no message.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg                    = null;
            return true;
        }

        protected override bool OnAction()
        {
            return true;
        }

    }
}
