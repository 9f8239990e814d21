/*
 * Base panel for stakeout features that work on a polyline: a top bar with a name box, a
 * point-list button and, for line-type polylines, a reverse button. Setting ActivePolyline
 * replaces the map alignment for the new polyline and rebuilds the top bar only when the polyline
 * appears, disappears or changes type. Subclasses supply the stored Polyline. The point-list
 * button runs a selection workflow and adopts the polyline it returns.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

abstract class PolylineFeaturePanel : StakeoutFeatureBase
{
	#region Members
	private NLSmartString m_Name;
	private NLSmartString m_EnterKeyBtnLabel;
	private bool m_EnableCustomDialog;
	#endregion

	#region Constructors
	/// <summary>
	/// Defaults to line labels and line type, and limits object selection to alignments.
	/// </summary>
	public PolylineFeaturePanel()
		: base()
	{
		m_Name = SCS900Strings.Lbl_LineName;
		m_EnterKeyBtnLabel = SCS900Strings.Lbl_LineName;
		m_EnableCustomDialog = true;
		SetSelectionFilter(SelectObjectsWorkflowArgs.SelectionFilters.Alignment);
	}
	#endregion

	#region Properties
	protected abstract IGCPolyline Polyline
	{
		get;
		set;
	}

	protected NLSmartString FeatureName
	{
		get { return m_Name; }
		set { m_Name = value; }
	}

	protected NLSmartString FeatureNameSecondary
	{
		get { return m_EnterKeyBtnLabel; }
		set { m_EnterKeyBtnLabel = value; }
	}

	protected bool IsLineType
	{
		get { return m_EnableCustomDialog; }
		set { m_EnableCustomDialog = value; }
	}

	protected sealed override IGCShapeObject CurrentObject
	{
		get { return Polyline; }
		// The 'as' cast stores null for any shape that is not a polyline. Unlike SelectedObject,
		// this bypasses the map and top-bar update in ActivePolyline.
		set { Polyline = value as IGCPolyline; }
	}

	protected sealed override IGCShapeObject SelectedObject
	{
		get { return ActivePolyline; }
		set { ActivePolyline = value as IGCPolyline; }
	}

	public virtual IGCPolyline ActivePolyline
	{
		get { return Polyline; }
		set
		{
			RemoveTempObjects();
			RemoveMapAlignment(GetAlignmentName());

			// the top bar is rebuilt when a polyline appears, disappears or changes its type
			bool layoutChanged = false;
			// Examples: null to a polyline is true; a Line to a road-type polyline is true; a
			// polyline to another of the same type is false, so only the display is refreshed.
			if (Polyline == null)
			{
				layoutChanged = (value != null);
			}
			else if (value == null || Polyline.Type != value.Type)
			{
				layoutChanged = true;
			}

			// When value is null, the label reverts to FeatureName but ValueText keeps its
			// previous text.
			Polyline = value;
			EditableText.LabelText = FeatureName;
			if (Polyline != null)
			{
				EditableText.ValueText = NLSmartString.FromFixedText(Polyline.ToString());

				Dictionary<StationPoint, AlignmentPointType> tangentStations;
				IGCAlignment alignment = SCS900ShapeObjectDB.Instance.GetAlignment(Polyline);
				if (alignment != null)
				{
					tangentStations = alignment.GetTangentStations();
					if (tangentStations == null)
					{
						tangentStations = new Dictionary<StationPoint, AlignmentPointType>();
					}
				}
				else
				{
					// Without a registered alignment, each vertex becomes a station at its
					// location with station value 0 and the default point type; a 3-point polyline
					// gives 3 entries.
					tangentStations = new Dictionary<StationPoint, AlignmentPointType>();
					for (int i = 0; i < Polyline.PointCount; i++)
					{
						tangentStations.Add(new StationPoint(Polyline.GetPoint(i).Location, 0d), default(AlignmentPointType));
					}
				}

				SetMapAlignment(GetAlignmentName(), Polyline.ConvertToPolySeg(), tangentStations, null);
				EditableText.LabelText = (Polyline.Type == PolylineType.Line) ? SCS900Strings.Lbl_LineName : SCS900Strings.Lbl_RoadName;
				// IsLineType is updated before the rebuild below, so the reverse button follows
				// the new polyline's type.
				IsLineType = (Polyline.Type == PolylineType.Line);
				if (!layoutChanged)
				{
					m_mainForm.RefreshDisplay();
				}
			}

			if (layoutChanged)
			{
				TopBar.RemoveAllControls();
				TopBar.AddControl(EditableText);
				TopBar.AddRightControl(PointListButton);
				// ReverseLineButton is null when AddTopControls ran with a non-line type, so the
				// button cannot be added later even for a line.
				if (IsLineType && ReverseLineButton != null)
				{
					TopBar.AddRightControl(ReverseLineButton);
				}
				m_mainForm.RefreshDisplay();
			}
		}
	}
	#endregion

	#region Workflow overrides
	protected override void OnEnter()
	{
		// If selecting by name fails, the panel stays out of mouse-event mode.
		if (TrySelectByName() == false)
		{
			return;
		}

		SwitchMode(FEATURE_TYPE.MOUSE_EVENT);
	}

	protected virtual WORKFLOW_TYPE GetWorkflowType()
	{
		return WORKFLOW_TYPE.SelectPolyline;
	}

	protected override void OnPointListClick(object sender, EventArgs e)
	{
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(GetWorkflowType());
		// The current polyline is passed in under the same key the result is read back from after
		// the workflow finishes.
		workflow.Args.SetData(XorStringDecoder.Decode("", 57424), Polyline);
		if (!ExecuteWorkflow(workflow))
		{
			return;
		}

		object selected = workflow.Args.GetData(XorStringDecoder.Decode("", 57424));
		// A null result keeps the current polyline. A non-polyline result makes the direct cast
		// throw.
		if (selected != null)
		{
			ActivePolyline = (IGCPolyline)selected;
		}
	}

	#region Initialize UI
	protected override void AddTopControls()
	{
		#region RightButtons

		m_enterKey.Text = SCS900Strings.Btn_OK;
		#endregion RightButtons

		#region LeftButtons
		TopBar = m_UIFactory.CreateFixedTopbarControl();

		// Text
		EditableText = m_UIFactory.CreateEditableTextControl();
		EditableText.LabelText = FeatureName;
		EditableText.ValueText = SCS900Strings.Value_Pick;
		EditableText.ValueWidthType = UIControlWidthType.Stretch;
		EditableText.OnVerifyData += new DataVerificationEventHandler(OnValueVerify);
		TopBar.AddControl(EditableText);

		// Pick Button
		PointListButton = m_UIFactory.CreatePointListButtonControl(true);
		PointListButton.Click += new EventHandler(OnPointListClick);
		TopBar.AddRightControl(PointListButton);

		// Whether the reverse button exists is decided once here, from IsLineType at build time.
		if (IsLineType)
		{
			ReverseLineButton = m_UIFactory.CreateReverseLineButtonControl();
			ReverseLineButton.Click += new EventHandler(OnReverseLineClick);
			TopBar.AddRightControl(ReverseLineButton);
		}
		else
		{
			ReverseLineButton = null;
		}

		TopBar.RefreshDisplay();

		m_mainForm.AddTopbarControl(TopBar);
		#endregion LeftButtons
	}

	#endregion
	#endregion
}
