/*
 * Lets the user choose a 3D point for the stockpile boundary step and hands it to the parent
 * workflow's boundary-selection task. The point can come from a tap near existing points on the
 * map, from the combo box, or from measuring and storing a new point with the instrument.
 * m_SelectedPoint is the shared state: every path sets it, then redraws the red marker and
 * relabels the action button. OnCreatePanel must run before OnInitMap and map taps, because they
 * use the combo box it builds. OnDestroyPanel undoes the instrument subscription and drawing
 * operations that OnInitMap adds.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using System.Drawing;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using System.Linq;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
	public class MeasureStockpileBoundaryTask: MapBasedWorkflowTask
	{
		/// <summary>
		/// Parent workflow, assigned from outside. TaskName and UpdateButtons tolerate null here,
		/// but OnAction dereferences it without a check.
		/// </summary>
		public StockpileScanWorkflow m_Workflow;

		/// <summary>
		/// Null means no point is chosen, which makes the action button measure. The point is
		/// stored without any OfficeTempControlPoint wrapper so it matches combo item values by
		/// reference.
		/// </summary>
		protected IGCPoint           m_SelectedPoint;
		/// <summary>
		/// Created in OnCreatePanel. It holds a null entry first, then one item per 3D point.
		/// </summary>
		protected IGCComboBoxControl m_comboBoxControl = null;

		/// <summary>
		/// Both draw operations are created in OnCreatePanel. They are added to the map in
		/// OnInitMap only when the station setup is valid, and removed in OnDestroyPanel.
		/// </summary>
		private TsIconDrawOperations m_TsDrawOperation;
		private LocationDrawOperations m_DrawOperation;

		protected TsIconDrawOperations TsDrawOperation
		{
			get { return m_TsDrawOperation; }
		}

		protected LocationDrawOperations DrawOperation
		{
			get { return m_DrawOperation; }
		}


		protected bool PointSelected
		{
			get { return m_SelectedPoint != null; }
		}

		/// <summary>
		/// Taken from the boundary task's help text; it stays empty until m_Workflow is assigned.
		/// </summary>
		public override NLSmartString TaskName
		{
			get { 
				if(m_Workflow == null){
					return NLSmartString.Empty;
				}
				return m_Workflow.m_selectBoundaryTask.GetHelpText();
			}
		}

		public override StatusItemVisible GetStatusItemVisibility()
		{
			return 0;
		}

		public MeasureStockpileBoundaryTask(IWorkflowArgs args) : base(args)
		{
			SetActionButtonText(SCS900Strings.Btn_Measure);
			UseTaskNameOnly(true);
		}

		/// <summary>
		/// Shows Select when a point is chosen, because the action then just passes it on;
		/// otherwise it shows Measure. The label is mirrored on the parent workflow so both stay in
		/// step.
		/// </summary>
		protected void UpdateButtons()
		{
			if (PointSelected)
			{
				SetActionButtonText(SCS900Strings.Btn_Select);
				if (m_Workflow != null)
				{
					m_Workflow.SetActionButtonText(SCS900Strings.Btn_Select);
				}
				
			}
			else
			{

				SetActionButtonText(SCS900Strings.Btn_Measure);
				if (m_Workflow != null)
				{
					m_Workflow.SetActionButtonText(SCS900Strings.Btn_Measure);
				}

			}

			RefreshPanelButtons();
		}

		/// <summary>
		/// Only non-1D locations get the red marker; a 1D location would have no plan position to
		/// draw.
		/// </summary>
		protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
		{
			if (m_SelectedPoint != null && !m_SelectedPoint.Location.Is1d())
			{
				MapPoint mapPoint = new MapPoint
				{
					SelectFlag = true,
					PointWidth = 5,
					SelectedWidth = 5,
					Color = Color.Red,
					Location = m_SelectedPoint.Location
				};
				mapTempDB.AddTempObject(mapPoint);
			}
		}

		/// <summary>
		/// Tap handler. Zero hits clears the selection, one hit selects it, and several hits open a
		/// choice dialog. Cancelling the dialog leaves everything unchanged and does not set
		/// handled.
		/// </summary>
		protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
		{
			double radius = 24;
			if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, PRODUCT_CODE.PLATFORM_NAME_TDC003) == 0)
			{
				//we need a larger touch area to pick a map point
				radius = 30;
			}
			// The touch radius is given in device units and converted to a view distance before
			// searching around the tapped x/y.
			IEnumerator<IGCPoint> found_points = SCS900ShapeObjectDB.Instance.SelectPoints(loc.x, loc.y, CurrentMapControl.DeviceDistanceToView(radius), uint.MaxValue).GetEnumerator();
			var found = new List<IGCPoint>(20);
			IGCPoint point;

			// Only 3D points are kept, matching what the combo box lists.
			while (found_points.MoveNext())
			{
				if (found_points.Current.Location.Is3d())
				{
					found.Add(OfficeTempControlPoint.ConverterPointToOfficeTempPointIfNeeded(found_points.Current));
				}
			}

			// A tap on empty map with nothing selected returns without setting handled, so the tap
			// is left for others. With a selection, the selection is cleared first, so the lookup
			// below finds and selects the combo's null entry.
			if (found.Count < 1)
			{
				if (m_SelectedPoint == null)
				{
					return;
				}
				m_SelectedPoint = null;
				IGCComboBoxControl gcComboBoxControl = m_comboBoxControl;
				gcComboBoxControl.SelectedItem = gcComboBoxControl.Items.FirstOrDefault((e) => (e as NLEnumFormatWrapper<IGCPoint>).Value == m_SelectedPoint);

			}
			else
			{
				// Used directly when it is the only hit.
				point = found[0];
				if (found.Count > 1)
				{
					// For example, three hits produce three choices, each labelled with the point
					// name and its elevation in shortened coordinate format.
					var dialog = GetUIFactory().CreateSimpleChoiceDialog();
					int n = 1;
					foreach (var p in found)
					{
						dialog.AddChoiceWithLabel(p, SCS900Strings.Lbl_PointWithElevationFormat(NLSmartString.FromFixedText(p.Name), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.COORDINATE_SHORTEN).ToString(p.Location.z)));
						n++;
					}
					dialog.ShowDialog(GetUIFactory().GetActiveForm().WinForm);
					// Choice is null when the dialog is dismissed without a pick.
					point = dialog.Choice as IGCPoint;
					if (point == null)
					{
						return;
					}
				}
				// The point is unwrapped so the reference comparison against combo item values,
				// which hold raw points, finds a match.
				m_SelectedPoint = (point is OfficeTempControlPoint)
						? ((OfficeTempControlPoint)point).Point
						: point;

				IGCComboBoxControl gcComboBoxControl = m_comboBoxControl;
				gcComboBoxControl.SelectedItem = gcComboBoxControl.Items.FirstOrDefault((e) => (e as NLEnumFormatWrapper<IGCPoint>).Value == m_SelectedPoint);
			}

			// Redraw and relabel, then consume the tap.
			UpdatePlanObjects();

			UpdateButtons();

			handled = true;
		}

		/// <summary>
		/// The task has no input fields, so there is nothing to reject.
		/// </summary>
		protected override bool OnValidateData(out NLSmartString errorMsg)
		{
			errorMsg = null;
			return true;
		}

		/// <summary>
		/// With a selection, the point is handed over at once. Otherwise a new point is measured;
		/// on success PerformMeasuringAction sets m_SelectedPoint to the stored point, so the same
		/// handoff follows. It returns false when measuring is cancelled or fails.
		/// </summary>
		protected override bool OnAction()
		{
			if (PointSelected)
			{
				m_Workflow.m_selectBoundaryTask.PickPoint(m_SelectedPoint);
				return true;
			}

			if (!PerformMeasuringAction())
			{
				return false;
			}

			m_Workflow.m_selectBoundaryTask.PickPoint(m_SelectedPoint);
			return true;
		}

		/// <summary>
		/// Chains sub-workflows in order: measure a shot, derive its position, choose a code,
		/// optionally edit attributes, then store the point. Any sub-workflow returning false
		/// aborts with false, and nothing is stored before the store step. On success it rebuilds
		/// the combo box and selects the new point.
		/// </summary>
		protected bool PerformMeasuringAction()
		{
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_MEASURE_INSTRUMENT);

			workflow.Args.SetData(WorkflowArgs.StreamWorkflowArgs.ButtonPanelMeasureKeyUp, false);
			workflow.Args.SetData(WorkflowArgs.StreamWorkflowArgs.HaveTask, false);

			if (!ExecuteWorkflow(workflow))
			{
				return false;
			}

			TSShotData shotData = (TSShotData)workflow.Args.GetData(WorkflowArgs.StreamWorkflowArgs.TheShotData);
			// shotData is updated in place before it is converted to a position. If no position
			// results, an error is shown and nothing is stored.
			InstrumentsInterface.TheInstruments.ComputeHdVd(ref shotData);
			NLLocation position;
			if (!InstrumentsInterface.TheInstruments.ShotToStationLocation(shotData, out position))
			{
				ShowErrorMessage(SCS900Strings.Err_FailedToMeasure);
				return false;
			}

			workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_JOB_POINT_CODE);
			if (!ExecuteWorkflow(workflow))
			{
				return false;
			}

			FxlCode fxlCode = null;
			FxlCodeAttribute fxlCodeAtttributeValue = null;

			// Attributes are considered only when the last point code is non-empty and resolves to
			// a point feature code in the code library. The edit workflow runs only if that code
			// supports at least one attribute, and cancelling it aborts the whole measurement.
			if (!string.IsNullOrEmpty(WorkflowArgs.SaveObjectWorkflowArgs.LastPointCode.StringValue))
			{
				if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(WorkflowArgs.SaveObjectWorkflowArgs.LastPointCode.StringValue, out fxlCode) && fxlCode.IsPointFeatureCode())
				{
					WorkflowArgsQuickModifier quickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(WorkflowArgs.FxlAttributeEditWorkflowArgs));
					quickModifier.SetValue(WorkflowArgs.FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
					fxlCodeAtttributeValue = new FxlCodeAttribute(fxlCode);

					if (fxlCodeAtttributeValue.GetSupportedAttributeCount() > 0)
					{
						IWorkflow attributesEdit = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_FXLATTRIBUTEEDIT);
						attributesEdit.Args.SetData(WorkflowArgs.FxlAttributeEditWorkflowArgs.FxlCodeAttribute, fxlCodeAtttributeValue);

						if (!ExecuteWorkflow(attributesEdit))
						{
							return false;
						}
					}					
				}
			}

			TsDeviceData data = new TsDeviceData(shotData);

			workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_STORE_POINT);
			WorkflowArgsQuickModifier quickModiferData = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(WorkflowArgs.SaveObjectWorkflowArgs));

			// A valid attribute set whose code lies in a surface makes the point restricted. The
			// same test at the point-subtype setting below must stay consistent with this one.
			if (fxlCodeAtttributeValue != null && fxlCodeAtttributeValue.IsDataValid() && fxlCodeAtttributeValue.GetFxlCode().IsCodeInSurface())
			{
				quickModiferData.SetIntValue(WorkflowArgs.SaveObjectWorkflowArgs.LastPointType, (int)MS_OBJECT_TYPES.OBJECT_TYPE_RESTRICTED_POINT);	
			}
			else
			{
				quickModiferData.SetIntValue(WorkflowArgs.SaveObjectWorkflowArgs.LastPointType, (int)MS_OBJECT_TYPES.OBJECT_TYPE_MS_POINT);
			}
			

			workflow.Args.SetData(Store.NAME_FOR_POINT, "");
			workflow.Args.SetData(Store.POSITION_FOR_POINT, position);
			workflow.Args.SetData(Store.TS_OBSERVATION_DATA, data);

			if (fxlCodeAtttributeValue != null && fxlCodeAtttributeValue.IsDataValid() && fxlCodeAtttributeValue.GetFxlCode().IsCodeInSurface())
			{
				workflow.Args.SetData(Store.POINT_TYPE_FOR_POINT, jobPointSubType.POINT_TYPE_RESTRICTED);
			}
			else
			{
				workflow.Args.SetData(Store.POINT_TYPE_FOR_POINT, jobPointSubType.POINT_TYPE_NORMAL);
			}					

			workflow.Args.SetData(Store.NAME_TYPE_FOR_POINT, PointNameTypes.NONE);

			workflow.Args.SetData(WorkflowArgs.SaveObjectWorkflowArgs.LastPointCode, null);
			workflow.Args.HideUI = true;

			// Batches map redrawing around the store. FinishUpdateDrawing runs only on the success
			// path, while the finally block disposes the updator either way, including on the
			// early return.
			IGCMapBatchedUpdateDrawing updator = MapManager.GetPlanMap().CreateJobUpdator();

			try
			{
				updator.StartUpdateDrawing(null);
				if (!ExecuteWorkflow(workflow))
				{
					return false;
				}

				// Attributes are attached to the last stored job point, and only after the store
				// succeeded. This happens only when the job handler is an FxlJobFileHandler.
				if (fxlCodeAtttributeValue != null && fxlCodeAtttributeValue.IsDataValid())
				{
					FxlJobFileHandler handler = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
					if (handler != null)
					{
						handler.AddFxlCodeToPointRecord((GCJobPoint)SCS900ShapeObjectDB.Instance.GetLastStoredJobPoint(), fxlCodeAtttributeValue);
					}
				}

				updator.FinishUpdateDrawing();
			}
			finally
			{
				if (updator != null)
				{
					updator.Dispose();
				}
			}

			// The list is rebuilt the same way as in OnCreatePanel so the newly stored point
			// appears.
			m_comboBoxControl.RemoveAll();
			m_comboBoxControl.AddItem(new PointComboItem(null));

			foreach (IGCPoint p in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), uint.MaxValue))
			{
				if (p.Location.Is3d())
				{
					m_comboBoxControl.AddItem(new PointComboItem(p));
				}
			}

			IGCPoint lastPoint = SCS900ShapeObjectDB.Instance.GetLastStoredJobPoint();
			// First expects the stored point to be among the 3D points just listed.
			m_comboBoxControl.SelectedItem = m_comboBoxControl.Items.First((e) => ((PointComboItem)e).Value == lastPoint);

			m_SelectedPoint = lastPoint;

			UpdatePlanObjects();

			UpdateButtons();

			return true;
		}

		/// <summary>
		/// Combo handler. A null or non-PointComboItem selection clears the point without
		/// redrawing. When the item already equals m_SelectedPoint it returns early, so selections
		/// set in code after m_SelectedPoint was updated cause no second redraw.
		/// </summary>
		protected void Points_OnSelectedItemChanged()
		{
			PointComboItem selectedItem = m_comboBoxControl.SelectedItem as PointComboItem;
			if (selectedItem == null)
			{
				m_SelectedPoint = null;
				return;
			}

			if (selectedItem.Value == m_SelectedPoint)
			{
				return;
			}

			m_SelectedPoint = selectedItem.Value;

			UpdatePlanObjects();
			UpdateButtons();
		}

		/// <summary>
		/// Builds the point list and preselects the current point if it is among the 3D points.
		/// Both draw operations are created at an empty location until instrument data arrives.
		/// </summary>
		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			m_comboBoxControl = UIFactory.CreateComboBoxControl();



			m_comboBoxControl.WidthType = UIControlWidthType.NARROW_WIDTH;

			m_comboBoxControl.LabelText = SCS900Strings.Lbl_PointName;
			panel.AddControl(m_comboBoxControl);
			m_comboBoxControl.AddItem(new PointComboItem(null));
			foreach (IGCPoint p in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), uint.MaxValue))
			{
				if (!p.Location.Is3d())
				{
					continue;
				}
				PointComboItem item = new PointComboItem(p);
				m_comboBoxControl.AddItem(item);
				if (p == m_SelectedPoint)
				{
					m_comboBoxControl.SelectedItem = item;
				}
			}

			m_comboBoxControl.OnSelectedItemChanged += (sender, args) =>
			{
				Points_OnSelectedItemChanged();
			};

			m_DrawOperation = new LocationDrawOperations(new NLLocation(), MEASUREMODE.MEASUREMODE_COORDINATE, false);

			m_TsDrawOperation = new TsIconDrawOperations(new NLLocation(), UIFactory);

			return base.OnCreatePanel(panel, UIFactory);
		}

		/// <summary>
		/// Undoes OnInitMap: clears the station location on an alignment map, unsubscribes from
		/// instrument data, removes both draw operations, and invalidates the map's current
		/// location.
		/// </summary>
		protected override void OnDestroyPanel()
		{

			IGCAlignmentBasedMap altMap = CurrentMapControl.MapFrame as IGCAlignmentBasedMap;
			if (altMap != null)
			{
				altMap.SetCurrentTSLocation(NLLocation.GetInvalidLoc());
			}
			InstrumentsInterface.TheInstruments.NewPositionData -= new InstrumentsInterface.NewPositionDataDelegate(TheInstruments_NewPositionData);

			CurrentMapControl.RemoveDrawingOperations((IGCMapGraphicDrawOperations)m_TsDrawOperation);
			CurrentMapControl.RemoveDrawingOperations((IGCMapGraphicDrawOperations)m_DrawOperation);

			CurrentMap.SetCurrentLocation(NLLocation.GetInvalidLoc(), NLConstants.MissingValue);
			base.OnDestroyPanel();

		}

		/// <summary>
		/// The station icon, the live location and the subscription are set up only with a valid
		/// station setup. Unsubscribing before subscribing keeps the handler attached once if the
		/// map is initialised again.
		/// </summary>
		protected override void OnInitMap(IGCMap map)
		{
			base.OnInitMap(map);

			if (InstrumentsInterface.TheInstruments.StationSetupValid)
			{
				CurrentMapControl.AddDrawingOperations(m_TsDrawOperation);

				IGCAlignmentBasedMap altMap = CurrentMap as IGCAlignmentBasedMap;
				m_TsDrawOperation.CurrentTsLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;
				if (altMap != null)
				{
					altMap.SetCurrentTSLocation(InstrumentsInterface.TheInstruments.CurrentStation.Location);
				}
				CurrentMapControl.AddDrawingOperations(m_DrawOperation);

				InstrumentsInterface.TheInstruments.NewPositionData -= new InstrumentsInterface.NewPositionDataDelegate(TheInstruments_NewPositionData);
				InstrumentsInterface.TheInstruments.NewPositionData += new InstrumentsInterface.NewPositionDataDelegate(TheInstruments_NewPositionData);
			}

			// Resets to the null entry that OnCreatePanel added first; First relies on that entry
			// existing.
			m_comboBoxControl.SelectedItem = m_comboBoxControl.Items.First((e) => ((NLEnumFormatWrapper<IGCPoint>)e).Value == null);
			m_SelectedPoint = null;

			UpdateButtons();
		}

		/// <summary>
		/// Ignores events without data. It then moves the station icon, the live location marker
		/// and the map's current location to the latest reading, and refreshes the screen.
		/// </summary>
		private void TheInstruments_NewPositionData(object sender, PositionUpdateEventArg e)
		{
			if (e == null || e.LastData == null)
			{
				return;
			}

			if (InstrumentsInterface.TheInstruments.CurrentStation != null)
			{
				m_TsDrawOperation.CurrentTsLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;

				IGCAlignmentBasedMap altMap = CurrentMapControl.MapFrame as IGCAlignmentBasedMap;

				if (altMap != null)
				{
					altMap.SetCurrentTSLocation(InstrumentsInterface.TheInstruments.CurrentStation.Location);
				}
			}

			m_DrawOperation.CurrentLocation = e.LastData.Location;

			if ((CurrentMap != null))
			{
				CurrentMap.SetCurrentLocation(e.LastData.Location, 0.0);

				CurrentMap.UpdateScreen(new Rectangle(), false);
			}
		}

		/// <summary>
		/// Wraps a point for the combo box. The null wrapper shows the missing-value placeholder;
		/// otherwise the name attribute is read through the IGCShapeObject indexer.
		/// </summary>
		internal class PointComboItem : NLEnumFormatWrapper<IGCPoint>
		{
			public PointComboItem(IGCPoint point) : base(point)
			{
			}

			protected override NLSmartString GetName(IGCPoint value)
			{
				if (value == null)
				{
					return NLConstants.NL_MISSING_SMARTSTRING;
				}
				return NLSmartString.FromFixedText((string)((IGCShapeObject)Value)[PointAttributes.Name]);
			}
		}
	}
}
