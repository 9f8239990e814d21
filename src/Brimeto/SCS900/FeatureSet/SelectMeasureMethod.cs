/*
 * A workflow for choosing how an object is measured and saved, driven by
 * SaveObjectWorkflowArgs.LastObjectType: 0 uses PointSavePanelTask, 1 uses LinePointTask, and any
 * other value uses ExistingLinePanelTask. The constructor either shows only the task for that type
 * or builds a three-tab view, with the opening tab supplied through GetFirstTabTask. On accept, it
 * checks that an existing job line can be chosen. It then compares the selected FXL code with the
 * object type and surface setting, and offers to clear the code if they disagree.
 */
namespace Brimeto.SCS900.FeatureSet
{
	using System.Collections.Generic;
	using Brimeto.Notelib;
	using Brimeto.SCS900.Data.DataManagement;
	using Brimeto.SCS900.Data.JobData;
	using Brimeto.SCS900.Framework.Data;
	using Brimeto.SCS900.Framework.Workflow;
	using Brimeto.SCS900.Framework.WorkflowArgs;
	using Brimeto.SCS900.Resources;
	using Brimeto.SCS900.UI;

	#region Workflow
	public class SelectMeasureMethod : FeaturePanelBasedWorkflow
	{
		/// <summary>
		/// Set only in the tabbed branch of the constructor; read back through the GetFirstTabTask
		/// delegate.
		/// </summary>
		private WorkflowPanelTask firstTabTask;

		#region Constructor
		public SelectMeasureMethod(IWorkflowArgs args) : base(args)
		{
			// Single-type mode makes one task both initial and final, so no tabs are shown; the
			// early return leaves firstTabTask null.
			if(SaveObjectWorkflowArgs.ShowOnlyCurrentType.BoolValue)
			{
				WorkflowPanelTask task;
				if(SaveObjectWorkflowArgs.LastObjectType.IntValue == 0)
				{
					task = new PointSavePanelTask(Args);
				}
				else if(SaveObjectWorkflowArgs.LastObjectType.IntValue == 1)
				{
					task = new LinePointTask(Args);
				}
				else task = new ExistingLinePanelTask(Args);
				AddInitialTask(task);
				SetFinalTask(task);
				return;
			}

			PointSavePanelTask pointTask = new PointSavePanelTask(Args);
			ExistingLinePanelTask existingLineTask = new ExistingLinePanelTask(Args);
			LinePointTask lineTask = new LinePointTask(Args);
			if(SaveObjectWorkflowArgs.LastObjectType.IntValue == 0)
			{
				firstTabTask = pointTask;
			}
			else if(SaveObjectWorkflowArgs.LastObjectType.IntValue == 1)
			{
				firstTabTask = lineTask;
			}
			else firstTabTask = existingLineTask;

			// Tab order stays point, existing line, line whatever the last type was; only the
			// opening tab follows LastObjectType.
			WorkflowPanelTask[] tabTasks = new WorkflowPanelTask[3];
			tabTasks[0] = pointTask;
			tabTasks[1] = existingLineTask;
			tabTasks[2] = lineTask;
			EnableTabView(tabTasks, new PanelBasedWorkflow.GetTabViewFirstTaskDelegate(GetFirstTabTask), false);
		}
		#endregion

		#region Properties
		public override NLSmartString WorkflowName
		{
			get
			{
				return SCS900Strings.Title_MeasureType;
			}
		}
		#endregion

		#region private methods
		private WorkflowPanelTask GetFirstTabTask()
		{
			return firstTabTask;
		}
		#endregion

