// Stand-in for the host application: dialogs, report view, tool bars and special controls of the host UI.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.UI
{
    /// <summary>A control that has a label (edit boxes, combo boxes and the like).</summary>
    public interface IGCLabeledControl : IGCUIControl
    {
        NLSmartString LabelText { get; set; }

        UIControlWidthType ValueWidthType { get; set; }
    }

    /// <summary>Raised when the selection of a file or folder browser changes.</summary>
    public delegate void FileControlSelectItemEvent(FileControlSelectType selection);

    /// <summary>A grid of controls laid out in columns, added to a panel.</summary>
    public class GCGUIControlTable
    {
        public int StartColumnStep { get; set; }

        public List<int> Columns { get; } = new List<int>();

        /// <summary>The rows; a skipped cell is null.</summary>
        public List<List<IGCUIControl>> Rows { get; } = new List<List<IGCUIControl>>();

        public void AddColumn(int width)
        {
            Columns.Add(width);
        }

        public void AddRow()
        {
            Rows.Add(new List<IGCUIControl>());
        }

        public void AddCell(IGCUIControl control)
        {
            CurrentRow().Add(control);
        }

        public void SkipCell()
        {
            CurrentRow().Add(null);
        }

        private List<IGCUIControl> CurrentRow()
        {
            if (Rows.Count == 0)
            {
                AddRow();
            }

            return Rows[Rows.Count - 1];
        }
    }

    /// <summary>A dialog shown over a window until the user closes it.</summary>
    public interface IGCDialog
    {
        DialogResult ShowDialog(Form owner);
    }

    /// <summary>A button whose text carries a value (a photo's file name, for instance).</summary>
    public interface IGCSmartButton : IGCUIControl
    {
        NLSmartString SmartText { get; set; }
    }

    /// <summary>The main window when it shows maps: its view texts and map frames.</summary>
    public interface IGCMapBaseForm
    {
        bool ShowSwitchViewButton { get; set; }

        void SetViewText(NLSmartString text);

        void SetCatchPointText(NLSmartString text);

        void SetSwitchViewButton(bool bSwitch);

        void AddMapFrame(IGCMapFrame frame);
    }

    /// <summary>A small dialog offering a few choices.</summary>
    public interface IGCSimpleChoiceDialog : IGCDialog
    {
        /// <summary>The object of the entry chosen (null when none).</summary>
        object Choice { get; }

        /// <summary>The name of the entry shown highlighted.</summary>
        global::Brimeto.Notelib.NLSmartString HighlightName { get; set; }

        /// <summary>The number given with the entry chosen.</summary>
        int ChoiceID { get; }

        ImageList ImageList { get; set; }

        bool ShowCloseButton { get; set; }

        void SetTitle(NLSmartString title);

        void AddChoice(object choice);

        void AddChoice(NLSmartString text, int id);

        void AddChoiceWithLabel(object choice, NLSmartString label);

        void AddChoiceWithImage(object choice, int imageIndex);

        void AddChoiceWithImageAndLabel(object choice, int imageIndex, NLSmartString label);
    }

    /// <summary>A small dialog offering a menu of entries.</summary>
    public interface IGCSimpleMenuDialog : IGCDialog
    {
        /// <summary>The index of the entry chosen (-1 when none).</summary>
        int ChoiceIndex { get; }

        void SetTitle(NLSmartString title);

        void AddChoice(IGCMenuItem item);
    }

    /// <summary>A report (rows of labels and values, grouped) shown in a panel.</summary>
    public interface IGCReportControl : IGCUIControl
    {
        void AddReportItem(ReportGroupItem item);

        void RemoveAllItems();
    }

    /// <summary>A bar of scrolling top bar items over the map.</summary>
    public interface IScrollingTopbarControl
    {
        void AddDataItem(IScrollingTopbarItem item);

        void AddDataItemTextChangeListener(IScrollingTopbarControl listener);

        int GetBeginningItem();

        void SetBeginningItem(int index);

        void RemoveAllControls();
    }

    /// <summary>The tool bar at the left of the map.</summary>
    public interface IToolbar
    {
        void AddControl(IGCUIControl control);

        void RemoveControl(IGCUIControl control);

        void RefreshDisplay();
    }

    /// <summary>A photo viewer.</summary>
    public interface IGCViewImageControl : IGCUIControl
    {
        /// <summary>Shows the picture in the file; false when it cannot be read.</summary>
        bool SetImage(string path);
    }

    /// <summary>A browser of files.</summary>
    public interface IGCFileControl : IGCUIControl
    {
        string InitialPath { get; set; }

        string SelectedFilePath { get; set; }

        string SelectedFileName { get; set; }

        event FileControlSelectItemEvent OnSelectedItemChange;

        event Action OnFileNameChange;

        void AddFilter(NLSmartString name, string extension);

        void ClearImageList();

        bool IsFolderSelected();

        void SelectCurrentFolder();

        void UpDirectory();

        void ToRootDirectory();
    }

    /// <summary>A browser of folders.</summary>
    public interface IGCFolderControl : IGCUIControl
    {
        string InitialPath { get; set; }

        string SelectedFilePath { get; }

        event FileControlSelectItemEvent OnSelectedItemChange;

        void ClearImageList();

        bool IsFolderSelected();

        void SelectCurrentFolder();
    }

    /// <summary>The editable list of feature codes.</summary>
    public interface IGCFxlCodeListEditControl : IGCUIControl
    {
        NLSmartString SelectedCode { get; set; }

        event Action<IGCBitmapButtonControl> ClickFxlButton;

        event Action<IGCBitmapButtonControl, Point> DragFxlButton;

        event Action<IGCBitmapButtonControl, Point> DropFxlButton;

        void AddFxlCode(string code);

        void RemoveAllFxlCodes();

        void RefreshButtons();

        IGCComboBoxControl GetCodeFiltertComboBox();

        IGCBitmapButtonControl GetCodeListButton();

        void Dispose();
    }

    /// <summary>The joystick that turns the instrument.</summary>
    public interface IGCJoystickControl : IGCUIControl
    {
        int HorizontalValue { get; set; }

        int VerticalValue { get; set; }

        event Action HorizontalValueChanged;

        event Action VerticalValueChanged;

        event Action UpMouseDown;

        event Action UpMouseUp;

        event Action DownMouseDown;

        event Action DownMouseUp;

        event Action LeftMouseDown;

        event Action LeftMouseUp;

        event Action RightMouseDown;

        event Action RightMouseUp;

        void AddSearchButtonHandler(EventHandler handler);

        void PressButtonUp();

        void PressButtonDown();

        void PressButtonLeft();

        void PressButtonRight();

        void UpButtons();
    }

    /// <summary>The sky plot of the satellites.</summary>
    public interface IGCSatelliteViewControl : IGCUIControl
    {
        void SetElevationMask(int degrees);

        void SetSvOutputData(SatInfoData data);
    }

    /// <summary>The instrument's levelling: its tilt and the controls showing it.</summary>
    public interface IGCLevelControl : IGCUIControl
    {
        double Trunnion { get; }

        double Sighting { get; }

        void SetTiltData(double trunnion, double sighting);

        IGCStaticTextControl GetTrunnionControl();

        IGCStaticTextControl GetSightingControl();

        IGCStaticTextControl GetTrunnionLabelControl();

        IGCStaticTextControl GetSightingLabelControl();

        IGCStaticTextControl GetCompensatorStatusLabelControl();

        IGCRadioButtonGroupControl GetCompensatorStatusControl();

        IGCComboBoxControl GetLaserPlummetControl();
    }

    /// <summary>The electronic bubble of a tilt sensor.</summary>
    public interface IGCTiltBubbleControl : IGCUIControl
    {
        IGCTiltBubbleDrawOperation TiltBubbleDrawer { get; }
    }
}
