// Stand-in for the host application: the control interfaces of the host UI (Brimeto.SCS900.UI).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;

namespace Brimeto.SCS900.UI
{
    /// <summary>Raised by check box, radio button and button groups with the index clicked.</summary>
    public delegate void ItemClickHandler(int id);

    /// <summary>Raised when an entry is about to be taken.</summary>
    public delegate void DataVerificationEventHandler(object sender, DataVerificationEventArgs e);

    /// <summary>The entry being checked.</summary>
    public class DataVerificationEventArgs : EventArgs
    {
        public DataVerificationEventArgs(NLSmartString value)
        {
            Value = value;
        }

        public NLSmartString Value { get; }
    }

    /// <summary>A window of the host (the active form, a dialog's owner).</summary>
    public interface IGCForm
    {
        Form WinForm { get; }

        IAsyncResult BeginInvoke(Delegate method);

        /// <summary>A picture of the window, drawn behind a dialog.</summary>
        NLSmartBitmap GetAsBackground();
    }

    /// <summary>Every control of a panel.</summary>
    public interface IGCUIControl
    {
        bool Enabled { get; set; }

        bool Visible { get; set; }

        bool VisibleInLayout { get; set; }

        int AutoWidth { get; set; }

        int Height { get; set; }

        void RefreshDisplay();

        void Focus();

        void Update();

        /// <summary>Runs the method on the control's thread (headless: at once).</summary>
        IAsyncResult BeginInvoke(Delegate method);
    }

    /// <summary>The panel of a workflow task: the controls in the order added.</summary>
    public interface IGCExpandablePanel
    {
        void AddTable(GCGUIControlTable table, IGCUIFactory factory);

        bool ShouldHideTitle { get; set; }

        event KeyEventHandler KeyDown;

        event KeyEventHandler KeyUp;

        void AddControl(IGCUIControl control);

        void SetMainControl(IGCUIControl control, bool fill);

        void RemoveAllControls();

        void RefreshDisplay();
    }

    /// <summary>A row that holds controls to the left and to the right.</summary>
    public interface IGCCompoundControl : IGCUIControl
    {
        bool ShouldShowDivider { get; set; }

        void AddLeftControl(IGCUIControl control);

        void AddRightControl(IGCUIControl control);

        bool ContainsControl(IGCUIControl control);

        void RemoveAllControls();
    }

    /// <summary>A label with a value the user types.</summary>
    public interface IGCEditableTextControl : IGCLabeledControl, IGCEditableValueControl
    {
        NLSmartString ValueText { get; set; }

        IGCUIControl LabeledBy { get; set; }

        int MaxLength { get; set; }

        bool ReadOnly { get; set; }

        bool TabStop { get; set; }

        Color ValueTextColor { get; set; }

        event EventHandler TextChanged;

        event EventHandler ValueEdited;

        event EventHandler ValueEditing;

        event DataVerificationEventHandler OnVerifyData;

        void AddBitmapButton(IGCBitmapButtonControl button);

        void AddRightSideControl(IGCUIControl control);
    }

    /// <summary>A text shown to the user, with an optional label.</summary>
    public interface IGCStaticTextControl : IGCUIControl
    {
        NLSmartString StaticText { get; set; }

        NLSmartString StaticTextLabel { get; set; }

        bool HasBorder { get; set; }

        bool IsMultiLine { get; set; }

        Color TextColor { get; set; }

        UIFontType TextFontType { get; set; }
    }

    /// <summary>A blank space between controls.</summary>
    public interface IGCStaticSpacerControl : IGCUIControl
    {
    }

    /// <summary>A blank space of a given height.</summary>
    public interface IGCStaticVerticalSpacerControl : IGCStaticSpacerControl
    {
    }

    /// <summary>A control whose value box can be aligned.</summary>
    public interface IGCEditableValueControl : IGCUIControl
    {
        bool LeftAlignBox { get; set; }
    }

    /// <summary>A line break in the layout.</summary>
    public interface IGCStaticNewLineControl : IGCUIControl
    {
    }

    /// <summary>A button showing a picture (and a text).</summary>
    public interface IGCBitmapButtonControl : IGCUIControl
    {
        UIBitmapButton ButtonType { get; }

        NLSmartString Text { get; set; }

        NLSmartBitmap Image { get; }

        Color TextColor { get; set; }

        bool HasBorder { get; set; }

        bool IsStickyButton { get; set; }

        bool Pressed { get; set; }

        bool ClickEnabled { get; set; }

        object ParentControl { get; }

        Rectangle ClientRectangle { get; }

        event EventHandler Click;

        void PerformButtonClick();

        Point PointToClient(Point point);

        void BringToFront();

        void Invalidate();

