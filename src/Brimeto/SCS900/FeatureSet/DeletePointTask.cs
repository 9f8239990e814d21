/*
 * Lets the user delete points or lines, picked on the map or from a point list, with yes/no
 * prompts along the way. OnInit builds a DeletePointLineModel, passes it the object and object
 * type from the workflow args, enables point and line selection, and hooks the model's two prompt
 * callbacks to message boxes. OnUseList runs a point list workflow and passes the returned point
 * or polyline to the base task's add methods. OnAction runs the model's deletion inside one
 * batched map drawing update, then resets the model. The members below rely on m_DataModel, so
 * they assume OnInit has already run.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.FeatureSet.CommonControls;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework;

namespace Brimeto.SCS900.FeatureSet
{
    public class DeletePointTask:PointCreationBaseTask
    {
        #region Fields

        /// <summary>
        /// Created in OnInit and set to null in OnDestroy; DataModel returns this field, so it is
        /// null before init and after destroy.
        /// </summary>
        private DeletePointLineModel m_DataModel;

        #endregion

        #region Properties

        /// <summary>
        /// The keyboard is not shown in this task
        /// </summary>
        protected override bool ShouldShowKeyboard
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Text of the first row
        /// </summary>
        protected override NLSmartString InitFirstRowText
        {
            get
            {
                return SCS900Strings.Lbl_DeletePointLine;
            }
        }

        /// <summary>
        /// Text of the second row
        /// </summary>
        protected override NLSmartString InitSecondRowText
        {
            get
            {
                return SCS900Strings.Lbl_TapPointOrLine;
            }
        }

        /// <summary>
        /// The data model of this task
        /// </summary>
        protected override ICogoModel DataModel
        {
            get
            {
                return m_DataModel;
            }
        }

        #endregion
   
        #region Constructor
        public DeletePointTask(IWorkflowArgs args)
			: base(args)
        {
            // Set in the constructor, so the flags are in place before OnInit runs.
            ShouldGenerateReportWhenReady = false;
            ShouldShowElevationOption = false;
        }

        /// <summary>
        /// On Init
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();
            m_DataModel = new DeletePointLineModel();
            // The SelectedObjectType entry is unboxed with a direct cast, so it must be present
            // and hold a CogoSettingsArgs.SelectedObjType, or the cast throws.
            m_DataModel.UndeletableSelectedObj = GetData(CogoSettingsArgs.PointOrLineForDeletion);

            m_DataModel.UndeletableSelectedObjType =
                (CogoSettingsArgs.SelectedObjType)GetData(CogoSettingsArgs.SelectedObjectType);

            SetActionButtonText(SCS900Strings.Btn_DeletePoint);

            EnablePointSelection(7290, false, false);
            EnableLineSelection(15, false);
            // Both handlers return true only for a Yes answer, so any other message box result
            // counts as a refusal.
            m_DataModel.OnLineAllPointsDeletionPrompt += ShouldDeleteLinePoints;
            m_DataModel.OnPointOnLineSelected += ShouldDeleteLinePoint;
            m_DataModel.ShapeObjectDB = SCS900ShapeObjectDB.Instance;
        }
        /// <summary>
        /// On Destroy the workflow task
        /// </summary>
        protected override void OnDestroy()
		{
			m_DataModel = null;

			base.OnDestroy();
		}

        /// <summary>
        /// Ask the question to delete on-line point
        /// </summary>
        private bool ShouldDeleteLinePoint(NLSmartString promptString)
        {
            return ShowYesNoMessage(promptString) == MessageBoxResultType.Yes;
        }

        /// <summary>
        /// Ask the question to delete all points
        /// </summary>
        private bool ShouldDeleteLinePoints(NLSmartString promptString)
        {
            return ShowYesNoMessage(promptString) == MessageBoxResultType.Yes;
        }

        /// <summary>
        /// On Use List
        /// </summary>
        protected override void OnUseList()
        {
            // IncludeArcsCircles is set to false through a quick modifier for
            // SelectObjectsWorkflowArgs before the list workflow is created.
            WorkflowArgsQuickModifier quickModifier =
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
            quickModifier.SetBoolValue(SelectObjectsWorkflowArgs.IncludeArcsCircles, false);

            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.PointListTask);

            workflow.Args.SetData(CogoSettingsArgs.SelectablePointTypes, 5242u);
            workflow.Args.SetData(CogoSettingsArgs.SelectableLineTypes, 4294967199u);
            // POI starts as null, so if the workflow leaves it unset, nothing is added below.
            workflow.Args.SetData(CogoSettingsArgs.POI, null);

            // This cast assumes the point list workflow's args are SelectObjectsWorkflowArgs; any
            // other args type throws InvalidCastException.
            SelectObjectsWorkflowArgs taskArgs = (SelectObjectsWorkflowArgs)workflow.Args;
            taskArgs.AllowPointMeasuring = false;

            if (!ExecuteWorkflow(workflow))
            {
                return;  // If user Cancels, go back to this task
            }

            // The point case is tried first. A POI that is neither an IGCPoint nor an IGCPolyline,
            // including null, is ignored, and OnUpdateData is not called.
            object pointOrLine = workflow.Args.GetData(CogoSettingsArgs.POI);
            IGCPoint point = pointOrLine as IGCPoint;
            if (point != null)
            {
                OnAddNewPoint(point);
                OnUpdateData();
            }
            else
            {
                IGCPolyline line = pointOrLine as IGCPolyline;

                if (line != null)
                {
                    OnAddNewLine(line);
                    OnUpdateData();
                }
            }

        }
        /// <summary>
        /// On Action: deletes the selected points or lines
        /// </summary>
        /// <returns>always false</returns>
        protected override bool OnAction()
        {
            // The deletion runs between StartUpdateDrawing and FinishUpdateDrawing so the map
            // changes are drawn as one batch. If PerformDeletion throws, FinishUpdateDrawing is
            // skipped, but the using block still disposes the updater.
            IGCAlignmentBasedMap map = CurrentMap as IGCAlignmentBasedMap;
            using (IGCMapBatchedUpdateDrawing tempObject = map.CreateJobUpdator())
            {
                tempObject.StartUpdateDrawing(null);

                m_DataModel.PerformDeletion();

                tempObject.FinishUpdateDrawing();
            }

            // Reset runs after the drawing batch has closed, and OnUpdateData then runs against
            // the reset model.
            m_DataModel.Reset();

            OnUpdateData();

            return false;
        }

        #endregion
    }
}
