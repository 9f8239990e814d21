/*
 * Handles the choices of the map tap-and-hold menu for a field work feature. ProcessTapHold stores
 * the tapped object in m_tapHoldObject, then tests the code against the TapHoldHelper constants in
 * order, and the first match wins. A branch either starts a report or a settings workflow,
 * rewrites a point attribute and queues a redraw, or fills GlobalData and
 * SelectObjectsWorkflowArgs before StackMode enters stakeout or inspection. Several branches defer
 * their work with BeginInvoke to small helpers that read m_tapHoldObject. Most branches return
 * true once they have consumed the code, and false comes back when no branch matches.
 */
using Brimeto.SCS900.Testing.TestingAPI;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.StringTable;
using Brimeto.SCS900.Controls.Resources;
using Brimeto.SCS900.Framework.StringTable.Core;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.WorkflowArgs.GeometryPointCollectionWorkflowArgs;
using Brimeto.SCS900.Framework.WorkflowArgs.IssueReportWorkflowArgs;
using Brimeto.SCS900.Framework.WorkflowArgs.SiteManagerArgs;
using Brimeto.SCS900.Framework.WorkflowArgs.SiteOperationsWorkFlowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.UI.ToolStrips;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs.StakeNonRoadwaySurfacesWorkflowArgs;
using static Brimeto.SCS900.Framework.WorkflowArgs.GeneralReportArgs;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
   public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
   {
      #region Protected Methods

      /// <summary>
      /// Returns false for an unmatched code, and for an issue mark-up when the tapped object is
      /// not the current-position point. A true result covers cancelled or failed steps too, such
      /// as a dismissed settings workflow or a missing design line.
      /// </summary>
      protected virtual bool ProcessTapHold(int iCode, object shObj, NLLocation locTap)
      {
         // Stored before any other check, so the deferred helpers (ResumeCollection,
         // DeleteFeature, EditData, PointInformation, PreStakeoutReport) act on this object even
         // though they run later through BeginInvoke.
         m_tapHoldObject = shObj;
         // While a stockpile scan timer exists, every code is swallowed and reported as handled,
         // the same way the status bar click handlers ignore clicks during a scan.
         if (m_StockpileScanTimer != null)
         {
            return true;
         }
         else if (iCode == TapHoldHelper.constMarkUpIssue)
         {
            // An issue mark-up can only be recorded on the temporary current-position point, and
            // any other object gives false.
            var currentPos = shObj as CurrentPositionTempPoint;
            if (null == currentPos)
            {
               return false;
            }
            return RecordIssueReport(currentPos);
         }
         else if (iCode == TapHoldHelper.constDisplayMarkUpIssue)
         {
            // The as-cast passes null to DisplayIssueReport when the tapped object is not a point.
            return DisplayIssueReport(shObj as IGCPoint);
         }
         else if (iCode == TapHoldHelper.constFreeTapInformation)
         {
            // A free-tap report receives the tapped object itself as its information object.
            IWorkflow freeWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wftGeneralReport);
            freeWorkflow.Args.SetData(GeneralReportWorkflowArgs.ReportTypeString, eGeneralReportType.FreeTap);
            freeWorkflow.Args.SetData(GeneralReportWorkflowArgs.InfomationObjectString, shObj);
            ExecuteWorkflow(freeWorkflow);
            return true;
         }
         else if (iCode == TapHoldHelper.constLineInformation)
         {
            var infoWorkFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wftGeneralReport);
            infoWorkFlow.Args.SetData(GeneralReportWorkflowArgs.ReportTypeString, eGeneralReportType.Line);

            // A line report gets a wrapper holding both the polyline and the tap location, so the
            // report is tied to the spot that was tapped.
            GeneralLineInfomation line = new GeneralLineInfomation();
            line.m_line = shObj as IGCPolyline;
            line.m_locTap = locTap;
            infoWorkFlow.Args.SetData(GeneralReportWorkflowArgs.InfomationObjectString, line);
            ExecuteWorkflow(infoWorkFlow);
            return true;
         }
         else if (iCode == TapHoldHelper.constMakeLinePoint)
         {
            // The direct cast throws if the object is not a point. The Curve attribute is written
            // back as false, and the redraw is posted to the form's message loop so it runs after
            // this handler returns.
            IGCPoint point = (IGCPoint)shObj;
            IShapeAttributeMap attribs = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);
            attribs[PointAttributes.Curve] = false;
            SCS900ShapeObjectDB.Instance.SetAttributeValues(point, attribs);
            m_mainForm.BeginInvoke(new Action(RedrawMapOnChange));

         }
         else if (iCode == TapHoldHelper.constMakePointCurve)
         {
            // This is the same attribute rewrite with Curve set to true, followed by a
            // refresh-style redraw.
            IGCPoint point = (IGCPoint)shObj;
            IShapeAttributeMap attribs = SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);
            attribs[PointAttributes.Curve] = true;
            SCS900ShapeObjectDB.Instance.SetAttributeValues(point, attribs);
            m_mainForm.BeginInvoke(new Action(RedrawMapOnRefresh));
         }
         else if (iCode == TapHoldHelper.constStakePoint)
         {
            // The stakeout settings workflow runs first only when it has never been shown
            // (HasBeenShown is 0) and the module is licensed. Cancelling it returns true without
            // switching mode, and an unlicensed user skips the settings step entirely.
            bool mapLicense = UIFactory.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout);
            if (StakeoutSettingArgs.HasBeenShown.IntValue == 0)
            {
               if (mapLicense)
               {
                  IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wftStakeoutSetting);
                  if (!ExecuteWorkflow(workflow))
                  {
                     return true;
                  }
               }
            }

            IGCPoint point = (IGCPoint)shObj; //point to stake
            // NewStakeObject holds the point only for the duration of StackMode and is cleared
            // afterward, while LastStakeoutObject keeps the point.
            GlobalData.NewStakeObject = point; //narrow scope down, stake only this point
            GlobalData.LastStakeoutObject = point; //narrow scope down, stake only this point
            var args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
            // The value stored depends on the license: licensed gives 13 and unlicensed gives 14.
            // It is stored before the mode switch.
            args.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, mapLicense
                   ? 13 : 14);
            //switch mode
            StackMode(FEATURE_TYPE.ftStakeout);
            GlobalData.NewStakeObject = null;
            return true;
         }
         else if (iCode == TapHoldHelper.constStakeLine)
         {
            // Line staking follows the same sequence as point staking, but uses a polyline and the
            // values 15 or 16.
            bool licensedForMap = UIFactory.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout);
            if (StakeoutSettingArgs.HasBeenShown.IntValue == 0)
            {
               if (licensedForMap)
               {
                  IWorkflow workFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wftStakeoutSetting);
                  if (!ExecuteWorkflow(workFlow))
                  {
                     return true;
                  }
               }
            }

            IGCPolyline polyline = (IGCPolyline)shObj;
            GlobalData.NewStakeObject = polyline; //narrow scope down, stake only this polyline
            GlobalData.LastStakeoutObject = polyline; //narrow scope down, stake only this polyline
            WorkflowArgsQuickModifier args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
            args.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, licensedForMap
                   ? 15 : 16);
            //switch mode
            StackMode(FEATURE_TYPE.ftStakeout);
            GlobalData.NewStakeObject = null;
            return true;
         }
         else if (iCode == TapHoldHelper.constCheckPoint)
         {
            // A fresh point check: the object is handed to UpdateCheckObjAndRun, the reinspection
            // flag is reset and both design references are cleared. LastObjectMethod is then set
            // to 52 before inspection mode is stacked.
            IGCPoint checkPoint = (IGCPoint)shObj; // selected or measured object to check
            //check
            UpdateCheckObjAndRun(checkPoint as IGCUtilityObject);
            GlobalData.bIsReinspection = false;
            GlobalData.designPtOnLine = null;
            GlobalData.designPtNode = null;
            {
               //select input file to check
               var args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
               args.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, 52);
            }
            //switch mode
            StackMode(FEATURE_TYPE.ftInspection);
            GlobalData.NewCheckObject = null;
            return true;
         }
         else if (iCode == TapHoldHelper.constCheckLine)
         {
            // A line check differs from the point check in two ways: it also makes the line the
            // InspectionDataManager's active object, and it uses 53.
            IGCPolyline selectedLine = (IGCPolyline)shObj; // selected or measured object to check
            //check
            UpdateCheckObjAndRun(selectedLine as IGCUtilityObject);
            GlobalData.bIsReinspection = false;
            GlobalData.designPtOnLine = null;
            GlobalData.designPtNode = null;
            SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject = shObj as IGCUtilityObject;
            {
               //select input file to check
               var args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
               args.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, 53);
            }
            //switch mode
            StackMode(FEATURE_TYPE.ftInspection);
            GlobalData.NewCheckObject = null;
            return true;
         }
         else if (iCode == TapHoldHelper.constReinspection)
         {
            // Point reinspection marks the check as a reinspection and keeps the tapped point in
            // designPtNode, with designPtOnLine left null.
            bool isReinspection = true;
            IGCPoint designPoint = shObj as IGCPoint;
            SCS900ShapeObjectDB.Instance.InspectionDataManager.GetLastCheckedPointForDesign(designPoint);
            IGCPoint checkPoint = (IGCPoint)shObj; // recheck
            //check
            UpdateCheckObjAndRun((object)checkPoint as IGCUtilityObject);
            GlobalData.bIsReinspection = isReinspection;
            GlobalData.designPtOnLine = null;
            GlobalData.designPtNode = checkPoint;
            //select input file to check
            var args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
            args.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, 52);
            //switch mode
            StackMode(FEATURE_TYPE.ftInspection);
            GlobalData.NewCheckObject = null;
            return true;
         }
         else if (iCode == TapHoldHelper.constRecheckLine)
         {

            // The last checked measurement for this design point is looked up. When that
            // measurement is an inspection point, its VclDesignRef attribute gives the object id
            // of the design line to check again.
            var checkPoint = shObj as IGCPoint;
            {
               var lastMeasPointRecord = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetLastCheckedPointForDesign(checkPoint);
               if (lastMeasPointRecord != null)
               {
                  var measPoint = lastMeasPointRecord.Point;
                  var inspectionpoint = measPoint as IGCInspectionPoint;
                  if (inspectionpoint != null)
                  {
                     var objRef = (JOB_VCL_OBJ_REF)inspectionpoint[PointAttributes.VclDesignRef];
                     var measureLine = SCS900ShapeObjectDB.Instance.GetLineObjectFromObjectId(objRef.gObject);
                     // A missing design line shows an error and still counts as handled. A missing
                     // record, or a record that is not an inspection point, ends in true with no
                     // action.
                     if (measureLine == null)
                     {
                        UIFactory.ShowErrorMessage(SCS900Strings.Err_CouldNotFindMatchingDesignObj);
                        return true;
                     }
                     IGCPolyline lastCheckedDesignLine = measureLine;

                     //start check
                     UpdateCheckObjAndRun(lastCheckedDesignLine as IGCUtilityObject);
                     // This is the reverse of point reinspection: the whole line is checked, the
                     // tapped point goes into designPtOnLine, and designPtNode is null.
                     GlobalData.bIsReinspection = true;
                     GlobalData.designPtOnLine = checkPoint;
                     GlobalData.designPtNode = null;

                     //select input file to check
                     var args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
                     args.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, 53);


                     //Mode Will Start Check Operation
                     StackMode(FEATURE_TYPE.ftInspection);
                     GlobalData.NewCheckObject = null;
                  }
               }
            }

            return true;
         }
         else if (iCode == TapHoldHelper.constSelectAsReferenceLine || iCode == TapHoldHelper.constUnselectRefLine)
         {
            // Selecting and unselecting a reference line share one helper, which tells them apart
            // by the code it receives.
            this.SelectReferenceAlignmentFromTapAndHold(iCode, shObj, locTap, true);
            return true;
         }
         else if (iCode == TapHoldHelper.constContinueMeasuring)
         {
            // The work is deferred to after this handler returns, and ResumeCollection continues
            // the line held in m_tapHoldObject.
            m_mainForm.BeginInvoke(new Action(delegate ()
            {
               ResumeCollection(true);
            }));
            return true;
         }
         else if (iCode == TapHoldHelper.constDeletePoint)
         {
            // Point and line deletion both go through DeleteFeature, which chooses DeletePoint or
            // DeleteLine by whether m_tapHoldObject is an IGCPoint.
            m_mainForm.BeginInvoke(new Action(delegate ()
            {
               DeleteFeature(true);
            }));
            return true;
         }
         else if (iCode == TapHoldHelper.constDeleteLine)
         {
            m_mainForm.BeginInvoke(new Action(delegate ()
            {
               DeleteFeature(true);
            }));
            return true;
         }
         else if (iCode == TapHoldHelper.constSelectFeatureCode)
         {
            // The application's FeatureCode is copied into TempFeatureCode on the active form's
            // thread.
            UIFactory.GetActiveForm().BeginInvoke(new Action(delegate ()
            {
               var selFC = new Action<string>((s) => { });
               UIFactory.Application.TempFeatureCode = UIFactory.Application.FeatureCode;
               selFC(UIFactory.Application.TempFeatureCode);
            }));
            return true;
         }
         else if (iCode == TapHoldHelper.constEditAttributes)
         {
            // ExecuteWorkflow is passed in as a delegate, so any workflow the helper needs runs
            // through this feature.
            TapHoldHelper.EditFeatureAttributes(shObj as IGCShapeObject, ExecuteWorkflow);
            return true;
         }
         else if (iCode == TapHoldHelper.constEditData || iCode == TapHoldHelper.constEditControlOrStakeData)
         {
            // Two codes, editing data and editing control or stake data, share the same deferred
            // EditData path.
            m_mainForm.BeginInvoke(new Action(delegate ()
            {
               EditData();
            }));
            return true;
         }
         else if (iCode == TapHoldHelper.constPointInformation)
         {
            m_mainForm.BeginInvoke(new Action(delegate ()
            {
               PointInformation();
            }));
            return true;
         }
         else if (iCode == TapHoldHelper.constStakeoutReport)
         {
            var point = shObj as IGCPoint;
            // A point without a RecordType attribute gets a warning and no stakeout report.
            if (point[PointAttributes.RecordType] == null)
            {
               UIFactory.ShowMessageBox(SCS900Strings.Warning_Unable_Generate_StakeReport, MessageBoxType.OK);
               return true;
            }
            m_mainForm.BeginInvoke(new Action(delegate ()
            {
               PreStakeoutReport();
            }));
            return true;
         }
         else if (iCode == TapHoldHelper.constStakeNonRoadSurface)
         {
            // Staking a non-roadway surface checks the settings workflow without testing the
            // license. It then uses SwitchMode rather than StackMode.
            if (StakeoutSettingArgs.HasBeenShown.IntValue == 0)
            {
               var workFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wftStakeoutSetting);
               if (!ExecuteWorkflow(workFlow))
               {
                  return true;
               }
            }
            SwitchMode(FEATURE_TYPE.ftStakeNonRoadwaySurfaces);
            return true;
         }
         else if (iCode == TapHoldHelper.constStakeoutRoadway)
         {
            // The tapped polyline becomes the working alignment, and the value
            // SelectWorkingAlignment returns is what gets passed as AlignmentToStakeout.
            var workFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.wftcreatestakeoutprerequistes);
            var alignment = shObj as IGCPolyline;
            var originalRefAlignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(alignment);
            // When the current reference polyline is an alignment, the reference line is set again
            // together with its alignment object.
            if (GlobalData.ReferencePolyLine != null && GlobalData.ReferencePolyLine.Type == PolylineType.Alignment)
            {
               IGCAlignment refAlignment = SCS900ShapeObjectDB.Instance.GetAlignment(GlobalData.ReferencePolyLine);
               GlobalData.SetReferenceLine(GlobalData.ReferencePolyLine, refAlignment);
            }
            workFlow.Args.SetData(StakeoutPreRequisitesArgs.AlignmentToStakeout, originalRefAlignment);
            // If the prerequisites workflow is cancelled, the code is consumed and no mode switch
            // happens.
            if (!ExecuteWorkflow(workFlow))
            {
               return true;
            }
            GlobalData.LastStakeoutObject = shObj as IGCPolyline;
            var args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
            args.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, 23);
            StackMode(FEATURE_TYPE.ftStakeoutGenerator);
            return true;
         }
         // No branch matched this code.
         return false;
      }
      #endregion
   }
}
