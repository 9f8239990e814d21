/*
 * Saves a measured check point and sets up the report model it is saved from. SaveCheckPoint
 * gathers values from the workflow arguments, the check model and the check report data model into
 * a CheckJobPointSaver, which writes the point. It then adds node station attributes, marks later
 * measurements as tied to this report and refreshes the TAM issues and dashboard. CreateCheckPoint
 * forwards to SaveCheckPoint with the feature's own check point, map manager and report type.
 * CreateCheckReportDataModel builds the report model that SaveCheckPoint reads later. State shared
 * across these calls includes m_OperatorNameForInspectionPoint, m_MeasurementType and
 * TieMeasurementToLastReport; many virtual members here are empty or return defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;



namespace Brimeto.SCS900.FeatureSet
{
    public partial class CheckPointFeature : Brimeto.SCS900.FeatureSet.BaseMeasurePointFeature, IFeature, Brimeto.SCS900.FeatureSet.ICheckPointFeature, ICheckFeature
    {
        /// <summary>
        /// The method that saves the actual point data.
        /// </summary>
        Brimeto.SCS900.Framework.Data.IGCPoint ICheckPointFeature.SaveCheckPoint(Brimeto.SCS900.UI.IGCUIFactory uiFactory, Brimeto.SCS900.Framework.Map.IGCMapManager mapManager, Brimeto.SCS900.Framework.Data.Report reportData, Brimeto.SCS900.Framework.Model.ICheckModel checkModel, Brimeto.SCS900.Framework.Data.IGCCheckPoint checkPoint, Brimeto.SCS900.DataModel.CheckReportDataModel checkReportDataModel, Brimeto.SCS900.Framework.Position.IDeviceData rawData, KeyValuePair<Guid, Brimeto.Notelib.NLSmartString> checkPtCode, Brimeto.SCS900.Framework.Workflow.IWorkflowArgs workflowArgs)
        {
            // A tied measurement must come from the operator recorded when the chain began, and an
            // untied one records the current operator as that start. The check runs only when both
            // names are non-empty and ignores case, so "ABC" and "abc" match.
            if (checkReportDataModel.TieMeasurementToLastReport)
            {
                string strOperator = Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.CurrentOperatorName.StringValue;
                if (!string.IsNullOrEmpty(strOperator) && !string.IsNullOrEmpty(m_OperatorNameForInspectionPoint))
                {
                    if (!strOperator.Equals(m_OperatorNameForInspectionPoint, StringComparison.OrdinalIgnoreCase))
                    {
                        uiFactory.ShowErrorMessage(Brimeto.SCS900.Resources.SCS900Strings.Err_DifferentOperatorDetectedFormat(NLSmartString.FromFixedText(m_OperatorNameForInspectionPoint), Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.CurrentOperatorName.Value));
                        // Returning null here saves nothing and leaves the check point, the report
                        // and the operator record unchanged.
                        return null;
                    }
                }
            }
            else
            {
                m_OperatorNameForInspectionPoint = Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.CurrentOperatorName.StringValue;
            }

            // The as casts give null for a missing or non-smart-string argument, so the name group
            // in the report is only replaced when a non-empty name is present.
            checkModel.CheckPtName = workflowArgs.GetData(Brimeto.SCS900.Framework.Workflow.Param.CheckPointName) as NLSmartString;
            checkModel.CheckPtCode = workflowArgs.GetData(Brimeto.SCS900.Framework.Workflow.Param.CheckPointNamePart1) as NLSmartString;

            if (checkModel.CheckPtName != null && !checkModel.CheckPtName.IsEmpty())
            {
                reportData.Replace(Brimeto.SCS900.DataModel.BaseCheckModel.CreateCheckedPointNameGroupItem(checkModel.CheckPtName, checkModel.CheckPtCode));
            }

            // Unboxing cast: a missing (null) or non-bool argument throws here, and the same holds
            // for the check result further down.
            bool bShowAdditionalOffsets = (bool)workflowArgs.GetData(Brimeto.SCS900.Framework.Util.StringConstants.str_ShowAdditionalOffsets);

            // The saver is built from the CheckPoint property, and the checkPoint parameter is
            // assigned to it further down.
            Brimeto.SCS900.DataModel.CheckJobPointSaver js = new Brimeto.SCS900.DataModel.CheckJobPointSaver(this.CheckPoint);
            js.UserNotes = Brimeto.Notelib.NLSmartString.SafeToString((Brimeto.Notelib.NLSmartString)workflowArgs.GetData(Brimeto.SCS900.Framework.Workflow.Param.Note));
            js.MeasuredPointRecType = checkModel.GetRecType();
            js.ReportPassed = (bool)workflowArgs.GetData(Brimeto.SCS900.Framework.Workflow.Param.CheckResult);
            js.MeasuredPointSubType = checkModel.GetSubType();

            js.CheckedPointDescription = Brimeto.Notelib.NLSmartString.SafeToString(checkModel.CheckPtCode);
            js.CheckedPointName = Brimeto.Notelib.NLSmartString.SafeToString(checkModel.CheckPtName);  

            // A missing photo argument leaves PhotoFiles null, and a value of another type throws
            // InvalidCastException.
            js.PhotoFiles = (string[])workflowArgs.GetData(Brimeto.SCS900.Framework.Workflow.Param.PhotoFile);

            // Criteria are copied into an array only when present; otherwise DesignCriteria keeps
            // whatever the saver holds.
            if (workflowArgs.GetData(Brimeto.SCS900.Framework.Workflow.Param.CheckCriteria) != null)
            {
                js.DesignCriteria = ((System.Collections.Generic.IEnumerable<IGCInspectionDesignCriterion>)workflowArgs.GetData(Brimeto.SCS900.Framework.Workflow.Param.CheckCriteria)).ToArray<Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion>();
            }

             // The subtype decides three things together. A vertex saves the adjusted Location as
             // an inspection facility with no check design point. Any other subtype saves
             // OriginalLocation as an inspection check point and creates a design point at
             // checkPoint.Location.
             js.MeasuredLocation = ((checkModel.GetSubType() == Brimeto.SCS900.Framework.Data.jobPointSubType.jobPointSubTypeVertex) ? checkReportDataModel.MeasuredLocation.Location : checkReportDataModel.MeasuredLocation.OriginalLocation);

            js.CheckReportType = checkPtCode.Key;
            js.ShouldCreateCheckDesignPoint = (checkModel.GetSubType() != Brimeto.SCS900.Framework.Data.jobPointSubType.jobPointSubTypeVertex);
            js.ResultId = GetResultID(checkReportDataModel);
            js.CheckDesignPointName = checkReportDataModel.DesignPointName;
            js.OperatorName = Brimeto.SCS900.Framework.WorkflowArgs.OpenWOWorkflowArgs.CurrentOperatorName.StringValue;

            js.CheckPoint = checkPoint;

            js.MeasuredLocationRawData = rawData;
            js.SyncID = checkPoint.SyncId;
            js.IssueId = checkPoint.IssueId;
           
            js.FeatureType = (checkModel.GetSubType() == Brimeto.SCS900.Framework.Data.jobPointSubType.jobPointSubTypeVertex) ? FEATURE_TYPE.INSPECTION_FACILITY : FEATURE_TYPE.INSPECTION_CHECK_POINT;            

            // Force the check point to be stored to the inspection result template
            js.ShouldStoreInspectionResults = true;

             // The report type's display text becomes the structure name; a null Value throws.
             js.StructureName = checkPtCode.Value.ToString();

            // Network, run and structure type come from the active inspection object and run, so
            // both must be set before saving.
            js.NetworkName = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject.NetworkName;

            js.DesignPointToLinkTo = checkPoint.DesignPoint;

            js.RunName = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.Description;

            js.StructureType = (SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject.DisplayObjectTypeString).ToString();

             // Subclasses fill extra keys for the measured location first, and the failed-criteria
             // text is added after them. Because Dictionary.Add throws on a duplicate, a subclass
             // must not use the inspection results key.
             Dictionary<string, string> additionalDataFixesValues = new Dictionary<string, string>();
             UpdateAdditionalData(additionalDataFixesValues, js.MeasuredLocation);

            if (!bShowAdditionalOffsets)
            {                
                object inspectionObject = workflowArgs.GetData(Brimeto.SCS900.Framework.Workflow.Param.CheckCriteria);
                IEnumerable<IGCInspectionDesignCriterion> inspectionCollection = inspectionObject as IEnumerable<Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion>;
                // The as cast gives null for a missing argument, and CreateInspectionResults then
                // returns null, so nothing is added.
                string inspectionResultsDisplay = CreateInspectionResults(inspectionCollection, checkReportDataModel);

                if (!string.IsNullOrEmpty(inspectionResultsDisplay))
                {
                    additionalDataFixesValues.Add(Brimeto.SCS900.Framework.Util.StringConstants.str_InspectionResultsKey, inspectionResultsDisplay);
                }
            }
            // An empty dictionary still serialises, to an AdditionalData element with no items.
            js.AdditionalData = DataToXML(additionalDataFixesValues);


            // Only these three measurement types are mapped; any other value leaves
            // MeasurementType as the saver holds it.
            if (m_MeasurementType == Brimeto.SCS900.UI.CheckMeasurementType.Displacement)
            {
                js.MeasurementType = Brimeto.SCS900.Framework.Data.jobInspectionMeasureType.jobInspectionMeasureTypeDisplacement;
            
            }
            else if (m_MeasurementType == Brimeto.SCS900.UI.CheckMeasurementType.DeflectionAngle)
            {
                js.MeasurementType = Brimeto.SCS900.Framework.Data.jobInspectionMeasureType.jobInspectionMeasureTypeDeflectionAngle;

            }
            else if (m_MeasurementType == Brimeto.SCS900.UI.CheckMeasurementType.Depth)
            {
                js.MeasurementType = Brimeto.SCS900.Framework.Data.jobInspectionMeasureType.jobInspectionMeasureTypeDepth;

            }

            // Only tied measurements link the previously stored point, and the base
            // GetStoredInspectionPoint gives null.
            if (checkReportDataModel.TieMeasurementToLastReport)
            {
                js.PreviousInspectionPoint = GetStoredInspectionPoint();
            }

            if (js.ShouldCreateCheckDesignPoint)
            {
                NLLocation location = checkPoint.Location;
                js.CheckDesignPointLocation = location;
            }

            // The save uses the UIFactory and MapManager properties, not the uiFactory and
            // mapManager parameters.
            Brimeto.SCS900.Framework.Data.IGCPoint point = js.SavePoint(UIFactory, MapManager);

            // Both hooks run before the null check, so they may be handed a null point when saving
            // failed.
            SaveAdditionalCheckPointAttributes(point, checkModel);
            StorePreviousInspectionPoint(point);

            if (point == null)
            {
                return null;
            }


            // Only after a non-vertex point is saved are later measurements tied to this report;
            // UpdateCheckPoint is empty here, so subclasses decide whether the check point moves.
            if (checkModel.GetSubType() != Brimeto.SCS900.Framework.Data.jobPointSubType.jobPointSubTypeVertex)
            {
                TieMeasurementToLastReport = true;
                UpdateCheckPoint();
            }

            // TAM issue items of the default job document are regenerated after every successful
            // save, before the dashboard gets the adjusted location.
            Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.DefaultJobDocument.GenerateTAMIssueItems();

            UpdateUtilityDashboard(checkReportDataModel.MeasuredLocation.Location, checkModel);            

            return point;

        }

        /// <summary>
        /// Joins the criteria text of failed criteria only, in collection order. For two failures A
        /// and B the result is "A\n=============\nB". A null collection, an empty one or one where
        /// all pass gives null, which callers test with IsNullOrEmpty.
        /// </summary>
        public static string CreateInspectionResults(IEnumerable<Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion> inspectionCollection, Brimeto.SCS900.DataModel.CheckReportDataModel checkReportDataModel)
        {
            string inspectionResultsDisplay = null;

            if (inspectionCollection != null)
            {
                foreach (IGCInspectionDesignCriterion criteria in inspectionCollection)
                {
                    if (!criteria.PassedInspection)
                    {
                        // The separator goes only between entries, never before the first; an
                        // empty first text also suppresses the next separator.
                        if (!string.IsNullOrEmpty(inspectionResultsDisplay))
                        {
                            inspectionResultsDisplay += "\n=============\n";
                        }

                        inspectionResultsDisplay += checkReportDataModel.BuildCriteriaText(criteria);
                    }
                }
            }

            return inspectionResultsDisplay;
        }

        /// <summary>
        /// The additional data of a check point as XML: one element per key, its value as text.
        /// </summary>
        public static string DataToXML(Dictionary<string, string> data)
        {
            // For {"K": "v"} the result is <AdditionalData><Item Key="K">v</Item></AdditionalData>
            // on one line; XElement escapes markup characters in keys and values.
            System.Xml.Linq.XElement root = new System.Xml.Linq.XElement("AdditionalData");
            foreach (KeyValuePair<string, string> pair in data)
            {
                // A null value is written as an empty element rather than omitted, so every key
                // survives.
                root.Add(new System.Xml.Linq.XElement("Item", new System.Xml.Linq.XAttribute("Key", pair.Key), pair.Value ?? string.Empty));
            }
            return root.ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The name the design point of the check report gets.
        /// </summary>
        protected virtual string GenerateDesignPointName
        {
            get
            {
                // The name is fetched on every read rather than cached, so each report model built
                // asks for a fresh name.
                return SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SCS900ShapeObjectDB.STRING_FORMAT_GENERAL);
            }
        }

        /// <summary>
        /// The check point of a node does not move with the measurement.
        /// </summary>
        protected virtual void UpdateCheckPoint()
        {
        }

        /// <summary>
        /// The design location the measurement is checked against, or null to keep the old one.
        /// </summary>
        protected virtual NLLocation UpdateDesignLocation(NLLocation oldDesign, NLLocation measuredLoc)
        {
            // Null tells the caller to keep the old design location.
            return null;
        }

        protected virtual IEnumerable<Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion> GetInspectionCollection()
        {
            // Without a check point an empty list is returned, so callers can enumerate without a
            // null test.
            return m_checkPoint != null ? m_checkPoint.InspectionCollection : new List<Brimeto.SCS900.Framework.Data.IGCInspectionDesignCriterion>();
        }

        protected virtual Brimeto.SCS900.UI.CheckMeasurementType GetCheckMeasurementType()
        {
            // Gives the measurement type last chosen, which is also copied into each new report
            // model.
            return m_MeasurementType;
        }

        /// <summary>
        /// After a node is checked the user picks the next run and object.
        /// </summary>
        protected virtual void GetNextCheckPoint()
        {
            // The base moves on by running the run-and-object selection without switching feature.
            SelectRunAndObjectWorkflow();
        }

        protected virtual void GetStakeoutFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
        {
            // Callers pass their list and a title; the base adds no items and only sets the title.
            title = Brimeto.SCS900.Resources.SCS900Strings.Menu_Check;
        }

        protected virtual NLSmartString GetStakeoutReportLogHeader()
        {
            return Brimeto.SCS900.Resources.SCS900Strings.Menu_Check;
        }

        protected virtual BaseCheckModel CreateCheckModel()
        {
            // Without a check point the model gets a null design point.
            return new CheckPointOrLineDataModel(m_checkPoint != null ? m_checkPoint.DesignPoint : null, null, false);
        }

        protected virtual void InitDataModel(BaseCheckModel dataModel, NLLocation shotLocation)
        {
        }

        /// <summary>
        /// Saves the checked point with its report (the check confirm workflow calls back here).
        /// </summary>
        protected virtual Brimeto.SCS900.Framework.Data.IGCPoint CreateCheckPoint(Brimeto.SCS900.Framework.Position.IDeviceData rawPos, CheckReportDataModel checkReportDataModel, Report report, ICheckModel dataModel, Brimeto.SCS900.Framework.Workflow.IWorkflowArgs args)
        {
            // The report type pair supplies both the saved CheckReportType (its Key) and the
            // StructureName (its Value).
            return ((ICheckPointFeature)this).SaveCheckPoint(UIFactory, m_mapManager, report, dataModel, m_checkPoint, checkReportDataModel, rawPos, m_sCheckReportType, args);
        }

        /// <summary>
        /// Lets the user pick the run and the object to check; on accept the picked object
        /// becomes the check object (and, if asked, the check feature is started on it).
        /// </summary>
        protected bool SelectRunAndObjectWorkflow(bool bSwitchFeature = false)
        {
            // When ExecuteWorkflow returns false, the global check objects are left as they were.
            Brimeto.SCS900.Framework.Workflow.IWorkflow workflow = Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.CreateWorkflow(Brimeto.SCS900.Framework.Workflow.WORKFLOW_TYPE.CREATE_ROAD_INSPECTION);
            workflow.ShouldShowPreLoadDialog = true;
            if (!ExecuteWorkflow(workflow))
            {
                return false;
            }

            IGCUtilityObject activeObject = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject;
            // Both the last and the new check object become the active object; a non-shape active
            // object throws InvalidCastException.
            GlobalData.LastCheckObject = (IGCShapeObject)activeObject;
            GlobalData.NewCheckObject = (IGCShapeObject)activeObject;
            if (bSwitchFeature)
            {
                // The switch to the edit-check feature happens only after the globals are set, so
                // that feature sees the new object.
                SwitchMode(FEATURE_TYPE.EDIT_CHECK);
            }
            return true;
        }

        protected virtual void UpdateAdditionalData(Dictionary<string, string> extraDataPairs, NLLocation location)
        {
        }

        protected virtual bool PreviousInspectionPointFailed()
        {
            // The base never reports a failed previous point.
            return false;
        }

        protected virtual void StorePreviousInspectionPoint(Brimeto.SCS900.Framework.Data.IGCPoint previousPoint)
        {
            
        }

        protected virtual Brimeto.SCS900.Framework.Data.IGCPoint GetStoredInspectionPoint()
        {
            return null;           
        }

        protected virtual void SaveAdditionalCheckPointAttributes(Brimeto.SCS900.Framework.Data.IGCPoint point, Brimeto.SCS900.Framework.Model.ICheckModel dataModel)
        {
            // Only a utility node as the active object gets the attribute, so points checked on
            // other objects are left as saved.
            Brimeto.SCS900.Framework.Data.IGCUtilityNodePoint node = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject as Brimeto.SCS900.Framework.Data.IGCUtilityNodePoint;
            if (node == null)
            {
                return;
            }

            // The node's station along the active run is stored with a zero offset; a node at
            // station 125.4 gives DesignStationOffset {dStation 125.4, dOffset 0}.
            double station = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.Station(node.Location);

            Brimeto.SCS900.Framework.Data.IShapeAttributeMap attributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap((Brimeto.SCS900.Framework.Data.IGCShapeObject)point);

            Brimeto.SCS900.Framework.Data.JOB_STATIONOFFSET newStationOffset = new Brimeto.SCS900.Framework.Data.JOB_STATIONOFFSET();
            newStationOffset.dOffset = 0;
            newStationOffset.dStation = station;
            attributeMap[Brimeto.SCS900.Framework.Data.PointAttributes.DesignStationOffset] = newStationOffset;

            // The map is written back to the saved point, replacing the design station offset
            // attribute on it.
            SCS900ShapeObjectDB.Instance.SetAttributeValues((Brimeto.SCS900.Framework.Data.IGCShapeObject)point, attributeMap);            
        }

        protected Brimeto.SCS900.DataModel.CheckReportDataModel CreateCheckReportDataModel(Brimeto.SCS900.Framework.Data.IGCCheckPoint checkPoint, Brimeto.SCS900.DataModel.CheckMeasurement checkMeasurement, ICheckModel dataModel)
        {
            // The design location comes from m_checkPoint rather than the checkPoint parameter,
            // and every call draws a new design point name.
            CheckReportDataModel checkReportDataModel = new CheckReportDataModel(GenerateDesignPointName, m_checkPoint.Location, m_bIsInternalGps);

            checkReportDataModel.MeasuredLocation = checkMeasurement;
            checkReportDataModel.MeasurementType = m_MeasurementType;
            checkReportDataModel.TieMeasurementToLastReport = TieMeasurementToLastReport;
            checkReportDataModel.PipeMeasuredSlope = m_dCheckLineMeasuredSlope;

            // The previous point is read when the model is built, and the base gives null.
            checkReportDataModel.PreviousInspectionPoint = GetStoredInspectionPoint();
            // Completion is judged by the check model at the measured location.
            checkReportDataModel.InspectionComplete = dataModel.IsInspectionComplete(checkMeasurement.Location);

            // The node type is read from m_checkPoint's original object. Bend fittings and
            // headwalls let the user offset the measurement, each under its own label, while other
            // node types and non-node objects get no offset option.
            if (checkPoint.OriginalObject as IGCUtilityNodePoint != null)
            {
                Brimeto.SCS900.Framework.Data.SupportedUtilityNodeType nodeType = ((Brimeto.SCS900.Framework.Data.IGCUtilityNodePoint)(m_checkPoint.OriginalObject)).NodeType;
                switch (nodeType)
                {
                    case Brimeto.SCS900.Framework.Data.SupportedUtilityNodeType.BendFitting:
                        checkReportDataModel.SetAllowUserToOffsetMeasurement(Brimeto.SCS900.Resources.SCS900Strings.Lbl_CheckOffsetMeasurement_Fitting);
                        return checkReportDataModel;

                    case Brimeto.SCS900.Framework.Data.SupportedUtilityNodeType.Headwall:
                        checkReportDataModel.SetAllowUserToOffsetMeasurement(Brimeto.SCS900.Resources.SCS900Strings.Lbl_CheckOffsetMeasurement_Headwall);
                        return checkReportDataModel;
                }
            }

            return checkReportDataModel;
        }
    }
}
