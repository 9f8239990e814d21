/*
 * Builds the read-only results panel for a datum shift measurement. It reads the selected and
 * measured locations from the workflow args, takes the absolute difference on each axis, and
 * formats those differences into two report groups. One group has no title and is stored back in
 * the args under RESULTS_GROUP. The other has a title and is shown in a report control on the
 * panel. Validation and the action both succeed unconditionally and the cancel button is hidden,
 * so the panel only displays values.
 */
#define TRACE

using System;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class ComputeDatumShiftResultsTask : WorkflowPanelTask
    {
        /// <summary>
        /// Added to the panel ahead of the report control; nothing is put into it here.
        /// </summary>
        IGCCompoundControl m_dataControl;
        IGCReportControl m_reportControl;

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Log_MeasureDatumShift;
            }
        }
        /// <summary>
        /// Placeholders only: OnCreatePanel replaces both from the args, so SELECTED_LOC and
        /// MEASURED_LOC must hold non-null NLLocation values by then.
        /// </summary>
        NLLocation m_vSelectedPoint = new NLLocation();
        NLLocation m_vMeasuredPoint = new NLLocation();

        public ComputeDatumShiftResultsTask(IWorkflowArgs args)
            : base(args)
        {
            ShowCancelButton(false);
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_vSelectedPoint = (NLLocation)Args.GetData(ComputeDatumShiftArgs.SELECTED_LOC);
            m_vMeasuredPoint = (NLLocation)Args.GetData(ComputeDatumShiftArgs.MEASURED_LOC);

			double difference_in_x;
			double difference_in_y;
			double difference_in_elevation;
            // Which deltas get filled depends on the selected point's dimension. A delta that
            // cannot be formed is set to NLConstants.MissingValue and is passed to the formatter
            // unchanged. For a 1D point only elevation is compared, and only when the measured
            // point has a valid vertical.
            if (m_vSelectedPoint.Is1d())
            {       
                difference_in_x = NLConstants.MissingValue;
                difference_in_y = NLConstants.MissingValue;
                difference_in_elevation = m_vMeasuredPoint.IsVerticalValid() ? Math.Abs(m_vSelectedPoint.z - m_vMeasuredPoint.z) : NLConstants.MissingValue;
            }
            else if (m_vSelectedPoint.Is3d())
            {
                // Deltas are absolute, so the sign is lost: a selected x of 1000.50 and a measured
                // x of 1000.20 give 0.30, and so do 1000.20 and 1000.50.
                difference_in_x = Math.Abs(m_vSelectedPoint.x - m_vMeasuredPoint.x);
                difference_in_y = Math.Abs(m_vSelectedPoint.y - m_vMeasuredPoint.y);
                difference_in_elevation = m_vMeasuredPoint.IsVerticalValid() ? Math.Abs(m_vSelectedPoint.z - m_vMeasuredPoint.z) : NLConstants.MissingValue;
            }
            else
            {
                // A point that is neither 1D nor 3D gets plan deltas only, and its elevation delta
                // is always missing.
                difference_in_x = Math.Abs(m_vSelectedPoint.x - m_vMeasuredPoint.x);
                difference_in_y = Math.Abs(m_vSelectedPoint.y - m_vMeasuredPoint.y);
                difference_in_elevation = NLConstants.MissingValue;
            }

            //Create Data Report
            ReportGroupItem results = new ReportGroupItem(0, null, null);
            // A CoordinateOrder of 1 puts the northing row before the easting row, and any other
            // value puts easting first. Northing uses the coordinate formatter without NEZ, while
            // easting uses the plain coordinate formatter.
            if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                results.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_COORDINATE_WO_NEZ).ToString(difference_in_y, false, true));
                results.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_COORDINATE).ToString(difference_in_x, false, true));
            }
            else
            {
                results.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_COORDINATE).ToString(difference_in_x, false, true));
                results.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_COORDINATE_WO_NEZ).ToString(difference_in_y, false, true));
            }
            results.AddItem(SCS900Strings.Lbl_DeltaElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_ELEVATION).ToString(difference_in_elevation, false, true));

            // Stored so that code holding these args can read the formatted deltas after this
            // workflow ends.
            Args.SetData(ComputeDatumShiftArgs.RESULTS_GROUP, results);

            m_dataControl = UIFactory.CreateCompoundControl();
            panel.AddControl(m_dataControl);

            // The same rows are built a second time under the measured-shift title, for display on
            // the panel rather than for the args.
            ReportGroupItem results2 = new ReportGroupItem(0, SCS900Strings.Info_DatumShiftMeasured, null);
            if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                results2.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_COORDINATE_WO_NEZ).ToString(difference_in_y, false, true));
                results2.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_COORDINATE).ToString(difference_in_x, false, true));
            }
            else
            {
                results2.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_COORDINATE).ToString(difference_in_x, false, true));
                results2.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_COORDINATE_WO_NEZ).ToString(difference_in_y, false, true));
            }
            results2.AddItem(SCS900Strings.Lbl_DeltaElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FORMATTER_TYPE_ELEVATION).ToString(difference_in_elevation, false, true));

            m_reportControl = UIFactory.CreateReportControl();
            m_reportControl.AddReportItem(results2);
            panel.AddControl(m_reportControl);
           
            return true;
        }        

        /// <summary>
        /// There is nothing to check, because every value on the panel is computed rather than
        /// entered.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }
        /// <summary>
        /// Accepting does no work, since the results were already written to the args when the
        /// panel was created.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
    }
}
