/*
 * Provides the grid panel where vertical alignment elements are keyed in while building a road,
 * and saves the road when the panel's action runs. On creation it reads the element table and the
 * road builder from the shared workflow data, and it hooks table validation so each validation
 * passes the elements to the builder. OnAction saves through the builder when the current road
 * document is an SCS900 road; otherwise it starts a create-design workflow whose finished-task
 * callback first saves the road into the new design and then reloads it. The road context is kept
 * in both Args and GlobalData, and it is disposed and replaced during these steps.
 */
using System;

using Brimeto.Notelib;
using Brimeto.Notelib.Units;

using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.FeatureSet.Data;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.UIFramework;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;
using S90 = Brimeto.SCS900.Resources.SCS900Strings;
using Brimeto.SCS900.Framework.UI;

/// <summary>
/// Create VAL when on Create Road page
/// </summary>
class VerticalAlignmentPanel : DynamicGridPanelTask
{
	private const string RoadFileSuffix = "";

	/// <summary>
	/// Stays null until OnCreatePanel runs; EditRow and DeleteRow return false while it is null.
	/// </summary>
	private ValElementTable _valElemTable = null;

	public override NLSmartString TaskName
	{
		get { return S90.Task_CreateVerticalAlignment; }
	}

	protected override DynamicGridDataTable GridDataTable
	{
		get
		{
			if (_valElemTable == null)
				return null;
			return _valElemTable;
		}
	}

	/// <summary>
	/// constructor
	/// </summary>
	public VerticalAlignmentPanel(IWorkflowArgs args)
		: base(args)
	{
	}

	protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
	{
		_valElemTable = GetData(KeyInRoadDataKeys.DK_VAL_ELEMENTS) as ValElementTable;

		// The validation handler is attached before base.OnCreatePanel runs.
		_valElemTable.TableDataValidatedEventHandler = OnTableDataValidated;
		// When the table asks for empty-data handling and a builder exists, the start station is
		// seeded from the HAL start station. This happens if the builder has no original HAL name
		// (length 0, as for a road just being keyed in) or the alignment has no elements.
		if (_valElemTable.ShouldProcessEmptyTableDataEvent)
		{
			IKeyInRoadBuilder builder = GetData(KeyInRoadDataKeys.DK_KEYINROAD_BUILDER) as IKeyInRoadBuilder;

			if (builder != null)
			{
				// if user just start key in road, the val table data is empty
				if (builder.GetOriginalHalName().Length <= 0 || _valElemTable.IsEmptyAlignment())
				{
					_valElemTable.SetStartStation(builder.GetHalStartStation());
				}
			}
		}

		if (!base.OnCreatePanel(panel, UIFactory))
			return false;

		return true;
	}

	/// <summary>
	/// Returns false when the builder is missing, leaving e.Data untouched. When the builder
	/// rejects the elements, it returns false and puts the builder's RoadErrorInfo into e.Data.
	/// </summary>
	bool OnTableDataValidated(object sender, DataEventArgs e)
	{
		RoadErrorInfo<ValElementData> error = null;
		IKeyInRoadBuilder builder = GetData(KeyInRoadDataKeys.DK_KEYINROAD_BUILDER) as IKeyInRoadBuilder;
		if (builder == null)
			return false;

		if (!builder.SetVal(_valElemTable.Elements, ref error))
		{
			e.Data = error;
			return false;
		}
		return true;
	}

