/*
 * Opens the point manager from a toolbar action and refreshes the coverage map when that workflow
 * reports edited map data. The point manager args are set before the workflow is created. The map
 * preview is stopped before the workflow runs and redrawn after it returns. The coverage refresh
 * recomputes design elevations and runs the coverage map workflow only while the grid is shown. A
 * lazy iterator also yields the stored reference lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Logging;
using Brimeto.SCS900.Framework.UserEvents;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
    {
        #region Toolbars and Dropdown Buttons

        protected virtual void pointManagerClicked(object sender, EventArgs e)
        {
            // Sets the control-points-only flag to false before the workflow is created, so the
            // new workflow starts with that value.
            WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(WorkflowArgs.PointManagerWorkflowArgs))
                .SetBoolValue(WorkflowArgs.PointManagerWorkflowArgs.ControlPointsOnly, false);

            IWorkflow pointsManager = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.PointsManagerWorkflow);

            // Cancel Preview Redraw, otherwise it won't show when switch back to Layout view.
            CurrentMapFrame().Map.CancelDrawing();

            ExecuteWorkflow(pointsManager);
            
            CurrentMapFrame().Map.Redraw();

            //update the coverage map due to edit
            if (pointsManager.Args.GetData(WorkflowArgs.PointManagerWorkflowArgs.MapDataUpdated) != null)
            {
                // The null check above skips a missing flag, so the cast runs only on a stored
                // value; only true triggers the refresh.
                if ((bool)(pointsManager.Args.GetData(WorkflowArgs.PointManagerWorkflowArgs.MapDataUpdated)))
                {
                    UpdateCoverageMap();
                }
            }
        }

        protected virtual void UpdateCoverageMap()
        {
            WorkflowArgsQuickModifier computeCoverageMapArgsCreator = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(WorkflowArgs.ComputeCoverageMapArgs));

            // Resets the last computed design name and sets the elevation update flag before
            // design elevations are recomputed.
            computeCoverageMapArgsCreator.SetValue(WorkflowArgs.MapOptionArgs.CVMap_LastComputedDesignName, Brimeto.Notelib.NLSmartString.Empty);

            //set the CVMap force update bit to true
            computeCoverageMapArgsCreator.SetBoolValue(WorkflowArgs.MapOptionArgs.CVMap_NeedUpdateElevation, true);

            SCS900ShapeObjectDB.Instance.UpdateDesignElevations();

            // Elevations are always recomputed; the coverage map workflow runs only when the grid
            // option is on, with the plan map as its pane.
            if (WorkflowArgs.MapOptionArgs.ShowGrid.BoolValue)
            {
                //create workflow, set the args, and run the workflow
                IWorkflow computeCoverageMapWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ComputeCoverageMapWorkflow);
                computeCoverageMapWorkflow.Args.SetData(WorkflowArgs.GCMapPaneFactoryArgs.MapPane, MapManager.GetPlanMap());

                ExecuteWorkflow(computeCoverageMapWorkflow);
            }
        }

        #endregion

        #region Helper Functions

        #region Common Road Blocks
        private IEnumerable<IGCPolyline> GetPolylines()
        {
            // Every path through the loop body ends in yield break, so the body runs at most once.
            // The list is fetched on the first MoveNext, not when the method is called.
            for (; ; )
            {
                List<IGCPolyline> referenceLines = SCS900ShapeObjectDB.Instance.GetReferenceLines();
                // A null or empty list gives an empty sequence rather than an error.
                if (referenceLines == null || referenceLines.Count <= 0)
                {
                    yield break;
                }
                List<IGCPolyline>.Enumerator enumerator = referenceLines.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IGCPolyline roadBlock = enumerator.Current;
                    yield return roadBlock;
                }
                yield break;
            }
        }
        #endregion
        
        #endregion
    }
}