        void Invalidate(Rectangle rectangle);

        void Dispose();
    }

    /// <summary>A picture button that stays pressed until pressed again.</summary>
    public interface IGCStickyBitmapButtonControl : IGCBitmapButtonControl
    {
    }

    /// <summary>A list of choices of which one is selected.</summary>
    public interface IGCComboBoxControl : IGCUIControl
    {
        NLSmartString LabelText { get; set; }

        UIControlWidthType WidthType { get; set; }

        IEnumerable<INLFormattableSmartString> Items { get; }

        int SelectedIndex { get; set; }

        INLFormattableSmartString SelectedItem { get; set; }

        bool AutoPopupInTask { get; set; }

        bool FavoriteEnabled { get; set; }

        event EventHandler OnSelectedItemChanged;

        event EventHandler OnBeforeShowDropDown;

        int AddItem(INLFormattableSmartString item);

        /// <summary>Adds an item marked as a favourite and/or disabled, optionally followed by a separator.</summary>
        int AddItem(INLFormattableSmartString item, bool favorite, bool disabled, bool separator = false);

        int AddItem(INLFormattableSmartString item, bool isFavorite, bool isSorted);

        void RemoveAll();

        void AttachControls(int index, params IGCUIControl[] controls);

        void AttachControls(int index, Func<IGCUIControl[]> createControls);

        void AddBitmapButton(IGCBitmapButtonControl button);
    }

    /// <summary>A drop-down menu of texts of which one is selected.</summary>
    public interface IGCDropDownMenuControl : IGCUIControl
    {
        NLSmartString ValueText { get; set; }

        UIControlWidthType WidthType { get; set; }

        TextDisplayPositionType TextDisplayPositionType { get; set; }

        int SelectedIndex { get; set; }

        INLFormattableSmartString SelectedItem { get; }

        event EventHandler OnSelectedItemChanged;

        int AddItem(INLFormattableSmartString item);

        void RemoveItem(INLFormattableSmartString item);

        void RemoveAll();
    }

    /// <summary>A group of check boxes, each checked or not.</summary>
    public interface IGCCheckBoxGroupControl : IGCUIControl
    {
        event ItemClickHandler ItemClick;

        int AddCheckBox(INLFormattableSmartString text);

        int AddCheckBox(INLFormattableSmartString text, int widthPercent);

        void SetChecked(int index, bool isChecked);

        bool IsChecked(int index);

        void AttachControls(int index, params IGCUIControl[] controls);
    }

    /// <summary>A group of radio buttons of which one is selected.</summary>
    public interface IGCRadioButtonGroupControl : IGCUIControl
    {
        int SelectedIndex { get; set; }

        INLFormattableSmartString SelectedItem { get; set; }

        event ItemClickHandler ItemClick;

        int AddRadioButton(INLFormattableSmartString text);

        void EnableRadioButton(int index, bool enable);

        void AttachControls(int index, params IGCUIControl[] controls);
    }

    /// <summary>A row of text buttons.</summary>
    public interface IGCButtonGroupControl : IGCUIControl
    {
        int Width { get; set; }

        bool VisibleInLayoutButHide { get; set; }

        int AddButton(NLSmartString text, EventHandler handler);

        void ChangeButtonText(int index, NLSmartString text);

        void EnableButton(int index, bool enabled);

        void SetButtonGrid(int columns);

        void SetExtraYMargin(int margin);
    }

    /// <summary>A label whose value is a text the user can click.</summary>
    public interface IGCClickableTextControl : IGCLabeledControl
    {
        NLSmartString ValueText { get; set; }

        event EventHandler ButtonClicked;
    }

    /// <summary>A picture.</summary>
    public interface IGCBitmapControl : IGCUIControl
    {
        NLSmartBitmap SmartBitmap { get; }

        Size Size { get; set; }

        StringAlignment Alignment { get; set; }

        bool DisablePaintBackground { get; set; }

        void SetBitmap(NLSmartBitmap bitmap, bool scaled, string name = null);

        void DestroyBitmap();

        void SetRefreshAfterNotify(bool refresh);

        void SetRegionBitmapIndex(int region, int index);

        void SetRegionClickEventHandler(int region, EventHandler handler);
    }

    /// <summary>A picture with regions the user can click.</summary>
    public interface IGCClickableBitmapControl : IGCBitmapControl
    {
        void EnableRegionClick(int region, bool enabled);
    }

    /// <summary>A label in front of another control.</summary>
    public interface IGCLabeledValueControl : IGCLabeledControl
    {
        bool DisplayCheckbox { get; set; }

        bool Checked { get; set; }
    }

