/*
 * Runs the reference-line workflow for a field-work feature and then restores the map and settings
 * state it disturbed. Before the workflow it saves three save-object settings, hides the grid,
 * clears the coverage map, notes the shape database load-time point and records the current
 * reference line's name and 2D vertices. Afterwards it finds a polyline with the same name and
 * vertices, reselects it as the reference line, restores the grid and coverage display, writes the
 * saved settings back and switches mode if the reference line counts as changed. A second handler
 * launches the stockpile add-point workflow with the same cogo selection arguments.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Base;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Resources;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.WorkflowArgs.PositionArgs;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
	public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
	{
		/// <summary>
		/// Does nothing while a stockpile scan timer exists or when no job can be opened.
		/// </summary>
		private void RunReferenceLineWorkflow(object sender, EventArgs eventArgs)
		{
			if (m_StockpileScanTimer != null)
			{
				return;
			}
			if (!EnsureJobOpen())
			{
				return;
			}
			// These three values are read before the workflow and written back after it, so the
			// workflow cannot leave them changed.
			int lastPointType = SaveObjectWorkflowArgs.LastPointType.IntValue;
			bool isSurfaceLine = SaveObjectWorkflowArgs.IsSurfaceLine.BoolValue;
			int lastObjectType = SaveObjectWorkflowArgs.LastObjectType.IntValue;
			IGCAlignmentBasedMap currentMap = MapManager.GetPlanMap();
			WorkflowArgsQuickModifier MapOptionArgsArgsMod = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs));
			bool wasGridShown = MapOptionArgs.ShowGrid.BoolValue;
			// The grid stays hidden and coverage set to NONE while the workflow runs; both are put
			// back only when the grid was shown on entry.
			MapOptionArgsArgsMod.SetBoolValue(MapOptionArgs.ShowGrid, false);
			currentMap.SetCoverageMap(eCoverageType.NONE, MeasurementSettingBaseArgs.GridSize.DoubleValue, false);
			// A larger load-time point after the workflow means the shape database was reloaded,
			// which always marks the reference line as changed.
			int savedLoadTimePoint = SCS900ShapeObjectDB.Instance.GetLoadTimePoint();
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_ReferenceLine);
			object selectedObj;
			CogoSettingsArgs.SelectedObjType selectedObjType = GetSelectedObjForCogo(out selectedObj);
			workflow.Args.SetData("CogoSettingsArgs.SelectedObjectType", selectedObjType);
			workflow.Args.SetData("ScanDataRecord", selectedObj);
			// Starts false; the workflow may set it true to ask for coverage to be recomputed, and
			// it is read back afterwards.
			workflow.Args.SetData("FLAG_ForceReComputeCoverage", false);
			IGCAlignment alignment = GlobalData.ReferenceAlignment;
			string text = "";
			PolylineType polylineType = PolylineType.POLY_NORMAL;
			List<NLLocation> list = new List<NLLocation>();
			bool ReferenceAlignmentFound = false;
			// A named alignment takes precedence over the plain reference polyline, and only it
			// sets ReferenceAlignmentFound, which gates the coverage recompute. Vertices are
			// captured only for POLY_NORMAL; other types are matched later by name alone among
			// road polylines.
			if (alignment != null && !string.IsNullOrEmpty(alignment.Name))
			{
				text = alignment.Name;
				polylineType = alignment.PolyLine.Type;
				if (polylineType == PolylineType.POLY_NORMAL)
				{
					for (int i = 0; i < alignment.PolyLine.PointCount; i++)
					{
						list.Add(((INLPointLocation)((IGCReadonlyPolyline)alignment.PolyLine).GetPoint(i)).Location);
					}
				}
				ReferenceAlignmentFound = true;
			}
			else if (GlobalData.ReferencePolyLine != null)
			{
				// polylineType keeps its POLY_NORMAL default here, so this line is matched later
				// by both name and vertices.
				text = GlobalData.ReferencePolyLine.ToString();
				for (int i = 0; i < GlobalData.ReferencePolyLine.PointCount; i++)
				{
					list.Add(((INLPointLocation)((IGCReadonlyPolyline)GlobalData.ReferencePolyLine).GetPoint(i)).Location);
				}
			}
			ExecuteWorkflow(workflow);
			OnDesignElevationChange();
			bool referenceLineChanged = false;
			if (savedLoadTimePoint < SCS900ShapeObjectDB.Instance.GetLoadTimePoint())
			{
				if (!string.IsNullOrEmpty(text))
				{
					if (polylineType == PolylineType.POLY_NORMAL)
					{
						bool found = false;
						foreach (IGCPolyline polyline in GetPolylines())
						{
							if (text == polyline.ToString() && list.Count == polyline.PointCount)
							{
								int i;
								// The empty loop advances i while vertices match in 2D; i reaches
								// list.Count only if every vertex matches. With three points where
								// the second differs, i stops at 1 and nothing is selected.
								for (i = 0; i < list.Count && list[i].IsEqual2d(((INLPointLocation)((IGCReadonlyPolyline)polyline).GetPoint(i)).Location); i++)
								{
								}
								if (i >= list.Count)
								{
									SelectReferenceAlignmentFromTapAndHold(TapHoldHelper.constSelectAsReferenceLine, polyline, null, false);
									found = true;
									break;
								}
							}
						}
						// Only after a reload, a reversed match is tried: the saved list is read
						// from its end, so saved A,B,C matches a polyline stored as C,B,A.
						if (!found)
						{
							foreach (IGCPolyline polyline in GetPolylines())
							{
								if (text == polyline.ToString() && list.Count == polyline.PointCount)
								{
									int i;
									for (i = 0; i < list.Count && list[list.Count - i - 1].IsEqual2d(((INLPointLocation)((IGCReadonlyPolyline)polyline).GetPoint(i)).Location); i++)
									{
									}
									if (i >= list.Count)
									{
										// The reversed copy keeps the polyline's name, so the
										// selected reference line runs in the saved direction
										// under the same name.
										SCS900PolyAlignment reversedAlignment = new SCS900PolyAlignment(polyline);
										reversedAlignment.ReversePolyline();
										((SCS900Polyline)reversedAlignment.PolyLine).SetName(polyline.ToString());
										SelectReferenceAlignmentFromTapAndHold(TapHoldHelper.constSelectAsReferenceLine, reversedAlignment.PolyLine, null, false);
										break;
									}
								}
							}
						}
					}
					else
					{
						foreach (IGCPolyline allRoadPolyline in SCS900ShapeObjectDB.Instance.GetAllRoadPolylines())
						{
							if (text == allRoadPolyline.ToString())
							{
								SelectReferenceAlignmentFromTapAndHold(TapHoldHelper.constSelectAsReferenceLine, allRoadPolyline, null, false);
								break;
							}
						}
					}
				}
				referenceLineChanged = true;
			}
			else
			{
				// Without a reload, only a forward match is tried, and only the workflow's flag
				// can mark the line as changed.
				if (!string.IsNullOrEmpty(text))
				{
					if (polylineType == PolylineType.POLY_NORMAL)
					{
						foreach (IGCPolyline polyline in GetPolylines())
						{
							if (text == polyline.ToString() && list.Count == polyline.PointCount)
							{
								int i;
								for (i = 0; i < list.Count && list[i].IsEqual2d(((INLPointLocation)((IGCReadonlyPolyline)polyline).GetPoint(i)).Location); i++)
								{
								}
								if (i >= list.Count)
								{
									SelectReferenceAlignmentFromTapAndHold(TapHoldHelper.constSelectAsReferenceLine, polyline, null, false);
									break;
								}
							}
						}
					}
					else
					{
						foreach (IGCPolyline allRoadPolyline in SCS900ShapeObjectDB.Instance.GetAllRoadPolylines())
						{
							if (text == allRoadPolyline.ToString())
							{
								SelectReferenceAlignmentFromTapAndHold(TapHoldHelper.constSelectAsReferenceLine, allRoadPolyline, null, false);
								break;
							}
						}
					}
				}
				if ((bool)workflow.Args.GetData("FLAG_ForceReComputeCoverage"))
				{
					referenceLineChanged = true;
				}
			}
			if (wasGridShown)
			{
				MapOptionArgsArgsMod.SetBoolValue(MapOptionArgs.ShowGrid, true);
				if (!IsInXSView && currentMap != null)
				{
					currentMap.CancelDrawing();
					eCoverageType covType = eCoverageType.NONE;
					// Coverage type priority is cut-fill, then elevation, then cut-fill surface;
					// if none is set it stays NONE.
					if (MapOptionArgs.ShowGrid.BoolValue)
					{
						if (MapOptionArgs.ShowCutFillGrid.BoolValue)
						{
							covType = eCoverageType.CUT_FILL;
						}
						else if (MapOptionArgs.ShowElevGrid.BoolValue)
						{
							covType = eCoverageType.ELEVATION;
						}
						else if (MapOptionArgs.ShowCutFillSurfaceGrid.BoolValue)
						{
							covType = eCoverageType.CUT_FILL_SURFACE;
						}
					}
					// Render status is reset only for cut-fill coverage.
					bool resetRenderStatus = covType == eCoverageType.CUT_FILL;
					currentMap.SetCoverageMap(covType, MeasurementSettingBaseArgs.GridSize.DoubleValue, resetRenderStatus);
					currentMap.ShowCrossSectionLines = MapOptionArgs.ShowCrossSectionLine.BoolValue;
				}
				// Coverage is recomputed only for a named alignment, and only when a reload
				// happened or the workflow raised the recompute flag.
				if (ReferenceAlignmentFound && ((bool)workflow.Args.GetData("FLAG_ForceReComputeCoverage") || savedLoadTimePoint < SCS900ShapeObjectDB.Instance.GetLoadTimePoint()))
				{
					ReComputeCoverageMapOnActivate(null, true);
				}
				// An explicit redraw is done only when the reference line is unchanged; a changed
				// line goes on to the mode switch instead.
				if (!referenceLineChanged)
				{
					currentMap.Redraw();
				}
			}
			WorkflowArgsQuickModifier SaveObjectWorkflowArgsMod = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
			SaveObjectWorkflowArgsMod.SetIntValue(SaveObjectWorkflowArgs.LastPointType, lastPointType);
			SaveObjectWorkflowArgsMod.SetBoolValue(SaveObjectWorkflowArgs.IsSurfaceLine, isSurfaceLine);
			SaveObjectWorkflowArgsMod.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, lastObjectType);
			if (!referenceLineChanged)
			{
				return;
			}
			// An empty selected code, a code not found in the FXL file or a point feature code all
			// lead to point mode; only a found non-point code leads to chainage mode.
			string LastPointTypeString = FxlFavoriteEditWorkflowArgs.GetSelectedCode().StringValue;
			FxlCode oldFxlCode = null;
			if (!string.IsNullOrEmpty(LastPointTypeString))
			{
				SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(LastPointTypeString, out oldFxlCode);
			}
			if (oldFxlCode != null && !oldFxlCode.IsPointFeatureCode())
			{
				SwitchMode(FEATURE_TYPE.CHAINAGE);
				return;
			}
			SwitchMode(FEATURE_TYPE.POINT);
		}

		/// <summary>
		/// The default reports ScanDataRecord with a null object; derived features can override it
		/// to pass their own selection into both workflows.
		/// </summary>
		protected virtual CogoSettingsArgs.SelectedObjType GetSelectedObjForCogo(out object selectedObj)
		{
			selectedObj = null;
			return CogoSettingsArgs.SelectedObjType.ScanDataRecord;
		}

		/// <summary>
		/// Uses the same guards and cogo arguments as the reference-line handler but saves and
		/// restores no map or settings state.
		/// </summary>
		private void ExecuteCogoSelectionWorkflow(object sender, EventArgs eventArgs)
		{
			if (m_StockpileScanTimer != null)
			{
				return;
			}
			if (!EnsureJobOpen())
			{
				return;
			}
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_StockpileAddPoint);
			object selectedObj;
			CogoSettingsArgs.SelectedObjType selectedObjType = GetSelectedObjForCogo(out selectedObj);
			workflow.Args.SetData("CogoSettingsArgs.SelectedObjectType", selectedObjType);
			workflow.Args.SetData("ScanDataRecord", selectedObj);
			ExecuteWorkflow(workflow);
		}

		/// <summary>
		/// Hook called right after the reference-line workflow finishes; the default does nothing.
		/// </summary>
		protected virtual void OnDesignElevationChange()
		{
		}
	}
}
