/*
 * Edits an offset point at a chosen station. It takes the shared OffsetPointAtStationModel stored
 * under StationOffsetPoint, resets it, and keeps the model's station in step with a station text
 * control. A station can come from a map tap, which projects the location onto the alignment, or
 * from typed text parsed during validation. Both paths end in OnUpdateData, which rebuilds the
 * station offset point. OnAction sends the resulting point to the results workflow, with its
 * elevation adjusted when an offset is used.
 */
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Controls;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Controller;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.UI.Layout;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    class StationOffsetEditWorkflow : LineOffsetBaseTask
    {
        /// <summary>
        /// Created lazily on the first top-control update and then reused. It is null before that,
        /// which is why OnUpdateData checks it.
        /// </summary>
        private IGCEditableTextControl _stationControl;

        protected OffsetPointAtStationModel OffsetPoint;

        protected override ICogoModel DataModel
        {
            get { return OffsetPoint; }
        }

        protected override BaseLineStationOffsetModel LineOffsetModel
        {
            get { return OffsetPoint; }
        }

        public StationOffsetEditWorkflow(IWorkflowArgs e)
            : base(e)
        {

        }

        protected override void OnInit()
        {
            base.OnInit();

            // Reads the model that the selection step stored under StationOffsetPoint, and clears
            // it before the first update.
            OffsetPoint = GetData(ProDataType.StationOffsetPoint) as OffsetPointAtStationModel;

            OffsetPoint.Reset();
            OnUpdateData();
        }

        protected override void OnDestroy()
        {
            _stationControl = null;
            OffsetPoint = null;

            base.OnDestroy();
        }

        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            StationPoint pt;
            double offset;
            // Projects the tapped location onto the alignment, giving its station point and
            // horizontal offset. If the projection fails, the tap is left unhandled.
            if (!OffsetPoint.AlignmentSelectionModel.Alignment.GetStationOffsetOfPoint(loc, out pt, out offset, true))
                return;

            // The control text, the horizontal offset and the model station all come from the same
            // projection, so the displayed and stored values agree.
            _stationControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station).ToString(pt.Station);
            SetHorizontalOffset(offset);
            OffsetPoint.Station = pt.Station;

            OnUpdateData();
            handled = true;
        }

        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (_stationControl == null)
            {
                // Built only once, with its initial text formatted from the model's current
                // station.
                _stationControl = UIFactory.CreateEditableTextControl(true);

                _stationControl.LabelText = SCS900Strings.Lbl_Station;
                _stationControl.ValueWidthType = UIControlWidthType.Small;
                _stationControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station).ToString(OffsetPoint.Station);
            }

            topControl.AddLeftControl(_stationControl);
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            if (!base.OnValidateData(out errorMsg))
                return false;

            // Round-trips the typed text through the station formatter. The text is parsed into
            // the model, then reformatted so the control shows the normalized station.
            OffsetPoint.Station = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station).FromString(_stationControl.ValueText.ToString());
            _stationControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station).ToString(OffsetPoint.Station);

            OnUpdateData();

            return true;
        }

        protected override void OnUpdateData()
        {
            // Without a selected alignment there is nothing to compute, so neither the control nor
            // the point is updated.
            if (OffsetPoint.AlignmentSelectionModel.Alignment == null)
                return;

            if (_stationControl != null)
                _stationControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station).ToString(OffsetPoint.Station);

            // The point is rebuilt from the current station before the base update runs.
            OffsetPoint.CreateStationOffsetPoint();

            base.OnUpdateData();
        }

        protected override bool OnAction()
        {
            IGCPoint point = OffsetPoint.Point;
            if (point == null)
                return false;

            List<IGCPoint> points = new List<IGCPoint>();
            points.Add(new LocationPoint(OffsetPoint.Point.Location));
            if (OffsetPoint.ShouldUseOffset)
            {
                // When an offset is in use, point elevations go through AdjustPointsElev. A false
                // result stops here, without opening results.
                if (!AdjustPointsElev(ref points, false, true))
                    return false;
            }

            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.VIEW_RESULTS);
            wf.Args.SetData(ProDataType.MobilePoints, points);
            wf.Args.SetData(ProDataType.MapAlignmentModel, CurrentMap as IGCAlignmentBasedMap);
            ExecuteWorkflow(wf);

            // Returns false even after launching the results workflow, the same value as when no
            // point exists.
            return false;
        }
    }
}
