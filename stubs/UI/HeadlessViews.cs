// Stand-in for the host application: headless top bars, tool bars, dialogs, reports, draw operations and special controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.UI
{
    /// <summary>A value of the scrolling top bar (also the cut/fill kind): its text, picture and listeners.</summary>
    public class GCScrollingTopbarItem : ICutFillScrollingTopbarItem
    {
        private readonly List<IDataItemCutFillChangeListener> listeners = new List<IDataItemCutFillChangeListener>();

        private NLSmartString text = NLSmartString.Empty;

        public NLSmartString Text
        {
            get { return text; }
            set { text = value ?? NLSmartString.Empty; }
        }

        public NLSmartBitmap Image { get; private set; }

        public string ImageText { get; private set; }

        public bool FlashBg { get; set; }

        public Color BackColor { get; set; }

        /// <summary>The cut/fill value last shown, and its index.</summary>
        public double CutFill { get; private set; } = double.NaN;

        public int CutFillIndex { get; private set; }

        public IReadOnlyList<IDataItemCutFillChangeListener> Listeners
        {
            get { return listeners; }
        }

        public event EventHandler Click;

        public void SetImage(NLSmartBitmap image, string imageText)
        {
            Image = image;
            ImageText = imageText;
        }

        /// <summary>Shows the value as the road's cut/fill item does (StakeoutRoadXSectionFeature.cs:333-346): fill below the design, else cut, and the size ("?" when missing).</summary>
        public void CutFillValueWithParam(double cutFill, int index)
        {
            CutFill = cutFill;
            CutFillIndex = index;
            Text = Brimeto.SCS900.Resources.SCS900Strings.ValueLabelWithValueFormat(cutFill < 0 ? Brimeto.SCS900.Resources.SCS900Strings.Lbl_Fill_ParamFormat(index) : Brimeto.SCS900.Resources.SCS900Strings.Lbl_Cut_ParamFormat(index),
                Brimeto.SCS900.Framework.Converter.Formatters.Instance.GetDoubleFormatter(Brimeto.SCS900.Framework.Converter.DoubleFormatTypes.HorizontalDistance).ToString(NLConstants.IsMissingValue(cutFill) ? cutFill : Math.Abs(cutFill), false, false));
        }

        public void AddDataItemCutFillChangeListener(IDataItemCutFillChangeListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void RemoveDataItemCutFillChangeListener(IDataItemCutFillChangeListener listener)
        {
            listeners.Remove(listener);
        }

        /// <summary>A user tap on the item.</summary>
        public void UserClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            return NLSmartString.SafeToString(text);
        }
    }

    /// <summary>A bar of scrolling top bar items; the first item shown is the beginning item.</summary>
    public class GCScrollingTopbarControl : IScrollingTopbarControl
    {
        public List<IScrollingTopbarItem> Items { get; } = new List<IScrollingTopbarItem>();

        public List<IScrollingTopbarControl> TextChangeListeners { get; } = new List<IScrollingTopbarControl>();

        public int BeginningItem { get; private set; }

        public void AddDataItem(IScrollingTopbarItem item)
        {
            Items.Add(item);
        }

        public void AddDataItemTextChangeListener(IScrollingTopbarControl listener)
        {
            if (!TextChangeListeners.Contains(listener))
            {
                TextChangeListeners.Add(listener);
            }
        }

        public int GetBeginningItem()
        {
            return BeginningItem;
        }

        public void SetBeginningItem(int index)
        {
            BeginningItem = index;
        }

        public void RemoveAllControls()
        {
            Items.Clear();
            BeginningItem = 0;
        }
    }

    /// <summary>A fixed bar of controls over the map; also serves as a tool bar.</summary>
    public class GCFixedTopbarControl : IFixedTopbarControl, IGCToolbar
    {
        public List<IGCUIControl> Controls { get; } = new List<IGCUIControl>();

        public void AddControl(IGCUIControl control)
        {
            Controls.Add(control);
        }

        public void AddLeftControl(IGCUIControl control)
        {
            Controls.Add(control);
        }

        public void AddRightControl(IGCUIControl control)
        {
            Controls.Add(control);
        }

        public void RemoveAllControls()
        {
            Controls.Clear();
        }

        public void RefreshDisplay()
        {
        }
    }

    /// <summary>The light bar: nothing to light on a headless screen.</summary>
    public class GCLightbar : ILightbar
    {
        public bool IsDisposed { get; private set; }

        public void RefreshDisplay()
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>The dashboard of a utility check: keeps the percentage it shows.</summary>
    public class GCUtilityDashboard : IUtilityDashboard
    {
        public string PercentComplete { get; set; }

        public void RefreshDisplay()
        {
        }
    }

    /// <summary>The left tool bar of the map: the controls on it, in order.</summary>
    public class GCToolbar : IToolbar
    {
        public List<IGCUIControl> Controls { get; } = new List<IGCUIControl>();

        public void AddControl(IGCUIControl control)
        {
            if (!Controls.Contains(control))
            {
                Controls.Add(control);
            }
        }

        public void RemoveControl(IGCUIControl control)
        {
            Controls.Remove(control);
        }

        public void RefreshDisplay()
        {
        }
    }

    /// <summary>The tool bar of favourite feature codes.</summary>
    public class GCFxlToolbar : IFxlToolbar
    {
        public List<IGCUIControl> Controls { get; } = new List<IGCUIControl>();

        public IGCBitmapButtonControl DraggedButton { get; private set; }

        public event Action<IGCBitmapButtonControl, Point> DropFxlButton;

        public event Action<IGCBitmapButtonControl, Point> DragFxlButton;

        public void AddControl(IGCUIControl control)
        {
            Controls.Add(control);
        }

        public void DragButtonToHere(IGCBitmapButtonControl button, Point screenPoint)
        {
            DraggedButton = button;
        }

        public void ClearDraggedButton()
        {
            DraggedButton = null;
        }

        /// <summary>A user drags a button over the bar.</summary>
        public void UserDrag(IGCBitmapButtonControl button, Point point)
        {
            DragFxlButton?.Invoke(button, point);
        }

        /// <summary>A user drops a button on the bar.</summary>
        public void UserDrop(IGCBitmapButtonControl button, Point point)
        {
            DropFxlButton?.Invoke(button, point);
        }
    }

    /// <summary>
    /// A choice dialog that answers at once: it picks the entry <see cref="Answer"/> names (by index),
    /// the first entry when that is null, and cancels when it is negative or there is no such entry.
    /// Each dialog shown is recorded in GCUIFactory.Messages.
    /// </summary>
    public class GCSimpleChoiceDialog : IGCSimpleChoiceDialog
    {
        /// <summary>The name of the entry shown highlighted.</summary>
        public NLSmartString HighlightName { get; set; }

        private sealed class Entry
        {
            public object Choice;
            public int Id;
            public int Image = -1;
            public NLSmartString Label;
        }

        private readonly List<Entry> entries = new List<Entry>();

        /// <summary>The index of the entry the next dialogs choose; null: the first; negative: cancel.</summary>
        public static int? Answer { get; set; }

        public NLSmartString Title { get; private set; } = NLSmartString.Empty;

        public object Choice { get; private set; }

        public int ChoiceID { get; private set; } = -1;

        public ImageList ImageList { get; set; }

        public bool ShowCloseButton { get; set; } = true;

        /// <summary>The texts of the entries, in order.</summary>
        public List<string> EntryTexts
        {
            get { return entries.Select(EntryText).ToList(); }
        }

        public void SetTitle(NLSmartString title)
        {
            Title = title ?? NLSmartString.Empty;
        }

        public void AddChoice(object choice)
        {
            entries.Add(new Entry { Choice = choice, Id = entries.Count });
        }

        public void AddChoice(NLSmartString text, int id)
        {
            entries.Add(new Entry { Choice = text, Id = id, Label = text });
        }

        public void AddChoiceWithLabel(object choice, NLSmartString label)
        {
            entries.Add(new Entry { Choice = choice, Id = entries.Count, Label = label });
        }

        public void AddChoiceWithImage(object choice, int imageIndex)
        {
            entries.Add(new Entry { Choice = choice, Id = entries.Count, Image = imageIndex });
        }

        public void AddChoiceWithImageAndLabel(object choice, int imageIndex, NLSmartString label)
        {
            entries.Add(new Entry { Choice = choice, Id = entries.Count, Image = imageIndex, Label = label });
        }

        public DialogResult ShowDialog(Form owner)
        {
            int index = Answer ?? 0;
            bool chosen = index >= 0 && index < entries.Count;
            Choice = chosen ? entries[index].Choice : null;
            ChoiceID = chosen ? entries[index].Id : -1;
            DialogResult result = chosen ? DialogResult.OK : DialogResult.Cancel;
            GCUIFactory.Messages.Add(new ShownMessage
            {
                Kind = "Choice",
                Title = Title,
                Text = NLSmartString.FromFixedText(string.Join(" | ", EntryTexts) + " -> " + (chosen ? EntryText(entries[index]) : result.ToString())),
                Type = MessageBoxType.OKCancel,
                Answer = chosen ? MessageBoxResultType.OK : MessageBoxResultType.Cancel,
            });
            return result;
        }

        private static string EntryText(Entry entry)
        {
            if (entry.Label != null)
            {
                return NLSmartString.SafeToString(entry.Label);
            }

            return entry.Choice is INLFormattableSmartString text ? HeadlessControl.Text(text) : Convert.ToString(entry.Choice);
        }
    }

    /// <summary>
    /// A menu dialog that answers at once: it chooses the entry <see cref="Answer"/> names (null: the
    /// first), runs its handler, and records the dialog in GCUIFactory.Messages.
    /// </summary>
    public class GCSimpleMenuDialog : IGCSimpleMenuDialog
    {
        /// <summary>The index of the entry the next dialogs choose; null: the first; negative: cancel.</summary>
        public static int? Answer { get; set; }

        public NLSmartString Title { get; private set; } = NLSmartString.Empty;

        public List<IGCMenuItem> Items { get; } = new List<IGCMenuItem>();

        public int ChoiceIndex { get; private set; } = -1;

        public void SetTitle(NLSmartString title)
        {
            Title = title ?? NLSmartString.Empty;
        }

        public void AddChoice(IGCMenuItem item)
        {
            Items.Add(item);
        }

        public DialogResult ShowDialog(Form owner)
        {
            int index = Answer ?? 0;
            bool chosen = index >= 0 && index < Items.Count;
            ChoiceIndex = chosen ? index : -1;
            GCUIFactory.Messages.Add(new ShownMessage
            {
                Kind = "Menu",
                Title = Title,
                Text = NLSmartString.FromFixedText(string.Join(" | ", Items.Select(ItemText)) + " -> " + (chosen ? ItemText(Items[index]) : "Cancel")),
                Type = MessageBoxType.OKCancel,
                Answer = chosen ? MessageBoxResultType.OK : MessageBoxResultType.Cancel,
            });
            if (!chosen)
            {
                return DialogResult.Cancel;
            }

            (Items[index] as GCMenuItem)?.UserChoose();
            return DialogResult.OK;
        }

        private static string ItemText(IGCMenuItem item)
        {
            return item is GCMenuItem menuItem ? NLSmartString.SafeToString(menuItem.Text) : Convert.ToString(item);
        }
    }

    /// <summary>A report shown in a panel: the groups added, in order.</summary>
    public class GCReportControl : HeadlessControl, IGCReportControl
    {
        public List<ReportGroupItem> Items { get; } = new List<ReportGroupItem>();

        public override string Display
        {
            get { return string.Join("; ", Items.Select(i => i.ToString())); }
        }

        public void AddReportItem(ReportGroupItem item)
        {
            Items.Add(item);
        }

        public void RemoveAllItems()
        {
            Items.Clear();
        }
    }

    /// <summary>The tilt bubble drawn on a map: nothing to draw headless.</summary>
    public class GCTiltBubbleDrawOperation : IGCTiltBubbleDrawOperation
    {
        public IGCMapFrame CurrentMapFrame { get; set; }

        public IGCMapInputHandler InputHandler
        {
            get { return null; }
        }

        public bool IsDisposed { get; private set; }

        public void Draw(IGCMapGraphicDrawer drawer)
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>The detail mode view drawn on a map: keeps the locations it is given.</summary>
    public class GCDetailModeDrawOperation : IGCDetailModeDrawOperation
    {
        private readonly List<IDetailModeVisibilityChangeListner> listeners = new List<IDetailModeVisibilityChangeListner>();

        public GCDetailModeDrawOperation(bool isRemote)
        {
            IsRemote = isRemote;
        }

        public bool IsRemote { get; }

        public bool Enable { get; set; }

        public NLLocation InstLocation { get; set; }

        public NLLocation TargetLocation { get; set; }

        public NLLocation UserLocation { get; set; }

        /// <summary>Ready once the instrument's location is known.</summary>
        public bool IsTotalStationReady
        {
            get { return InstLocation != null; }
        }

        public IGCMapFrame CurrentMapFrame { get; set; }

        public IGCMapInputHandler InputHandler
        {
            get { return null; }
        }

        public void Draw(IGCMapGraphicDrawer drawer)
        {
        }

        public void UpdateUserAngle()
        {
        }

        public void AddEnableDetailModeChangeListener(IDetailModeVisibilityChangeListner listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public void RemoveEnableDetailModeChangeListener(IDetailModeVisibilityChangeListner listener)
        {
            listeners.Remove(listener);
        }
    }

    /// <summary>A photo viewer: shows the file when it exists.</summary>
    public class GCViewImageControl : HeadlessControl, IGCViewImageControl
    {
        public string ImagePath { get; private set; }

        public override string Display
        {
            get { return ImagePath ?? string.Empty; }
        }

        public bool SetImage(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }

            ImagePath = path;
            return true;
        }
    }

    /// <summary>The selection shared by the file and folder browsers; they browse the real file system.</summary>
    public abstract class HeadlessBrowserControl : HeadlessControl
    {
        private string selectedFilePath = string.Empty;

        public string InitialPath { get; set; } = string.Empty;

        public string SelectedFilePath
        {
            get { return selectedFilePath; }
            set { selectedFilePath = value ?? string.Empty; }
        }

        /// <summary>The folder the browser lists: its selection, else the folder it opened in.</summary>
        public virtual string ShownFolder
        {
            get { return Directory.Exists(SelectedFilePath) ? SelectedFilePath : InitialPath; }
        }

        /// <summary>The selection, then the shown folder's sub-folders (ending in /) and files.</summary>
        public override string Display
        {
            get
            {
                string folder = ShownFolder;
                if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                {
                    return SelectedFilePath;
                }

                var entries = Directory.GetDirectories(folder).Select(d => Path.GetFileName(d) + "/")
                    .Concat(Directory.GetFiles(folder).Where(IsListed).Select(Path.GetFileName))
                    .OrderBy(e => e, StringComparer.OrdinalIgnoreCase);
                return SelectedFilePath + " [" + string.Join(", ", entries) + "]";
            }
        }

        public event FileControlSelectItemEvent OnSelectedItemChange;

        /// <summary>Whether the browser lists this file of the shown folder.</summary>
        protected virtual bool IsListed(string file)
        {
            return true;
        }

        /// <summary>Selects the file or folder at this path as a user would.</summary>
        public override void UserEnter(string value)
        {
            SelectedFilePath = value;
            RaiseSelected();
        }

        public void ClearImageList()
        {
        }

        public virtual bool IsFolderSelected()
        {
            return SelectedFilePath.Length > 0 && Directory.Exists(SelectedFilePath);
        }

        /// <summary>With nothing selected, the folder shown (the initial path) becomes the selection.</summary>
        public void SelectCurrentFolder()
        {
            if (SelectedFilePath.Length == 0)
            {
                SelectedFilePath = InitialPath;
            }

            RaiseSelected();
        }

        protected void RaiseSelected()
        {
            FileControlSelectType type = Directory.Exists(SelectedFilePath)
                ? FileControlSelectType.FOLDER_SELECTED
                : File.Exists(SelectedFilePath) ? FileControlSelectType.FILE_SELECTED : FileControlSelectType.NOTHING_VALID;
            OnSelectedItemChange?.Invoke(type);
        }
    }

    /// <summary>A browser of files, filtered by extension.</summary>
    public class GCFileControl : HeadlessBrowserControl, IGCFileControl
    {
        public GCFileControl(Func<Exception, string, bool> exceptionHandler)
        {
            ExceptionHandler = exceptionHandler;
        }

        public Func<Exception, string, bool> ExceptionHandler { get; }

        public List<KeyValuePair<NLSmartString, string>> Filters { get; } = new List<KeyValuePair<NLSmartString, string>>();

        private string folder;

        private string fileName = string.Empty;

        /// <summary>The folder shown: the one the user went to, else the initial path.</summary>
        public override string ShownFolder
        {
            get { return folder ?? InitialPath; }
        }

        /// <summary>The text of the file name box.</summary>
        public string SelectedFileName
        {
            get
            {
                return fileName;
            }

            set
            {
                fileName = value ?? string.Empty;
                SelectedFilePath = fileName.Length == 0 ? string.Empty : Path.Combine(ShownFolder ?? string.Empty, fileName);
            }
        }

        public event Action OnFileNameChange;

        /// <summary>A folder's path opens that folder; a full file path opens its folder and picks the file; other text is typed as the file name.</summary>
        public override void UserEnter(string value)
        {
            value = value ?? string.Empty;
            if (Directory.Exists(value))
            {
                folder = value;
                SelectedFileName = string.Empty;
                SelectedFilePath = value;
            }
            else if (Path.IsPathRooted(value))
            {
                folder = Path.GetDirectoryName(value);
                SelectedFileName = Path.GetFileName(value);
            }
            else
            {
                SelectedFileName = value;
            }

            RaiseSelected();
            OnFileNameChange?.Invoke();
        }

        /// <summary>The shown folder exists.</summary>
        public override bool IsFolderSelected()
        {
            return !string.IsNullOrEmpty(ShownFolder) && Directory.Exists(ShownFolder);
        }

        public void AddFilter(NLSmartString name, string extension)
        {
            Filters.Add(new KeyValuePair<NLSmartString, string>(name, extension));
        }

        /// <summary>Files whose extension one of the filters names ("*" or "*.*" lists all).</summary>
        protected override bool IsListed(string file)
        {
            return Filters.Count == 0 || Filters.Any(f =>
                f.Value == "*" || f.Value == "*.*" ||
                string.Equals(Path.GetExtension(file), "." + (f.Value ?? string.Empty).TrimStart('*', '.'), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Opens the parent of the shown folder.</summary>
        public void UpDirectory()
        {
            string current = ShownFolder;
            string parent = string.IsNullOrEmpty(current) ? null : Path.GetDirectoryName(current.TrimEnd(Path.DirectorySeparatorChar));
            if (!string.IsNullOrEmpty(parent))
            {
                folder = parent;
                SelectedFilePath = parent;
                RaiseSelected();
            }
        }

        /// <summary>Opens the root of the shown folder's drive.</summary>
        public void ToRootDirectory()
        {
            string path = ShownFolder;
            string root = string.IsNullOrEmpty(path) ? null : Path.GetPathRoot(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(root))
            {
                folder = root;
                SelectedFilePath = root;
                RaiseSelected();
            }
        }
    }

    /// <summary>A browser of folders.</summary>
    public class GCFolderControl : HeadlessBrowserControl, IGCFolderControl
    {
    }

    /// <summary>The editable list of feature codes: the codes as buttons and the selected code.</summary>
    public class GCFxlCodeListEditControl : HeadlessControl, IGCFxlCodeListEditControl
    {
        private readonly GCComboBoxControl filterComboBox = new GCComboBoxControl();

        private readonly GCBitmapButtonControl codeListButton = new GCBitmapButtonControl(UIBitmapButton.List_List);

        private NLSmartString selectedCode = NLSmartString.Empty;

        public List<GCBitmapButtonControl> CodeButtons { get; } = new List<GCBitmapButtonControl>();

        public NLSmartString SelectedCode
        {
            get { return selectedCode; }
            set { selectedCode = value ?? NLSmartString.Empty; }
        }

        public bool IsDisposed { get; private set; }

        public event Action<IGCBitmapButtonControl> ClickFxlButton;

        public event Action<IGCBitmapButtonControl, Point> DragFxlButton;

        public event Action<IGCBitmapButtonControl, Point> DropFxlButton;

        public override string Display
        {
            get { return string.Join(", ", CodeButtons.Select(b => b.Label)) + " [" + NLSmartString.SafeToString(selectedCode) + "]"; }
        }

        /// <summary>Clicks the code button with this text.</summary>
        public override void UserEnter(string value)
        {
            int index = FindIndex(CodeButtons.Select(b => b.Label).ToList(), value);
            ClickFxlButton?.Invoke(CodeButtons[index]);
        }

        public void AddFxlCode(string code)
        {
            CodeButtons.Add(new GCBitmapButtonControl(UIBitmapButton.Button_None) { Text = NLSmartString.FromFixedText(code) });
        }

        public void RemoveAllFxlCodes()
        {
            CodeButtons.Clear();
        }

        public void RefreshButtons()
        {
        }

        public IGCComboBoxControl GetCodeFiltertComboBox()
        {
            return filterComboBox;
        }

        public IGCBitmapButtonControl GetCodeListButton()
        {
            return codeListButton;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>A user drags a code button to a point, then drops it there.</summary>
        public void UserDragAndDrop(IGCBitmapButtonControl button, Point point)
        {
            DragFxlButton?.Invoke(button, point);
            DropFxlButton?.Invoke(button, point);
        }
    }

    /// <summary>The joystick: the speeds set and the arrow buttons pressed.</summary>
    public class GCJoystickControl : HeadlessControl, IGCJoystickControl
    {
        private int horizontalValue;

        private int verticalValue;

        public int HorizontalValue
        {
            get
            {
                return horizontalValue;
            }

            set
            {
                horizontalValue = value;
                HorizontalValueChanged?.Invoke();
            }
        }

        public int VerticalValue
        {
            get
            {
                return verticalValue;
            }

            set
            {
                verticalValue = value;
                VerticalValueChanged?.Invoke();
            }
        }

        /// <summary>The arrow held down ("Up", "Down", "Left", "Right"), or null.</summary>
        public string Pressed { get; private set; }

        public EventHandler SearchHandler { get; private set; }

        public event Action HorizontalValueChanged;

        public event Action VerticalValueChanged;

        public event Action UpMouseDown;

        public event Action UpMouseUp;

        public event Action DownMouseDown;

        public event Action DownMouseUp;

        public event Action LeftMouseDown;

        public event Action LeftMouseUp;

        public event Action RightMouseDown;

        public event Action RightMouseUp;

        public override string Display
        {
            get { return "H " + horizontalValue + ", V " + verticalValue + (Pressed == null ? string.Empty : " [" + Pressed + "]"); }
        }

        /// <summary>"Up", "Down", "Left", "Right" press that arrow, "Release" lets go, "Search" searches.</summary>
        public override void UserEnter(string value)
        {
            switch (value)
            {
                case "Up":
                    PressButtonUp();
                    break;
                case "Down":
                    PressButtonDown();
                    break;
                case "Left":
                    PressButtonLeft();
                    break;
                case "Right":
                    PressButtonRight();
                    break;
                case "Release":
                    UpButtons();
                    break;
                case "Search":
                    SearchHandler?.Invoke(this, EventArgs.Empty);
                    break;
                default:
                    throw new ArgumentException("No joystick button '" + value + "'.");
            }
        }

        public void AddSearchButtonHandler(EventHandler handler)
        {
            SearchHandler += handler;
        }

        public void PressButtonUp()
        {
            Press("Up", UpMouseDown);
        }

        public void PressButtonDown()
        {
            Press("Down", DownMouseDown);
        }

        public void PressButtonLeft()
        {
            Press("Left", LeftMouseDown);
        }

        public void PressButtonRight()
        {
            Press("Right", RightMouseDown);
        }

        /// <summary>Lets go of the arrow held down.</summary>
        public void UpButtons()
        {
            string pressed = Pressed;
            Pressed = null;
            switch (pressed)
            {
                case "Up":
                    UpMouseUp?.Invoke();
                    break;
                case "Down":
                    DownMouseUp?.Invoke();
                    break;
                case "Left":
                    LeftMouseUp?.Invoke();
                    break;
                case "Right":
                    RightMouseUp?.Invoke();
                    break;
            }
        }

        private void Press(string arrow, Action mouseDown)
        {
            UpButtons();
            Pressed = arrow;
            mouseDown?.Invoke();
        }
    }

    /// <summary>The sky plot: keeps the elevation mask and the satellite data it is given.</summary>
    public class GCSatelliteViewControl : HeadlessControl, IGCSatelliteViewControl
    {
        public int ElevationMask { get; private set; }

        public SatInfoData Data { get; private set; }

        public override string Display
        {
            get { return "mask " + ElevationMask + (Data == null ? string.Empty : ", " + Data.m_iNumSatsUsedInPos + " used"); }
        }

        public void SetElevationMask(int degrees)
        {
            ElevationMask = degrees;
        }

        public void SetSvOutputData(SatInfoData data)
        {
            Data = data;
        }
    }

    /// <summary>The levelling control: the tilt it was given and its inner controls.</summary>
    public class GCLevelControl : HeadlessControl, IGCLevelControl
    {
        private readonly GCStaticTextControl trunnion = new GCStaticTextControl();

        private readonly GCStaticTextControl sighting = new GCStaticTextControl();

        private readonly GCStaticTextControl trunnionLabel = new GCStaticTextControl();

        private readonly GCStaticTextControl sightingLabel = new GCStaticTextControl();

        private readonly GCStaticTextControl compensatorLabel = new GCStaticTextControl();

        private readonly GCRadioButtonGroupControl compensator = new GCRadioButtonGroupControl();

        private readonly GCComboBoxControl laserPlummet = new GCComboBoxControl();

        public double Trunnion { get; private set; } = double.NaN;

        public double Sighting { get; private set; } = double.NaN;

        public override string Display
        {
            get { return string.Join(" | ", new HeadlessControl[] { trunnion, sighting, compensator, laserPlummet }.Where(c => c.Visible).Select(c => c.ToString())); }
        }

        /// <summary>Picks the compensator state the user taps (its item text).</summary>
        public override void UserEnter(string value)
        {
            compensator.UserEnter(value);
        }

        public void SetTiltData(double trunnionValue, double sightingValue)
        {
            Trunnion = trunnionValue;
            Sighting = sightingValue;
        }

        public IGCStaticTextControl GetTrunnionControl()
        {
            return trunnion;
        }

        public IGCStaticTextControl GetSightingControl()
        {
            return sighting;
        }

        public IGCStaticTextControl GetTrunnionLabelControl()
        {
            return trunnionLabel;
        }

        public IGCStaticTextControl GetSightingLabelControl()
        {
            return sightingLabel;
        }

        public IGCStaticTextControl GetCompensatorStatusLabelControl()
        {
            return compensatorLabel;
        }

        public IGCRadioButtonGroupControl GetCompensatorStatusControl()
        {
            return compensator;
        }

        public IGCComboBoxControl GetLaserPlummetControl()
        {
            return laserPlummet;
        }
    }

    /// <summary>The electronic bubble: draws through its tilt bubble operation.</summary>
    public class GCTiltBubbleControl : HeadlessControl, IGCTiltBubbleControl
    {
        public IGCTiltBubbleDrawOperation TiltBubbleDrawer { get; } = new GCTiltBubbleDrawOperation();
    }
}
