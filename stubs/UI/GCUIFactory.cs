// Stand-in for the host application: the UI factory (IGCUIFactory) and its headless implementation.
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.UI
{
    /// <summary>Makes the controls of panels and shows messages.</summary>
    public partial interface IGCUIFactory
    {
        IApplication Application { get; }

        bool IsPortrait { get; }

        bool BlinkGpsOutOfToleranceOn { get; set; }

        bool BlinkGpsOutOfToleranceNow { get; set; }

        bool BlinkActivePlusFreezingModeOn { get; set; }

        bool BlinkActivePlusFreezingModeNow { get; set; }

        IGCForm GetActiveForm();

        IGCMainForm GetMainForm();

        IGCEditableTextControl CreateEditableTextControl(bool updatable = false, bool lineBreakingDisabled = false);

        IGCEditableTextControl CreatePointNameEditControl();

        IGCEditableTextControl CreatePointCodeEditControl();

        IGCEditableTextControl CreateEulaTextBox();

        IGCEditableTextControl CreateLogTextBox();

        IGCStaticTextControl CreateStaticTextControl();

        IGCStaticTextControl CreateDialogStaticTextControl();

        IGCStaticSpacerControl CreateStaticSpacerControl();

        IGCStaticVerticalSpacerControl CreateStaticVerticalSpacerControl(int height);

        IGCStaticNewLineControl CreateStaticNewLineControl();

        IGCCompoundControl CreateCompoundControl();

        IGCComboBoxControl CreateComboBoxControl();

        IGCComboBoxControl CreateComboBoxControl(NLSmartString label);

        IGCDropDownMenuControl CreateDropDownMenuControl();

        IGCCheckBoxGroupControl CreateCheckBoxGroupControl();

        IGCRadioButtonGroupControl CreateRadioButtonGroupControl();

        IGCButtonGroupControl CreateButtonGroupControl();

        IGCClickableTextControl CreateClickableTextControl();

        IGCLabeledValueControl CreateLabeledValueControl(NLSmartString label, IGCUIControl control);

        IGCListViewControl CreateListViewControl();

        IGCListViewControl CreateFxlCodeListControl();

        IGCListViewControl CreateMachineEditListControl();

        IGCListBoxControl CreateListBoxControl();

        IGCEnterSlopeControl CreateEnterSlopeControl(bool first, bool second = false, bool showSlopeValue = true, bool showElevation = true, bool showVerticalDistance = true, bool showSurfaceElevation = true);

        IGCEnterPressureControl CreateEnterPressureControl(PressureUnits unit);

        IGCEnterTemperatureControl CreateEnterTemperatureControl(TemperatureUnits unit);

        IGCEnterBearingOrAzimuthControl CreateEnterBearingOrAzimuthControl();

        IGCEnterHeightOrElevationControl CreateEnterHeightOrElevationControl(DoubleValueType type);

        IGCEnterStationControl CreateEnterStationControl();

        IGCBitmapControl CreateBitmapControl();

        IGCBitmapControl CreateAntennaBitmapControl();

        IGCBitmapControl CreateTargetBitmapControl();

        IGCBitmapControl CreateSetTargetIdBitmap1Control();

        IGCBitmapControl CreateSetTargetIdBitmap2Control();

        IGCClickableBitmapControl CreateClickableBitmapControl(NLSmartBitmap bitmap, UIActionBrimeto action);

        IGCBitmapButtonControl CreateBitmapButtonControl(UIBitmapButton button, bool hasBorder = true);

        IGCBitmapButtonControl CreatePointListButtonControl(bool hasBorder = true);

        IGCBitmapButtonControl CreateReverseLineButtonControl();

        IGCBitmapButtonControl CreateWorkflowSettingsBitmapControl();

        IGCBitmapButtonControl CreateFileBrowseBitmapControl();

        IGCBitmapButtonControl CreateViewPhotoBitmapControl();

        IGCBitmapButtonControl CreateCameraBitmapControl();

        Brimeto.SCS900.Framework.Data.IGCDataGrid CreateDataGrid();

        IGCSortableDataGrid CreateSortableDataGrid();

        IGCBitmapButtonControl CreateUpButton();

        IGCBitmapButtonControl CreateDownButton();

        IGCBitmapButtonControl CreateHomeButton();

        IGCBitmapButtonControl CreateCancelButton();

        IGCBitmapButtonControl CreateEnterButton();

        IGCBitmapButtonControl CreateFeatureButton();

        IGCBitmapButtonControl CreateStakeoutPlanButton();

        IGCBitmapButtonControl CreateStakeoutLineSettingsButton();

        IGCBitmapButtonControl CreateStakeoutRoadSettingsButton();

        IGCBitmapButtonControl CreateOffsetLineButton();

        IGCBitmapButtonControl CreateOffetPointEditButton();

        IGCBitmapButtonControl CreateCloseLineButton();

        IGCStickyBitmapButtonControl CreateOffetPointButton();

        IGCStickyBitmapButtonControl CreateSelectExistingLineButton();

        IGCStickyBitmapButtonControl CreateRoadCustomFeatureStartPointButton();

        IGCStickyBitmapButtonControl CreateRoadCustomFeatureEndPointButton();

        IGCStickyBitmapButtonControl CreateRoadCustomFeatureSelectSegmentButton();

        IGCMenuItem CreateMenuItem(NLSmartString text, string icon, int group, EventHandler handler);

        NLSmartBitmap ScaleBitmap(NLSmartBitmap bitmap);

        NLSmartBitmap ScaleBitmapWithExtraScaleFactor(NLSmartBitmap bitmap, double scaleFactor);

        NLSmartBitmap ScaleClickableBitmapWithExtraScaleFactor(NLSmartBitmap bitmap, double scaleFactor);

        int GetMapPenWidth(UIMapPenWidth width);

        void KillKeyboard();

        MessageBoxResultType ShowMessageBox(NLSmartString message, MessageBoxType type);

        MessageBoxResultType ShowMessageBox(NLSmartString title, NLSmartString message, MessageBoxType type);

        MessageBoxResultType ShowMessageBox(NLSmartString title, NLSmartString message, MessageBoxType type, ref bool shown);

        void ShowErrorMessage(NLSmartString message);

        void ShowInfoMessage(NLSmartString message);

        void ShowInfoMessage(NLSmartString message, ref bool removed);

        IFloatingMessageBox ShowFloatingMessageBox(NLSmartString message, bool headerNeeded = false, bool isModal = false);

        bool IsShowingMessageBox();

        bool IsShowingWaitMessageBox();
    }

    /// <summary>A message shown through the factory, and the answer it gave.</summary>
    public class ShownMessage
    {
        /// <summary>MessageBox, Error, Info or Floating.</summary>
        public string Kind { get; set; }

        public NLSmartString Title { get; set; }

        public NLSmartString Text { get; set; }

        public MessageBoxType Type { get; set; }

        public MessageBoxResultType Answer { get; set; }

        /// <summary>The floating message box shown (null for the other kinds), which a user can tap.</summary>
        public GCFloatingMessageBox Floating { get; set; }

        public override string ToString()
        {
            string title = Title == null || Title.IsEmpty() ? string.Empty : Title + ": ";
            return Kind + " [" + Type + "] " + title + Text + (Kind == "MessageBox" ? " -> " + Answer : string.Empty);
        }
    }

    /// <summary>
    /// The headless UI factory: makes plain controls, records every message shown in
    /// <see cref="Messages"/> and answers questions with <see cref="Answer"/>.
    /// </summary>
    public partial class GCUIFactory : IGCUIFactory
    {
        private readonly GCForm activeForm = new GCForm();

        public GCUIFactory(IApplication application = null, IGCMainForm mainForm = null)
        {
            Application = application ?? new Brimeto.SCS900.Framework.Application.StandInApplication();
            MainForm = mainForm;
        }

        /// <summary>Every message shown, oldest first.</summary>
        public static List<ShownMessage> Messages { get; } = new List<ShownMessage>();

        /// <summary>
        /// The answer message boxes give; null gives the affirmative answer of the box
        /// (OK, Yes, Right, SmartYes, Retry).
        /// </summary>
        public static MessageBoxResultType? Answer { get; set; }

        /// <summary>The answers the next message boxes give, one a box in turn, before <see cref="Answer"/>.</summary>
        public static Queue<MessageBoxResultType> NextAnswers { get; } = new Queue<MessageBoxResultType>();

        public IApplication Application { get; set; }

        public IGCMainForm MainForm { get; set; }

        public bool IsPortrait { get; set; }

        public bool BlinkGpsOutOfToleranceOn { get; set; }

        public bool BlinkGpsOutOfToleranceNow { get; set; }

        public bool BlinkActivePlusFreezingModeOn { get; set; }

        public bool BlinkActivePlusFreezingModeNow { get; set; }

        public GCExpandablePanel CreateExpandablePanel()
        {
            return new GCExpandablePanel();
        }

        public IGCForm GetActiveForm()
        {
            return activeForm;
        }

        public IGCMainForm GetMainForm()
        {
            return MainForm;
        }

        public IGCEditableTextControl CreateEditableTextControl(bool updatable = false, bool lineBreakingDisabled = false)
        {
            return new GCEditableTextControl(updatable, lineBreakingDisabled);
        }

        public IGCEditableTextControl CreatePointNameEditControl()
        {
            return new GCEditableTextControl();
        }

        public IGCEditableTextControl CreatePointCodeEditControl()
        {
            return new GCEditableTextControl();
        }

        public IGCEditableTextControl CreateEulaTextBox()
        {
            return new GCEditableTextControl { ReadOnly = true };
        }

        public IGCEditableTextControl CreateLogTextBox()
        {
            return new GCEditableTextControl { ReadOnly = true };
        }

        public IGCStaticTextControl CreateStaticTextControl()
        {
            return new GCStaticTextControl();
        }

        public IGCStaticTextControl CreateDialogStaticTextControl()
        {
            return new GCStaticTextControl();
        }

        public IGCStaticSpacerControl CreateStaticSpacerControl()
        {
            return new GCStaticSpacerControl();
        }

        public IGCStaticVerticalSpacerControl CreateStaticVerticalSpacerControl(int height)
        {
            return new GCStaticSpacerControl { Height = height };
        }

        public IGCStaticNewLineControl CreateStaticNewLineControl()
        {
            return new GCStaticNewLineControl();
        }

        public IGCCompoundControl CreateCompoundControl()
        {
            return new GCCompoundControl();
        }

        public IGCComboBoxControl CreateComboBoxControl()
        {
            return new GCComboBoxControl();
        }

        public IGCComboBoxControl CreateComboBoxControl(NLSmartString label)
        {
            return new GCComboBoxControl(label);
        }

        public IGCDropDownMenuControl CreateDropDownMenuControl()
        {
            return new GCDropDownMenuControl();
        }

        public IGCCheckBoxGroupControl CreateCheckBoxGroupControl()
        {
            return new GCCheckBoxGroupControl();
        }

        public IGCRadioButtonGroupControl CreateRadioButtonGroupControl()
        {
            return new GCRadioButtonGroupControl();
        }

        public IGCButtonGroupControl CreateButtonGroupControl()
        {
            return new GCButtonGroupControl();
        }

        public IGCClickableTextControl CreateClickableTextControl()
        {
            return new GCClickableTextControl();
        }

        public IGCLabeledValueControl CreateLabeledValueControl(NLSmartString label, IGCUIControl control)
        {
            return new GCLabeledValueControl(label, control);
        }

        public IGCListViewControl CreateListViewControl()
        {
            return new GCListViewControl();
        }

        public IGCListViewControl CreateFxlCodeListControl()
        {
            return new GCListViewControl();
        }

        public IGCListViewControl CreateMachineEditListControl()
        {
            return new GCListViewControl();
        }

        public IGCListBoxControl CreateListBoxControl()
        {
            return new GCListBoxControl();
        }

        public IGCEnterSlopeControl CreateEnterSlopeControl(bool first, bool second = false, bool showSlopeValue = true, bool showElevation = true, bool showVerticalDistance = true, bool showSurfaceElevation = true)
        {
            return new GCEnterSlopeControl(first, second, showSlopeValue, showElevation, showVerticalDistance, showSurfaceElevation);
        }

        public IGCEnterPressureControl CreateEnterPressureControl(PressureUnits unit)
        {
            return new GCEnterPressureControl(unit);
        }

        public IGCEnterTemperatureControl CreateEnterTemperatureControl(TemperatureUnits unit)
        {
            return new GCEnterTemperatureControl(unit);
        }

        public IGCEnterBearingOrAzimuthControl CreateEnterBearingOrAzimuthControl()
        {
            return new GCEnterBearingOrAzimuthControl();
        }

        public IGCEnterHeightOrElevationControl CreateEnterHeightOrElevationControl(DoubleValueType type)
        {
            return new GCEnterHeightOrElevationControl(type);
        }

        public IGCEnterStationControl CreateEnterStationControl()
        {
            return new GCEnterStationControl();
        }

        public IGCBitmapControl CreateBitmapControl()
        {
            return new GCBitmapControl();
        }

        public IGCBitmapControl CreateAntennaBitmapControl()
        {
            return new GCBitmapControl();
        }

        public IGCBitmapControl CreateTargetBitmapControl()
        {
            return new GCBitmapControl();
        }

        public IGCBitmapControl CreateSetTargetIdBitmap1Control()
        {
            return new GCBitmapControl();
        }

        public IGCBitmapControl CreateSetTargetIdBitmap2Control()
        {
            return new GCBitmapControl();
        }

        public IGCClickableBitmapControl CreateClickableBitmapControl(NLSmartBitmap bitmap, UIActionBrimeto action)
        {
            GCBitmapControl control = new GCBitmapControl { Action = action };
            control.SetBitmap(bitmap, true, action.ToString());
            return control;
        }

        public IGCBitmapButtonControl CreateBitmapButtonControl(UIBitmapButton button, bool hasBorder = true)
        {
            return new GCBitmapButtonControl(button, hasBorder);
        }

        public IGCBitmapButtonControl CreatePointListButtonControl(bool hasBorder = true)
        {
            return new GCBitmapButtonControl(UIBitmapButton.List_List, hasBorder);
        }

        public IGCBitmapButtonControl CreateReverseLineButtonControl()
        {
            return Button(nameof(CreateReverseLineButtonControl));
        }

        public IGCBitmapButtonControl CreateWorkflowSettingsBitmapControl()
        {
            return new GCBitmapButtonControl(UIBitmapButton.Settings);
        }

        public IGCBitmapButtonControl CreateFileBrowseBitmapControl()
        {
            return new GCBitmapButtonControl(UIBitmapButton.BROWSE);
        }

        public IGCBitmapButtonControl CreateViewPhotoBitmapControl()
        {
            return Button(nameof(CreateViewPhotoBitmapControl));
        }

        public IGCBitmapButtonControl CreateCameraBitmapControl()
        {
            return Button(nameof(CreateCameraBitmapControl));
        }

        public Brimeto.SCS900.Framework.Data.IGCDataGrid CreateDataGrid()
        {
            return new GCDataGrid();
        }

        public IGCSortableDataGrid CreateSortableDataGrid()
        {
            return new GCSortableDataGrid();
        }

        public IGCBitmapButtonControl CreateUpButton()
        {
            return new GCBitmapButtonControl(UIBitmapButton.Up);
        }

        public IGCBitmapButtonControl CreateDownButton()
        {
            return new GCBitmapButtonControl(UIBitmapButton.Down);
        }

        public IGCBitmapButtonControl CreateHomeButton()
        {
            return Button(nameof(CreateHomeButton));
        }

        public IGCBitmapButtonControl CreateCancelButton()
        {
            return Button(nameof(CreateCancelButton));
        }

        public IGCBitmapButtonControl CreateEnterButton()
        {
            return Button(nameof(CreateEnterButton));
        }

        public IGCBitmapButtonControl CreateFeatureButton()
        {
            return Button(nameof(CreateFeatureButton));
        }

        public IGCBitmapButtonControl CreateStakeoutPlanButton()
        {
            return Button(nameof(CreateStakeoutPlanButton));
        }

        public IGCBitmapButtonControl CreateStakeoutLineSettingsButton()
        {
            return Button(nameof(CreateStakeoutLineSettingsButton));
        }

        public IGCBitmapButtonControl CreateStakeoutRoadSettingsButton()
        {
            return Button(nameof(CreateStakeoutRoadSettingsButton));
        }

        public IGCBitmapButtonControl CreateOffsetLineButton()
        {
            return Button(nameof(CreateOffsetLineButton));
        }

        public IGCBitmapButtonControl CreateOffetPointEditButton()
        {
            return Button(nameof(CreateOffetPointEditButton));
        }

        public IGCBitmapButtonControl CreateCloseLineButton()
        {
            return new GCBitmapButtonControl(UIBitmapButton.CloseLine);
        }

        public IGCStickyBitmapButtonControl CreateOffetPointButton()
        {
            return Sticky(nameof(CreateOffetPointButton));
        }

        public IGCStickyBitmapButtonControl CreateSelectExistingLineButton()
        {
            return Sticky(nameof(CreateSelectExistingLineButton));
        }

        public IGCStickyBitmapButtonControl CreateRoadCustomFeatureStartPointButton()
        {
            return Sticky(nameof(CreateRoadCustomFeatureStartPointButton));
        }

        public IGCStickyBitmapButtonControl CreateRoadCustomFeatureEndPointButton()
        {
            return Sticky(nameof(CreateRoadCustomFeatureEndPointButton));
        }

        public IGCStickyBitmapButtonControl CreateRoadCustomFeatureSelectSegmentButton()
        {
            return Sticky(nameof(CreateRoadCustomFeatureSelectSegmentButton));
        }

        public IGCMenuItem CreateMenuItem(NLSmartString text, string icon, int group, EventHandler handler)
        {
            return new GCMenuItem(text, icon, group, handler);
        }

        /// <summary>The headless screen has scale 1: the bitmap as it is.</summary>
        public NLSmartBitmap ScaleBitmap(NLSmartBitmap bitmap)
        {
            return bitmap;
        }

        public NLSmartBitmap ScaleBitmapWithExtraScaleFactor(NLSmartBitmap bitmap, double scaleFactor)
        {
            if (bitmap == null || scaleFactor == 1.0)
            {
                return bitmap;
            }

            int width = Math.Max(1, (int)Math.Round(bitmap.Width * scaleFactor));
            int height = Math.Max(1, (int)Math.Round(bitmap.Height * scaleFactor));
            return new NLSmartBitmap(width, height);
        }

        public NLSmartBitmap ScaleClickableBitmapWithExtraScaleFactor(NLSmartBitmap bitmap, double scaleFactor)
        {
            return ScaleBitmapWithExtraScaleFactor(bitmap, scaleFactor);
        }

        public int GetMapPenWidth(UIMapPenWidth width)
        {
            return (int)width;
        }

        public void KillKeyboard()
        {
        }

        public MessageBoxResultType ShowMessageBox(NLSmartString message, MessageBoxType type)
        {
            return ShowMessageBox(NLSmartString.Empty, message, type);
        }

        public MessageBoxResultType ShowMessageBox(NLSmartString title, NLSmartString message, MessageBoxType type)
        {
            MessageBoxResultType answer = NextAnswers.Count > 0 ? NextAnswers.Dequeue() : Answer ?? Affirmative(type);
            Messages.Add(new ShownMessage { Kind = "MessageBox", Title = title, Text = message, Type = type, Answer = answer });
            return answer;
        }

        /// <summary>Shows the box once: not again while <paramref name="shown"/> is set.</summary>
        public MessageBoxResultType ShowMessageBox(NLSmartString title, NLSmartString message, MessageBoxType type, ref bool shown)
        {
            if (shown)
            {
                return MessageBoxResultType.None;
            }

            shown = true;
            MessageBoxResultType answer = ShowMessageBox(title, message, type);
            shown = false;
            return answer;
        }

        public void ShowErrorMessage(NLSmartString message)
        {
            Messages.Add(new ShownMessage { Kind = "Error", Text = message, Type = MessageBoxType.Error, Answer = MessageBoxResultType.OK });
        }

        public void ShowInfoMessage(NLSmartString message)
        {
            Messages.Add(new ShownMessage { Kind = "Info", Text = message, Type = MessageBoxType.Information, Answer = MessageBoxResultType.OK });
        }

        /// <summary>The info box is closed at once: <paramref name="removed"/> is set.</summary>
        public void ShowInfoMessage(NLSmartString message, ref bool removed)
        {
            ShowInfoMessage(message);
            removed = true;
        }

        public IFloatingMessageBox ShowFloatingMessageBox(NLSmartString message, bool headerNeeded = false, bool isModal = false)
        {
            ShownMessage shown = new ShownMessage { Kind = "Floating", Text = message, Type = MessageBoxType.Information, Answer = MessageBoxResultType.None };
            Messages.Add(shown);
            shown.Floating = new GCFloatingMessageBox(shown);
            return shown.Floating;
        }

        /// <summary>Message boxes answer at once: none is ever showing.</summary>
        public bool IsShowingMessageBox()
        {
            return false;
        }

        public bool IsShowingWaitMessageBox()
        {
            return false;
        }

        private static MessageBoxResultType Affirmative(MessageBoxType type)
        {
            switch ((MessageBoxType)((int)type & 0x0F))
            {
                case MessageBoxType.YesNo:
                case MessageBoxType.YesNoCancel:
                    return MessageBoxResultType.Yes;
                case MessageBoxType.SmartYesNo:
                    return MessageBoxResultType.SmartYes;
                case MessageBoxType.RightLeft:
                    return MessageBoxResultType.Right;
                case MessageBoxType.RetryCancelButtons:
                    return MessageBoxResultType.Retry;
                case MessageBoxType.Cancel:
                    return MessageBoxResultType.Cancel;
                default:
                    return MessageBoxResultType.OK;
            }
        }

        private static GCBitmapButtonControl Button(string name)
        {
            return new GCBitmapButtonControl(UIBitmapButton.Button_None) { Text = NLSmartString.FromFixedText(name.Replace("Create", string.Empty)) };
        }

        private static GCBitmapButtonControl Sticky(string name)
        {
            GCBitmapButtonControl button = Button(name);
            button.IsStickyButton = true;
            return button;
        }
    }
}
