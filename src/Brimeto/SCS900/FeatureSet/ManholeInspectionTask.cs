/*
 * Serves as the base for map-based manhole inspection workflow tasks. It keeps a two-row header of
 * title and prompt text, controls whether the help, undo and reset buttons are visible, adds the
 * data model's plan objects to the map, and saves measured points as check job points. Derived
 * classes supply the starting header texts and the IManholeInspectionModel. The text and
 * visibility setters store their value first and touch a control only once it exists, so they work
 * before or after the controls are built. SaveJobPointData reads report values from a workflow
 * args bag, fills a CheckJobPointSaver and saves the point; for a primary measurement it then
 * writes a design station attribute through SaveAdditionalCheckPointAttributes.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Math;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.UI.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Properties;
using Brimeto.SCS900.DataModel;
using pg = Brimeto.SCS900.Framework.Properties.Settings;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Derived tasks must provide InitFirstRowText and InitSecondRowText, which are read once
    /// during OnInit, and DataModel, which is read on each plan-object update; DataModel may return
    /// null.
    /// </summary>
    public abstract class ManholeInspectionTask : MapBasedWorkflowTaskWithMeasureCapability
    {
        protected const int COVER_POINT_MEASUREMENTS = 3;
        protected const int OUTER_EDGE_POINT_MEASUREMENTS = 1;
        protected const int FLOOR_POINT_MEASUREMENTS = 1;
        protected const int BOX_OUTER_EDGE_POINT_MEASUREMENTS = 3;
        protected const double MINIMUM_ANGLE = 20;

        /// <summary>
        /// The title and prompt texts are cached apart from their controls, so text set before a
        /// control exists is applied when the control is created.
        /// </summary>
        protected NLSmartString m_titleText;
        protected NLSmartString m_promptText;
        protected IGCStaticTextControl m_textCtrl;
        protected IGCStaticTextControl m_promptTextCtrl;
        protected IGCBitmapButtonControl m_resetButtonCtrl;
        protected IGCBitmapButtonControl m_undoButtonCtrl;
        protected IGCBitmapButtonControl m_helpButtonCtrl;

        private bool m_showHelpButton;
        private bool m_showUndoButton;
        private bool m_showResetButton;
        private bool m_shouldGenerateReportWhenReady;

        protected abstract NLSmartString InitFirstRowText { get; }
        protected abstract NLSmartString InitSecondRowText { get; }
        protected abstract IManholeInspectionModel DataModel { get; }

        /// <summary>
        /// Help is shown and reset and undo are hidden by default; the button controls are still
        /// null here, so the setters only record the flags.
        /// </summary>
        public ManholeInspectionTask(IWorkflowArgs args) : base(args)
        {
            ShouldShowHelpButton = true;
            ShouldShowResetButton = false;
            ShouldShowUndoButton = false;
        }

        /// <summary>
        /// The first top row holds the title text and the second holds the prompt text.
        /// </summary>
        protected override int NumberOfTopControls { get { return 2; } }

        protected bool ShouldGenerateReportWhenReady { get { return m_shouldGenerateReportWhenReady; } set { m_shouldGenerateReportWhenReady = value; } }

        /// <summary>
        /// The setter always stores the flag and also applies it to the button when the button
        /// exists; while the button is null, only the flag is kept.
        /// </summary>
        protected bool ShouldShowHelpButton
        {
            get
            {
                return m_showHelpButton;
            }
            set
            {
                m_showHelpButton = value;
                if (m_helpButtonCtrl != null)
                    m_helpButtonCtrl.Visible = value;
            }
        }

        protected bool ShouldShowUndoButton
        {
            get
            {
                return m_showUndoButton;
            }
            set
            {
                m_showUndoButton = value;
                if (m_undoButtonCtrl != null)
                    m_undoButtonCtrl.Visible = value;
            }
        }

        protected bool ShouldShowResetButton
        {
            get
            {
                return m_showResetButton;
            }
            set
            {
                m_showResetButton = value;
                if (m_resetButtonCtrl != null)
                    m_resetButtonCtrl.Visible = value;
            }
        }

        /// <summary>
        /// Creates the title control lazily on the first update and reuses it afterwards, adding it
        /// to the compound control on every update; it starts with whatever m_titleText held at
        /// creation time.
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            {
                if (this.m_textCtrl == null)
                {
                    this.m_textCtrl = UIFactory.CreateStaticTextControl();
                    this.m_textCtrl.StaticText = this.m_titleText;
                    this.m_textCtrl.IsMultiLine = true;
                }
                topControl.AddLeftControl(this.m_textCtrl);
            }
        }

        /// <summary>
        /// Uses the same lazy pattern for the prompt row, seeding the control from m_promptText.
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            {
                if (this.m_promptTextCtrl == null)
                {
                    this.m_promptTextCtrl = base.CurrentUIFactory.CreateStaticTextControl();
                    this.m_promptTextCtrl.StaticText = this.m_promptText;
                    this.m_promptTextCtrl.IsMultiLine = true;
                }
                topControl.AddLeftControl(this.m_promptTextCtrl);
            }
        }

        /// <summary>
        /// The data source status item is shown only while measuring is allowed; otherwise no
        /// status item is shown.
        /// </summary>
        public override WorkflowPanelTask.StatusItemVisible GetStatusItemVisibility()
        {
            return m_bAllowMeasuring ? WorkflowPanelTask.StatusItemVisible.sivDataSourceStatus : WorkflowPanelTask.StatusItemVisible.sivNone;
        }

        private void InitTextCtrls()
        {
            {
                this.SetTitleText(this.InitFirstRowText);
                this.SetPromptText(this.InitSecondRowText);
            }
        }

        /// <summary>
        /// The header texts are stored before the base initialisation runs, so they are already in
        /// place whenever the top controls are first built.
        /// </summary>
        protected override void OnInit()
        {
            InitTextCtrls();
            base.OnInit();
        }

        /// <summary>
        /// Dropping the control references makes a later top-control update build fresh controls,
        /// while the cached texts and visibility flags are kept.
        /// </summary>
        protected override void OnDestroy()
        {
            this.m_textCtrl = null;
            this.m_promptTextCtrl = null;
            this.m_undoButtonCtrl = null;
            this.m_resetButtonCtrl = null;
            this.m_helpButtonCtrl = null;
            base.OnDestroy();
        }

        /// <summary>
        /// The override is empty, so the base OnCancel is not run.
        /// </summary>
        protected override void OnCancel()
        {
        }

        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);
            // The tilt draw operation is set up only after the base map setup has finished.
            SetupTiltEbubbleDrawOperation();
        }

        /// <summary>
        /// Adds the model's plan objects for the plan map's current location as temporary map
        /// objects; nothing is added when the model or its list is null.
        /// </summary>
        protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
            var manholeInspectionModel = this.DataModel;
            {
                if (manholeInspectionModel != null)
                {
                    var mapObjs = this.DataModel.GetPlanMapObjects(this.MapManager.GetPlanMap().GetCurrentLocation(), base.CurrentUIFactory);
                    if (mapObjs != null)
                    {
                        foreach (var o in mapObjs)
                        {
                            mapTempDB.AddTempObject(o);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting the text before OnUpdateFirstTopControl still works, because the stored value
        /// seeds the control when it is created.
        /// </summary>
        protected void SetTitleText(NLSmartString text)
        {
            this.m_titleText = text;
            if (this.m_textCtrl == null)
                return;

            m_textCtrl.StaticText = text;
        }

        protected void SetPromptText(NLSmartString text)
        {
            this.m_promptText = text;
            if (this.m_promptTextCtrl == null)
                return;

            m_promptTextCtrl.StaticText = text;
        }

        /// <summary>
        /// Computed on every read by converting a device distance through the current map control:
        /// 14 when the platform internal name matches the compared platform type, and 12 otherwise.
        /// </summary>
        public override double SearchRadius
        {
            get
            {
                if (String.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, CODE.PT.IL.Shared.Resources.PlatformType.PlatformPopAndMap) == 0)
                {
                    return CurrentMapControl.DeviceDistanceToView(14);
                }
                else
                {
                    return CurrentMapControl.DeviceDistanceToView(12);
                }
            }
        }

        /// <summary>
        /// Asks the shape database for the next unused point name built from the configured
        /// measurement prefix followed by "MH".
        /// </summary>
        public string GetNextTiedPtName()
        {
            return SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(pg.Default.MeasurementPointNamePrefix + "MH");
        }

        /// <summary>
        /// Args must be a ManholeInspectionSettingsArgs. reportArgs must hold
        /// "SkipInspectionResults" and "ReportPassed" as bools, "ListViewData" as design criteria,
        /// "Photos" as a string array and "Notes" as an NLSmartString. For a primary measurement
        /// the saved point also links to the design point, stores inspection results, carries
        /// custom raw GPS data and additional data, and gets the station attribute.
        /// </summary>
        protected IGCPoint SaveJobPointData(
            ManholePtInfo ptInfo,
            IWorkflowArgs reportArgs,
            bool isPrimaryMeasurement,
            Guid syncId,
            Guid resultId,
            FEATURE_TYPE featureType,
            CheckReportDataModel checkReportDataModel
            )
        {
            var checkPoint = (this.Args as ManholeInspectionSettingsArgs).CheckPoint;

            // The stored value is unboxed directly, so it must be a boolean.
            var skipInspectionResults = (bool)reportArgs.GetData("SkipInspectionResults");

            CheckJobPointSaver checkJobPointSaver = null;
            checkJobPointSaver = new CheckJobPointSaver(checkPoint);
            checkJobPointSaver.CheckPoint = checkPoint;
            checkJobPointSaver.MeasuredPointRecType = jobPointRecType.sbJSPointMeasuredManHole;
            checkJobPointSaver.MeasuredPointSubType = jobPointSubType.PtSbfSS;

            checkJobPointSaver.CheckDesignPointName = checkPoint.DesignPoint.Name;
            // A primary measurement is checked against the design point's location, while a
            // secondary point uses its own measured location as the check location.
            checkJobPointSaver.CheckDesignPointLocation = (isPrimaryMeasurement) ? ((INLPointLocation)checkPoint.DesignPoint).Location : ptInfo.MeasuredLocation;
            checkJobPointSaver.DesignCriteria = ((IEnumerable<IGCInspectionDesignCriterion>)reportArgs.GetData("ListViewData")).ToArray();

            // Filled only on the primary path and serialised at the end of it; secondary points
            // keep the empty AdditionalData set below.
            Dictionary<string, string> AdditionalData = new Dictionary<string, string>();

            // For example, a design point named MH12 gives "Created for MH12: " followed by the
            // point's description suffix.
            checkJobPointSaver.CheckedPointDescription = string.Format("Created for {0}: {1}", checkPoint.DesignPoint.Name, ptInfo.DescriptionSuffix.ToString());

            checkJobPointSaver.ReportPassed = (bool)reportArgs.GetData("ReportPassed");
            checkJobPointSaver.ResultId = resultId;

            checkJobPointSaver.CheckedPointName = ptInfo.Name;
            checkJobPointSaver.FeatureType = featureType;

            checkJobPointSaver.PhotoFiles = (string[])reportArgs.GetData("Photos");

            checkJobPointSaver.UserNotes = NLSmartString.SafeToString((NLSmartString)reportArgs.GetData("Notes"));
            checkJobPointSaver.SyncID = syncId;
            checkJobPointSaver.ShouldStoreInspectionResults = isPrimaryMeasurement;

           checkJobPointSaver.OperatorName = OpenWOWorkflowArgs.CurrentOperatorName.StringValue;

           checkJobPointSaver.IssueId = checkPoint.IssueId;

            checkJobPointSaver.CheckReportType = checkPoint.InspectionCollectionGuid;
            {
                checkJobPointSaver.MeasuredLocation = ptInfo.MeasuredLocation;
                checkJobPointSaver.MeasuredLocationRawData = ptInfo.MeasuredPosRawData;
                checkJobPointSaver.DesignPointToLinkTo = isPrimaryMeasurement ? checkPoint.DesignPoint : null;
                checkJobPointSaver.NetworkName = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject.NetworkName;
                checkJobPointSaver.RunName = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.Description;
                checkJobPointSaver.StructureName = String.Empty;
                var inspectionsDictionary = checkPoint.OriginalObject.AllInspectionCollections;
                // The structure name stays empty unless the design point's original object has an
                // inspection collection under the check point's collection guid.
                if (inspectionsDictionary.ContainsKey(checkPoint.InspectionCollectionGuid))
                {
                    checkJobPointSaver.StructureName = inspectionsDictionary[checkPoint.InspectionCollectionGuid].ToString();
                }
                checkJobPointSaver.StructureType = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject.DisplayObjectTypeString.ToString();
                checkJobPointSaver.ShouldCreateCheckDesignPoint = false;

                checkJobPointSaver.AdditionalData = String.Empty;

                if (isPrimaryMeasurement)
                {
                    // Stays null unless four things all hold: the measured location is valid, the
                    // projection is calibrated, the last raw position is GpsDeviceData, and the
                    // plane-to-geodetic conversion succeeds.
                    checkJobPointSaver.CustomRawGpsData = null;

                    if (ptInfo.MeasuredLocation.IsValid())
                    {
                        if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
                        {
                            IDeviceData pos;
                            GPSInterface.TheReceivers.GetLastRawPosition(out pos);
                            var rawGpsData = pos as GpsDeviceData;
                            if (rawGpsData != null)
                            {
                                double Lat, Lon, Alt;
                                if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().PlaneToGeodeticCoordinate(
                                    ptInfo.MeasuredLocation.y, ptInfo.MeasuredLocation.x, ptInfo.MeasuredLocation.z,
                                    out Lat, out Lon, out Alt
                                    ))
                                {
                                    // Pairs the geodetic form of the measured location with the
                                    // last raw receiver record.
                                    checkJobPointSaver.CustomRawGpsData = new CustomRawGpsData(new NLGeodeticLocation(
                                        Lat, Lon, Alt), rawGpsData);

                                }
                            }
                        }
                    }

                    // Inspection results are added only when they are not skipped and a report
                    // model is given; an empty result string leaves the key out of the data.
                    if (!skipInspectionResults && checkReportDataModel != null)
                    {
                        var designCriteria = reportArgs.GetData("ListViewData") as IEnumerable<IGCInspectionDesignCriterion>;
                        var inspectionResults = CheckPointFeature.CreateInspectionResults(designCriteria, checkReportDataModel);
                        if (!string.IsNullOrEmpty(inspectionResults))
                            AdditionalData.Add(CheckPointFeature.INSPECTION_RESULT, inspectionResults);
                    }

                    checkJobPointSaver.AdditionalData = CheckPointFeature.DataToXML(AdditionalData);
                }
            }

            // The additional attributes are written to the point that SavePoint returns, and only
            // for the primary measurement.
            var result =  checkJobPointSaver.SavePoint(this.GetUIFactory(), this.MapManager);
            if (isPrimaryMeasurement)
            {
                this.SaveAdditionalCheckPointAttributes(result);
            }
            return result;
        }
        /// <summary>
        /// Stores a design station and offset on the saved point: the station of the active node's
        /// location along the active run polyline, with an offset of 0. For example, a node at
        /// station 125.4 stores dStation 125.4 and dOffset 0. It returns without changes when the
        /// active object is not an IGCUtilityNodePoint.
        /// </summary>
        protected virtual void SaveAdditionalCheckPointAttributes(IGCPoint point)
        {
            IGCUtilityNodePoint activeObject = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject as IGCUtilityNodePoint;
            if (activeObject == null)
                return;

            // The struct starts as its default value, so any fields not set below remain zero.
            var baseStationOffset = default(JOB_STATIONOFFSET);
            double baseStation = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.Station(activeObject.Location);
            var point2Attributes = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);
            {
                baseStationOffset.dStation = baseStation;
                baseStationOffset.dOffset = 0;

                point2Attributes[PointAttributes.DesignStationOffset] = baseStationOffset;

                SCS900ShapeObjectDB.Instance.SetAttributeValues(point, point2Attributes);
            }
        }
    }
}
