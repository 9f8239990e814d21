using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Base;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.MessageBoxService;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Utilities;
using BrimetoGCLicensing;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;


namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>Check Point Feature</summary>
    public partial class CheckPointFeature : BaseMeasurePointFeature, ICheckPointFeature
    {
        /// <summary>
        /// Calls the check confrirm window and retunrs the pionter to Check Points based on data model information
        /// </summary>
        /// <param name="uiFactory">UIFactory</param>
        /// <param name="i_inspectionCollection">List of IGCInspectionDesignCriterion for this check point that will contain the errors</param>
        /// <param name="checkPoint">Check Point</param>
        /// <param name="model">Check Report Data Model</param>
        /// <param name="dataModel">Data Model</param>
        /// <param name="selectedCheckReportType">Collection of available Check Report Types</param>
        /// <param name="createCheckPointCallback">Create Check Point Callback</param>
        /// <returns>Pointer to a manually checked point</returns>
        internal static IGCPoint RunCheckPointWorkflow (IGCUIFactory uiFactory,
            IEnumerable<IGCInspectionDesignCriterion> i_inspectionCollection,
            IGCCheckPoint checkPoint,
            CheckReportDataModel model,
            ICheckModel dataModel,
            KeyValuePair<Guid, NLSmartString> selectedCheckReportType, Func<Report, IWorkflowArgs, IGCPoint> createCheckPointCallback)
        {
            // Create the workflow
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CHECK_CONFIRM);

            uint check_point_id = 292;
            workflow.Args.SetData(CheckMarkingWorkflowArgs.checkPtID, check_point_id);

            // Assign the Data Model
            workflow.Args.SetData(CheckConfirmArgs.UiInputModel, model);
            workflow.Args.SetData(CheckMarkingWorkflowArgs.selectedCheckReportType, selectedCheckReportType);
            workflow.Args.SetData(CheckMarkingWorkflowArgs.Inspections, i_inspectionCollection);

            dataModel.CheckPtName = NLSmartString.FromFixedText(model.DesignPointName.ToString());

            string sDesignPointCode = String.Empty;
            if (CheckMarkingWorkflowArgs.UseDesignName.IntValue == 0 && workflow.Args.GetData(CreateCheckPtArgs.CheckPointCode) != null)
                sDesignPointCode = (workflow.Args.GetData(CreateCheckPtArgs.CheckPointCode) as NLSmartString).ToString();
            else if (checkPoint.DesignPoint[PointAttributes.Description] != null)
                sDesignPointCode = checkPoint.DesignPoint[PointAttributes.Description].ToString();
            dataModel.CheckPtCode = NLSmartString.FromFixedText(sDesignPointCode);

            workflow.Args.SetData(CreateCheckPtArgs.CheckPointCode, dataModel.CheckPtCode);
            workflow.Args.SetData(CheckConfirmArgs.CheckPointCode, dataModel.CheckPtCode);
            workflow.Args.SetData(CreateCheckPtArgs.AssignName, GenerateUniquePointName(model));
            workflow.Args.SetData(CreateCheckPtArgs.CheckPointCode, NLSmartString.Empty);

            IGCPoint point = null;
            using (Report report = dataModel.GenerateReport(model.MeasuredLocation.Location, checkPoint.OriginalObject.XYTolerance))
            {
                workflow.Args.SetData(CheckConfirmArgs.Report, report);
                workflow.Args.SetData(CheckConfirmArgs.CheckModel, dataModel);

                // Set the call back for creating the CheckPoint
                model.CreateCheckPointHandler = delegate(IWorkflowArgs args)
                    {
                        point = createCheckPointCallback(report, args);
                        return point;
                    };

                if (report.HasDiagram)
                    workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CHECK_CONFIRM);

                if (!workflow.Execute(uiFactory, uiFactory.GetMainForm()))
                    return null;
            }

            return point;
        }

        /// <summary>
        /// A measured point is checked against the check object: its data model is built and the check point created.
        /// </summary>
        protected override IGCPoint MeasurePoint(bool showUI, NLLocation shotLocation, IDeviceData rawPosData, IGCPoint refPoint, bool bAdvanceToNext)
        {
            if (shotLocation == null || m_checkPoint == null)
            {
                return null;
            }

            BaseCheckModel dataModel = CreateCheckModel();
            InitDataModel(dataModel, shotLocation);

            IGCPoint checkedPt = DoCheckPoint(rawPosData, new CheckMeasurement(shotLocation, GetCheckMeasurementType(), 0.0, NLMath.SideType.Undefined), dataModel);
            if (checkedPt != null && bAdvanceToNext)
            {
                GetNextCheckPoint();
            }
            return checkedPt;
        }

        /// <summary>
        /// Creates the Check Point.
        /// Calls the check confrirm window and retunrs the pionter to Check Points based on data model information
        /// </summary>
        /// <param name="rawPos">The raw position.</param>
        /// <param name="checkMeasurement">The check measurement.</param>
        /// <param name="dataModel">Data Model</param>
        /// <returns>The created check point, or null</returns>
        protected virtual IGCPoint DoCheckPoint(IDeviceData rawPos, CheckMeasurement checkMeasurement, ICheckModel dataModel)
        {
            if (!dataModel.IsPointCheckable(checkMeasurement.OriginalLocation))
                return null;

            // Get the correct cursor
            System.Windows.Forms.Cursor myCursor = System.Windows.Forms.Cursors.WaitCursor;
            System.Windows.Forms.Cursor.Current = myCursor;

            var originalLocation = m_checkPoint.Location;
            if (GlobalData.bIsReinspection)
            {
                // Update design location
                var updatedLocation = UpdateDesignLocation (originalLocation, checkMeasurement.Location);
                if (updatedLocation != null)
                    m_checkPoint.DesignPoint.Location = updatedLocation;
            }
            

            // Create report
            var checkReportDataModel = CreateCheckReportDataModel (m_checkPoint, checkMeasurement, dataModel);

            IGCPoint checkPoint = RunCheckPointWorkflow(UIFactory,
                                                        GetInspectionCollection(),
                                                        m_checkPoint,
                                                        checkReportDataModel,
                                                        dataModel,
                                                        m_sCheckReportType, (report, args) =>
                                                            CreateCheckPoint(rawPos, checkReportDataModel,
                                                                             report, dataModel, args));
            // return the cursor back to normal regardless if manual check took place or automatic check passed check criteria.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;


            if (checkPoint != null)
                return checkPoint;
            // Restore the design data
            if (GlobalData.bIsReinspection)
                if (m_checkPoint.DesignPoint.Location != originalLocation)
                    m_checkPoint.DesignPoint.Location = originalLocation;

            return null;
        }

        /// <summary>
        /// Returns the GUID of the result for the given CheckReportDataModel
        /// </summary>
        ///<param name="checkReportDataModel"> </param>
        /// <returns>A new GUID</returns>
        protected virtual Guid GetResultID(CheckReportDataModel checkReportDataModel)
        {
            return Guid.NewGuid();
        }

        // To adjust these in the derived classes

        /// <summary>
        /// Calculates the slope between the shotpoint and the original check point.
        /// </summary>
        /// <param name="shotLocation">The location when the check is done.</param>
        protected virtual double CalculateSlope (NLLocation shotLocation)
        {
            return NLConstants.MissingValue;
        }

  
        protected virtual void UpdateUtilityDashboard(NLLocation shotLocation, ICheckModel dataModel)
        {
            if (shotLocation == null)
                shotLocation = lastShotLocation;
            if (dataModel == null)
                dataModel = checkModel;

            lastShotLocation = shotLocation;
            checkModel = dataModel;

            if (m_stopLightBar != null)
            {
                if (shotLocation != null && shotLocation.IsValid() && m_checkPoint != null && dataModel != null && GlobalData.ReferencePolyLine != null)
                {
                  m_stopLightBar.PercentComplete = PercentCompleteText;
                }
                else
                {
                    m_stopLightBar.PercentComplete = PercentCompleteText;
                }

                m_stopLightBar.RefreshDisplay();
            }
        
        }

         /// <summary>
         /// Use the inspection data to determine what share of the objects on the active run polyline has been inspected.
         /// </summary>
        private double PercentInspected
        {
            get
            {

                IGCUtilityRunPolyline rp = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline;
                if (rp == null)
                    return 0;

                // search the active run polyline and count all objects and the inspected ones.
                int number_objects=0;
                int number_inspected=0;
                IGCShapeObject shapeObject = rp.GetFirstObject();
                while (shapeObject != null)
                {
                    number_objects++;
                    if (SCS900ShapeObjectDB.Instance.InspectionDataManager.IsObjectInspected(shapeObject))
                        number_inspected++;
                    rp.GetNextObject(shapeObject, out shapeObject);
                }

                if (number_objects == 0)
                {
                    return 0;
                }

                return ((double)number_inspected)/((double)number_objects);
            }
        }

          private string PercentCompleteText
        {
            get
            {

                return Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.UtilityDashboardPercent).ToString(PercentInspected, 0).ToString();
            }
        }
        internal static NLSmartString GenerateUniquePointName(ICheckReportDataModel checkReportDataModel)
        {
            string baseName = string.Empty;
            string suffix = string.Empty;

            if (CheckMarkingWorkflowArgs.UseDesignName.IntValue == 0)
            {
                baseName = CheckMarkingWorkflowArgs.LastCheckPointName.Value.ToString();

                if (baseName.Length >= GlobalConstants.CHECK_POINT_SUFFIX.Length)
                {
                    suffix = baseName.Substring(baseName.Length - GlobalConstants.CHECK_POINT_SUFFIX.Length);

                    if (suffix.Equals(GlobalConstants.CHECK_POINT_SUFFIX))
                        baseName = baseName.Substring(0, baseName.Length - GlobalConstants.CHECK_POINT_SUFFIX.Length);
                    else
                        suffix = string.Empty;
                }

                if (suffix.Length == 0)
                {
                    while (String.Compare(baseName, SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(baseName)) != 0)
                    {
                        // Name in use so increment and try again
                        baseName = SCS900ShapeObjectDB.Instance.IncrementPointName(baseName);
                    }
                    return NLSmartString.FromFixedText(baseName);
                }
            }
            else
            {
                // Get the base name of the diagram
                if (GlobalData.bIsReinspection && GlobalData.designPtOnLine != null)
                    baseName = GlobalData.designPtOnLine.Name;
                else
                    baseName = checkReportDataModel.DesignPointName;
            }

            // Add the suffix
            suffix = GlobalConstants.CHECK_POINT_SUFFIX;

            while (String.Compare(baseName + suffix, SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(baseName + suffix)) != 0)
            {
                // The point name with the suffix attached is not available
                if (baseName.Contains(GlobalConstants.CHECK_DESIGN_POINT_SUFFIX))
                {
                    // The localisation may have the '_' separator - thus we need to increment and test
                    // if we already have the suffix in place
                    baseName = SCS900ShapeObjectDB.Instance.IncrementPointName(baseName);
                }
                else
                {
                    suffix = SCS900ShapeObjectDB.Instance.IncrementPointName(suffix);
                }
            }

            // Found the name lets contruct it
            string assignedName = baseName + suffix;

            // Now check that the point name will not be larger than 16 chars (max chars for a pro7 pt name)

            if (assignedName.Length > 16)
            {
                assignedName = assignedName.Substring(0, 15);

                while (String.Compare(assignedName, SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(assignedName)) != 0)
                {
                    // Name in use so increment and try again
                    assignedName = SCS900ShapeObjectDB.Instance.IncrementPointName(assignedName);
                }
            }

            return NLSmartString.FromFixedText(assignedName);
        }
    }
}