	protected override void OpenMap()
	{
		IWorkflow valWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Feature_DefineVerticalAlignment);
		this.ExecuteWorkflow(valWorkflow);
	}

	/// <summary>
	/// Outside data acceptance, only base validation runs. While accepting, a non-empty alignment
	/// also goes to base validation. An empty alignment fails with a warning if the road has a
	/// template; otherwise it is handed to the builder, and a rejection fails with no message.
	/// </summary>
	protected override bool OnValidateData(out NLSmartString errorMsg)
	{
		errorMsg = null;
		if (IsAcceptingData)
		{
			if (!_valElemTable.IsEmptyAlignment())
			{
				if (!base.OnValidateData(out errorMsg))
					return false;
				return true;
			}

			IKeyInRoadBuilder builder = GetData(KeyInRoadDataKeys.DK_KEYINROAD_BUILDER) as IKeyInRoadBuilder;
			if (builder == null)
				return false;

			if (builder.HasTemplate() && _valElemTable.IsEmptyAlignment())
			{
				errorMsg = S90.Warn_RoadHasTemplCannotHaveEmptyVAL;
				return false;
			}

			RoadErrorInfo<ValElementData> error = null;
			if (!builder.SetVal(_valElemTable.Elements, ref error))
				return false;
		}
		else
		{
			return base.OnValidateData(out errorMsg);
		}

		return true;
	}

	/// <summary>
	/// Counts the elements whose Type is neither None nor Invalid. With none, it returns an empty
	/// string whatever valName is. Otherwise it keeps a non-empty valName, or asks the builder for
	/// the next free name built from the default VAL name. Example: two valid elements and an empty
	/// valName give the builder's next available name.
	/// </summary>
	protected string ResolveValName(string valName, IKeyInRoadBuilder builder)
	{
		string nameToUse = valName;

		int validElementCount = 0;
		foreach (IValElement VALEle in _valElemTable.Elements)
		{
			if (VALEle.Type != ValElementType.None && VALEle.Type != ValElementType.Invalid)
				validElementCount++;
		}

		//if not even one valid VAL element has been created then return ""
		if (validElementCount == 0)
			return string.Empty;

		// generate proposed name if current name is blank or null.
		if (!string.IsNullOrEmpty(nameToUse))
			return nameToUse;
		return builder.GetNextValNameAvailable(KeyInRoadConstants.DEFAULT_VAL_NAME);
	}

	/// <summary>
	/// Load the road into the current design, restoring a fresh road context if loading fails
	/// </summary>
	private bool OnDesignCreatedSucceeded(WorkflowPanelTask e)
	{
		IRoadContext roadContext = (IRoadContext)Args.GetData(KeyInRoadDataKeys.DK_ROAD_CONTEXT);
		if (roadContext != null)
		{
			roadContext.Dispose();
			roadContext = null;
			GlobalData.RoadContext = null;
		}
		Args.SetData(KeyInRoadDataKeys.DK_ROAD_CONTEXT, null);

		// create workflow to load design and create road
		IWorkflow loadARoadWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Road_LoadARoad);
		// AutoAccept is set only for this one run and is reset afterwards.
		loadARoadWorkflow.Args.AutoAccept = true;
		bool loaded = e.ExecuteWorkflow(loadARoadWorkflow);
		loadARoadWorkflow.Args.AutoAccept = false;

		// On success the Args key is left null.
		if (loaded)
		{
			Args.SetData(KeyInRoadDataKeys.DK_ROAD_CONTEXT, null);
			return loaded;
		}

		// If loading fails, a new TpContext is built with the survey unit and azimuth format from
		// OpenWOWorkflowArgs and is stored in both Args and GlobalData.
		TpContext newContext = new TpContext(60000, GetUIFactory().Application);
		newContext.UseUserUnit((SurveyUnits)OpenWOWorkflowArgs.SurveyUnit.IntValue);
		newContext.SetAzimuthFormat((AzimuthFormats)OpenWOWorkflowArgs.AzimuthFormat.IntValue);
		roadContext = newContext;
		Args.SetData(KeyInRoadDataKeys.DK_ROAD_CONTEXT, roadContext);
		GlobalData.RoadContext = roadContext;
		return loaded;
	}

	/// <summary>
	/// Try to create design from Create Road screen
	/// </summary>
	/// <param name="e"></param>
	/// <returns></returns>
	private bool OnDesignCreated(WorkflowPanelTask e)
	{
		IGCShapeRoadDocument roadDoc = SCS900ShapeObjectDB.Instance.GetRoadDoc();
		IKeyInRoadBuilder loadedBuilder = GetData(KeyInRoadDataKeys.DK_KEYINROAD_BUILDER) as IKeyInRoadBuilder;
		// When a road document is open, the builder is cleaned up and the global context is
		// replaced. The VAL and HAL tables are then applied to the builder again, and their error
		// info is ignored.
		if (roadDoc != null)
			loadedBuilder.CleanUp();

		// get new design path from args
		SCS900Project project = SCS900Project.GetProject(AllSiteSettings.ProjectPath);
		string designPath = project.GetDesignPath(OpenWOWorkflowArgs.SelectedSite.StringValue, OpenWOWorkflowArgs.SelectedDesign.StringValue);

		string roadName = ((Param)KeyInRoadArgs.RoadName).Value.ToString();
		string roadFilePath = System.IO.Path.Combine(designPath, roadName + RoadFileSuffix);

		if (roadDoc != null)
		{
			GlobalData.RoadContext.Dispose();
			GlobalData.RoadContext = null;

			TpContext newContext = new TpContext(60000, GetUIFactory().Application);
			newContext.UseUserUnit((SurveyUnits)OpenWOWorkflowArgs.SurveyUnit.IntValue);
			newContext.SetAzimuthFormat((AzimuthFormats)OpenWOWorkflowArgs.AzimuthFormat.IntValue);
			IRoadContext roadContext = newContext;
			// Returning here leaves GlobalData.RoadContext null, because the old context has
			// already been disposed.
			if (!roadContext.IsInitialized())
				return false;

			GlobalData.RoadContext = roadContext;
			Args.SetData(KeyInRoadDataKeys.DK_ROAD_CONTEXT, roadContext);

			RoadErrorInfo<ValElementData> errorInfo = null;
			loadedBuilder.SetVal(_valElemTable.Elements, ref errorInfo);

			HalElementTable hTable = GetData(KeyInRoadDataKeys.DK_HAL_ELEMENTS) as HalElementTable;
			RoadErrorInfo<HalElementData> hErrorInfo = null;
			loadedBuilder.SetHal(hTable.Elements, ref hErrorInfo);
		}

		// The road is saved under the next free HAL name, the resolved VAL name and the RoadName
		// argument. It is then written to the road name combined with the new design's path.
		loadedBuilder.SaveRoad(loadedBuilder.GetNextHalNameAvailable(KeyInRoadConstants.DEFAULT_HAL_NAME),
							   ResolveValName(string.Empty, loadedBuilder),
							   KeyInRoadArgs.RoadName.StringValue,
							   false);
		ProDocument.SaveRoadFile(roadFilePath);
		return true;
	}

	/// <summary>
	/// The order matters: the road is saved into the new design before it is reloaded, and the
	/// reload is skipped if the save fails.
	/// </summary>
	private bool CreateNewDesignToLoadRoad(WorkflowPanelTask e)
	{
		if (!OnDesignCreated(e))
			return false;

		return OnDesignCreatedSucceeded(e);
	}

	protected override bool OnAction()
	{
		IGCShapeRoadDocument actualRoadDoc = SCS900ShapeObjectDB.Instance.GetRoadDoc();
		IKeyInRoadBuilder builder = GetData(KeyInRoadDataKeys.DK_KEYINROAD_BUILDER) as IKeyInRoadBuilder;
		if (actualRoadDoc != null && actualRoadDoc.IsSCS900Road())
		{
			// Without the overwrite flag the road is saved under fresh HAL and VAL names. With the
			// flag, it keeps the builder's original HAL, VAL and road names, and the last argument
			// is true.
			if (KeyInRoadArgs.OverwriteFlag.BoolValue == false)
			{
				builder.SaveRoad(builder.GetNextHalNameAvailable(KeyInRoadConstants.DEFAULT_HAL_NAME),
								 ResolveValName(string.Empty, builder),
								 KeyInRoadArgs.RoadName.StringValue);
			}
			else
			{
				builder.SaveRoad(builder.GetOriginalHalName(),
								 ResolveValName(builder.GetOriginalValName(), builder),
								 builder.GetLoadedRoadName(),
								 true);
			}
			SCS900ShapeObjectDB.Instance.GetRoadDoc().SaveRoadFile();
			// The builder is cleaned up only after the reload succeeds.
			if (!OnDesignCreatedSucceeded(this))
				return false;
			builder.CleanUp();
		}
		else
		{
			IWorkflow newDesignWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CreateDesign);
			newDesignWorkflow.Args.SetData(WorkflowArgKeys.AK_CONTEXT_HELP_TOPIC, S90.Lbl_CreateNewDesignForRoad);
			// CreateNewDesignToLoadRoad runs as the finished-task delegate, so saving and loading
			// happen inside the create-design workflow.
			newDesignWorkflow.Args.SetData(WorkflowArgKeys.AK_FINISHED_TASK_DELEGATE, new OnDesignCreatedEventHandler(CreateNewDesignToLoadRoad));
			if (!ExecuteWorkflow(newDesignWorkflow))
				return false;
		}
		return true;
	}


	protected override bool EditRow(int dataSourceRowIndex)
	{
		if (_valElemTable == null)
		{
			return false;
		}

		// An empty element is inserted at the row index; the row is not edited in place.
		_valElemTable.InsertEmptyElementAt(dataSourceRowIndex);
		return true;
	}

	protected override bool DeleteRow(int dataSourceRowIndex)
	{
		if (_valElemTable == null)
		{
			return false;
		}

		// Removes the element at the given row index from the table.
		_valElemTable.DeleteElementAt(dataSourceRowIndex);
		return true;
	}


}
