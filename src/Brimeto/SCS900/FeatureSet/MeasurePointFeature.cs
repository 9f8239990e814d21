/*
 * Point-measurement mode that, before each measured point is stored, may run attribute-editing and
 * save-object workflows, then records the point and, when m_referencePoint is set, an offset point
 * relative to it. It also builds a left toolbar with a settings button and six favorite-code
 * buttons, and keeps the selected code in FxlFavoriteEditWorkflowArgs in step with the status bar
 * item, m_fxlTextCtrl, the buttons' pressed states and the FXL file's current code attribute.
 * Choices made in the save dialog are routed through onChangeToPoint, onChangeToNewLine or
 * onChangeToExistingLine into SwitchMode. The flags m_parameterDialogWasShown,
 * m_FXLParameterDialogWasShown and m_bResetFxlCodeAfterSaving decide whether dialogs reappear on
 * the next measurement and whether the selected code is cleared after saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;
using System.Windows.Forms;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900;
using System.Drawing;

namespace Brimeto.SCS900.FeatureSet
{
  /// <summary>
  /// Derived features reuse its dialog, mode-switching and toolbar logic by overriding the virtual
  /// members, for example CanChangeMeasureMode to veto switches.
  /// </summary>
  public class MeasurePointFeature : BaseMeasurePointFeature
  {
    ////////////////////////////////////////////////////////////
    //
    // Member variables
    //
    ////////////////////////////////////////////////////////////
    protected IFxlToolbar m_leftToolBarForFxl = null;
    /// <summary>
    /// Rebuilt by GetFeatureStatusItem1 on each call, and null while the FXL file has no code
    /// lists; every user checks for null first.
    /// </summary>
    protected IGCStatusBarFxlItem m_FxlStatusItem;
    /// <summary>
    /// Holds the favorite buttons in toolbar order, so a button's list index is the favorite slot
    /// index passed to GetFavoriteCode. AddFXLLeftBar fills it with six buttons.
    /// </summary>
    protected List<IGCBitmapButtonControl> m_FXLFavoriteButtons = new List<IGCBitmapButtonControl>();
    /// <summary>
    /// Set by DisplayObjectChoice when no code was selected before the save dialog. DoMeasure's
    /// finally block consumes it and clears the selected code so it applies to one point only.
    /// </summary>
    protected bool m_bResetFxlCodeAfterSaving = false;
    /// <summary>
    /// Public because DisplayObjectChoice sets it on the newly switched-to feature instance, so
    /// that feature skips the dialog on its first measurement.
    /// </summary>
    public bool m_parameterDialogWasShown = false;
    /// <summary>
    /// Becomes true only after the attribute-edit workflow in DisplayObjectChoice succeeds. While
    /// it stays false, DoMeasure keeps showing the dialog for a selected code.
    /// </summary>
    public bool m_FXLParameterDialogWasShown = false;
    /// <summary>
    /// Created in AddFXLLeftBar as the first control of the FXL toolbar; a click runs
    /// OnFxlSettings.
    /// </summary>
    protected IGCBitmapButtonControl m_fxlSetting = null;
    /// <summary>
    /// Filled by the UI factory through the ref parameter in CreateFxlSettingsBitmapControl, and
    /// invoked by OnFxlSettings before the mode switch.
    /// </summary>
    protected Action m_SetFxlSettingButtonPressed;

    ////////////////////////////////////////////////////////////
    //
    // Constructor
    //
    ////////////////////////////////////////////////////////////

    public MeasurePointFeature() : base ()
    {

    }

    /// <summary>
    /// Returns false at the first attribute that is not a string, has key-in property INCREMENT and
    /// has no user value. Every other attribute is skipped, so a code with zero attributes returns
    /// true. Example: attributes [STRING, numeric INCREMENT with a value, numeric INCREMENT without
    /// one] return false at index 2.
    /// </summary>
    protected bool AreFxlUserDataSufficient(Brimeto.SCS900.Framework.Data.FxlCodeAttribute codeAttribute)
    {
      for (int i = 0; i < codeAttribute.GetAttributeCount(); ++i )
      {
        Brimeto.SCS900.Framework.Data.FXLAttribute buffer;
        codeAttribute.GetAttribute(i, out buffer);
        if (buffer.Type() == Brimeto.SCS900.Framework.Data.FXLAttribute.AttributeType.STRING)
        {
          continue;
        }
        if (buffer.m_eKeyinProperties != Brimeto.SCS900.Framework.Data.FXLAttribute.KeyinProperties.INCREMENT)
        {
          continue;
        }
        if (!buffer.IsUserValueAvailable())
        {
          return false;
        }
      }
      return true;
    }

    ////////////////////////////////////////////////////////////
    //
    // Methods
    //
    ////////////////////////////////////////////////////////////
    protected override void RecordDualMeasurementPoint(Brimeto.Notelib.NLLocation loc, IDeviceData rawData, bool bAdvanceToNext)
    {
      // Shows the object-choice dialog on the first measurement of this feature, or on every
      // measurement when ShowEveryTimePoint is set. Unlike DoMeasure, this path does not check
      // m_FXLParameterDialogWasShown.
      if (!m_parameterDialogWasShown || SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue)
      {
        // m_isOffsetPoint is raised only while the dialog runs, so the dialog can see that an
        // offset point is in progress. A cancelled dialog stops the recording.
        if (m_referencePoint != null)
          m_isOffsetPoint = true;
        if (!DisplayObjectChoice(true))
          return;
        m_isOffsetPoint = false;
      }
      else if (SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null && !AreFxlUserDataSufficient(SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute))
      {
        // Reached when the dialog was already shown and is not shown per point. The dialog is
        // still shown if the current code has an INCREMENT attribute with no user value.
        if (m_referencePoint != null)
          m_isOffsetPoint = true;
        if (!DisplayObjectChoice(true))
          return;
        m_isOffsetPoint = false;
      }
      // Records only the measured location. No offset point is recorded on this dual-measurement
      // path.
      MeasurePoint(true, loc, rawData, null, bAdvanceToNext);
    }

    /// <summary>
    /// Measures once, runs the dialogs whose gating flags demand it, then records the measured
    /// point, an offset point, or both. Returns false when data is ignored, invalid, or a dialog is
    /// cancelled.
    /// </summary>
    protected override bool DoMeasure(bool bManualClick, bool bAdvanceToNext)
    {
      // The static m_ignoreData guard makes a nested or concurrent trigger return false while a
      // measurement is in progress. It is reset in the finally block, so an exception or an early
      // return cannot leave it set.
      if (BaseMeasurePointFeature.m_ignoreData)
        return false;
      BaseMeasurePointFeature.m_ignoreData = true;
      try
      {
        if (m_bIsDualMeasurement)
        {
          // Dual measurement has its own flow, which reaches RecordDualMeasurementPoint through
          // the base class.
          bool dualMeasurementHandled = HandleDualMeasurement(bAdvanceToNext);
          return dualMeasurementHandled;
        }
        IDeviceData rawData = null;
        NLLocation loc = this.EnsureConnectionThenGetMeasurement(bManualClick, out rawData, false);
        // Invalid data ends the measurement before any dialog is shown.
        if (!this.EnsureDataValid(loc, rawData, bManualClick))
          return false;
        if (!m_parameterDialogWasShown || SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue)
        {
          if(m_referencePoint != null)
            m_isOffsetPoint = true;
          if(!DisplayObjectChoice(true))
            return false;
          m_isOffsetPoint = false;
        }
        else if (SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null)
        {
          // When a code is selected, the dialog reappears until its INCREMENT attributes have user
          // values and the attribute-edit workflow has completed at least once.
          if(!AreFxlUserDataSufficient(SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute) || !m_FXLParameterDialogWasShown)
          {
            if(m_referencePoint != null)
              m_isOffsetPoint = true;
            if(!DisplayObjectChoice(true))
              return false;
            m_isOffsetPoint = false;
          }
        }
        // In offset mode the measured point itself is stored only when
        // OffsetPointWorkflowArgs.RecordPoint is set. Without a reference point it is always
        // stored. Raw total-station output follows the same rule.
        if ( m_referencePoint == null || OffsetPointWorkflowArgs.RecordPoint.BoolValue )
        {
          this.MeasurePoint(true, loc, rawData, null, bAdvanceToNext);
          this.OutputTsRawDataIfNeeded(bManualClick, rawData, loc);
        }
        // The offset point is computed from the measured location by GetOffsetLocation and is
        // stored with the reference point passed in. m_isOffsetPoint is raised only for this call.
        if (m_referencePoint != null)
        {
          m_isOffsetPoint = true;
          MeasurePoint(false, GetOffsetLocation(loc), rawData, m_referencePoint, bAdvanceToNext);
          m_isOffsetPoint = false;
        }
        return true;
      }
      finally
      {
        BaseMeasurePointFeature.m_ignoreData = false;
        // Runs on every exit, including cancellations, so a code chosen in a dialog that had no
        // code before it is cleared after one measurement attempt.
        if (m_bResetFxlCodeAfterSaving)
        {
          this.ResetSelectedFxlCode();
          m_bResetFxlCodeAfterSaving = false;
        }
      }
    }

    /// <summary>
    /// Hook that lets derived features refuse a mode change. The default allows every change.
    /// </summary>
    protected virtual bool CanChangeMeasureMode(FEATURE_TYPE newFeatureType)
    {
      return true;
    }

    /// <summary>
    /// With AlwaysChangeMode false, returns null without switching when the feature is already
    /// POINT or AVERAGE_POINT. With true, it always calls SwitchMode. Example: from NEWLINE with
    /// false, it switches to POINT.
    /// </summary>
    protected virtual IFeature onChangeToPoint(bool AlwaysChangeMode)
    {
      if (!CanChangeMeasureMode(FEATURE_TYPE.C_FEATURE_TYPE_POINT))
        return null;
      if (!AlwaysChangeMode)
      {
        if (this.FeatureID != FEATURE_TYPE.C_FEATURE_TYPE_POINT)
        {
          if (this.FeatureID == FEATURE_TYPE.C_FEATURE_TYPE_AVERAGE_POINT)
            return null;
        }
        else
          return null;
      }
      return SwitchMode(FEATURE_TYPE.C_FEATURE_TYPE_POINT);
    }

    /// <summary>
    /// With AlwaysChangeMode false, no switch happens from NEWLINE or FXL. Unlike onChangeToPoint,
    /// it clears m_referencePoint before switching, so offset mode is not carried into line
    /// measurement.
    /// </summary>
    protected virtual IFeature onChangeToNewLine(bool AlwaysChangeMode)
    {
      if (!CanChangeMeasureMode(FEATURE_TYPE.C_FEATURE_TYPE_NEWLINE))
        return null;
      if (!AlwaysChangeMode)
      {
        if (this.FeatureID != FEATURE_TYPE.C_FEATURE_TYPE_NEWLINE)
        {
          if (this.FeatureID == FEATURE_TYPE.C_FEATURE_TYPE_FXL)
            return null;
        }
        else
          return null;
      }
      m_referencePoint = null;
      return SwitchMode(FEATURE_TYPE.C_FEATURE_TYPE_NEWLINE);
    }

    /// <summary>
    /// Only an existing LINE feature blocks the switch when AlwaysChangeMode is false.
    /// m_referencePoint is cleared first, as in onChangeToNewLine.
    /// </summary>
    protected virtual IFeature onChangeToExistingLine(bool AlwaysChangeMode)
    {
      if (!CanChangeMeasureMode(FEATURE_TYPE.C_FEATURE_TYPE_LINE))
        return null;
      if (!AlwaysChangeMode)
      {
        if (this.FeatureID == FEATURE_TYPE.C_FEATURE_TYPE_LINE)
          return null;
      }
      m_referencePoint = null;
      return SwitchMode(FEATURE_TYPE.C_FEATURE_TYPE_LINE);
    }

    protected override IGCStatusBarItem GetFeatureStatusItem()
    {
      // Only a valid LastPointType equal to 4 selects the surface status item. An invalid value or
      // any other value gives the non-surface item.
      if (SaveObjectWorkflowArgs.LastPointType.IsValid && SaveObjectWorkflowArgs.LastPointType.IntValue == 4)
        return m_UIFactory.CreateSurfaceMeasurePointStatusItem();
      else
        return m_UIFactory.CreateNonSurfaceMeasurePointStatusItem();
    }

    /// <summary>
    /// Opens the attribute editor for the file's DefaultCodeAttribute, not CurrentCodeAttribute. It
    /// returns silently when there is none and shows an info message when the code has no supported
    /// attributes.
    /// </summary>
    protected virtual void OnFxlAttributes()
    {
      FxlCodeAttribute currentAtt = SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute;
      if (currentAtt == null)
        return;
      if (SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute.GetSupportedAttributeCount() <= 0)
      {
        m_UIFactory.ShowInfoMessage((NLSmartString) SCS900Strings.Info_FxlCodeContainsNoAttributeFormat((NLSmartString) NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute.GetCodeName())));
        return;
      }
      WorkflowArgsQuickModifier quickAttModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (SaveObjectWorkflowArgs));
      // ShowOnlyFXLAttributes is raised only around this workflow and lowered afterwards, so other
      // users of SaveObjectWorkflowArgs see it false. The workflow runs synchronously between the
      // two writes.
      quickAttModifier.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyFXLAttributes, true);
      IWorkflow fxlAttributeWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_FXL_APP_EDIT_ATTRIBUTES);
      this.ExecuteWorkflow(fxlAttributeWorkflow);
      quickAttModifier.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyFXLAttributes, false);
    }

    /// <summary>
    /// Returns null when the FXL file has no code lists. Otherwise it creates a fresh status item
    /// wired to OnFxlAttributes and shows the selected code's name.
    /// </summary>
    protected override IGCStatusBarItem GetFeatureStatusItem1()
    {
      if (SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.Count <= 0)
      {
        m_FxlStatusItem = null;
        return m_FxlStatusItem;
      }
      m_FxlStatusItem = m_UIFactory.CreateFxlStatusItem();
      m_FxlStatusItem.Click += (s, e) => OnFxlAttributes();
      StringParam selectedCode = FxlFavoriteEditWorkflowArgs.GetSelectedCode();
      if (selectedCode != null)
      {
        string st = "";
        if (!selectedCode.Value.IsEmpty())
        {
          FxlCode code;
          // A selected code that no longer exists in the file is cleared from the workflow args,
          // and st stays empty.
          if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(selectedCode.Value.ToString(), out code))
            st = code.GetName();
          else
          {
            WorkflowArgsQuickModifier quickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (FxlFavoriteEditWorkflowArgs));
            quickModifier.SetValue(selectedCode, (NLSmartString) NLSmartString.Empty);
          }
        }
        m_FxlStatusItem.SetFxlCode(selectedCode.Value);
        // An empty selection shows the missing-value placeholder instead of a name.
        m_fxlTextCtrl.Text = SCS900Strings.Lbl_FxlCodeTextFormat(selectedCode.Value.IsEmpty() ? NLConstants.NL_MISSING_SMARTSTRING : NLSmartString.FromFixedText(st));
      }
      return m_FxlStatusItem;
    }

    protected override void OnChangeMeasureType(object sender, EventArgs e)
    {
      this.DisplayObjectChoice(false);
    }

    protected override void FeatureStatusItemClicked(object sender, MouseEventArgs e)
    {
      // Clicks are ignored while a stockpile scan timer exists.
      if (m_StockpileScanTimer != null)
        return;
      // false means the dialog is not part of a measurement, so the save-object dialog shows all
      // types and the chosen mode is always switched to.
      DisplayObjectChoice(false);
    }

    protected override void GetSettingsContextMenuItems(List<MenuItems> items)
    {
      base.GetSettingsContextMenuItems(items);
      // Adds measure settings and second surface after the base settings items.
      items.Add(MenuItems.MI_MEASURESETTINGS);
      items.Add(MenuItems.MI_SECOND_SURFACE);
    }

    protected override void GetFeatureContextMenuItems(List<MenuItems> items, ref Brimeto.Notelib.NLSmartString title)
    {
      base.GetFeatureContextMenuItems(items, ref title);
      // Overrides any title set by the base with the Measure menu title.
      title = SCS900Strings.Menu_Measure;
      items.Add(MenuItems.MI_MEASURETYPE);
      items.Add(MenuItems.MI_CHECKREPORT);
    }

    /// <summary>
    /// Saving the current position is the same as running the in-measurement object choice. Its
    /// result is passed straight through.
    /// </summary>
    protected override bool SaveCurrentPosition()
    {
      if (this.DisplayObjectChoice(true))
        return true;
      else
        return false;
    }

    /// <summary>
    /// Runs either the attribute editor for the current code (only when measuring and the code has
    /// supported attributes) or the save-object dialog. It then switches to the mode picked from
    /// LastObjectType. Returns false if any workflow is cancelled.
    /// </summary>
    protected virtual bool DisplayObjectChoice(bool bInMeasuring)
    {
      bool bAttributesEdited = false;
      if (bInMeasuring)
      {
        FxlCodeAttribute fxlCodeAttribute = SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute;
        if (fxlCodeAttribute != null && SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute.GetSupportedAttributeCount() > 0)
        {
          IWorkflow fxlAttributeWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_FXL_APP_EDIT_ATTRIBUTES);
          bool result = this.ExecuteWorkflow(fxlAttributeWorkflow);
          if (!result)
            return false;
          // A successful attribute edit skips the save-object dialog entirely.
          bAttributesEdited = true;
        }
      }
      if (!bAttributesEdited)
      {
        WorkflowArgsQuickModifier quickAttModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (SaveObjectWorkflowArgs));
        // ShowOnlyCurrentType is true only while the workflow is created, and is reset before it
        // executes.
        quickAttModifier.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, bInMeasuring);
        // Marks that no code was selected before the dialog, so a code picked inside it can be
        // cleared after saving.
        if (FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value.IsEmpty())
          m_bResetFxlCodeAfterSaving = true;
        else
          m_bResetFxlCodeAfterSaving = false;
        IWorkflow saveObjectWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_SAVE_COLLECTOR_OBJECT);
        quickAttModifier.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, false);
        if (m_referencePoint != null)
        {
          Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LENGTH);
          // In offset mode the save dialog is given a default name suffix from GetPointNameSuffix.
          saveObjectWorkflow.Args.SetData(Keywords.PARAM_DEFAULT_NAMESUFFIX, (object) this.GetPointNameSuffix());
        }
        bool executed = this.ExecuteWorkflow(saveObjectWorkflow);
        if (!executed)
          return false;
        if (FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value.IsEmpty())
        {
          // If the dialog ended with no selected code, the file's code attribute and the UI are
          // cleared as well.
          this.ResetSelectedFxlCode();
        }
        else
        {
          if (m_bResetFxlCodeAfterSaving)
          {
            // When no code was selected beforehand and LastObjectType is 0, the reset after saving
            // happens only if ShowEveryTimePoint is set. For other object types it stays
            // requested.
            if (SaveObjectWorkflowArgs.LastObjectType.IntValue == 0)
              m_bResetFxlCodeAfterSaving = SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue;
          }
          // When measuring with a freshly picked code, looks it up. An unknown code, or a
          // cancelled attribute edit, resets the selection and returns false. A code with
          // supported attributes gets its attribute editor run on the current code attribute.
          if (m_bResetFxlCodeAfterSaving && bInMeasuring)
          {
            FxlCode code;
            if (!SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(FxlFavoriteEditWorkflowArgs.GetSelectedCode().StringValue, out code))
            {
              this.ResetSelectedFxlCode();
              m_bResetFxlCodeAfterSaving = false;
              return false;
            }
            else if (code.GetSupportedAttributeCount() > 0)
            {
              quickAttModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (FxlAttributeEditWorkflowArgs));
              quickAttModifier.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
              saveObjectWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_FXL_ATTRIBUTE_EDIT);
              FxlCodeAttribute resetAttr = SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute;
              saveObjectWorkflow.Args.SetData(Keywords.PARAM_FXL_ATTRIBUTES, (object) resetAttr);
              if (!this.ExecuteWorkflow(saveObjectWorkflow))
              {
                ResetSelectedFxlCode();
                m_bResetFxlCodeAfterSaving = false;
                return false;
              }
              m_FXLParameterDialogWasShown = true;
            }
          }
        }
      }
      // Outside a measurement the chosen mode is always re-entered. During a measurement the
      // on-change methods skip a switch to the current mode. LastObjectType 0, 1 and 2 route to
      // point, new line and existing line; any other value switches nothing.
      bool AlwaysChangeMode = !bInMeasuring;
      IFeature newMode = null;
      if (SaveObjectWorkflowArgs.LastObjectType.IntValue == 0)
        newMode = this.onChangeToPoint(AlwaysChangeMode);
      else if (SaveObjectWorkflowArgs.LastObjectType.IntValue == 1)
        newMode = this.onChangeToNewLine(AlwaysChangeMode);
      else if (SaveObjectWorkflowArgs.LastObjectType.IntValue == 2)
        newMode = this.onChangeToExistingLine(AlwaysChangeMode);
      // newMode is null when no switch happened. The new feature is marked as having shown the
      // dialog, and FXL map or no-map features receive the CloseOnCompletion setting.
      if (newMode != null)
      {
        MeasurePointFeature measurementFeature = newMode as MeasurePointFeature;
        if (measurementFeature != null)
          measurementFeature.m_parameterDialogWasShown = true;
        MeasureFXLMapFeature mapFXLFeature = newMode as MeasureFXLMapFeature;
        MeasureFXLNoMapFeature noMapFXLFeature = newMode as MeasureFXLNoMapFeature;
        if (mapFXLFeature != null)
        {
          mapFXLFeature.m_closeOnCompletion = SaveObjectWorkflowArgs.CloseOnCompletion.BoolValue;
        }
        if (noMapFXLFeature != null)
        {
          noMapFXLFeature.m_closeOnCompletion = SaveObjectWorkflowArgs.CloseOnCompletion.BoolValue;
        }
      }
      m_parameterDialogWasShown = true;
      return true;
    }

    /// <summary>
    /// Picks the code list used to seed the favorites. FAVORITE returns every code. ALL and GROUP
    /// (also the default) return every code for the all-group. Otherwise they return the named
    /// category group's or group's codes, or an empty list when no such group exists.
    /// </summary>
    protected IEnumerable<FxlCode> GetFxlCodes()
    {
      switch (FxlFavoriteEditWorkflowArgs.GetLastFavoriteType())
      {
        case FXLFILE_FILTER.FXLFILE_FAVORITE:
          return SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists;

        case FXLFILE_FILTER.FXLFILE_ALL:
          if (FxlFavoriteEditWorkflowArgs.LastFavoriteGroup.Value == FxlFavoriteEditWorkflowArgs.AllFxlGroup)
            return SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists;
          var categoryGroup = SCS900ShapeObjectDB.Instance.GetFxlFile().GetCategoryGroup(FxlFavoriteEditWorkflowArgs.LastFavoriteGroup.Value.ToString());
          if (categoryGroup != null)
            return categoryGroup.m_GroupFeatureCodes;
          return new List<FxlCode>();

        case FXLFILE_FILTER.FXLFILE_GROUP:
        default:
          if (FxlFavoriteEditWorkflowArgs.LastFavoriteGroup.Value == FxlFavoriteEditWorkflowArgs.AllFxlGroup)
            return SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists;
          var groupObj = SCS900ShapeObjectDB.Instance.GetFxlFile().GetGroup(FxlFavoriteEditWorkflowArgs.LastFavoriteGroup.Value.ToString());
          if (groupObj != null)
            return groupObj.m_GroupFeatureCodes;
          return new List<FxlCode>();
      }
    }

    /// <summary>
    /// Clears the selection everywhere it is mirrored: workflow args, status item, text control,
    /// every favorite button's pressed state, and the file's code attribute.
    /// </summary>
    protected virtual void ResetSelectedFxlCode()
    {
      WorkflowArgsQuickModifier quickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (FxlFavoriteEditWorkflowArgs));
      quickModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetSelectedCode(), (NLSmartString) NLSmartString.Empty);

      if (m_FxlStatusItem != null)
      {
        m_FxlStatusItem.SetFxlCode(NLSmartString.Empty);
      }
      if (m_fxlTextCtrl != null)
        m_fxlTextCtrl.Text = SCS900Strings.Lbl_FxlCodeTextFormat(NLConstants.NL_MISSING_SMARTSTRING);

      foreach (var favButton in m_FXLFavoriteButtons)
        favButton.Pressed = false;
      SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute("");
    }

    /// <summary>
    /// The previous selection is read before it is overwritten, so reselecting the same code
    /// returns early after only refreshing the display.
    /// </summary>
    protected virtual void SetSelectedFxlCode(NLSmartString selectedCode)
    {
      var orgSelectedCode = FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value;
      WorkflowArgsQuickModifier quickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (FxlFavoriteEditWorkflowArgs));
      quickModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetSelectedCode(), selectedCode);
      if (m_FxlStatusItem != null)
        m_FxlStatusItem.SetFxlCode(selectedCode);

      string st = "";
      FxlCode buff;
      // The text control shows the code's name, or the placeholder when the code is not found.
      if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(selectedCode.ToString(), out buff))
        st = buff.GetName();
      if (m_fxlTextCtrl != null)
        m_fxlTextCtrl.Text = SCS900Strings.Lbl_FxlCodeTextFormat(string.IsNullOrEmpty(st) ? NLConstants.NL_MISSING_SMARTSTRING : NLSmartString.FromFixedText(st));

      // An empty selection clears the code attribute. It re-enters point or new-line mode with
      // AlwaysChangeMode true, and only when the feature is POINT or NEWLINE.
      if (selectedCode.IsEmpty())
      {
        SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute("");
        if (this.FeatureID == FEATURE_TYPE.C_FEATURE_TYPE_POINT)
        {
          this.onChangeToPoint(true);
        }
        else if (this.FeatureID == FEATURE_TYPE.C_FEATURE_TYPE_NEWLINE)
        {
          this.onChangeToNewLine(true);
        }
        return;
      }

      if (orgSelectedCode == selectedCode)
        return;

      FxlCode code;
      // A known code updates the settings and becomes the file's code attribute. It then switches
      // to point mode for point codes and to new-line mode for any other code.
      if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(selectedCode.ToString(), out code))
      {
        bool bPointCode = code.IsPointFeatureCode();
        UpdateFxlCodeTypeInSettings(code);
        SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute(selectedCode.ToString());
        if (bPointCode)
          this.onChangeToPoint(true);
        else
          this.onChangeToNewLine(true);
        return;
      }

      // An unknown code is rolled back to an empty selection in the args and the UI.
      quickModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetSelectedCode(), (NLSmartString) NLSmartString.Empty);
      if (m_FxlStatusItem != null)
      {
        m_FxlStatusItem.SetFxlCode(NLSmartString.Empty);
      }
      if (m_fxlTextCtrl != null)
        m_fxlTextCtrl.Text = SCS900Strings.Lbl_FxlCodeTextFormat(NLConstants.NL_MISSING_SMARTSTRING);
      SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute("");
    }

    /// <summary>
    /// Switches to the FXL feature, or to AVERAGE_POINT when currently in POINT, unless
    /// CanChangeMeasureMode refuses.
    /// </summary>
    protected virtual void OnFxlSettings()
    {
      FEATURE_TYPE targetFeatureType = FEATURE_TYPE.C_FEATURE_TYPE_FXL;
      if (this.FeatureID == FEATURE_TYPE.C_FEATURE_TYPE_POINT)
        targetFeatureType = FEATURE_TYPE.C_FEATURE_TYPE_AVERAGE_POINT;
      if (!this.CanChangeMeasureMode(targetFeatureType))
        return;
      if (m_SetFxlSettingButtonPressed != null)
        m_SetFxlSettingButtonPressed();
      // The offset button state is read before SwitchMode, while this feature's toolbar still
      // exists. It is then passed with m_referencePoint to a no-map FXL feature so offset mode
      // carries over.
      bool bPressed = this.GetOffsetButtonPressStatus();
      IFeature newFeature = this.SwitchMode(targetFeatureType);
      MeasureFXLNoMapFeature fxlNoMapFeature = newFeature as MeasureFXLNoMapFeature;
      if (fxlNoMapFeature != null)
      {
        fxlNoMapFeature.m_referencePoint = this.m_referencePoint;
        fxlNoMapFeature.SetOffsetButtons(bPressed);
      }
    }

    /// <summary>
    /// A pressed button selects its text. Releasing a button passes an empty code, which clears the
    /// selection.
    /// </summary>
    protected virtual void ClickFxlFavoriteCode(IGCBitmapButtonControl button)
    {
      NLSmartString selectedCode = NLSmartString.Empty;
      if (button.Pressed)
        selectedCode = button.Text;
      this.SetSelectedFxlCode(selectedCode);
    }

    protected virtual void DragFavoriteFxlButton(IGCBitmapButtonControl bitmapButton, System.Drawing.Point screenPnt)
    {
      // Only forwards the drag position to the toolbar for feedback; nothing changes until the
      // drop.
      m_leftToolBarForFxl.DragButtonToHere(bitmapButton, screenPnt);
    }

    protected virtual void DropFavoriteFxlButton(IGCBitmapButtonControl bitmapButton, System.Drawing.Point screenPnt)
    {
      m_leftToolBarForFxl.ClearDraggedButton();
      // sourceIdx ends as the dragged button's list index, or the list count if it is not in the
      // list.
      int sourceIdx = 0;
      foreach (IGCBitmapButtonControl button in m_FXLFavoriteButtons)
      {
        if (button == bitmapButton)
          break;
        ++sourceIdx;
      }
      int buttonCounter = 0;
      var workflowQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
      foreach (IGCBitmapButtonControl button in m_FXLFavoriteButtons)
      {
        var pntInButtonSpace = button.PointToClient(screenPnt);
        var buttonRect = button.ClientRectangle;
        // The first button containing the drop point is the target. Dropping onto itself does
        // nothing. Otherwise the code and pressed state move to the target, overwriting its
        // previous code, and the source is emptied and disabled.
        if (buttonRect.Contains(pntInButtonSpace))
        {
          if(button == bitmapButton )
            return;

          button.Enabled = true;
          button.Text = bitmapButton.Text;
          bitmapButton.Text = NLSmartString.Empty;
          button.Pressed = bitmapButton.Pressed;
          bitmapButton.Pressed = false;
          bitmapButton.Enabled = false;

          // The target slot stores the moved code. The source slot is cleared only when it is one
          // of the six slots (index 0 to 5). Example: dragging slot 4 onto slot 1 writes the code
          // to slot 1 and clears slot 4.
          workflowQuickModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetFavoriteCode(buttonCounter), button.Text);
          if (sourceIdx > 5)
            return;
          workflowQuickModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetFavoriteCode(sourceIdx), NLSmartString.Empty);
          return;
        }
        ++buttonCounter;
      }
      // A drop outside every button removes the code from favorites, but only when more than five
      // buttons exist and the source is a valid slot.
      if (sourceIdx > 5 || buttonCounter <= 5)
        return;
      workflowQuickModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetFavoriteCode(sourceIdx), NLSmartString.Empty);
      bitmapButton.Pressed = false;
      NLSmartString removedCode = bitmapButton.Text;
      bitmapButton.Text = NLSmartString.Empty;
      bitmapButton.Enabled = false;
      // If the removed code was the selected one, only the status item and text control are
      // blanked here.
      if (m_FxlStatusItem != null && removedCode == FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value)
      {
        m_FxlStatusItem.SetFxlCode(NLSmartString.Empty);
      }
      if (m_fxlTextCtrl != null && removedCode == FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value)
        m_fxlTextCtrl.Text = SCS900Strings.Lbl_FxlCodeTextFormat(NLConstants.NL_MISSING_SMARTSTRING);
    }

    protected virtual IGCBitmapButtonControl CreateFxlSettingsBitmapControl()
    {
      // The factory also assigns m_SetFxlSettingButtonPressed through the ref parameter.
      return m_UIFactory.CreateFxlSettingsBitmapControl(ref m_SetFxlSettingButtonPressed);
    }

    protected virtual void AddFXLLeftBar()
    {
      // Without a toolbar, leftover buttons are forgotten so the six new ones start at index 0.
      if (m_leftToolBarForFxl == null)
        m_FXLFavoriteButtons.Clear();
      // With no code lists there is nothing to show, and any existing bar and buttons are
      // disposed.
      if (SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.Count <= 0)
      {
        DestroyFxlBar();
        return;
      }
      // The full build runs only once per toolbar. Later calls go to the else branch and only
      // refresh pressed states.
      if(m_leftToolBarForFxl == null)
      {
        m_leftToolBarForFxl = m_UIFactory.CreateFxlToolBar();
        m_leftToolBarForFxl.DropFxlButton += new Action<IGCBitmapButtonControl, System.Drawing.Point>(this.DropFavoriteFxlButton);
        m_leftToolBarForFxl.DragFxlButton += new Action<IGCBitmapButtonControl, System.Drawing.Point>(this.DragFavoriteFxlButton);

        m_fxlSetting = CreateFxlSettingsBitmapControl();

        m_fxlSetting.HasBorder = false;
        m_fxlSetting.Click += (s, e) => OnFxlSettings();
        m_leftToolBarForFxl.AddControl(m_fxlSetting);
        var selectedCode = FxlFavoriteEditWorkflowArgs.GetSelectedCode();
        FxlCode selectedFxlCode;
        // A stale selected code that the file no longer contains is cleared before the buttons are
        // built.
        if (!selectedCode.Value.IsEmpty() && !SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(selectedCode.Value.ToString(), out selectedFxlCode))
        {
          var workflowQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
          workflowQuickModifier.SetValue(selectedCode, NLSmartString.Empty);
        }

        {
          var populateFlag = FxlFavoriteEditWorkflowArgs.GetSelectedPopulateFlag();
          // Seeds the favorites at most once: only when the populate flag exists and is false, and
          // all six slots are empty. Up to six codes from GetFxlCodes are copied. The flag is then
          // set so later builds keep the user's choices.
          if((populateFlag != null) && !populateFlag.BoolValue)
          {
            bool bHaveFavoriteButton = false;
            for(int i = 0; i < 6; ++i)
            {
              if(!FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInText(i).IsEmpty())
              {
                bHaveFavoriteButton = true;
                break;
              }
            }
            var workflowQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
            if(!bHaveFavoriteButton)
            {
              List<FxlCode> favoriteCodes = new List<FxlCode>();
              favoriteCodes.AddRange(GetFxlCodes());

              for(int favCodeIdx = 0; favCodeIdx < 6; ++favCodeIdx)
              {
                var favCodeName = FxlFavoriteEditWorkflowArgs.GetFavoriteCode(favCodeIdx);
                if (favCodeIdx >= favoriteCodes.Count)
                  break;
                workflowQuickModifier.SetValue(favCodeName, NLSmartString.FromFixedText(favoriteCodes[favCodeIdx].GetCodeName()));
              }
            }
            workflowQuickModifier.SetBoolValue(populateFlag, true);
          }
        }
        // Builds exactly six sticky buttons. A stale favorite is cleared first, the button
        // matching the selected code starts pressed, and empty slots are disabled.
        for(int i = 0; i < 6; ++i)
        {
          var buff = m_UIFactory.CreateFxlStickyBitmapControl();
          buff.HasBorder = false;
          {
            var favoriteCode = FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInText(i);
            FxlCode fxlCode;
            if(!favoriteCode.IsEmpty() && !SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(favoriteCode.ToString(), out fxlCode))
            {
              var workflowQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
              workflowQuickModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetFavoriteCode(i), NLSmartString.Empty);
            }
          }

          buff.Text = FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInText(i);
          if (!buff.Text.IsEmpty())
          {
            if (buff.Text == FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value)
              buff.Pressed = true;
          }
          m_FXLFavoriteButtons.Add(buff);

          m_leftToolBarForFxl.AddControl(buff as IGCUIControl);

          // buff is declared inside the loop, so each click handler captures its own button.
          buff.Click += (s, e) => this.ClickFxlFavoriteCode(buff);
          if (buff.Text.IsEmpty())
          {
            buff.Enabled = false;
            continue;
          }
          buff.Enabled = true;
        }
      }
      else
      {
        // With the toolbar already built, only the pressed states are refreshed: the button whose
        // text equals the selected code is pressed, and all others are released.
        foreach (IGCBitmapButtonControl favButton in m_FXLFavoriteButtons)
        {
          if (!favButton.Text.IsEmpty())
          {
            if (favButton.Text == FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value)
              favButton.Pressed = true;
            else
              favButton.Pressed = false;
          }
          else
            favButton.Pressed = false;
        }
      }
    }

    /// <summary>
    /// Disposes the toolbar and every favorite button and empties the list, so AddFXLLeftBar
    /// rebuilds from scratch next time.
    /// </summary>
    protected void DestroyFxlBar()
    {
      if (m_leftToolBarForFxl != null)
        ((IDisposable) m_leftToolBarForFxl).Dispose();
      m_leftToolBarForFxl = null;
      foreach (IGCBitmapButtonControl favButton in m_FXLFavoriteButtons)
      {
        IDisposable buff = favButton as IDisposable;
        buff.Dispose();
      }
      m_FXLFavoriteButtons.Clear();
    }

    protected override void AddLeftBars()
    {
      // The light bar is created once and added whenever ShowLightBar is set.
      if (Brimeto.SCS900.Framework.WorkflowArgs.MapOptionArgs.ShowLightBar.BoolValue)
      {
        if (m_lightBar == null)
          this.m_lightBar = this.m_UIFactory.CreateLightbar();
        this.m_mainForm.AddLightbar((IToolbar) this.m_lightBar);
      }
      bool bStakeOutFxlAccess = Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement);
      // Without the AdvancedMeasurement or Measure license, only the stakeout plane button is
      // shown, if Stakeout is licensed, and the FXL bar is never built.
      if (!bStakeOutFxlAccess && !Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure))
      {
        if (Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout))
        {
          if (this.m_leftToolBar == null)
            this.m_leftToolBar = this.m_UIFactory.GetToolbar();
          if (this.m_stakeoutPlaneButton == null)
          {
            this.m_stakeoutPlaneButton = this.m_UIFactory.CreateStakeoutPlanButton();
            this.m_stakeoutPlaneButton.Click += new EventHandler(this.m_stakeoutPlaneButton_Click);
          }
          this.m_leftToolBar.AddControl((IGCUIControl) this.m_stakeoutPlaneButton);
          this.m_mainForm.AddLeftbar(this.m_leftToolBar);
        }
        return;
      }
      // The FXL bar is built before the main left bar is prepared, and it is added to the form
      // before it.
      AddFXLLeftBar();
      if (this.m_leftToolBar == null)
        this.m_leftToolBar = this.m_UIFactory.GetToolbar();
      if (Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout))
      {
        if (this.m_stakeoutPlaneButton == null)
        {
          this.m_stakeoutPlaneButton = this.m_UIFactory.CreateStakeoutPlanButton();
          this.m_stakeoutPlaneButton.Click += new EventHandler(this.m_stakeoutPlaneButton_Click);
        }
        this.m_leftToolBar.AddControl((IGCUIControl) this.m_stakeoutPlaneButton);
      }
      // The offset toggle and edit buttons are created lazily and reused until RemoveLeftBars
      // disposes them.
      if (this.m_toggleOffsetPointButton == null)
      {
        this.m_toggleOffsetPointButton = this.m_UIFactory.CreateOffetPointButton();
        ((IGCBitmapButtonControl) this.m_toggleOffsetPointButton).Click += new EventHandler(this.m_toggleOffsetPointButton_Click);
      }
      if (this.m_offsetPointEditButton == null)
      {
        this.m_offsetPointEditButton = this.m_UIFactory.CreateOffetPointEditButton();
        this.m_offsetPointEditButton.Click += new EventHandler(this.m_offsetPointEditButton_Click);
      }
      // In offset mode the toggle starts pressed and the edit button is added ahead of it.
      if (this.m_referencePoint != null)
      {
        ((IGCBitmapButtonControl) this.m_toggleOffsetPointButton).Pressed = true;
        this.m_leftToolBar.AddControl((IGCUIControl) this.m_offsetPointEditButton);
      }
      this.m_leftToolBar.AddControl((IGCUIControl) this.m_toggleOffsetPointButton);
      if (this.m_leftToolBarForFxl != null)
        this.m_mainForm.AddLeftbar((IToolbar) this.m_leftToolBarForFxl);
      this.m_mainForm.AddLeftbar(this.m_leftToolBar);
    }

    protected override void RemoveLeftBars()
    {
      // The FXL bar is always destroyed. The stakeout button is disposed only while Stakeout is
      // licensed. The offset buttons are disposed whenever they exist, before the base removes the
      // remaining bars.
      this.DestroyFxlBar();
      bool bStakeout = Brimeto.SCS900.Data.DataManagement.GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout);
      if (bStakeout && this.m_stakeoutPlaneButton != null)
      {
        ((IDisposable) this.m_stakeoutPlaneButton).Dispose();
        this.m_stakeoutPlaneButton = null;
      }
      if (this.m_toggleOffsetPointButton != null)
      {
        ((IDisposable) this.m_toggleOffsetPointButton).Dispose();
        this.m_toggleOffsetPointButton = null;
      }
      if (this.m_offsetPointEditButton != null)
      {
        ((IDisposable) this.m_offsetPointEditButton).Dispose();
        this.m_offsetPointEditButton = null;
      }
      base.RemoveLeftBars();
    }

    protected override void siteMeasurementsClicked(object sender, EventArgs e)
    {
      // Leaving for site measurements drops offset mode.
      this.m_referencePoint = null;
      base.siteMeasurementsClicked(sender, e);
    }

    public override bool Activate(IFeature pPreviousMode)
    {
      // Coming from a POINT feature, its reference point is inherited unless this feature already
      // has one, so offset mode survives the switch.
      FEATURE_TYPE featureId = pPreviousMode.FeatureID;
      if (featureId == FEATURE_TYPE.C_FEATURE_TYPE_POINT)
      {
        if (this.m_referencePoint == null)
          this.m_referencePoint = (pPreviousMode as MeasurePointFeature).m_referencePoint;
      }
      if (!base.Activate(pPreviousMode))
        return false;
      // After base activation, the file's code attribute is set to the selected code only when it
      // exists in the file; otherwise it is cleared. Without code lists the selected code itself
      // is cleared.
      if (SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.Count > 0)
      {
        var buff = FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value;
        FxlCode code;
        if(!buff.IsEmpty() && SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(buff.ToString(), out code))
          SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute(buff.ToString());
        else
          SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute("");
      }
      else
      {
        var workflowQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
        workflowQuickModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetSelectedCode(), (NLSmartString) NLSmartString.Empty);
      }
      return true;
    }
  }
}
