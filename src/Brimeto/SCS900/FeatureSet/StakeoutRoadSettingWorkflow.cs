/*
 * Builds the road stakeout settings workflow as a chain of panel tasks. Each task shows controls
 * bound to parameters under Framework.WorkflowArgs, loads their current values when its panel is
 * created, and writes the user's choices back in OnValidateData. Combo box item order matters
 * because each selected index is stored directly as the parameter's integer value. When the
 * workflow is accepted, the feature's map is refreshed so the new settings take effect before the
 * base accept logic runs.
 */
using System;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;

using Framework = Brimeto.SCS900.Framework;

namespace Brimeto.SCS900.FeatureSet
{
  public class StakeoutRoadSettingWorkflow : FeaturePanelBasedWorkflow
  {
    public override NLSmartString WorkflowName
    {
      get { return SCS900Strings.Workflow_StakeoutRoadSetting; }
    }

    /// <summary>
    /// Refreshes the feature's map from the current settings and then defers to the base class,
    /// whose result decides whether the accept succeeds.
    /// </summary>
    protected override bool OnWorkflowAccept()
    {
      IFeature feature = (IFeature)this.Args.GetData(BaseWorkflowArgs.Feature_Data);

      // Apply feature map settings
      IGCMapManager mapManager = feature.MapManager;
      // Map updates are skipped when the feature has no map manager, but the base accept still
      // runs.
      if (mapManager != null)
      {
        // Update map settings
        mapManager.UpdateDesignElevations();
        // The coverage size comes from the measurement grid size setting, not from any value
        // edited in this workflow.
        mapManager.SetCoverageSize(Framework.WorkflowArgs.MeasurementSettingBaseArgs.GridSize.DoubleValue);
        // RedrawAll comes last so the redraw uses the updated elevations and coverage size.
        mapManager.RedrawAll();
      }

      return base.OnWorkflowAccept();
    }

    /// <summary>
    /// Every task shares this.Args. The links set the order the user moves through: station
    /// interval, auto-advance, tangent points, subgrade offset, then road view as the final task.
    /// </summary>
    public StakeoutRoadSettingWorkflow(IWorkflowArgs args)
      : base(args)
    {
      StationIntervalPanel StationIntervalPanel = new StationIntervalPanel(this.Args);
      AutoAdvanceTask AutoAdvanceTask = new AutoAdvanceTask(this.Args);
      TangentPointsTask TangentPointsTask = new TangentPointsTask(this.Args);
      SubgradeOffsetTask SubgradeOffsetTask = new SubgradeOffsetTask(this.Args);
      RoadViewTask RoadViewTask = new RoadViewTask(this.Args);

      base.AddInitialTask(StationIntervalPanel);

      base.AddTaskLink(StationIntervalPanel, AutoAdvanceTask);
      base.AddTaskLink(AutoAdvanceTask, TangentPointsTask);
      base.AddTaskLink(TangentPointsTask, SubgradeOffsetTask);
      base.AddTaskLink(SubgradeOffsetTask, RoadViewTask);

      base.SetFinalTask(RoadViewTask);
    }
  }
}

internal class GuideLineOffsetTask : WorkflowPanelTask
{
  /// <summary>
  /// Created in OnCreatePanel, so OnValidateData depends on the panel having been built first.
  /// </summary>
  private IGCEditableTextControl UIOffset;

  public GuideLineOffsetTask(IWorkflowArgs args)
    : base(args)
  {
  }

  public override NLSmartString TaskName
  {
    get { return SCS900Strings.Lbl_GuideLineOffset; }
  }

  protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
  {
    UIOffset = UIFactory.CreateEditableTextControl(true);
    UIOffset.ValueText = Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset.ValueWithUnit;
    UIOffset.LabelText = SCS900Strings.Lbl_GuideLineOffset;
    panel.AddControl(UIOffset);
    return true;
  }

  /// <summary>
  /// Writes the entered text to the offset parameter, then rejects negative results by putting the
  /// earlier number back. For example, with a stored 1.5 and an entry of -2, the parameter briefly
  /// holds -2, fails the check, and is reset to 1.5 with an error.
  /// </summary>
  protected override bool OnValidateData(out NLSmartString errorMsg)
  {
    bool isValid = true;
    errorMsg = null;

    try
    {
      // The current value is captured before overwriting so it can be restored if the new one is
      // rejected.
      double outValue = Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset.DoubleValue;
      //Save data
      base.SetParamValue(Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset, UIOffset.ValueText);
      if (Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset.DoubleValue < 0.0)
      {
        // Restore the previous value
        base.SetParamValue(Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadFeatureGuideLineOffset, NLSmartString.FromFixedText(outValue.ToString()));
        errorMsg = SCS900Strings.Err_NotAValidValue;
        isValid = false;
      }
    }
    catch (FormatException)
    {
      errorMsg = SCS900Strings.Err_NotAValidValue;
      isValid = false;
    }

    return isValid;
  }

