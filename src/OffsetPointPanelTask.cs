/*
 * Builds and validates the offset point settings panel. The layout depends on the total-station
 * flag. Without it, the single-measurement controls go straight onto the panel. With it, an offset
 * method combo is shown, and the single-measurement controls are tied to combo item 0 while the
 * use-elevation check is tied to item 1. Every control is prefilled from the shared static params
 * in OffsetPointWorkflowArgs. OnValidateData writes only the values for the chosen method back to
 * those params.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.FeatureSet.CommonControls;
using Brimeto.SCS900.Framework.Core;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Logging;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

internal class OffsetPointPanelTask : WorkflowPanelTask
{
  private IGCComboBoxControl offsetMethodCombo;
  private IGCComboBoxControl offsetDirectionCombo;
  private IGCCheckBoxGroupControl facingPointCheck;
  private IGCEditableTextControl horizontalOffsetText;
  private IGCEditableTextControl verticalOffsetText;
  private IGCCheckBoxGroupControl recordPointCheck;
  private SelectPointControl referencePointControl;
  /// <summary>
  /// Cached once in OnCreatePanel. OnValidateData relies on it to know which layout the user saw.
  /// </summary>
  private bool isTotalStation;
  private IGCCheckBoxGroupControl useElevationCheck;

  public OffsetPointPanelTask(IWorkflowArgs e)
    : base(e)
  {
  }

  public override NLSmartString TaskName
  {
    get
    {
      return SCS900Strings.OffsetPointSettings;
    }
  }

  protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
  {
    this.isTotalStation = ((OffsetPointWorkflowArgs) this.Args).IsTs;
    // The reference point selector accepts any non-null point, and it sends the task's cancel
    // event when the user backs out of it.
    this.referencePointControl = SelectPointControl.Create(UIFactory, this, new Func<IGCPoint, bool>(this.IsValidPoint), new Action(this.SendCancelEvent));
    // The reference point is restored by its saved name. If no point in the database has that
    // name, this yields null.
    this.referencePointControl.SelectedPoint = SCS900ShapeObjectDB.Instance.GetPointByName(OffsetPointWorkflowArgs.ReferencePoint.StringValue);
    if (this.isTotalStation)
    {
      // The instrument position is used as a fallback only when a total station is in use, no
      // saved point was found and the station setup is valid.
      if (this.referencePointControl.SelectedPoint == null)
      {
        if (InstrumentsInterface.TheInstruments.StationSetupValid)
        {
          NLLocation location = new NLLocation();
          string sMeasure = string.Empty;
          InstrumentsInterface.TheInstruments.GetCurrentInstrumentPt(out location, out sMeasure);
          IGCPoint selectedPoint = SCS900ShapeObjectDB.Instance.GetPointByName(sMeasure);
          // If the instrument point's name is not in the database, a stand-alone StakePoint is
          // built in memory at the instrument's location. For example, an empty name becomes the
          // instrument-point label.
          if (selectedPoint == null)
          {
            if (sMeasure == "")
              sMeasure = SCS900Strings.Lbl_InstrumentPt.ToString();
            selectedPoint = new StakePoint();
            ((INLPointLocation) selectedPoint).Location = location;
            selectedPoint.Name = sMeasure;
          }
          this.referencePointControl.SelectedPoint = selectedPoint;
        }
      }
    }
    this.referencePointControl.LabelText = SCS900Strings.Lbl_ReferencePoint;
    this.offsetMethodCombo = UIFactory.CreateComboBoxControl();
    this.offsetMethodCombo.AddItem((INLFormattableSmartString) SCS900Strings.SingleMeasurement);
    this.offsetMethodCombo.AddItem((INLFormattableSmartString) SCS900Strings.DualMeasurement);
    this.offsetMethodCombo.LabelText = SCS900Strings.OffsetMethod;
    // Without a total station, the combo is never added to the panel, so it is forced to item 0
    // (single measurement). With one, the saved method index is restored.
    this.offsetMethodCombo.SelectedIndex = !this.isTotalStation ? 0 : OffsetPointWorkflowArgs.OffsetMethod.IntValue;
    this.facingPointCheck = UIFactory.CreateCheckBoxGroupControl();
    this.facingPointCheck.AddCheckBox((INLFormattableSmartString) SCS900Strings.FacingRefence);
    this.facingPointCheck.SetChecked(0, OffsetPointWorkflowArgs.IsFacingPoint.BoolValue);
    this.useElevationCheck = UIFactory.CreateCheckBoxGroupControl();
    this.useElevationCheck.AddCheckBox((INLFormattableSmartString) SCS900Strings.Lbl_UseElevationFrom2ndShot);
    this.useElevationCheck.SetChecked(0, OffsetPointWorkflowArgs.UseElevation.BoolValue);
    this.offsetDirectionCombo = UIFactory.CreateComboBoxControl();
    this.offsetDirectionCombo.AddItem((INLFormattableSmartString) SCS900Strings.Forward);
    this.offsetDirectionCombo.AddItem((INLFormattableSmartString) SCS900Strings.Backward);
    this.offsetDirectionCombo.AddItem((INLFormattableSmartString) SCS900Strings.Left);
    this.offsetDirectionCombo.AddItem((INLFormattableSmartString) SCS900Strings.Right);
    this.offsetDirectionCombo.LabelText = SCS900Strings.HorizontalOffsetDirection;
    // The saved direction is an index into the item order above: Forward 0, Backward 1, Left 2,
    // Right 3.
    this.offsetDirectionCombo.SelectedIndex = OffsetPointWorkflowArgs.OffsetDirection.IntValue;
    this.offsetDirectionCombo.WidthType = UIControlWidthType.Narrow;
    this.horizontalOffsetText = UIFactory.CreateEditableTextControl(true);
    this.horizontalOffsetText.LabelText = SCS900Strings.Lbl_HorizontalOffset;
    // Offsets are shown as formatted text with units. OnValidateData parses that same text back
    // into the params.
    this.horizontalOffsetText.ValueText = OffsetPointWorkflowArgs.HOffset.ValueWithUnit;
    this.verticalOffsetText = UIFactory.CreateEditableTextControl(true);
    ((IGCLabeledControl) this.verticalOffsetText).LabelText = SCS900Strings.Lbl_VerticalOffset;
    this.verticalOffsetText.ValueText = OffsetPointWorkflowArgs.VOffset.ValueWithUnit;
    this.recordPointCheck = UIFactory.CreateCheckBoxGroupControl();
    this.recordPointCheck.AddCheckBox((INLFormattableSmartString) SCS900Strings.Recordmeasurepoint);
    this.recordPointCheck.SetChecked(0, OffsetPointWorkflowArgs.RecordPoint.BoolValue);
    // In this branch the method combo and the use-elevation check are created but never placed on
    // the panel.
    if (!this.isTotalStation)
    {
      panel.AddControl(this.referencePointControl.Control);
      panel.AddControl((IGCUIControl) this.offsetDirectionCombo);
      panel.AddControl((IGCUIControl) this.facingPointCheck);
      panel.AddControl((IGCUIControl) this.horizontalOffsetText);
      panel.AddControl((IGCUIControl) this.verticalOffsetText);
      panel.AddControl((IGCUIControl) this.recordPointCheck);
    }
    else
    {
      panel.AddControl((IGCUIControl) this.offsetMethodCombo);
      // The six single-measurement controls belong to combo item 0 and the use-elevation check to
      // item 1, so each method shows only its own inputs.
      this.offsetMethodCombo.AttachControls(0, new IGCUIControl[6]
      {
        this.referencePointControl.Control,
        (IGCUIControl) this.offsetDirectionCombo,
        (IGCUIControl) this.facingPointCheck,
        (IGCUIControl) this.horizontalOffsetText,
        (IGCUIControl) this.verticalOffsetText,
        (IGCUIControl) this.recordPointCheck
      });
      this.offsetMethodCombo.AttachControls(1, new IGCUIControl[1]
      {
        (IGCUIControl) this.useElevationCheck
      });
    }
    return true;
  }

  private bool IsValidPoint(IGCPoint e)
  {
    return e != null;
  }

  protected override bool OnValidateData(out NLSmartString errorMsg)
  {
    errorMsg = NLSmartString.Empty;
    // The method index is always saved. Without a total station it stays 0, because the combo is
    // hidden and was set to 0.
    this.SetIntParamValue(OffsetPointWorkflowArgs.OffsetMethod, this.offsetMethodCombo.SelectedIndex);
    // The single-measurement branch runs either without a total station or when item 0 is chosen.
    if (!this.isTotalStation || this.offsetMethodCombo.SelectedIndex == 0)
    {
      // Only a missing reference point fails validation. An instrument fallback point counts as
      // valid.
      if (this.referencePointControl.SelectedPoint == null)
      {
        errorMsg = SCS900Strings.Err_EnterValidPointName;
        return false;
      }
      // Only the name is stored. A temporary instrument point is not in the database, so on the
      // next panel the lookup by name returns null and the instrument fallback runs again.
      this.SetParamValue((Param) OffsetPointWorkflowArgs.ReferencePoint, (NLSmartString) NLSmartString.FromFixedText(this.referencePointControl.SelectedPoint.Name));
      this.SetIntParamValue(OffsetPointWorkflowArgs.OffsetDirection, this.offsetDirectionCombo.SelectedIndex);
      this.SetBoolParamValue(OffsetPointWorkflowArgs.IsFacingPoint, this.facingPointCheck.IsChecked(0));
      this.SetParamValue((Param) OffsetPointWorkflowArgs.HOffset, this.horizontalOffsetText.ValueText);
      this.SetParamValue((Param) OffsetPointWorkflowArgs.VOffset, this.verticalOffsetText.ValueText);
      this.SetBoolParamValue(OffsetPointWorkflowArgs.RecordPoint, this.recordPointCheck.IsChecked(0));
    }
    else
    {
      // For dual measurement only UseElevation is saved. The reference point, direction, offsets
      // and flags keep their earlier values.
      this.SetBoolParamValue(OffsetPointWorkflowArgs.UseElevation, this.useElevationCheck.IsChecked(0));
    }
    return true;
  }

  /// <summary>
  /// All settings are already saved in OnValidateData, so this step has nothing left to do and
  /// reports success.
  /// </summary>
  protected override bool OnAction()
  {
    return true;
  }
}
