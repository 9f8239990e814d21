/*
 * Generates offset points along the selected line into the model stored under "WorkflowData" by
 * the preceding step, then hands copies of them to another workflow. A drop-down picks the
 * creation method: nodes plus interval, or nodes only. An edit box holds the interval and is shown
 * only for the first method. OnUpdateData starts generation as a wait-message command whenever the
 * model has no points. It is reached from validation, from creation-method changes and from the
 * generator itself, so a static flag blocks re-entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

internal class OffsetPointsFromLineStep : LineOffsetBaseTask
{
	/// <summary>
	/// Set only while OnUpdateFirstTopControl builds the controls; OnUpdateData captures it and
	/// passes it to PerformCommandAction.
	/// </summary>
	private bool _updateCreatedPoints;

	private IGCDropDownMenuControl _pointCreationComboBox;

	private IGCStaticTextControl _pointCreationTextControl;

	private IGCEditableTextControl _pointIntervalControl;

	private OffsetPointsFromLineModel _offsetPointsFromLineModel;

	/// <summary>
	/// Static, so it is shared by every instance. It is set before a generation command starts and
	/// cleared when CreateOffsetPoints ends, so OnUpdateData calls made during that run start no
	/// second run.
	/// </summary>
	private static bool _isCreatingPoints;

	/// <summary>
	/// Built lazily on the first generation and then reused by all instances.
	/// </summary>
	private static Action _processEventsCallback;

	protected override ICogoModel DataModel => _offsetPointsFromLineModel;

	protected override BaseLineStationOffsetModel LineOffsetModel => _offsetPointsFromLineModel;

	public OffsetPointsFromLineStep(IWorkflowArgs e)
		: base(e)
	{
	}

	protected override void OnInit()
	{
		base.OnInit();
		DisablePointSelection();
		_offsetPointsFromLineModel = GetData("WorkflowData") as OffsetPointsFromLineModel;
		((BaseCogoModel)_offsetPointsFromLineModel).Reset();
	}

	protected override void OnDestroy()
	{
		// Unsubscribing before the reference is dropped stops the combo box from calling back into
		// a destroyed step.
		if (_pointCreationComboBox != null)
		{
			((IGCComboBoxControl)_pointCreationComboBox).OnSelectedItemChanged -= _onSelectedItemChanged;
		}
		_pointCreationComboBox = null;
		_pointCreationTextControl = null;
		_pointIntervalControl = null;
		_offsetPointsFromLineModel = null;
		base.OnDestroy();
	}

	protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
	{
		_updateCreatedPoints = true;
		// Controls are created once and re-added on every top-control refresh. The model's method
		// value is used as the combo index, with 0 as nodes-and-interval and 1 as nodes-only,
		// matching the item order. The index is set after subscribing, but the handler ignores a
		// value equal to the model's.
		if (_pointCreationComboBox == null)
		{
			_pointCreationComboBox = UIFactory.CreateDropDownMenuControl();
			((IGCComboBoxControl)_pointCreationComboBox).AddItem(SCS900Strings.Item_LineNodesAndInterval);
			((IGCComboBoxControl)_pointCreationComboBox).AddItem(SCS900Strings.Item_LineNodesOnly);
			_pointCreationComboBox.TextDisplayPositionType = (TextDisplayPositionType)2;
			((IGCComboBoxControl)_pointCreationComboBox).OnSelectedItemChanged += _onSelectedItemChanged;
			((IGCComboBoxControl)_pointCreationComboBox).SelectedIndex = (int)_offsetPointsFromLineModel.PointCreationMethod;
		}
		topControl.AddLeftControl((IGCUIControl)(object)_pointCreationComboBox);
		if (_pointCreationTextControl == null)
		{
			_pointCreationTextControl = UIFactory.CreateStaticTextControl();
			_pointCreationTextControl.IsMultiLine = true;
		}
		if (_pointIntervalControl == null)
		{
			_pointIntervalControl = UIFactory.CreateEditableTextControl(true);
			((IGCLabeledControl)_pointIntervalControl).ValueWidthType = (UIControlWidthType)2;
			// Uses the same formatter type that OnValidateData uses to parse the text back.
			_pointIntervalControl.ValueText = Formatters.Instance.GetDoubleFormatter((DoubleFormatTypes)8193).ToString(_offsetPointsFromLineModel.PointInterval);
		}
		UpdatePointCreationMethodUI();
		topControl.AddLeftControl((IGCUIControl)(object)_pointCreationTextControl);
		topControl.AddRightControl((IGCUIControl)(object)_pointIntervalControl);
		_updateCreatedPoints = false;
	}

	protected override bool OnValidateData(out NLSmartString errorMsg)
	{
		if (!base.OnValidateData(out errorMsg))
		{
			return false;
		}
		// The interval is read only for method 0. The parsed value is formatted again and written
		// back, so the box shows the normalized text.
		if (_offsetPointsFromLineModel.PointCreationMethod == (OffsetPointsFromLineModel.PointCreationType)0)
		{
			_offsetPointsFromLineModel.PointInterval = Formatters.Instance.GetDoubleFormatter((DoubleFormatTypes)8193).FromString(_pointIntervalControl.ValueText.ToString());
			_pointIntervalControl.ValueText = Formatters.Instance.GetDoubleFormatter((DoubleFormatTypes)8193).ToString(_offsetPointsFromLineModel.PointInterval);
		}
		OnUpdateData();
		return true;
	}

	protected override void OnUpdateData()
	{
		if (!_isCreatingPoints && _offsetPointsFromLineModel.Points.Count() == 0)
		{
			bool updateCreatedPoints = _updateCreatedPoints;
			_isCreatingPoints = true;
			// The command runs CreateOffsetPoints; the flag is already set, so a nested
			// OnUpdateData skips this block.
			PerformCommandAction(new CommandActionHandler(CreateOffsetPoints), SCS900Strings.Wait_CreatingPoints, updateCreatedPoints);
		}
		base.OnUpdateData();
	}

	private void UpdatePointCreationMethodUI()
	{
		OffsetPointsFromLineModel.PointCreationType pointCreationMethod = _offsetPointsFromLineModel.PointCreationMethod;
		// Any value other than 0 is written back as 1, so the model ends up holding one of the two
		// methods the combo offers.
		if (pointCreationMethod == (OffsetPointsFromLineModel.PointCreationType)0)
		{
			_offsetPointsFromLineModel.PointCreationMethod = (OffsetPointsFromLineModel.PointCreationType)0;
			_pointCreationTextControl.StaticTextLabel = SCS900Strings.Lbl_PointInterval;
			((IGCUIControl)_pointIntervalControl).Visible = true;
		}
		else
		{
			_offsetPointsFromLineModel.PointCreationMethod = (OffsetPointsFromLineModel.PointCreationType)1;
			_pointCreationTextControl.StaticTextLabel = SCS900Strings.Lbl_OffsetPointsCreatedAtNodesOnly;
			((IGCUIControl)_pointIntervalControl).Visible = false;
		}
		// The one-element array holds the enum's zero value, so only that top control is
		// refreshed.
		TopControlType[] controlTypes = new TopControlType[1];
		RefreshTopControls(controlTypes);
		OnUpdateData();
	}

	private void _onSelectedItemChanged(object sender, EventArgs e)
	{
		// The selected index converts straight to the enum, relying on the item order set when the
		// combo was built.
		OffsetPointsFromLineModel.PointCreationType pointCreationMethod = (OffsetPointsFromLineModel.PointCreationType)((IGCComboBoxControl)_pointCreationComboBox).SelectedIndex;
		if (pointCreationMethod != _offsetPointsFromLineModel.PointCreationMethod)
		{
			_offsetPointsFromLineModel.PointCreationMethod = pointCreationMethod;
			UpdatePointCreationMethodUI();
		}
	}

	protected override bool OnAction()
	{
		if (_offsetPointsFromLineModel.Points.Count() <= 0)
		{
			return false;
		}
		List<IGCPoint> list = new List<IGCPoint>();
		foreach (IGCPoint item in _offsetPointsFromLineModel.Points)
		{
			// Only each location is copied into a new LocationPoint, so the elevation adjustment
			// changes copies rather than the model's points.
			list.Add((IGCPoint)new LocationPoint(((INLPointLocation)item).Location));
		}
		// The ref lets AdjustPointsElev replace the list; if it returns false, nothing is
		// launched.
		if (!AdjustPointsElev(ref list, false, true))
		{
			return false;
		}
		IWorkflow val = WorkflowManager.Instance.CreateWorkflow((WORKFLOW_TYPE)156);
		val.Args.SetData("Data Key - Points", (object)list);
		val.Args.SetData("Data Key - Alignment Based Map", (object)(base.CurrentMap as IGCAlignmentBasedMap));
		if (ExecuteWorkflow(val))
		{
			base.PostBackEvent();
		}
		// The step always returns false; success is signalled through PostBackEvent after the
		// launched workflow runs.
		return false;
	}

	private void CreateOffsetPoints(WorkflowCommand command)
	{
		OffsetPointsFromLineModel offsetPointsFromLineModel = _offsetPointsFromLineModel;
		WorkflowCommand workflowCommand = command;
		if (_processEventsCallback == null)
		{
			_processEventsCallback = ProcessPendingEvents;
		}
		// The callback pumps the Windows message queue while points are generated, and
		// RefreshPlanObjects redraws the plan view.
		offsetPointsFromLineModel.CreateOffsetPoints(workflowCommand, _processEventsCallback, RefreshPlanObjects);
		// The flag is still set here, so this call only runs the base update; it is cleared
		// afterwards.
		OnUpdateData();
		_isCreatingPoints = false;
	}

	private static void ProcessPendingEvents()
	{
		System.Windows.Forms.Application.DoEvents();
	}

	private void RefreshPlanObjects()
	{
		UpdatePlanObjects();
	}
}
