/*
 * Handles tap-and-hold actions on the map and pushes instrument status into the status items for
 * the field-work feature. UpdateCheckObjAndRun stores the inspected object in GlobalData and the
 * inspection data manager. It then picks a run from that object, picks a working alignment from
 * the run, and sets both as the reference line. The tap-hold handlers take an untyped object and
 * cast it. DeletePoint and DeleteLine ask for confirmation through message boxes. The handlers
 * then pass the object to TapHoldHelper with the map manager or the workflow runner.
 * GetFreePositions lazily yields the shape database's regular polylines and then the plan map's
 * foreground DXF lines.
 */
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.FeatureSet.Workflows;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Compass;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Devices;
using Brimeto.SCS900.Framework.Instruments;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.LevelingDevice;
using Brimeto.SCS900.MapToolbox;
using Brimeto.SCS900.Notes;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet {
    public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine {
        /// <summary>
        /// Updates the check obj and run.
        /// </summary>
        /// <param name="checkObj">Check object that is to be inspected</param>
        protected void UpdateCheckObjAndRun(IGCUtilityObject checkObj) {
            IGCUtilityRunPolyline run;
            IGCAlignment inspectableAlignment;

            GlobalData.NewCheckObject = checkObj as IGCShapeObject;
            GlobalData.LastCheckObject = checkObj as IGCShapeObject;
            run = GetSelectedRun(checkObj);
            SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline = run;
            SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = checkObj;
            inspectableAlignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(run);
            GlobalData.SetReferenceLine(run, inspectableAlignment);
        }

        private void OnEventServicesChanged(IEventServicesClient client) {
            ApplyEventServiceStatus(client);
        }

        private void RestoreStateOnDismiss() {
            RestorePreviousState();
        }

        private void RestoreStateOnCancel() {
            RestorePreviousState();
        }

        private void RedrawMapOnChange() {
            MapManager.RedrawAll();
        }

        private void RedrawMapOnRefresh() {
            MapManager.RedrawAll();
        }

        #region Free Positions
        /// <summary>
        /// Gets the free positions.
        /// </summary>
        protected IEnumerable<IGCPolyline> GetFreePositions() {
            // Iteration is deferred, so nothing is read until the caller enumerates. The plan map
            // is fetched only after every regular polyline has been yielded.
            foreach (IGCPolyline polyline in SCS900ShapeObjectDB.Instance.GetAllRegularPolylines()) {
                yield return polyline;
            }

            IGCAlignmentBasedMap planMap = MapManager.GetPlanMap();
            // Without a plan map, only the database polylines are returned.
            if (planMap != null) {
                // Each DXF line is cast directly to IGCPolyline, so an element of another type
                // throws InvalidCastException during enumeration.
                foreach (IGCPolyline polyline in planMap.GetForegroundDxfLines(true, true).Select(line => (IGCPolyline)line)) {
                    yield return polyline;
                }
            }
        }
        #endregion

        #region Instrument state
        /// <summary>
        /// Forwards the GPS readings to m_GpsItem, setting the correction status before the
        /// correction method and passing the solution type along with the RMS precision values.
        /// </summary>
        void ApplyGpsStatus(int gpsNo, bool isGpsConnected, GPSCorrectionTypes correctionType, bool correctionTypeStatus, NLSmartString hRMS, NLSmartString vRMS, rtkSolutionType solType) {
            m_GpsItem.SetGPSNumber(gpsNo);
            m_GpsItem.SetGPSConnection(isGpsConnected);
            m_GpsItem.SetCorrectionMethodStatus(correctionTypeStatus);
            m_GpsItem.SetGPSCorrectionMethod(correctionType);
            m_GpsItem.SetPrecision(hRMS, vRMS, solType);
        }

        void ApplyTotalStationStatus(EDMMODE edmMode, TSStatusMode tsStatue) {
            m_TSItem.SetEDMMode(edmMode);
            m_TSItem.SetStatusMode(tsStatue);
        }

        void ApplyBatteryStatus(int controller1Battery, int controller2Battery, int deviceBattery) {
            m_BatteryItem.SetControllerBattery1Status(controller1Battery);
            m_BatteryItem.SetControllerBattery2Status(controller2Battery);
            m_BatteryItem.SetDeviceBatteryStatus(deviceBattery);
        }
        #endregion

        #region Taps & Holds
        void TransferToFeature(TapHoldHelper tapHoldHelper) {
            // Unpacks the helper's tap id, tapped object and tap location into ProcessTapHold.
            ProcessTapHold(tapHoldHelper.m_tapID, tapHoldHelper.m_tapObject, tapHoldHelper.m_locTap);
        }

        void ModifyMeasureLine(object input) {
            IGCPolyline newMeasureLine;

            // The tapped polyline is held here only while SwitchMode runs and is cleared
            // afterwards, so anything that needs it must read it during the switch. Input that is
            // not a polyline stores null.
            GlobalData.NewMeasureLine = input as IGCPolyline;

            WorkflowArgsQuickModifier waq = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
            // Records a measure line as the last object type in the save-object workflow arguments
            // before switching to the measure feature.
            waq.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, (int)ObjectType.MeasureLine);

            SwitchMode(FEATURE_TYPE.MEASURE);

            newMeasureLine = null;
            GlobalData.NewMeasureLine = newMeasureLine;
        }

        void DeletePoint(object input) {
            if (!(input is IGCPoint)) {
                return;
            }

            // Any answer other than OK ends the method without deleting.
            if (UIFactory.ShowMessageBox(SCS900Strings.Warning_DeletePointFormat(NLSmartString.FromFixedText((input as IGCPoint).Name)), MessageBoxType.OKCancel) != MessageBoxResultType.OK) {
                return;
            }

            IGCPolyline polyline;
            // A second confirmation is asked only when the point lies on a line, so deleting such
            // a point needs two OK answers.
            if (input is IGCPoint &&
                SCS900ShapeObjectDB.Instance.IsPointOnLine(input as IGCPoint, out polyline)) {
                if (UIFactory.ShowMessageBox(SCS900Strings.Warning_DeletePointOnLineFormat(NLSmartString.FromFixedText((input as IGCPoint).Name)),
                    MessageBoxType.OKCancel) != MessageBoxResultType.OK) {
                    return;
                }
            }

            TapHoldHelper.DeletePoint(input as IGCPoint, MapManager);
        }

        void DeleteLine(object input) {
            IGCPolyline polyline = input as IGCPolyline;

            if (polyline == null) {
                return;
            }

            // The prompt shows the line's Description attribute, cast to string.
            if (UIFactory.ShowMessageBox(SCS900Strings.Warning_DeleteLineFormat(NLSmartString.FromFixedText((string)polyline[PolylineAttributes.Description])), MessageBoxType.OKCancel) != MessageBoxResultType.OK) {
                return;
            }

            // This answer never aborts the deletion. OK sets deleteAllPoints to true, and any
            // other result sets it to false before DeleteLine is called.
            bool deleteAllPoints = UIFactory.ShowMessageBox(SCS900Strings.Warning_DeleteAllPointsOnLine, MessageBoxType.OKCancel) == MessageBoxResultType.OK;

            TapHoldHelper.DeleteLine(polyline, deleteAllPoints, null, MapManager);
        }

        void SelectFeatureCode(object input) {
            // This handler and the next two pass the cast object on without a null check, so input
            // of the wrong type reaches TapHoldHelper as null.
            TapHoldHelper.SelectFeatureCode(input as IGCShapeObject, UIFactory, MapManager, ExecuteWorkflow);
        }

        void EditObjectDataAction(object input) {
            TapHoldHelper.EditObjectData(input as IGCShapeObject, MapManager, ExecuteWorkflow);
        }

        void ShowPointInfo(object input) {
            TapHoldHelper.ShowPointInformation(input as IGCPoint, ExecuteWorkflow);
        }

        void ShowStakeoutReport(object input) {
            // A false return from the helper is shown to the user as a missing template warning.
            if (!TapHoldHelper.ShowStakeoutReport(input as IGCPoint, ExecuteWorkflow)) {
                UIFactory.ShowMessageBox(NLSmartString.FromFixedText(SCS900Strings.TapHold_MissingTemplateError), MessageBoxType.Warning);
            }
        }

        #endregion
    }
}