  protected override bool OnAction()
  {
    return true;
  }
}

internal class SubgradeOffsetTask : WorkflowPanelTask
{
  private IGCComboBoxControl UIOffsetDirection;
  private IGCComboBoxControl UIOffsetType;
  private IGCEditableTextControl UIRoadSubGrade;

  public SubgradeOffsetTask(IWorkflowArgs args)
    : base(args)
  {
  }

  public override NLSmartString TaskName
  {
    get { return SCS900Strings.Lbl_SubgradeOffset; }
  }

  /// <summary>
  /// The sign of RoadSubgrade encodes the direction. A negative value means Below (index 1), and a
  /// zero or positive value means Above (index 0), so the text box only ever shows the magnitude.
  /// </summary>
  protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
  {
    // Roadway SubGrade
    UIRoadSubGrade = UIFactory.CreateEditableTextControl(true);
    UIRoadSubGrade.LabelText = SCS900Strings.Lbl_SubgradeOffset;
    UIRoadSubGrade.RefreshDisplay();
    panel.AddControl(UIRoadSubGrade);

    // Offset Direction
    UIOffsetDirection = UIFactory.CreateComboBoxControl();
    UIOffsetDirection.LabelText = SCS900Strings.Lbl_ApplySubgradeOffset;
    UIOffsetDirection.WidthType = UIControlWidthType.Full;
    UIOffsetDirection.AddItem(SCS900Strings.Value_Above);
    UIOffsetDirection.AddItem(SCS900Strings.Value_Below);
    panel.AddControl(UIOffsetDirection);

    UIOffsetType = UIFactory.CreateComboBoxControl();
    UIOffsetType.LabelText = SCS900Strings.OffsetMethod;
    UIOffsetType.WidthType = UIControlWidthType.Full;
    UIOffsetType.AddItem(SCS900Strings.Value_Vertical);
    UIOffsetType.AddItem(SCS900Strings.Value_Perpendicular);
    panel.AddControl(UIOffsetType);

    double roadSubGrade = Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
    // For example, a stored -0.3 is shown as 0.3 with Below selected, while 0.3 is shown as 0.3
    // with Above.
    if (roadSubGrade < 0.0)
    {
      roadSubGrade *= -1.0;
      UIOffsetDirection.SelectedIndex = 1;
    }
    else
    {
      UIOffsetDirection.SelectedIndex = 0;
    }

    UIRoadSubGrade.ValueText = Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade.Formatter.ToString(roadSubGrade);
    // Index 0 is vertical and 1 is perpendicular, matching the order of the items added above.
    UIOffsetType.SelectedIndex = Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue;

    return true;
  }

  /// <summary>
  /// Rebuilds the signed subgrade from the magnitude and direction. Entering 0.3 with Below
  /// selected stores -0.3. The direction index is also saved separately in RoadOffsetDirection.
  /// </summary>
  protected override bool OnValidateData(out NLSmartString errorMsg)
  {
    double roadSubGrade = Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.m_dFormatter.FromString(UIRoadSubGrade.ValueText.ToString());
    // The missing-value sentinel is left unnegated so it still matches NLConstants.MissingValue
    // later.
    if (roadSubGrade != NLConstants.MissingValue && UIOffsetDirection.SelectedIndex != 0)
    {
      roadSubGrade *= -1.0;
    }

    base.SetDoubleParamValue(Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadSubgrade, roadSubGrade);
    base.SetIntParamValue(Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetDirection, UIOffsetDirection.SelectedIndex);
    base.SetIntParamValue(Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadOffsetType, UIOffsetType.SelectedIndex);

    // Write logs
    IGCTaskSection tempSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_RoadSubgradeOffset, LoggerFlags.SingleLine);
    tempSection.AddSingleDistance(SCS900Strings.Log_SubgradeOffset, roadSubGrade, false);
    tempSection.AddText(SCS900Strings.Log_OffsetType, (UIOffsetType.SelectedIndex == 0) ? SCS900Strings.Value_Vertical : SCS900Strings.Value_Perpendicular);
    tempSection.Save();

    // This task always reports valid input, and no range check is applied to the subgrade.
    errorMsg = NLSmartString.Empty;

    return true;
  }

  protected override bool OnAction()
  {
    return true;
  }
}

internal class RoadViewTask : WorkflowPanelTask
{
  private IGCComboBoxControl UIViewSetting;

  public RoadViewTask(IWorkflowArgs args)
    : base(args)
  {
  }

