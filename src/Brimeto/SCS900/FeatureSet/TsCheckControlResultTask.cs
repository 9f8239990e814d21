/*
 * Shows the result of re-measuring a control point from the current instrument station, either as
 * a check against a known point or as a measurement of an existing control point, chosen by
 * ControlPointArgs.ExistingPoint. OnCreatePanel reads the shot and point locations from the
 * workflow arguments, works out angle, distance and per-axis deviations and RMS precisions,
 * decides whether they are within tolerance, and builds the panel. Those results stay in fields
 * for OnAction, which writes the log, may store a new job control point, and may offer a
 * horizontal circle adjustment. OnValidateData copies the checkbox into
 * TsSetupArgs.CheckAnotherPt, which CheckAnotherPoint and NotCheckAnotherPoint read back, so
 * OnCreatePanel has to run before either of the other overrides.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Task to display instruction to check control point
    /// </summary>
    public class TsCheckControlResultTask : WorkflowPanelTask
    {
        /// <summary>
        /// Sentinel for every numeric result that could not be computed; later steps compare
        /// against it with exact equality to skip tolerance checks and the circle adjustment.
        /// </summary>
        private const double INV_ANGLE_VALUE = NLConstants.MissingValue;
        private NLLocation m_nlPointLoc = new NLLocation();
        private NLLocation m_nlShotLoc = new NLLocation();
        private double m_dOldHA = INV_ANGLE_VALUE;
        private double m_dNewHA = INV_ANGLE_VALUE;
        private double m_dPointHA = INV_ANGLE_VALUE;
        /// <summary>
        /// Shot distance minus point distance; it stays at the sentinel when no point location is
        /// given or the shot is 1D.
        /// </summary>
        private double m_dDistError = INV_ANGLE_VALUE;
        /// <summary>
        /// RMS values from ComputeRms, compared against the last setup's horizontal and vertical
        /// tolerances.
        /// </summary>
        private double m_dPrecision_H = INV_ANGLE_VALUE;
        private double m_dPrecision_V = INV_ANGLE_VALUE;
        private double m_dAngleError = INV_ANGLE_VALUE;
        private double m_dPointDist = INV_ANGLE_VALUE;
        /// <summary>
        /// Absolute per-axis differences between the point and the shot, shown in the report and
        /// written to the log.
        /// </summary>
        private double m_dPrecision_x = INV_ANGLE_VALUE;
        private double m_dPrecision_y = INV_ANGLE_VALUE;
        private double m_dPrecision_z = INV_ANGLE_VALUE;
        private bool m_bOutOfTolerance = false; // Keep track if control is out of tolerance or not
        private bool m_bAngleInvalid = false; // To check if a rotation of instrument is required
        private IGCCompoundControl m_pCompoundCtrl = null;
        private IGCBitmapControl m_pCheckBitmap = null;
        private IGCStaticTextControl m_pStaticText = null;
        private IGCReportControl m_pReportControl = null;
        private IGCCheckBoxGroupControl m_pCheckBoxGrp = null;
        /// <summary>
        /// The title switches between the existing-point task and the check-results task on the
        /// same flag that picks the panel layout below.
        /// </summary>
        public override NLSmartString TaskName { get { return ControlPointArgs.ExistingPoint.BoolValue ? SCS900Strings.Task_MeasureExistingControlPoint : SCS900Strings.Task_CheckControlPtResults; } }

        /// <summary>
        /// TsCheckControlResultTask constructor
        /// </summary>
        /// <param name="args">WorkflowArgs</param>
        public TsCheckControlResultTask(IWorkflowArgs args)
            : base(args)
        {
            this.ShowCancelButton(false);
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // Results are reset on each panel creation so values from an earlier pass are not
            // shown or logged again.
            m_bOutOfTolerance = false;
            m_bAngleInvalid = false;
            m_dDistError = INV_ANGLE_VALUE;
            m_dPrecision_H = INV_ANGLE_VALUE;
            m_dPrecision_V = INV_ANGLE_VALUE;
            m_dPrecision_x = INV_ANGLE_VALUE;
            m_dPrecision_y = INV_ANGLE_VALUE;
            m_dPrecision_z = INV_ANGLE_VALUE;
            
            // The shot location is cast without a null check, so this argument must be set before
            // the panel is created.
            m_nlShotLoc = (NLLocation)this.Args.GetData(XorStringDecoder.Decode("", 61644));
            // The value the one-argument Inverse gives for the shot is the first term of the
            // distance error below.
            double dOldHA = InstrumentsInterface.TheInstruments.CurrentStation.Location.Inverse(m_nlShotLoc);

            // Optional; when it is absent m_dOldHA keeps its earlier value, and the circle
            // adjustment in OnAction needs it to be something other than the sentinel.
            if (null != this.Args.GetData(XorStringDecoder.Decode("", 58239)))
            {
                m_dOldHA = (double)this.Args.GetData(XorStringDecoder.Decode("", 58239));
            }

            // With a point location the full deviation set is computed; without one only a
            // supplied point HA is taken, and the distance error and precisions stay at the
            // sentinel.
            if (null != this.Args.GetData(XorStringDecoder.Decode("", 61093)))
            {
                m_nlPointLoc = (NLLocation)this.Args.GetData(XorStringDecoder.Decode("", 61093));
                m_dPointDist = InstrumentsInterface.TheInstruments.CurrentStation.Location.Inverse(m_nlPointLoc);
                // Example: shot distance 125.430 and point distance 125.400 give an error of
                // 0.030.
                m_dDistError = dOldHA - m_dPointDist;
                
                // For a 1D shot the distance error is dropped, and the RMS uses a location that
                // has the point's x and y with the shot's z, so only the height difference counts.
                if (m_nlShotLoc.Is1d())
                {
                    m_dDistError = INV_ANGLE_VALUE;
                    NLLocation nlShotLocation = new NLLocation(m_nlPointLoc.x, m_nlPointLoc.y, m_nlShotLoc.z);
                    InstrumentsInterface.TheInstruments.ComputeRms(m_nlPointLoc, nlShotLocation, out m_dPrecision_H, out m_dPrecision_V);
                }
                else
                {
                    InstrumentsInterface.TheInstruments.ComputeRms(m_nlPointLoc, m_nlShotLoc, out m_dPrecision_H, out m_dPrecision_V);
                }
                // The out overload gives the direction to the point; it is grid-adjusted here so
                // it matches m_dNewHA, which is adjusted the same way.
                InstrumentsInterface.TheInstruments.CurrentStation.Location.Inverse(m_nlPointLoc, out m_dPointHA);
                m_dPointHA = Formatters.Instance.AdjustForGridDirection(m_dPointHA);

                // Axes the shot does not measure are left at the sentinel rather than given a
                // difference.
                if (m_nlShotLoc.Is1d())
                {
                    m_dPrecision_x = m_dPrecision_y = INV_ANGLE_VALUE;
                    m_dPrecision_z = Math.Abs(m_nlPointLoc.z - m_nlShotLoc.z);
                }
                else if (m_nlShotLoc.Is3d())
                {
                    // Example: point (100, 200, 50) and shot (100.02, 199.97, 50.01) give 0.02,
                    // 0.03 and 0.01.
                    m_dPrecision_x = Math.Abs(m_nlPointLoc.x - m_nlShotLoc.x);
                    m_dPrecision_y = Math.Abs(m_nlPointLoc.y - m_nlShotLoc.y);
                    m_dPrecision_z = Math.Abs(m_nlPointLoc.z - m_nlShotLoc.z);
                }
                else
                {
                    // Any shot that is neither 1D nor 3D is handled as horizontal only, with no
                    // elevation difference.
                    m_dPrecision_x = Math.Abs(m_nlPointLoc.x - m_nlShotLoc.x);
                    m_dPrecision_y = Math.Abs(m_nlPointLoc.y - m_nlShotLoc.y);
                    m_dPrecision_z = INV_ANGLE_VALUE;
                }
            }
            else
            {
                // Without a point location, a point HA may still come directly from the arguments,
                // so the angle error can be computed.
                if (null != this.Args.GetData(XorStringDecoder.Decode("", 60243)))
                {
                    m_dPointHA = (double)this.Args.GetData(XorStringDecoder.Decode("", 60243));
                }
            }

            
            // A 1D shot has no horizontal position, so m_dNewHA and m_dAngleError are not
            // recomputed for it.
            if (!m_nlShotLoc.Is1d())
            {
                InstrumentsInterface.TheInstruments.CurrentStation.Location.Inverse(m_nlShotLoc, out m_dNewHA);
                m_dNewHA = Formatters.Instance.AdjustForGridDirection(m_dNewHA);
                // The angle between the point direction and the shot direction; the 1-degree check
                // below compares it in radians.
                m_dAngleError = NLMath.SubtendedAngle(m_dPointHA, m_dNewHA);
            }
            
            // Is tolerance check is required?
            if (m_dPrecision_H != INV_ANGLE_VALUE)
            {
                // The test is strict, so a value equal to the tolerance passes; for example, 0.015
                // against a tolerance of 0.010 is out of tolerance.
                m_bOutOfTolerance = (m_dPrecision_H > TsSetupSettingsArgs.LastSetupHTol.DoubleValue) ? true : false;
            }
            if (m_dPrecision_V != INV_ANGLE_VALUE)
            {
                // The sign of the vertical RMS is ignored, and OR-ing keeps a horizontal failure
                // set.
                m_bOutOfTolerance |= (Math.Abs(m_dPrecision_V) > TsSetupSettingsArgs.LastSetupVTol.DoubleValue) ? true : false;
            }

            // Tolerance result when checking control
            if (!ControlPointArgs.ExistingPoint.BoolValue)
            {
                NLSmartString sInstructionText = m_bOutOfTolerance ? SCS900Strings.Info_TS_Recheck_Out_Of_Tolerance : SCS900Strings.Info_TS_Recheck_In_Tolerance;

                // The angle is tested only when the distances passed. DEG2RAD(1) is about 0.01745,
                // so an error of 0.02 rad marks the angle invalid, switches to the
                // out-of-tolerance bitmap and lets OnAction offer the circle adjustment.
                if (!m_bOutOfTolerance && Math.Abs(m_dAngleError) > NLMath.DEG2RAD(1))
                {
                    if (!m_nlShotLoc.Is1d())
                    {
                        m_bAngleInvalid = m_bOutOfTolerance = true;
                        sInstructionText = SCS900Strings.Info_AngleErrorOutOfTolerance;
                    }
                }

                // The bitmap and the instruction text sit side by side in one compound control,
                // and this is shown only in check mode.
                m_pCompoundCtrl = UIFactory.CreateCompoundControl();

                m_pCheckBitmap = UIFactory.CreateBitmapControl();
                // The bitmap follows the final tolerance state, including a failure that came only
                // from the angle.
                m_pCheckBitmap.SetBitmap(m_bOutOfTolerance ? SCS900Bitmaps.Out_Of_Tolerance : SCS900Bitmaps.In_Tolerance, true, XorStringDecoder.Decode("", 62241));
            
                m_pStaticText = UIFactory.CreateStaticTextControl();
                m_pStaticText.IsMultiLine = true;
                m_pStaticText.HasBorder = false;
                m_pStaticText.AutoWidth = 85;
                m_pStaticText.StaticText = sInstructionText;
            
                m_pCompoundCtrl.AddLeftControl(m_pCheckBitmap); 
                m_pCompoundCtrl.AddLeftControl(m_pStaticText);

                // Need to add it as prefix to the panel
                panel.AddControl(m_pCompoundCtrl);
            }

            // Create report items
            ReportGroupItem rep = null;
            // Existing-point mode shows the point name instead of the angle and distance errors;
            // both modes then add the per-axis deltas.
            if (!ControlPointArgs.ExistingPoint.BoolValue)
            {
                rep = new ReportGroupItem(0, SCS900Strings.Lbl_DeviationFromControl, null);
                rep.AddItem(SCS900Strings.Lbl_AngleError, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DEGREES_DMS).ToString(m_dAngleError, false, true));
                rep.AddItem(SCS900Strings.Lbl_DistError, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE).ToString(m_dDistError, false, true));
            }
            else
            {
                rep = new ReportGroupItem(0, SCS900Strings.Lbl_DeviationFromControl, null);
                // The selected point is cast and dereferenced directly, so it must be present in
                // the arguments.
                IGCPoint pt = (IGCPoint)this.Args.GetData(XorStringDecoder.Decode("", 57772));
                string sPtName = pt.Name;
                rep.AddItem(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(sPtName));
            }

            // A coordinate order of 1 lists northing first and any other value lists easting
            // first. Easting uses the DFT_DISTANCE_M formatter in both orders.
            if (OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
            {
                rep.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE).ToString(m_dPrecision_y, false, true));
                rep.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE_M).ToString(m_dPrecision_x, false, true));
            }
            else
            {
                rep.AddItem(SCS900Strings.Lbl_DeltaEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE_M).ToString(m_dPrecision_x, false, true));
                rep.AddItem(SCS900Strings.Lbl_DeltaNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE).ToString(m_dPrecision_y, false, true));
            }
            rep.AddItem(SCS900Strings.Lbl_DeltaElev, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE_Z).ToString(m_dPrecision_z, false, true));

            m_pReportControl = UIFactory.CreateReportControl();
            m_pReportControl.AddReportItem(rep);
            panel.AddControl(m_pReportControl);

            // Spacer between the report and the checkbox.
            panel.AddControl(UIFactory.CreateStaticNewLineControl());

            // Add Check another point result.
            if (ControlPointArgs.ExistingPoint.BoolValue)
            {
                // In existing-point mode the flag defaults to true, and the checkbox is built but
                // not added to the panel, so OnValidateData writes back its preset checked state.
                SetBoolParamValue(TsSetupArgs.CheckAnotherPt, true);

                m_pCheckBoxGrp = UIFactory.CreateCheckBoxGroupControl();
                m_pCheckBoxGrp.AddCheckBox(SCS900Strings.Item_CheckAnotherPoint);
                m_pCheckBoxGrp.SetChecked(0, TsSetupArgs.CheckAnotherPt.BoolValue);
            }
            else
            {
                // In check mode the flag defaults to false, and the user can tick the visible
                // checkbox to measure another point.
                SetBoolParamValue(TsSetupArgs.CheckAnotherPt, false);

                m_pCheckBoxGrp = UIFactory.CreateCheckBoxGroupControl();
                m_pCheckBoxGrp.AddCheckBox(SCS900Strings.Item_CheckAnotherPoint);
                m_pCheckBoxGrp.SetChecked(0, TsSetupArgs.CheckAnotherPt.BoolValue);
                panel.AddControl(m_pCheckBoxGrp);
            }

            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            // This relies on OnCreatePanel having created m_pCheckBoxGrp. Validation never fails,
            // so it serves only to store the choice.
            SetBoolParamValue(TsSetupArgs.CheckAnotherPt, m_pCheckBoxGrp.IsChecked(0));

            return true;
        }

        /// <summary>
        /// Logs the result for the current mode, saves a new control point in existing-point mode,
        /// and then may adjust the instrument circle.
        /// </summary>
        protected override bool OnAction()
        {
            IGCPoint pSelectedPoint = (IGCPoint)this.Args.GetData(XorStringDecoder.Decode("", 57772));
            string sNewPointName = pSelectedPoint.Name;
            // The selected point's description is carried over to the control point created below.
            string sNewPointDesc = (string)((IGCShapeObject)pSelectedPoint)[PointAttributes.Description];

            if (ControlPointArgs.ExistingPoint.BoolValue)
            {
                NLLocation nlLoc = NLLocation.GetInvalidLoc();
                var model3d = new TSShotData();
                // This reads the same argument key that OnCreatePanel used for the point location,
                // so the initial invalid location and the empty TSShotData are always overwritten.
                var shotLocation = this.Args.GetData(XorStringDecoder.Decode("", 61093));
                nlLoc = (NLLocation)shotLocation;
                model3d = (TSShotData)this.Args.GetData(XorStringDecoder.Decode("", 58424));
                TsDeviceData deviceData;
                // Averaging mode adds the list of repeated shots to the device data, which then
                // drives the precision type and the raw data saved with the point.
                if (TsSetupArgs.UseAveragingMode.BoolValue)
                {
                    var repeatedShots = (List<TsRepShotData>)this.Args.GetData(XorStringDecoder.Decode("", 59060));
                    deviceData = new TsDeviceData(model3d, repeatedShots);
                }
                else
                {
                    deviceData = new TsDeviceData(model3d);
                }
  
                // A point is created only for a valid location, but the log section below is
                // written either way.
                if (!NLLocation.IsNullOrInvalid(nlLoc))
                {
                    IGCPoint pNewPt = SCS900ShapeObjectDB.Instance.CreateJobControlPoint(nlLoc, sNewPointName);
                    IShapeAttributeMap attrs = SCS900ShapeObjectDB.Instance.CreateAttributeMap(pNewPt);
                    {
                        // The point is marked as calculated, with a new-topo record type whose
                        // precision type comes from the device data.
                        attrs[PointAttributes.DataGroup] = jobDataGroup.CALCULATED;
                        attrs[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.TOPO_PT_INFO, jobPointSubType.TOPO_NEW, AddPointToDBWorkflow.GetPrecisionType(deviceData));
                        attrs[PointAttributes.Description] = sNewPointDesc;

                        // The instrument height is saved with the raw observation data.
                        double dInstrHeight = InstrumentsInterface.TheInstruments.HR;
                        AddPointToDBWorkflow.SaveRawData(deviceData, attrs, dInstrHeight);
                        AddPointToDBWorkflow.SaveWorkOrderAttributes(attrs);
                        AddPointToDBWorkflow.SaveDeviceDetails(deviceData, attrs);
                    }
                    // The attributes are applied to the point in one call, after all of them have
                    // been filled in.
                    SCS900ShapeObjectDB.Instance.SetAttributeValues(pNewPt, attrs);
                }
                // The existing-point log records the name and the per-axis deltas only, with no
                // angle or distance error.
                IGCTaskSection logSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_MeasureExistingControlPoint, LoggerFlags.WorkflowLog | LoggerFlags.GreyOut);
                {
                    logSection.AddText(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(sNewPointName));
                    logSection.AddText(SCS900Strings.Log_Precision_Dx, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE_M).ToString(m_dPrecision_x, false, true));
                    logSection.AddText(SCS900Strings.Log_Precision_Dy, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE).ToString(m_dPrecision_y, false, true));
                    logSection.AddText(SCS900Strings.Log_Precision_Dz, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE_Z).ToString(m_dPrecision_z, false, true));
                    logSection.Save();
                }
            }
            else
            {
                // The system-check log also records the angle and horizontal distance errors,
                // inside a report group that has no titles.
                IGCTaskSection logSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_SystemCheck, LoggerFlags.WorkflowLog | LoggerFlags.GreyOut);
                {
                    ReportGroupItem report = new ReportGroupItem(0, (NLSmartString)null, (NLSmartString)null);
                    report.AddItem(SCS900Strings.Lbl_PointName, NLSmartString.FromFixedText(sNewPointName));
                    report.AddItem(SCS900Strings.Log_Precision_HA, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_ANGLE).ToString(m_dAngleError, false, true));
                    report.AddItem(SCS900Strings.Log_Precision_Horz, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE).ToString(m_dDistError, false, true));
                    report.AddItem(SCS900Strings.Log_Precision_Dx, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE_M).ToString(m_dPrecision_x, false, true));
                    report.AddItem(SCS900Strings.Log_Precision_Dy, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE).ToString(m_dPrecision_y, false, true));
                    report.AddItem(SCS900Strings.Log_Precision_Dz, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DFT_DISTANCE_Z).ToString(m_dPrecision_z, false, true));
                    logSection.AddReportGroupItem(report);
                    logSection.Save();
                }
            }

            // Is HA fix required?
            if (m_bAngleInvalid == true)
            {
                // The adjustment is offered only when the angle failed and both the old HA from
                // the arguments and the new HA from OnCreatePanel are known.
                if (m_dOldHA != INV_ANGLE_VALUE && m_dNewHA != INV_ANGLE_VALUE)
                {
                    if (MessageBoxResultType.Yes == ShowMessageBox(SCS900Strings.Msg_AdjustHA, MessageBoxType.YesNo))
                    {
                        // Only after a Yes, the circle is set using π/2 minus the new HA along
                        // with the old HA.
                        InstrumentsInterface.TheInstruments.SetInstrumentCircle((Math.PI / 2) - m_dNewHA, m_dOldHA);
                    }
                }
            }


            return true;
        }

        /// <summary>
        /// To satisfy boolean logic.
        /// </summary>
        /// <returns>is Check Another Point.</returns>
        public bool CheckAnotherPoint()
        {
            // This returns the value stored by OnValidateData, or the default that OnCreatePanel
            // set for the mode.
            return TsSetupArgs.CheckAnotherPt.BoolValue;
        }

        /// <summary>
        /// To satisfy boolean logic.
        /// </summary>
        /// <returns>is not Check another point.</returns>
        public bool NotCheckAnotherPoint()
        {
            // This is the negation of CheckAnotherPoint, read from the same flag.
            return !TsSetupArgs.CheckAnotherPt.BoolValue;
        }
    }
}