		#region Workflow overrides
		protected override bool OnWorkflowAccept()
		{
			// Existing-line mode needs at least one GCJobPolyline among the regular polylines and
			// a non-empty LastLineName; otherwise an error is shown and accept is refused.
			if(SaveObjectWorkflowArgs.LastObjectType.IntValue == 2)
			{
				List<IGCPolyline> polylines = SCS900ShapeObjectDB.Instance.GetAllRegularPolylines();
				int jobLineCount = 0;
				foreach(IGCPolyline polyline in polylines)
				{
					GCJobPolyline jobLine = polyline as GCJobPolyline;
					if(jobLine != null)
						jobLineCount++;
				}
				if(jobLineCount == 0)
				{
					ShowMessageBox(SCS900Strings.Err_NoItemExists, MessageBoxType.Error);
					return false;
				}
				if(SaveObjectWorkflowArgs.LastLineName.Value.IsEmpty())
				{
					ShowMessageBox(SCS900Strings.Err_SelectAnItem, MessageBoxType.Error);
					return false;
				}
			}

			// With no selected code, or a code not found in the FXL file, accept succeeds without
			// further checks.
			NLSmartString selectedCode = FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value;
			if(selectedCode.IsEmpty())
				return true;
			FxlCode fxlCode;
			if(!SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(selectedCode.ToString(), out fxlCode))
				return true;

			bool resetCode = false;
			if(SaveObjectWorkflowArgs.LastObjectType.IntValue == 2)
			{
				// A line name different from the code always resets. Otherwise the first job
				// polyline whose description matches has its first point's subtype checked:
				// Breakline, SurfacePoint or Boundary count as in-surface, and a mismatch with the
				// code resets. No matching polyline means no reset.
				if(SaveObjectWorkflowArgs.LastLineName.Value == selectedCode)
				{
					List<IGCPolyline> polylines = SCS900ShapeObjectDB.Instance.GetAllRegularPolylines();
					foreach(IGCPolyline polyline in polylines)
					{
						if(!(polyline is GCJobPolyline))
							continue;
						if(polyline[PolylineAttributes.Description].ToString() != SaveObjectWorkflowArgs.LastLineName.StringValue)
							continue;
						jobPointSubType subType = (polyline.GetPoint(0)[PointAttributes.RecordType] as JOB_POINT_RECORD_TYPE).ePointRecSubType;
						bool lineInSurface = subType == jobPointSubType.Breakline || subType == jobPointSubType.SurfacePoint || subType == jobPointSubType.Boundary;
						if(lineInSurface != fxlCode.IsCodeInSurface())
							resetCode = true;
						break;
					}
				}
				else resetCode = true;
			}
			else if(!fxlCode.IsPointFeatureCode())
			{
				// A non-point code resets when saving a point (type 0), or when the code's surface
				// flag differs from IsSurfaceLine.
				if(SaveObjectWorkflowArgs.LastObjectType.IntValue == 0)
				{
					resetCode = true;
				}
				else if(fxlCode.IsCodeInSurface())
				{
					if(!SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue)
						resetCode = true;
				}
				else if(SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue)
				{
					resetCode = true;
				}
			}
			else
			{
				// A point code resets for type 1, for a surface code with LastPointType 3, or for
				// a non-surface code with LastPointType 4.
				if(SaveObjectWorkflowArgs.LastObjectType.IntValue == 1)
				{
					resetCode = true;
				}
				else if(fxlCode.IsCodeInSurface())
				{
					if(SaveObjectWorkflowArgs.LastPointType.IntValue == 3)
						resetCode = true;
				}
				else if(SaveObjectWorkflowArgs.LastPointType.IntValue == 4)
				{
					resetCode = true;
				}
			}

			if(!resetCode)
				return true;
			// Declining keeps the workflow open; accepting clears the selected code before the
			// workflow is accepted.
			if(ShowMessageBox(SCS900Strings.Msg_ResetSelectedFXLCode, MessageBoxType.YesNo) != MessageBoxResultType.Yes)
				return false;
			WorkflowArgsQuickModifier modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
			modifier.SetValue(FxlFavoriteEditWorkflowArgs.GetSelectedCode(), NLSmartString.Empty);
			return true;
		}
		#endregion
	}
	#endregion
}