  public override NLSmartString TaskName
  {
    get { return SCS900Strings.Lbl_RoadViewSetting; }
  }

  protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
  {
    UIViewSetting = UIFactory.CreateComboBoxControl();
    UIViewSetting.WidthType = UIControlWidthType.Full;
    UIViewSetting.LabelText = SCS900Strings.Lbl_RoadViewSetting;
    UIViewSetting.AddItem(SCS900Strings.Item_RoadView_UpStation);
    UIViewSetting.AddItem(SCS900Strings.Item_RoadView_DownStation);

    // The stored orientation is used as the index: 0 is up station, 1 is down station.
    UIViewSetting.SelectedIndex = Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue;
    panel.AddControl(UIViewSetting);

    return true;
  }

  /// <summary>
  /// Always succeeds and saves the selected index as the station orientation.
  /// </summary>
  protected override bool OnValidateData(out NLSmartString errorMsg)
  {
    errorMsg = null;
    base.SetIntParamValue(Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs.RoadStationOrientation, UIViewSetting.SelectedIndex);
    return true;
  }

  protected override bool OnAction()
  {
    return true;
  }
}

internal class AutoAdvanceTask : WorkflowPanelTask
{
  private IGCComboBoxControl UIAutoAdvance;

  public AutoAdvanceTask(IWorkflowArgs args)
    : base(args)
  {
  }

  public override NLSmartString TaskName
  {
    get { return SCS900Strings.Lbl_AutoAdvance; }
  }

  protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
  {
    UIAutoAdvance = UIFactory.CreateComboBoxControl();
    UIAutoAdvance.WidthType = UIControlWidthType.Full;
    UIAutoAdvance.LabelText = SCS900Strings.Lbl_AutoAdvance;
    UIAutoAdvance.AddItem(SCS900Strings.Value_No);
    UIAutoAdvance.AddItem(SCS900Strings.Item_AutoAdvance_ToNextStation);
    UIAutoAdvance.AddItem(SCS900Strings.Item_AutoAdvance_ToPrevStation);

    // StationAdvanceMethod values line up with the items: 0 means no auto-advance, 1 advances to
    // the next station, 2 to the previous one.
    UIAutoAdvance.SelectedIndex = Framework.WorkflowArgs.StakeoutSettingArgs.StationAdvanceMethod.IntValue;
    panel.AddControl(UIAutoAdvance);

    return true;
  }

  protected override bool OnValidateData(out NLSmartString errorMsg)
  {
    errorMsg = null;
    // Unlike the other combo tasks, the index is saved as a smart string through SetParamValue
    // rather than through SetIntParamValue.
    base.SetParamValue(Framework.WorkflowArgs.StakeoutSettingArgs.StationAdvanceMethod, NLSmartString.From(UIAutoAdvance.SelectedIndex));
    return true;
  }

  protected override bool OnAction()
  {
    return true;
  }
}

internal class TangentPointsTask : WorkflowPanelTask
{
  private IGCComboBoxControl UITPMethod;

  public TangentPointsTask(IWorkflowArgs args)
    : base(args)
  {
  }

  public override NLSmartString TaskName
  {
    get { return SCS900Strings.Lbl_TangentPoints; }
  }

  protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
  {
    UITPMethod = UIFactory.CreateComboBoxControl();
    UITPMethod.WidthType = UIControlWidthType.Full;
    UITPMethod.LabelText = SCS900Strings.Lbl_TangentPoints;
    UITPMethod.AddItem(SCS900Strings.Lbl_HorizontalOnly);
    UITPMethod.AddItem(SCS900Strings.Lbl_VerticalOnly);
    UITPMethod.AddItem(SCS900Strings.Lbl_HorizontalAndVertical);
    UITPMethod.AddItem(SCS900Strings.Value_NoReception);

    // The stored method indexes the four items: 0 horizontal only, 1 vertical only, 2 horizontal
    // and vertical, 3 the last option.
    UITPMethod.SelectedIndex = Framework.WorkflowArgs.StakeoutSettingArgs.TangentPointMethod.IntValue;
    panel.AddControl(UITPMethod);

    return true;
  }

  protected override bool OnValidateData(out NLSmartString errorMsg)
  {
    errorMsg = null;
    // Always succeeds. The index is written back as a smart string in the same order the items
    // were added.
    base.SetParamValue(Framework.WorkflowArgs.StakeoutSettingArgs.TangentPointMethod, NLSmartString.From(UITPMethod.SelectedIndex));
    return true;
  }

  /// <summary>
  /// All changes are committed during validation, so the action step has nothing left to do.
  /// </summary>
  protected override bool OnAction()
  {
    return true;
  }
}