    /// <summary>Entry of a slope, a vertical distance or an elevation.</summary>
    public interface IGCEnterSlopeControl : IGCUIControl
    {
        double Slope { get; set; }

        double VDist { get; set; }

        double Elevation { get; set; }

        double SurfaceElevation { get; set; }

        SlopeMethod SlopeMethodValue { get; set; }

        IGCUIControl LabeledBy { get; set; }

        event Action<SlopeMethod> OnSlopeMethodChanged;

        void LinkSlopeMethod(IGCEnterSlopeControl other);

        bool RecalculateSlope();

        bool RecalculateSlopeForTies();
    }

    /// <summary>Entry of a number in a unit.</summary>
    public interface IGCEnterNumberControl : IGCLabeledControl
    {
        event EventHandler TextChanged;

        event EventHandler ValueEdited;

        void SetValue(double value);

        bool Parse(out double value);
    }

    /// <summary>Entry of an atmospheric pressure in its unit.</summary>
    public interface IGCEnterPressureControl : IGCEnterNumberControl
    {
        PressureUnits GetCurrentUnit();
    }

    /// <summary>Entry of a temperature in its unit.</summary>
    public interface IGCEnterTemperatureControl : IGCEnterNumberControl
    {
        TemperatureUnits GetCurrentUnit();
    }

    /// <summary>Entry of a bearing or azimuth (radians, shown in degrees).</summary>
    public interface IGCEnterBearingOrAzimuthControl : IGCEnterNumberControl
    {
        void EnablePickOrMeasurePointButton(Action handler);
    }

    /// <summary>Entry of a height or an elevation, the user choosing which.</summary>
    public interface IGCEnterHeightOrElevationControl : IGCLabeledControl
    {
        event EventHandler ValueEditing;

        event EventHandler OnClickArrowButton;

        DoubleValueType GetCurrentType();

        void SetCurrentType(DoubleValueType type);

        void SetHeightElevation(double height, double elevation);

        double GetCurrentHeight();

        double GetCurrentElevation();

        bool Parse(out double value);

        void CloseDropDown();
    }

    /// <summary>Entry of a station with plus and minus buttons.</summary>
    public interface IGCEnterStationControl : IGCUIControl
    {
        NLSmartString LabelText { get; set; }

        NLSmartString CurrentStation { get; set; }

        UIControlWidthType EditBoxWidthType { get; set; }

        bool LeftAlignBox { get; set; }

        event EventHandler OnPlusButton;

        event EventHandler OnMinusButton;
    }

    /// <summary>A list with columns.</summary>
    public interface IGCListViewControl : IGCUIControl
    {
        bool MultiSelect { get; set; }

        bool ShowColumnHeaders { get; set; }

        int ViewableItemCount { get; set; }

        ImageList ImageList { get; set; }

        List<int> SelectedIndices { get; }

        event ColumnClickEventHandler ColumnClick;

        void AddColumn(INLFormattableSmartString header);

        void AddColumn(int width);

        int AddItem(params INLFormattableSmartString[] columns);

        void RemoveItem(int index);

        void RemoveAll();

        int GetItemCount();

        void SelectItem(int index);

        void EnsureVisible(int index);

        object GetItemTag(int index);

        void SetItemTag(int index, object tag);

        void SetItemImage(int index, int imageIndex);

        void SetItemForeColor(int index, Color color);

        void SetActivationHandler(ItemActivation activation, EventHandler handler);

        void Update();
    }

    /// <summary>A list of rows of texts.</summary>
    public interface IGCListBoxControl : IGCUIControl
    {
        List<INLFormattableSmartString> ColumnHeaders { get; set; }

        bool AutoHeight { get; set; }

        int ViewableRowCount { get; set; }

        int RowCount { get; }

        int SelectedIndex { get; set; }

        INLFormattableSmartString SelectedItem { get; }

        object SelectedItemTag { get; }

        int AddRow(params INLFormattableSmartString[] columns);

        /// <summary>Adds a row that carries an object (SelectedItemTag gives it back).</summary>
        int AddRow(INLFormattableSmartString[] columns, object tag);

        void BeginUpdate();

        void EndUpdate();
    }

    /// <summary>A message box that floats over the map until ended.</summary>
    public interface IFloatingMessageBox
    {
        event Action messageBoxClickedAction;

        void UpdateText(NLSmartString text);

        bool IsMessageBoxRemoved();

        void EndAndDispose();

        Point MessageBoxLocation();

        void GetBoxSize(out double width, out double height);
    }

    /// <summary>An item of the host's status bar.</summary>
    public interface IGCStatusBarItem
    {
        event MouseEventHandler MouseUp;

        void Dispose();
    }

    /// <summary>A menu entry.</summary>
    public interface IGCMenuItem
    {
    }
}
