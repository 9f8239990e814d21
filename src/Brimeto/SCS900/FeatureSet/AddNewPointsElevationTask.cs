/*
 * Builds and runs the step that stores new points, either as measured points or as stakeout points
 * written to a CSV document, with an optional elevation taken from the base elevation step.
 * OnCreatePanel lays out the point type, name and code fields, an optional FXL code button and,
 * when extracting from the design, northing and easting fields. OnValidateData checks the entered
 * coordinate against the design surface, and OnAction then calls SavePoints inside a batched map
 * update. SavePoints gathers the points, applies elevations through CalculateZ, makes sure the
 * name is free through GetPointName and runs a save command. It then stores the choices that
 * OnCreatePanel reads back on the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Map;
using Brimeto.Notelib;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
	//**************************************************************************************************
	// AddNewPointsElevationTask
	//**************************************************************************************************

	internal class AddNewPointsElevationTask : Define2DObjectElevationTask
	{
		#region - Data members -
		/// <summary>
		/// Index 0 is a measured point and 1 is a stakeout point, matching the order the items are
		/// added in OnCreatePanel.
		/// </summary>
		IGCComboBoxControl       _cbPointType;
		IGCEditableTextControl   _txtPointName;
		IGCEditableTextControl   _txtPointCode;
		IGCButtonGroupControl    _btnSelectCode;
		/// <summary>
		/// Spacer placed beside the FXL code button; it and _btnSelectCode stay null unless
		/// OnAddControlsForFXL adds them, which ProcessRcdStatus relies on.
		/// </summary>
		IGCStaticSpacerControl   _nullBtnControl;

		/// <summary>
		/// Northing and easting fields exist only when Extract_From_Design was true at panel
		/// creation, and OnValidateData and SavePoints read them only under that same flag.
		/// </summary>
		IGCEditableTextControl   _txtNorth;
		IGCEditableTextControl   _txtEast;
		IGCExpandablePanel       _currPanel;
		IGCUIFactory             _UIFactory;

		// General Task Info
		public override NLSmartString TaskName { get { return SCS900Strings.Lbl_AddNewPoints; } }
		/// <summary>
		/// These three overrides point the base elevation step at the COGO save-points parameters,
		/// so the option, fixed elevation and source point name are kept per workflow.
		/// </summary>
		protected override IntParam CurrentElevationOption { get { return WorkflowArgs.CogoSavePointsArgs.CogoElevationOption; } }
		protected override DoubleParam CurrentEnteredElevation { get { return WorkflowArgs.CogoSavePointsArgs.CogoEnteredElevation; } }
		protected override StringParam CurrentExtractFromPointName { get { return WorkflowArgs.CogoSavePointsArgs.CogoExtractFromPointName; } }
		#endregion
		public AddNewPointsElevationTask(IWorkflowArgs Args) : base(Args) { }

		//--------------------------------------------------------------------------------------------------
		#region - OVERRIDES -
		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			// Point type control
			_cbPointType = UIFactory.CreateComboBoxControl();
			_cbPointType.AddItem(SCS900Strings.Item_MeasuredPoint);
			_cbPointType.AddItem(SCS900Strings.Item_StakeoutPoint);
			// The handler is attached before the saved index is applied; if that assignment raises
			// the event, ProcessRcdStatus returns early because the FXL button controls do not
			// exist yet.
			_cbPointType.OnSelectedItemChanged += OnPointTypeChanged;
			_cbPointType.SelectedIndex = WorkflowArgs.CogoSavePointsArgs.LastPointType.IntValue;
			_cbPointType.LabelText = SCS900Strings.Lbl_PointType;
			panel.AddControl(_cbPointType);

			// Point name text box
			_txtPointName = UIFactory.CreateEditableTextControl();
			_txtPointName.LabelText = SCS900Strings.Lbl_PointName;
			_txtPointName.ValueWidthType = UIControlWidthType.FillRemainingControlSpace;
			// Point names are limited to 15 characters here.
			_txtPointName.MaxLength = 15;
			// Proposes a default name from the database, working from the last name that
			// SavePoints stored in LastPointName.
			_txtPointName.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(WorkflowArgs.SaveObjectWorkflowArgs.LastPointName.StringValue));
			panel.AddControl(_txtPointName);

			// Point code text box
			_txtPointCode = UIFactory.CreateEditableTextControl();
			_txtPointCode.LabelText = SCS900Strings.Lbl_PointCode;
			_txtPointCode.ValueWidthType = UIControlWidthType.FillRemainingControlSpace;

			// Get the last used point code
			String defaultPointCode;
			// Default_Point_Code holds the last code saved by SavePoints; when it is unset the
			// field starts empty.
			if (GetData(Keys.Default_Point_Code) == null)
				defaultPointCode = "";
			else
				defaultPointCode = GetData(Keys.Default_Point_Code).ToString();

			_txtPointCode.ValueText = NLSmartString.FromFixedText(defaultPointCode);
			panel.AddControl(_txtPointCode);

			// The FXL button goes directly after the code field so that it sits beside the field
			// it fills.
			OnAddControlsForFXL(panel, UIFactory);

			// GetData must return a boxed bool for this key; unboxing a null value would throw.
			if ((bool)GetData(Keys.Extract_From_Design))
			{
				// Northing text box
				_txtNorth = UIFactory.CreateEditableTextControl(true);
				_txtNorth.LabelText = SCS900Strings.Lbl_Northing;
				_txtNorth.ValueWidthType = UIControlWidthType.FillRemainingControlSpace;
				// Both coordinates start at zero, formatted with the editable northing or easting
				// format.
				_txtNorth.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableFormatNorthing).ToString(default(Double), true);

				// Easting text box
				_txtEast = UIFactory.CreateEditableTextControl(true);
				_txtEast.LabelText = SCS900Strings.Lbl_Easting;
				_txtEast.ValueWidthType = UIControlWidthType.FillRemainingControlSpace;
				_txtEast.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableFormatEasting).ToString(default(Double), true);

				// A CoordinateOrder of 1 shows northing above easting; any other value shows
				// easting first.
				if (WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1)
				{
					panel.AddControl(_txtNorth);
					panel.AddControl(_txtEast);
				}
				else
				{
					panel.AddControl(_txtEast);
					panel.AddControl(_txtNorth);
				}
			}

			// The base elevation controls are added only when this step supplies data to a
			// following workflow.
			if ((bool)GetData(Keys.Next_Workflow_Data_Only))
				base.OnCreatePanel(panel, UIFactory);

			// The panel and factory are kept so that later code can refresh or rebuild the layout.
			_currPanel = panel;
			_UIFactory = UIFactory;

			return true;
		}

		//--------------------------------------------------------------------------------------------------
		private void OnAddControlsForFXL(IGCExpandablePanel addTo, IGCUIFactory UIFactory)
		{
			// The button appears only when the FXL file has at least one code list and the
			// application is licensed for AdvancedMeasurement or Measure.
			if (SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.Count() > 0 &&
				(GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement) ||
				GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure)))
			{
				// On the handheld platform the spacer has no width and the button takes a fixed
				// width of 1000; elsewhere the spacer and button split the row 50/50.
				if ((string.Compare(UIFactory.Application.PlatformInternalName, PlatformNames.HANDHELD) == 0))
				{
					_nullBtnControl = UIFactory.CreateStaticSpacerControl();
					_nullBtnControl.AutoWidth = 0;
					_btnSelectCode = UIFactory.CreateButtonGroupControl();
					_btnSelectCode.Width = 1000;
					_btnSelectCode.AddButton(SCS900Strings.Btn_SelectFXLCode, OnShowFXLCodeScreen);
				}
				else
				{
					_nullBtnControl = UIFactory.CreateStaticSpacerControl();
					_nullBtnControl.AutoWidth = 50;
					_btnSelectCode = UIFactory.CreateButtonGroupControl();
					_btnSelectCode.AutoWidth = 50;
					_btnSelectCode.AddButton(SCS900Strings.Btn_SelectFXLCode, OnShowFXLCodeScreen);
				}

				addTo.AddControl(_nullBtnControl);
				addTo.AddControl(_btnSelectCode);
				// FXL codes apply only to measured points, so both controls are shown only while
				// index 0 is selected.
				_nullBtnControl.VisibleInLayout = _cbPointType.SelectedIndex == 0;
				_btnSelectCode.VisibleInLayout = _cbPointType.SelectedIndex == 0;
			}

		}

		//--------------------------------------------------------------------------------------------------
		private void ProcessRcdStatus(bool vis)
		{
			// When no FXL controls were created there is nothing to toggle, and the panel is not
			// refreshed.
			if (_nullBtnControl == null && _btnSelectCode == null)
				return;
			if (_nullBtnControl != null)
				_nullBtnControl.VisibleInLayout = vis;
			if (_btnSelectCode != null)
				_btnSelectCode.VisibleInLayout = vis;
			// The panel is redrawn so the layout follows the new visibility.
			RefreshPanelDisplay();
        }

        //--------------------------------------------------------------------------------------------------
        private void OnPointTypeChanged(object sender, EventArgs args)
		{
			ProcessRcdStatus((_cbPointType.SelectedIndex == 0));
		}

		private void OnShowFXLCodeScreen()
		{
			// The code selection workflow is flagged to ignore FXL events and to return only a
			// chosen code.
			IWorkflow selectCodeWF = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CODE_SELECTION);
			selectCodeWF.Args.SetData(Keys.Ignore_FXL_Event, true);
			selectCodeWF.Args.SetData(Keys.Code_Selection_Only, true);

			IFeature currentFeature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);

			// Runs under the current feature; when it fails or returns no code, the code field
			// keeps its value.
			if (currentFeature.ExecuteWorkflow(selectCodeWF))
			{
				Object enteredCode = selectCodeWF.Args.GetData(Keys.CodeSelected);

				if (enteredCode != null)
				{
					String feature = (String)enteredCode;
					_txtPointCode.ValueText = NLSmartString.FromFixedText(feature);
				}
			}
			// The flags are cleared whether or not a code was chosen.
			selectCodeWF.Args.SetData(Keys.Ignore_FXL_Event, null);
			selectCodeWF.Args.SetData(Keys.Code_Selection_Only, null);
		}

		//--------------------------------------------------------------------------------------------------
		protected override bool OnValidateData(out NLSmartString errorMsg)
		{
			errorMsg = null;

			// Base validation of the elevation inputs runs only when the base controls were added
			// in OnCreatePanel.
			if ((bool)GetData(Keys.Next_Workflow_Data_Only))
			{
				if (!base.OnValidateData(out errorMsg))
					return false;
			}

			if ((bool)GetData(Keys.Extract_From_Design))
			{
				Double northing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableFormatNorthing).FromString(_txtNorth.ValueText.ToString());
				Double easting = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableFormatEasting).FromString(_txtEast.ValueText.ToString());

				// With the original elevation option the point takes its height from the design
				// surface, so a coordinate where the surface returns no grade is rejected.
				if (CurrentElevationOption.IntValue == (int)Define2DObjectElevationArgs.Define2DObjectElevations.UseOriginalElevation)
				{
					Double grade = NLConstants.MissingValue;

					// NLLocation takes easting as x and northing as y.
					if (!SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(new NLLocation(easting, northing), ref grade))
					{
						errorMsg = SCS900Strings.Err_CoordinatesOutsideOfDesign;
						return false;
					}
				}
			}

			return true;
		}

		//--------------------------------------------------------------------------------------------------
		protected override bool OnAction()
		{
			Boolean result = false;
			// When the map is alignment based, the redraws caused by saving are grouped between
			// StartUpdateDrawing and FinishUpdateDrawing.
			IGCAlignmentBasedMap map = GetData(Map.Keys.Map_Data) as IGCAlignmentBasedMap;
			if (map != null)
			{
				using (IGCMapBatchedUpdateDrawing updateDrawing = map.CreateJobUpdator())
				{
					updateDrawing.StartUpdateDrawing(null);
					result = SavePoints();
					updateDrawing.FinishUpdateDrawing();
				}
			}
			else
				result = SavePoints();

			return result;
		}

		//------------------------------------------
		private Boolean SavePoints()
		{
			String pointName;

			List<IGCPoint> pointsToStore;
			// In design mode a single point is built from the typed coordinates; otherwise the
			// list comes from the earlier step, and a missing list makes SavePoints return false.
			if ((bool)GetData(Keys.Extract_From_Design))
			{
				Double northing = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableFormatNorthing).FromString(_txtNorth.ValueText.ToString());
				Double easting = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.EditableFormatEasting).FromString(_txtEast.ValueText.ToString());

				pointsToStore = new List<IGCPoint>();
				pointsToStore.Add(new LocationPoint(new NLLocation(easting, northing)));
			}
			else
			{
				pointsToStore = GetData(Define2DObjectElevationArgs.Cogo2DObjectElevationPointsToStore) as List<IGCPoint>;
			}

			if (pointsToStore == null)
				return false;
			

			//Apply Any Elevation Changes, if necessary
			if ((bool)GetData(Keys.Next_Workflow_Data_Only))
			{
				// Scale and move elevations and extracted surface elevations line up with
				// pointsToStore by index; CalculateZ uses whichever list the selected option
				// needs.
				List<double> scaleMoveArray = GetData(ScaleAndMoveGridArgs.Define2DObjectScaleAndMoveElevations) as List<double>;
				List<double> extractPointsElevations = GetData(Define2DObjectElevationArgs.ExtractPointsElevations) as List<double>;

				double extractFromPointElev;
				IGCPoint extractFromPoint;
				if ((bool)GetData(Keys.Next_Workflow_Data_Only))
					extractFromPoint = SCS900ShapeObjectDB.Instance.GetPointByName(WorkflowArgs.CogoSavePointsArgs.CogoExtractFromPointName.StringValue);
				else
					extractFromPoint = SCS900ShapeObjectDB.Instance.GetPointByName(WorkflowArgs.Define2DObjectElevationArgs.ExtractFromPointName.StringValue);
				// If the named source point is not found, its elevation is MissingValue.
				if(extractFromPoint != null)
					extractFromPointElev = extractFromPoint.Location.z;
				else
					extractFromPointElev = NLConstants.MissingValue;

				pointsToStore = CalculateZ(pointsToStore, scaleMoveArray, 
					extractPointsElevations, 
					(WorkflowArgs.Define2DObjectElevationArgs.Define2DObjectElevations)CurrentElevationOption.IntValue, 
					CurrentEnteredElevation.DoubleValue, extractFromPointElev);
			}

			// More than 100 points require a Yes answer, so exactly 100 are saved without a
			// prompt.
			if (pointsToStore.Count > 100)
			{
				MessageBoxResultType result = ShowYesNoMessage(SCS900Strings.Confirm_CreateXXPointsFormat(NLSmartString.From(pointsToStore.Count)));

				if (result != MessageBoxResultType.Yes)
					return false;
			}

			// Passed to the save command and later stored under
			// PointsStoredFromDefineObjectElevation.
			List<IGCPoint> pointsToSave = new List<IGCPoint>();


			String pointNameStart = _txtPointName.ValueText.ToString();
			String pointCode = _txtPointCode.ValueText.ToString();

			if (_cbPointType.SelectedIndex == 0)
			{
				FxlCodeAttribute codeAttribute = null;

				// If the code is in the FXL file and has supported attributes, the attribute
				// editor runs first, and cancelling it cancels the whole save.
				if (!string.IsNullOrEmpty(pointCode))
				{
					FxlCode code;
					if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(pointCode, out code))
					{
						WorkflowArgsQuickModifier args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));

						args.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
						codeAttribute = new FxlCodeAttribute(code);

						if (codeAttribute.GetSupportedAttributeCount() > 0)
						{
							IWorkflow attributeWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FXL_ATTRIBUTE_EDIT);
							attributeWorkflow.Args.SetData(FxlAttributeEditWorkflowArgs.SetInitialAttributeValues, codeAttribute);

							if (!ExecuteWorkflow(attributeWorkflow))
								return false;
						}
					}
				}

				// With an empty store list and no specified names, this only moves past empty
				// names and names already in the database.
				pointName = GetPointName(pointNameStart, pointsToSave, null);

				// A taken name is never used silently: the free name is put in the field, the user
				// is told, and the save stops so it can be confirmed.
				if (pointNameStart != pointName)
				{
					_txtPointName.ValueText = NLSmartString.FromFixedText(pointName);

					ShowErrorMessage(SCS900Strings.Err_Next_PointFormat(NLSmartString.FromFixedText(pointNameStart), NLSmartString.FromFixedText(pointName)));

					return false;
				}

				// Measured points are saved through CreatePointsCommand, which runs to completion
				// before the settings below are stored.
				CreatePointsCommand saveCommand = new CreatePointsCommand(this, pointsToStore, pointsToSave, pointName, pointCode, codeAttribute);

				RunCommandUntilFinish(saveCommand);
			}
			else
			{
				// Every stakeout point in the database goes into the store list for GetPointName,
				// so a clash with any of them forces a new name.
				List<IGCPoint> allStakeoutPoints = new List<IGCPoint>();
				foreach(IGCPoint p in  SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()))
				{
					if(p.IsStakeoutPoint())
						allStakeoutPoints.Add(p);
				}

				pointName = GetPointName(pointNameStart, allStakeoutPoints, null);

				if (pointName != pointNameStart)
				{
					_txtPointName.ValueText = NLSmartString.FromFixedText(pointName);

					ShowErrorMessage(SCS900Strings.Err_Next_PointFormat(NLSmartString.FromFixedText(pointNameStart), NLSmartString.FromFixedText(pointName)));

					return false;
				}

				IGCShapeCsvDocument stakeoutDoc = SCS900ShapeObjectDB.Instance.GetStakeoutDoc();

				// Without a stakeout document, one is opened or created as Stakeout.csv in the
				// design folder; if no design is selected, the design workflow runs first and
				// cancelling it ends the save.
				if (stakeoutDoc == null)
				{
					if (WorkflowArgs.OpenWOWorkflowArgs.SelectedDesign.StringValue.Length == 0)
					{
						IWorkflow c = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.OPEN_CREATE_STAKEOUT_DESIGN);
						c.Args.SetData(Define2DObjectElevationArgs.LblCreateNewDesignForStakeoutPoint, SCS900Strings.Lbl_CreateNewDesignForStakeoutPoint);
						if (!ExecuteWorkflow(c))
						{
							return false;
						}
					}
					CsvDocument newDoc = GCDocumentManager.Instance.CreateDocument(GCDocumentType.CSV_DOCUMENT) as CsvDocument;
					String s = AllSiteSettings.ProjectPath;
					SCS900Project proj = SCS900Project.GetProject(s);

					String d = proj.GetDesignPath(WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue, WorkflowArgs.OpenWOWorkflowArgs.SelectedDesign.StringValue);
					String f = System.IO.Path.Combine(d, "Stakeout.csv");

					newDoc.OpenDocument(f, false);

					// Registering the new document with the database means later saves find it
					// through GetStakeoutDoc.
					SCS900ShapeObjectDB.Instance.AddDocument(newDoc, GetUIFactory());

					stakeoutDoc = newDoc;
				}

				// Stakeout points are written into the CSV document by WriteStakeoutPointsCommand,
				// which also receives the existing stakeout points.
				WriteStakeoutPointsCommand csvCommand = new WriteStakeoutPointsCommand(this, stakeoutDoc, pointsToStore, pointsToSave, allStakeoutPoints, pointName, pointCode);

				RunCommandUntilFinish(csvCommand);
			}

            // Set Workflow arg
            SetIntParamValue(WorkflowArgs.CogoSavePointsArgs.LastPointType, _cbPointType.SelectedIndex);

			// These values are read back by OnCreatePanel on the next run to choose the point
			// type, the next name and the default code.
			SetParamValue(WorkflowArgs.SaveObjectWorkflowArgs.LastPointName, NLSmartString.FromFixedText(pointName));
			SetData(WorkflowArgs.AddAttributesForAutoCodeArgs.LastTableOfPointAndCode, _txtPointName.ValueText);
            SetData(Keys.Default_Point_Code, _txtPointCode.ValueText);
			SetData(Define2DObjectElevationArgs.PointsStoredFromDefineObjectElevation, pointsToSave);

			return true;
		}

		//--------------------------------------------------------------------------------------------------
		internal String GetAvailablePointName(String pointName, List<IGCPoint> pointsToStore, List<IGCPoint> specifiedNames)
		{
			// Gives internal callers the same naming rules as GetPointName.
			return GetPointName(pointName, pointsToStore, specifiedNames);
		}

		//--------------------------------------------------------------------------------------------------
		internal String GetPointName(String pointName, List<IGCPoint> pointsToStore, List<IGCPoint> specifiedNames)
		{
			// Set when pointName is in specifiedNames; such a name may match a database point and
			// still be kept.
			bool containedInLater = false;

			if (specifiedNames != null && specifiedNames.Find(delegate(IGCPoint a)
				{
					return string.Compare(a.Name, pointName, true) == 0;
				}) != null)
			{
				containedInLater = true;
			}

			Boolean isInDatabase = (SCS900ShapeObjectDB.Instance.GetPointByName(pointName) != null);
			Boolean isInStore = (pointsToStore.Find(delegate(IGCPoint a)
				{
					return string.Compare(a.Name, pointName, true) == 0;
				}) != null);

			// Loops while the name is empty, is in pointsToStore, or is in the database without
			// appearing in specifiedNames. Name matching ignores case, so "p1" clashes with "P1".
			while(String.IsNullOrEmpty(pointName) ||
				(!containedInLater && (isInStore || isInDatabase)) || 
				isInStore
				)
			{
				// Every pass takes the next name from IncrementPointName and checks the three
				// conditions again.
				pointName = SCS900ShapeObjectDB.Instance.IncrementPointName(pointName);

				if (specifiedNames != null)
				{
					containedInLater = (specifiedNames.Find(delegate(IGCPoint a)
					{
						return string.Compare(a.Name, pointName, true) == 0;
					}) != null);
				}

				isInDatabase = (SCS900ShapeObjectDB.Instance.GetPointByName(pointName) != null);
				isInStore = (pointsToStore.Find(delegate(IGCPoint a)
					{
						return string.Compare(a.Name, pointName, true) == 0;
					}) != null);
			}

			return pointName;
		}
		#endregion

		//------------------------------------------
		private List<IGCPoint> CalculateZ(List<IGCPoint> points, List<double> scaleMoveArray, List<double> extractPointsElevations, WorkflowArgs.Define2DObjectElevationArgs.Define2DObjectElevations elevOption, 
			double enteredElevation, double extractFromElevation)
		{
			// A new LocationPoint is built for each point with the same x and y and a new z, so
			// the input list is left unchanged.
			List<IGCPoint> updatedPoints = new List<IGCPoint>();

			for (int i = 0; i < points.Count; i++)
			{
				// Get the elevation, either the original elevation, 
				// from another point, or based on a scale&move
				Double elevationToUse = NLConstants.MissingValue;
				switch ((WorkflowArgs.Define2DObjectElevationArgs.Define2DObjectElevations)elevOption)
				{
					case WorkflowArgs.Define2DObjectElevationArgs.Define2DObjectElevations.UseOriginalElevation:
						if (!SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(points[i].Location, ref elevationToUse))
						{
							elevationToUse = NLConstants.MissingValue;
						}
						break;
					case WorkflowArgs.Define2DObjectElevationArgs.Define2DObjectElevations.ScaleMoveGrid:
						// Elevations are matched by index; with three points and two values, the
						// third point gets MissingValue.
						if (i < scaleMoveArray.Count)
							elevationToUse = scaleMoveArray[i];
						else
							elevationToUse = NLConstants.MissingValue;
						break;
					case WorkflowArgs.Define2DObjectElevationArgs.Define2DObjectElevations.ExtractPointElevationsFromSurface:
						if (i < extractPointsElevations.Count)
							elevationToUse = extractPointsElevations[i];
						else
							elevationToUse = NLConstants.MissingValue;
						break;
					case WorkflowArgs.Define2DObjectElevationArgs.Define2DObjectElevations.EnterFixedElevation:
						elevationToUse = enteredElevation;
						break;
					// Every point takes the one elevation found for the named source point in
					// SavePoints.
					case WorkflowArgs.Define2DObjectElevationArgs.Define2DObjectElevations.ExtractPointElevationFromASinglePoint:
						elevationToUse = extractFromElevation;
						break;
					// Any option not listed leaves the point with MissingValue.
					default:
						elevationToUse = NLConstants.MissingValue;
						break;
				}

				updatedPoints.Add(new LocationPoint(new NLLocation(points[i].Location.x, points[i].Location.y, elevationToUse)));
			}

			return updatedPoints;
		}


		/// <summary>
		/// Event-style overload with sender and event arguments; it ignores both and runs the same
		/// code selection.
		/// </summary>
		private void OnShowFXLCodeScreen(object sender, EventArgs e)
		{
			OnShowFXLCodeScreen();
		}
	}
}
