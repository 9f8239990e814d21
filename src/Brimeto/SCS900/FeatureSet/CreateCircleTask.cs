/*
 * Runs a screen in which the user picks a circle's center point, enters a radius or diameter and
 * names the circle, then saves it into the design's DXF circle file. Three top rows are built
 * lazily: the second row holds the name field, and the third row holds the radius/diameter
 * drop-down and the value field. Edits and drop-down changes parse the value field into the
 * model's radius, and OnUpdateData writes the model back to the fields. OnValidateData checks the
 * name and syncs the radius before OnAction grounds the points, writes the file, reopens it on the
 * map and prepares the next name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SCS900DxfUnmanaged;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DxfData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
  public class CreateCircleTask : PointCreationBaseTask
  {
    #region Constructor
    public CreateCircleTask(IWorkflowArgs args)
      : base(args)
    {  
    }
    #endregion

    #region Public
    /// <summary>
    /// Three rows, matching the first, second and third top-control update overrides below.
    /// </summary>
    protected override int NumberOfTopControls
    {
      get
      {
        return 3;
      }
    }
    public override bool ShouldHideSurfaceOption
    {
      get { return true; }
    }
    #endregion

    #region Protected
    protected override NLSmartString InitFirstRowText { get { return SCS900Strings.Lbl_CreateCircle; } }
    /// <summary>
    /// Keeps asking for a center point until the third-row controls exist and the model has a
    /// center point.
    /// </summary>
    protected override NLSmartString InitSecondRowText
    {
      get
      {
        if (diamDropDownMenu == null || circleName == null || circleModel == null ||
            circleModel.CenterPoint == null)
          return SCS900Strings.Lbl_SelectCenterPoint;

        return SCS900Strings.Lbl_CircleName;
      }
    }

    /// <summary>
    /// Exposes the circle model to the base class, which reads IsReadyToSave from it in
    /// OnUpdateData.
    /// </summary>
    protected override ICogoModel DataModel
    {
      get
      {
        return circleModel;
      }
    }
    #endregion

    #region Private
    /// <summary>
    /// Index 0 is radius and index 1 is diameter; every handler branches on SelectedIndex.
    /// </summary>
    private IGCDropDownMenuControl diamDropDownMenu;
    /// <summary>
    /// Despite its name, this field holds the radius or diameter value, not the circle's name.
    /// </summary>
    private IGCEditableTextControl circleName;
    /// <summary>
    /// Its text is used as the circle's name when validating and saving.
    /// </summary>
    private IGCEditableTextControl centerPointControl;
    /// <summary>
    /// Created in OnInit and dropped in OnDestroy; the handlers assume it is set between those
    /// calls.
    /// </summary>
    private CreateCircleModel circleModel;

    // -1 unset, 0 radius, 1 diameter
    private int circleInputType = -1;
    #endregion

    #region Event Handling

    #region Startup
    protected override void OnInit()
    {
      base.OnInit();

      circleModel = new CreateCircleModel();
    }

    /// <summary>
    /// Drops the model and the lazily built controls, so a later update creates them again.
    /// </summary>
    protected override void OnDestroy()
    {
      circleModel = null;

      diamDropDownMenu = null;
      circleName = null;
      centerPointControl = null;

      base.OnDestroy();
    }

    protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
    {
      return base.GetHelpIconList();
    }

    /// <summary>
    /// Builds the name field once and only shows it after a center point is chosen.
    /// </summary>
    private void UpdateSecondTopCenterPoint(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
      IGCEditableTextControl value = centerPointControl;
      if (value == null)
      {
        centerPointControl = UIFactory.CreateEditableTextControl();

        // Setup Label
        centerPointControl.ValueWidthType = UIControlWidthType.Stretch;

        // Setup Center Point
        string baseName = null;
        // The default name comes from GetNextAvailableDxfCircleName, based on the last name in the
        // circle document, or on a null base when there is no document or it has no names.
        DxfDocument dxfCircleDoc = SCS900ShapeObjectDB.Instance.GetDxfCircleDoc() as DxfDocument;
        if (dxfCircleDoc == null || dxfCircleDoc.GetCircleNames().Count() == 0)
        {
          centerPointControl.ValueText = (NLSmartString)NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailableDxfCircleName(baseName));
        }
        else
        {
          baseName = dxfCircleDoc.GetCircleNames().Last();
          centerPointControl.ValueText = (NLSmartString)NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailableDxfCircleName(baseName));
        }
      }

      centerPointControl.Visible = circleModel.CenterPoint != null;
      topControl.AddRightControl(centerPointControl);

      return;
    }

    /// <summary>
    /// Creates the drop-down and the value field on the first call only. Each call rewrites the
    /// value field from the model in the selected unit and records that unit in circleInputType.
    /// </summary>
    private void UpdateThirdTopType(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
      if (diamDropDownMenu == null)
      {
        diamDropDownMenu = UIFactory.CreateDropDownMenuControl();

        diamDropDownMenu.AddItem((INLFormattableSmartString)SCS900Strings.Lbl_Radius);
        diamDropDownMenu.AddItem((INLFormattableSmartString)SCS900Strings.Lbl_Diameter);
        diamDropDownMenu.SelectedIndex = 0;

        diamDropDownMenu.OnSelectedItemChanged += diamDropDownMenu_OnSelectedItemChanged;

        diamDropDownMenu.TextDisplayPositionType = TextDisplayPositionType.RightOfControl;
      }

      topControl.AddLeftControl(diamDropDownMenu);

      // Control to show radius or diameter and for user to edit
      if (circleName == null)
      {
        circleName = UIFactory.CreateEditableTextControl(true);
        circleName.ValueWidthType = UIControlWidthType.Stretch;
        circleName.ValueEdited += circleName_ValueEdited;
      }

      // Default text
      if (diamDropDownMenu.SelectedIndex == 0)
      {
        circleName.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.COGO1NoPrefix).ToString(circleModel.Radius, true, true);

        circleInputType = 0; // Radius

      }
      else if (diamDropDownMenu.SelectedIndex == 1)
      {
        // A diameter is shown as twice the stored radius, so a radius of 2.5 is shown as 5.
        circleName.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.COGO1NoPrefix).ToString(circleModel.Radius * 2, true, true);

        circleInputType = 1; // Diameter
      }

      topControl.AddRightControl(circleName);
    }
    #endregion

    #region OnUpdate
    protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
      // No change
      base.OnUpdateFirstTopControl(topControl, UIFactory);
    }

    protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
      base.OnUpdateSecondTopControl(topControl, UIFactory);
      UpdateSecondTopCenterPoint(topControl, UIFactory);
    }

    protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
      UpdateThirdTopType(topControl, UIFactory);
    }
    #endregion

    /// <summary>
    /// The value field is converted only when the model radius is 0 or the field still holds the
    /// other unit. For example, with a radius of 2.5 shown as a radius, switching to diameter
    /// writes 5, then UpdateRadiusAndScreenValues reads 5 and halves it back to 2.5. The radius
    /// stays the same and only the display changes.
    /// </summary>
    private void diamDropDownMenu_OnSelectedItemChanged(object sender, EventArgs e)
    {
      if (diamDropDownMenu == null)
        return;

      // index 0 radius, index 1 diameter
      int selection = diamDropDownMenu.SelectedIndex;

      // Switched to Radius
      if (selection == 0)
      {
        diamDropDownMenu.ValueText = SCS900Strings.Lbl_Radius;
        if (circleModel.Radius == 0 || circleInputType == 1)
        {
          circleName.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.COGO1NoPrefix).ToString(circleModel.Radius, true, true);
          UpdateRadiusAndScreenValues();
          circleInputType = 0;
        }
      }
      else if (selection == 1)
      { // Switched to Diameter

        diamDropDownMenu.ValueText = SCS900Strings.Lbl_Diameter;

        if (circleModel.Radius == 0 || circleInputType == 0)
        {
          circleName.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.COGO1NoPrefix).ToString(circleModel.Radius * 2, true, true);
          UpdateRadiusAndScreenValues();
          circleInputType = 1;
        }
      }

      // The third row is rebuilt so the drop-down label and value field show the new selection.
      TopControlType[] topControlTypes = new TopControlType[] { TopControlType.ThirdTopType };
      RefreshTopControls(topControlTypes);
      OnUpdateData();
    }

    // Updates the radius from the on screen value
    private void UpdateRadiusAndScreenValues()
    {
      if (diamDropDownMenu == null)
        return;

      // The parsing formatter carries a minimum-value validator of 0. Any exception from parsing
      // leaves this method before SetRadius, so the model keeps its previous radius.
      IDoubleFormatter doubleFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.COGO1NoPrefix, new MinValidator<double>(0, false));

      double radiusValue = 0;

      if (diamDropDownMenu.SelectedIndex == 0)
      {
        // Text is Radius
        NLSmartString testRadiusString = (NLSmartString)NLSmartString.FromFixedText("Lbl_Radius");
        NLSmartString inputText = circleName.ValueText;

        if (!(inputText.Equals(testRadiusString) || inputText.Equals((NLSmartString)NLSmartString.FromFixedText("Lbl_CircleName")) || inputText.Equals((NLSmartString)NLSmartString.FromFixedText("Lbl_SelectCenterPoint"))))
        {
          radiusValue = doubleFormatter.FromString(circleName.ValueText.ToString());
        }
      }
      else if (diamDropDownMenu.SelectedIndex == 1)
      {
        NLSmartString testDiameterString = (NLSmartString)NLSmartString.FromFixedText("Lbl_Diameter");
        NLSmartString inputText = circleName.ValueText;
        double diameter = 0;

        if (!(inputText.Equals(testDiameterString) || inputText.Equals((NLSmartString)NLSmartString.FromFixedText("Lbl_CircleName")) || inputText.Equals((NLSmartString)NLSmartString.FromFixedText("Lbl_SelectCenterPoint"))))
        {
          diameter = doubleFormatter.FromString(circleName.ValueText.ToString());
        }

        // Diameter input is halved, so an entry of 10 stores a radius of 5.
        radiusValue = diameter / 2;
      }
      else
        return;

      circleModel.SetRadius(radiusValue);

      OnUpdateData();
    }
    #endregion
    /// <summary>
    /// If an outside point is already set, the model's Undo is called before the new radius is
    /// applied. Null-reference errors are rethrown. Any other exception ends the handler quietly,
    /// so the third row is not refreshed and the field keeps the user's text.
    /// </summary>
    private void circleName_ValueEdited(object sender, EventArgs e)
    {
      if (diamDropDownMenu == null)
        return;

      try
      {
        if (diamDropDownMenu.SelectedIndex == 0 || diamDropDownMenu.SelectedIndex == 1)
        {
          if (circleModel.OutsidePoint != null)
          {
            // Restore previous command
            circleModel.Undo();
          }

          // Update copies of screen values
          UpdateRadiusAndScreenValues();
        }
      }
      catch (NullReferenceException)
      {
        throw;
      }
      catch
      {
        return;
      }

      TopControlType[] topControlTypes = new TopControlType[] { TopControlType.ThirdTopType };
      RefreshTopControls(topControlTypes);
    }

    #region Misc
    /// <summary>
    /// Once the model can be saved, the value field is rewritten from the model in the selected
    /// unit. The prompt switches to the circle-name label when a center point exists. The list
    /// button is shown only while no center point has been chosen.
    /// </summary>
    protected override void OnUpdateData()
    {
      if (diamDropDownMenu == null)
        return;

      bool dataModelReady = DataModel.IsReadyToSave;
      if (dataModelReady)
      {
        if (diamDropDownMenu.SelectedIndex == 0 || diamDropDownMenu.SelectedIndex == 1)
        {
          int diamDropDown = diamDropDownMenu.SelectedIndex;
          if (diamDropDown == 0)
          { // Radius
            circleName.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.COGO1NoPrefix).ToString(circleModel.Radius, true, true);
          }
          else
          { // Diameter
            circleName.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.COGO1NoPrefix).ToString(circleModel.Radius * 2, true, true);
          }
        }
      }

      bool centerPointEnabled = (circleModel.CenterPoint != null);
      SetPromptText(centerPointEnabled ? SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_CircleName) : InitSecondRowText);

      // Control to show circle name and for user to edit
      if (centerPointControl != null)
      {
        centerPointControl.Visible = centerPointEnabled;
      }
      // Rebuilds the second row so the name field's visibility follows the center point.
      if (diamDropDownMenu != null)
      {
        TopControlType[] topControlTypes = new TopControlType[] { TopControlType.SecondTopType };
        RefreshTopControls(topControlTypes);
      }

      base.OnUpdateData();

      ShouldShowListButton = !centerPointEnabled;
    }

    /// <summary>
    /// Writes the model's radius back into the value field after a reset.
    /// </summary>
    protected override void OnReset()
    {
      if (diamDropDownMenu == null)
        return;

      if (diamDropDownMenu.SelectedIndex == 0 || diamDropDownMenu.SelectedIndex == 1)
      {
        circleName.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.COGO1NoPrefix).ToString(circleModel.Radius, true, true);
      }
    }

    /// <summary>
    /// A name that already exists is replaced with the next free name and reported, and false is
    /// returned so the user sees the suggested name before saving. On success the radius is re-read
    /// from the field so the model matches the screen before OnAction runs.
    /// </summary>
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
      errorMsg = null;

      string circleName = centerPointControl.ValueText.ToString();
      if (SCS900ShapeObjectDB.Instance.DoesDxfCircleNameExist(circleName))
      {
        circleName = SCS900ShapeObjectDB.Instance.GetNextAvailableDxfCircleName(circleName);
        centerPointControl.ValueText = (NLSmartString)NLSmartString.FromFixedText(circleName);
        ShowErrorMessage((NLSmartString)SCS900Strings.Err_CircleNameExistNextNameFormat(centerPointControl.ValueText));

        return false;
      }
     
      UpdateRadiusAndScreenValues();

      return true;
    }

    /// <summary>
    /// AdjustPointsElev takes the list by ref, so the grounded points are read back from the list
    /// and pushed into the model. A failed grounding stops the save.
    /// </summary>
    protected override bool OnAction()
    {
      // Ground all points to current alignment elevation
      List<IGCPoint> cogoPoints = new List<IGCPoint>();
      cogoPoints.Add(circleModel.CenterPoint);
      cogoPoints.Add(circleModel.OutsidePoint);

      if (AdjustPointsElev(ref cogoPoints, true, false))
      {
        circleModel.UpdatePointElevations(cogoPoints[0], cogoPoints[1]);
      }
      else
        return false;

      IWorkflow createNewDesignWorkflow;
      // An empty design selection means there is no design folder yet, so a new-design workflow
      // runs first, and a cancelled or failed workflow aborts the save.
      if (OpenWOWorkflowArgs.SelectedDesign.StringValue.Length == 0)
      {
        createNewDesignWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CREATE_NEW_DESIGN_FILE);
        createNewDesignWorkflow.Args.SetData("CALLING_WORKFLOW_TEXT", SCS900Strings.Lbl_CreateNewDesignForCircle);

        if (!ExecuteWorkflow(createNewDesignWorkflow))
        {
          return false;
        }
      }

      string designFilePath;
      SCS900Project project = SCS900Project.GetProject(AllSiteSettings.ProjectPath);

      designFilePath = project.GetDesignPath(OpenWOWorkflowArgs.SelectedSite.StringValue, OpenWOWorkflowArgs.SelectedDesign.StringValue);

      string tempPath = Path.Combine(designFilePath, @"CircleCoordinates.osq");

      IGCAlignmentBasedMap currentMap = this.CurrentMap as IGCAlignmentBasedMap;
      if (currentMap == null)
        return false;

      // The circle file is closed on the map before SaveCircle writes to the same path, and it is
      // reopened after the write.
      currentMap.CloseDesignFile(tempPath);

      bool createdDxfCircleDoc = false;

      DxfDocument circleDocument = SCS900ShapeObjectDB.Instance.GetDxfCircleDoc() as DxfDocument;

      NativeDxfFile circleFile;

      // A new document and native file are created when the database has no circle document yet.
      // The flag records this so that the failure path and the registration step can tell the two
      // cases apart.
      if (circleDocument == null)
      {
        circleDocument = GCDocumentManager.Instance.CreateDocument(GCDocumentType.DxfCircle) as DxfDocument;
        circleFile = new NativeDxfFile();
        createdDxfCircleDoc = true;
      }
      else
      {
        circleFile = circleDocument.GetInternalObject() as NativeDxfFile;
      }

      string circleName = centerPointControl.ValueText.ToString();
      NLSmartString errorMsg;
      if (!circleModel.SaveCircle(circleName, tempPath, circleFile, out errorMsg))
      {
        // Only an existing document was open on the map before the save, so only that one is
        // reopened after a failure.
        if (!createdDxfCircleDoc)
        {
          currentMap.OpenDesignFile(tempPath, circleDocument.GetInternalObject(), true);
        }

        ShowErrorMessage(errorMsg);

        return false;
      }

      // A new document is loaded from the written file and added to the database only if opening
      // succeeds.
      if (createdDxfCircleDoc)
      {
        circleDocument.ShouldLoadStakeoutPoints = true;
        circleDocument.ShouldLoadCircle = true;
        if (circleDocument.OpenDocument(tempPath, false))
        {
          SCS900ShapeObjectDB.Instance.AddDocument(circleDocument, CurrentUIFactory);
        }
      }

      circleDocument.AddCircleName(circleName);

      currentMap.OpenDesignFile(tempPath, circleDocument.GetInternalObject(), true);

      // After a successful save the field is given the next free name and the model is cleared,
      // ready for another circle.
      circleName = SCS900ShapeObjectDB.Instance.GetNextAvailableDxfCircleName(circleName);

      centerPointControl.ValueText = (NLSmartString)NLSmartString.FromFixedText(circleName);

      circleModel.Reset();

      this.OnUpdateData();
      return false;
    }
    #endregion
  }
}
