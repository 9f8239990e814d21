// Stand-in for the host application: the headless controls the UI factory makes (no windows).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.Notelib.Units;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.UI
{
    /// <summary>What the start and the tests see of a control, and how they act on it as a user.</summary>
    public interface IHeadlessControl
    {
        /// <summary>The control's label (empty when it has none).</summary>
        string Label { get; }

        /// <summary>What the control shows: its value, selection or checked states.</summary>
        string Display { get; }

        /// <summary>Enters a value as a user would and raises the events a real control raises.</summary>
        void UserEnter(string value);
    }

    /// <summary>Plain state every headless control keeps.</summary>
    public abstract class HeadlessControl : IGCUIControl, IHeadlessControl
    {
        public bool Enabled { get; set; } = true;

        /// <summary>The panel that shows the control (set when it is added to one).</summary>
        internal GCExpandablePanel Panel { get; set; }

        /// <summary>The controls attached to the items selected or checked now (shown under the control).</summary>
        internal virtual IEnumerable<IGCUIControl> AttachedShown()
        {
            return Enumerable.Empty<IGCUIControl>();
        }

        /// <summary>Shown: set so, and not taken out of the layout.</summary>
        public bool Visible
        {
            get { return visible && VisibleInLayout; }
            set { visible = value; }
        }

        private bool visible = true;

        public bool VisibleInLayout { get; set; } = true;

        public int AutoWidth { get; set; }

        public int Height { get; set; }

        public virtual string Label
        {
            get { return string.Empty; }
        }

        public virtual string Display
        {
            get { return string.Empty; }
        }

        public virtual void UserEnter(string value)
        {
            throw new NotSupportedException(GetType().Name + " takes no input.");
        }

        public void RefreshDisplay()
        {
        }

        public void Focus()
        {
        }

        public void Update()
        {
        }

        /// <summary>Runs the method at once: with no arguments, or as an event handler of this control.</summary>
        public IAsyncResult BeginInvoke(Delegate method)
        {
            // Unlike Control.BeginInvoke in Windows Forms, which queues the delegate for the UI
            // thread and returns an IAsyncResult right away, this stub runs the delegate at once
            // on the caller's thread, so the delegate has finished when the call returns. It
            // passes this control and EventArgs.Empty when the delegate takes parameters, and it
            // returns null.
            if (method.Method.GetParameters().Length == 0)
            {
                method.DynamicInvoke();
            }
            else
            {
                method.DynamicInvoke(this, EventArgs.Empty);
            }

            return null;
        }

        public override string ToString()
        {
            return Label.Length == 0 ? Display : Label + ": " + Display;
        }

        internal static string Text(INLFormattableSmartString s)
        {
            return s == null ? string.Empty : NLSmartString.SafeToString(s.ToSmartString());
        }

        /// <summary>Finds an entry by its text, else by its index.</summary>
        internal static int FindIndex(IList<string> texts, string value)
        {
            int index = texts.IndexOf(value);
            if (index < 0 && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) && i >= 0 && i < texts.Count)
            {
                index = i;
            }

            if (index < 0)
            {
                throw new ArgumentException("No entry '" + value + "' among: " + string.Join(", ", texts));
            }

            return index;
        }
    }

    /// <summary>A window that is never shown; work handed to it runs at once, or on the workflow thread when handed to its WinForm.</summary>
    public class GCForm : HeadlessControl, IGCForm
    {
        public Form WinForm
        {
            get { return Brimeto.SCS900.Framework.Workflow.WorkflowManager.Instance.Window; }
        }

        /// <summary>A blank placeholder picture.</summary>
        public NLSmartBitmap GetAsBackground()
        {
            return new NLSmartBitmap(16, 16);
        }
    }

    public class GCExpandablePanel : IGCExpandablePanel
    {
        public List<IGCUIControl> Controls { get; } = new List<IGCUIControl>();

        public IGCUIControl MainControl { get; private set; }

        public bool ShouldHideTitle { get; set; }

        public event KeyEventHandler KeyDown;

        public event KeyEventHandler KeyUp;

        private readonly Dictionary<IGCUIControl, List<IGCUIControl>> shownUnder = new Dictionary<IGCUIControl, List<IGCUIControl>>();

        public void AddControl(IGCUIControl control)
        {
            Controls.Add(control);
            ShowAttached(control);
        }

        /// <summary>Lays out under a control the controls attached to its selected or checked items, as the panel shows them.</summary>
        internal void ShowAttached(IGCUIControl owner)
        {
            HeadlessControl headless = owner as HeadlessControl;
            if (headless == null)
            {
                return;
            }

            headless.Panel = this;
            HideAttached(owner);
            int at = Controls.IndexOf(owner);
            if (at < 0)
            {
                return;
            }

            List<IGCUIControl> shown = headless.AttachedShown().Where(c => c != null && !Controls.Contains(c)).ToList();
            shownUnder[owner] = shown;
            Controls.InsertRange(at + 1, shown);
            foreach (IGCUIControl control in shown)
            {
                ShowAttached(control);
            }
        }

        private void HideAttached(IGCUIControl owner)
        {
            if (shownUnder.TryGetValue(owner, out List<IGCUIControl> shown))
            {
                shownUnder.Remove(owner);
                foreach (IGCUIControl control in shown)
                {
                    HideAttached(control);
                    Controls.Remove(control);
                }
            }
        }

        public void SetMainControl(IGCUIControl control, bool fill)
        {
            MainControl = control;
            if (!Controls.Contains(control))
            {
                Controls.Add(control);
            }
        }

        public void RemoveAllControls()
        {
            Controls.Clear();
            shownUnder.Clear();
            MainControl = null;
        }

        /// <summary>Adds the table's controls, row by row.</summary>
        public void AddTable(GCGUIControlTable table, IGCUIFactory factory)
        {
            foreach (List<IGCUIControl> row in table.Rows)
            {
                foreach (IGCUIControl control in row)
                {
                    if (control != null)
                    {
                        Controls.Add(control);
                    }
                }
            }
        }

        public void RefreshDisplay()
        {
        }

        /// <summary>The panel's controls and those inside compound controls, in order.</summary>
        public IEnumerable<IGCUIControl> AllControls()
        {
            foreach (IGCUIControl control in Controls)
            {
                yield return control;
                if (control is GCCompoundControl compound)
                {
                    foreach (IGCUIControl inner in compound.Controls)
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>The first visible control with this label.</summary>
        public IHeadlessControl Find(string label)
        {
            return AllControls().OfType<IHeadlessControl>().FirstOrDefault(c => ((IGCUIControl)c).Visible && c.Label == label);
        }

        /// <summary>A user key press on the panel.</summary>
        public void UserKeyDown(Keys key)
        {
            KeyDown?.Invoke(this, new KeyEventArgs(key));
            KeyUp?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public class GCCompoundControl : HeadlessControl, IGCCompoundControl
    {
        public List<IGCUIControl> Controls { get; } = new List<IGCUIControl>();

        public bool ShouldShowDivider { get; set; }

        public override string Display
        {
            get { return string.Join(" | ", Controls.Where(c => c.Visible).Select(c => c.ToString())); }
        }

        public void AddLeftControl(IGCUIControl control)
        {
            Controls.Add(control);
        }

        public void AddRightControl(IGCUIControl control)
        {
            Controls.Add(control);
        }

        public bool ContainsControl(IGCUIControl control)
        {
            return Controls.Contains(control);
        }

        /// <summary>The user types into the row's text or slope field (the first visible one).</summary>
        public override void UserEnter(string value)
        {
            HeadlessControl field = Controls.OfType<HeadlessControl>().FirstOrDefault(c => c.Visible && (c is GCEditableTextControl || c is GCEnterSlopeControl));
            if (field == null)
            {
                base.UserEnter(value);
                return;
            }

            field.UserEnter(value);
        }

        public void RemoveAllControls()
        {
            Controls.Clear();
        }
    }

    public class GCEditableTextControl : HeadlessControl, IGCEditableTextControl
    {
        private NLSmartString valueText = NLSmartString.Empty;

        public GCEditableTextControl(bool updatable = false, bool lineBreakingDisabled = false)
        {
            Updatable = updatable;
            LineBreakingDisabled = lineBreakingDisabled;
        }

        public bool Updatable { get; }

        public bool LineBreakingDisabled { get; }

        public NLSmartString LabelText { get; set; } = NLSmartString.Empty;

        public NLSmartString ValueText
        {
            get { return valueText; }
            set
            {
                // Text set by the code raises TextChanged, as a text box does.
                NLSmartString text = value ?? NLSmartString.Empty;
                bool changed = NLSmartString.SafeToString(text) != NLSmartString.SafeToString(valueText);
                valueText = text;
                if (changed)
                {
                    TextChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public UIControlWidthType ValueWidthType { get; set; }

        public IGCUIControl LabeledBy { get; set; }

        public bool LeftAlignBox { get; set; }

        public int MaxLength { get; set; }

        public bool ReadOnly { get; set; }

        public bool TabStop { get; set; } = true;

        public Color ValueTextColor { get; set; }

        public List<IGCUIControl> SideControls { get; } = new List<IGCUIControl>();

        public event EventHandler TextChanged;

        public event EventHandler ValueEdited;

        public event EventHandler ValueEditing;

        public event DataVerificationEventHandler OnVerifyData;

        public override string Label
        {
            get { return NLSmartString.SafeToString(LabelText); }
        }

        public override string Display
        {
            get { return NLSmartString.SafeToString(ValueText); }
        }

        /// <summary>Typing: ValueEditing, TextChanged; leaving the box: OnVerifyData, ValueEdited.</summary>
        public override void UserEnter(string value)
        {
            if (ReadOnly || !Enabled)
            {
                throw new InvalidOperationException("'" + Label + "' does not take input.");
            }

            if (MaxLength > 0 && value.Length > MaxLength)
            {
                value = value.Substring(0, MaxLength);
            }

            ValueEditing?.Invoke(this, EventArgs.Empty);
            ValueText = NLSmartString.FromFixedText(value);
            TextChanged?.Invoke(this, EventArgs.Empty);
            OnVerifyData?.Invoke(this, new DataVerificationEventArgs(ValueText));
            ValueEdited?.Invoke(this, EventArgs.Empty);
        }

        public void AddBitmapButton(IGCBitmapButtonControl button)
        {
            SideControls.Add(button);
        }

        public void AddRightSideControl(IGCUIControl control)
        {
            SideControls.Add(control);
        }
    }

    public class GCStaticTextControl : HeadlessControl, IGCStaticTextControl
    {
        public NLSmartString StaticText { get; set; } = NLSmartString.Empty;

        public NLSmartString StaticTextLabel { get; set; } = NLSmartString.Empty;

        public bool HasBorder { get; set; }

        public bool IsMultiLine { get; set; }

        public Color TextColor { get; set; }

        public UIFontType TextFontType { get; set; }

        public override string Label
        {
            get { return NLSmartString.SafeToString(StaticTextLabel); }
        }

        public override string Display
        {
            get { return NLSmartString.SafeToString(StaticText); }
        }
    }

    public class GCStaticSpacerControl : HeadlessControl, IGCStaticVerticalSpacerControl
    {
    }

    public class GCStaticNewLineControl : HeadlessControl, IGCStaticNewLineControl
    {
    }

    public class GCBitmapButtonControl : HeadlessControl, IGCStickyBitmapButtonControl
    {
        private NLSmartString text = NLSmartString.Empty;

        public GCBitmapButtonControl(UIBitmapButton buttonType, bool hasBorder = true)
        {
            ButtonType = buttonType;
            HasBorder = hasBorder;
        }

        public UIBitmapButton ButtonType { get; }

        public NLSmartString Text
        {
            get { return text; }
            set { text = value ?? NLSmartString.Empty; }
        }

        public NLSmartBitmap Image { get; set; }

        public Color TextColor { get; set; }

        public bool HasBorder { get; set; }

        public bool IsStickyButton { get; set; }

        public bool Pressed { get; set; }

        public bool ClickEnabled { get; set; } = true;

        public object ParentControl { get; set; }

        public Rectangle ClientRectangle
        {
            // A Windows Forms control's ClientRectangle gives the size of its client area; this
            // stub always gives Rectangle.Empty.
            get { return Rectangle.Empty; }
        }

        public bool IsDisposed { get; private set; }

        public event EventHandler Click;

        public override string Label
        {
            get { return text.IsEmpty() ? ButtonType.ToString() : NLSmartString.SafeToString(text); }
        }

        public override string Display
        {
            get { return IsStickyButton ? (Pressed ? "[pressed]" : "[up]") : "[button]"; }
        }

        /// <summary>Any value presses the button.</summary>
        public override void UserEnter(string value)
        {
            PerformButtonClick();
        }

        public void PerformButtonClick()
        {
            if (!Enabled || !ClickEnabled)
            {
                return;
            }

            if (IsStickyButton)
            {
                Pressed = !Pressed;
            }

            Click?.Invoke(this, EventArgs.Empty);
        }

        public Point PointToClient(Point point)
        {
            // Windows Forms PointToClient turns screen coordinates into the control's client
            // coordinates; this stub returns the point unchanged.
            return point;
        }

        public void BringToFront()
        {
        }

        /// <summary>
        /// Windows Forms Invalidate marks the control for repainting; this stub does nothing, here
        /// and in the overload that takes a rectangle.
        /// </summary>
        public void Invalidate()
        {
        }

        public void Invalidate(Rectangle rectangle)
        {
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>The items and selection shared by combo boxes, drop-down menus and radio groups.</summary>
    public abstract class HeadlessChoiceControl : HeadlessControl
    {
        protected readonly List<INLFormattableSmartString> items = new List<INLFormattableSmartString>();

        private int selectedIndex = -1;

        public IEnumerable<INLFormattableSmartString> Items
        {
            get { return items; }
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }

            set
            {
                selectedIndex = value >= 0 && value < items.Count ? value : -1;
                Panel?.ShowAttached(this);
            }
        }

        public INLFormattableSmartString SelectedItem
        {
            get
            {
                return selectedIndex < 0 ? null : items[selectedIndex];
            }

            set
            {
                SelectedIndex = IndexOf(value);
            }
        }

        public override string Display
        {
            get { return Text(SelectedItem); }
        }

        public List<string> ItemTexts()
        {
            return items.Select(Text).ToList();
        }

        public int AddItem(INLFormattableSmartString item)
        {
            items.Add(item);
            if (selectedIndex < 0)
            {
                selectedIndex = 0;
            }

            return items.Count - 1;
        }

        public void RemoveItem(INLFormattableSmartString item)
        {
            int index = IndexOf(item);
            if (index >= 0)
            {
                items.RemoveAt(index);
                if (selectedIndex >= items.Count || selectedIndex == index)
                {
                    selectedIndex = items.Count > 0 ? 0 : -1;
                }
            }
        }

        public void RemoveAll()
        {
            items.Clear();
            selectedIndex = -1;
        }

        /// <summary>The item's index: the same object, else the same value, else the same text.</summary>
        protected int IndexOf(INLFormattableSmartString item)
        {
            if (item == null)
            {
                return -1;
            }

            int index = items.IndexOf(item);
            if (index < 0)
            {
                index = items.FindIndex(i => Equals(i, item));
            }

            if (index < 0)
            {
                string text = Text(item);
                index = items.FindIndex(i => Text(i) == text);
            }

            return index;
        }

        /// <summary>Selects by item text or index; returns whether the selection changed.</summary>
        protected bool Select(string value)
        {
            int index = FindIndex(ItemTexts(), value);
            bool changed = index != selectedIndex;
            selectedIndex = index;
            Panel?.ShowAttached(this);
            return changed;
        }
    }

    public class GCComboBoxControl : HeadlessChoiceControl, IGCComboBoxControl
    {
        private readonly Dictionary<int, IGCUIControl[]> attached = new Dictionary<int, IGCUIControl[]>();

        public GCComboBoxControl(NLSmartString label = null)
        {
            LabelText = label ?? NLSmartString.Empty;
        }

        public NLSmartString LabelText { get; set; }

        public UIControlWidthType WidthType { get; set; }

        public bool AutoPopupInTask { get; set; }

        public bool FavoriteEnabled { get; set; }

        public List<IGCUIControl> SideControls { get; } = new List<IGCUIControl>();

        public event EventHandler OnSelectedItemChanged;

        public event EventHandler OnBeforeShowDropDown;

        public override string Label
        {
            get { return NLSmartString.SafeToString(LabelText); }
        }

        /// <summary>Opening the list (OnBeforeShowDropDown), then picking by text or index.</summary>
        public override void UserEnter(string value)
        {
            OnBeforeShowDropDown?.Invoke(this, EventArgs.Empty);
            if (Select(value))
            {
                OnSelectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The favourite items and disabled items, by index.</summary>
        public HashSet<int> Favorites { get; } = new HashSet<int>();

        public HashSet<int> DisabledItems { get; } = new HashSet<int>();

        public HashSet<int> SeparatorsAfter { get; } = new HashSet<int>();

        public int AddItem(INLFormattableSmartString item, bool favorite, bool disabled, bool separator = false)
        {
            int index = AddItem(item);
            if (favorite)
            {
                Favorites.Add(index);
            }

            if (disabled)
            {
                DisabledItems.Add(index);
            }

            if (separator)
            {
                SeparatorsAfter.Add(index);
            }

            return index;
        }

        public void AttachControls(int index, params IGCUIControl[] controls)
        {
            attached[index] = controls;
            Panel?.ShowAttached(this);
        }

        /// <summary>Attaches the controls that the factory makes (made at once).</summary>
        public void AttachControls(int index, Func<IGCUIControl[]> createControls)
        {
            AttachControls(index, createControls());
        }

        internal override IEnumerable<IGCUIControl> AttachedShown()
        {
            return attached.TryGetValue(SelectedIndex, out IGCUIControl[] controls) ? controls : Enumerable.Empty<IGCUIControl>();
        }

        public void AddBitmapButton(IGCBitmapButtonControl button)
        {
            SideControls.Add(button);
        }

        /// <summary>Favourite marking and sorting are display matters: the item is added in order.</summary>
        public int AddItem(INLFormattableSmartString item, bool isFavorite, bool isSorted)
        {
            return AddItem(item);
        }
    }

    /// <summary>A drop-down menu is a combo box (the code uses it as one) labelled by its value text.</summary>
    public class GCDropDownMenuControl : GCComboBoxControl, IGCDropDownMenuControl
    {
        public NLSmartString ValueText { get; set; } = NLSmartString.Empty;

        public TextDisplayPositionType TextDisplayPositionType { get; set; }

        public override string Label
        {
            get { return NLSmartString.SafeToString(ValueText); }
        }
    }

    public class GCRadioButtonGroupControl : HeadlessChoiceControl, IGCRadioButtonGroupControl
    {
        private readonly HashSet<int> disabled = new HashSet<int>();

        private readonly Dictionary<int, IGCUIControl[]> attached = new Dictionary<int, IGCUIControl[]>();

        public event ItemClickHandler ItemClick;

        public override string Display
        {
            get { return string.Join("  ", ItemTexts().Select((t, i) => (i == SelectedIndex ? "(o) " : "( ) ") + t)); }
        }

        /// <summary>Clicks the radio button with this text or index.</summary>
        public override void UserEnter(string value)
        {
            int index = FindIndex(ItemTexts(), value);
            if (disabled.Contains(index))
            {
                throw new InvalidOperationException("Radio button '" + value + "' is disabled.");
            }

            SelectedIndex = index;
            ItemClick?.Invoke(index);
        }

        public int AddRadioButton(INLFormattableSmartString text)
        {
            return AddItem(text);
        }

        public void EnableRadioButton(int index, bool enable)
        {
            if (enable)
            {
                disabled.Remove(index);
            }
            else
            {
                disabled.Add(index);
            }
        }

        public void AttachControls(int index, params IGCUIControl[] controls)
        {
            attached[index] = controls;
            Panel?.ShowAttached(this);
        }

        internal override IEnumerable<IGCUIControl> AttachedShown()
        {
            return attached.TryGetValue(SelectedIndex, out IGCUIControl[] controls) ? controls : Enumerable.Empty<IGCUIControl>();
        }
    }

    public class GCCheckBoxGroupControl : HeadlessControl, IGCCheckBoxGroupControl
    {
        private readonly List<INLFormattableSmartString> boxes = new List<INLFormattableSmartString>();

        private readonly List<bool> states = new List<bool>();

        private readonly Dictionary<int, IGCUIControl[]> attached = new Dictionary<int, IGCUIControl[]>();

        public event ItemClickHandler ItemClick;

        public override string Label
        {
            get { return boxes.Count == 1 ? Text(boxes[0]) : string.Empty; }
        }

        public override string Display
        {
            get { return string.Join("  ", boxes.Select((b, i) => (states[i] ? "[x] " : "[ ] ") + Text(b))); }
        }

        /// <summary>Clicks (toggles) the box with this text or index; a single box also takes its label.</summary>
        public override void UserEnter(string value)
        {
            List<string> texts = boxes.Select(Text).ToList();
            int index;
            if (boxes.Count == 1 && bool.TryParse(value, out bool wanted))
            {
                if (states[0] == wanted)
                {
                    return;
                }

                index = 0;
            }
            else
            {
                index = FindIndex(texts, value);
            }

            states[index] = !states[index];
            Panel?.ShowAttached(this);
            ItemClick?.Invoke(index);
        }

        public int AddCheckBox(INLFormattableSmartString text)
        {
            boxes.Add(text);
            states.Add(false);
            return boxes.Count - 1;
        }

        /// <summary>The width is a layout matter: headless, it changes nothing.</summary>
        public int AddCheckBox(INLFormattableSmartString text, int widthPercent)
        {
            return AddCheckBox(text);
        }

        public void SetChecked(int index, bool isChecked)
        {
            states[index] = isChecked;
            Panel?.ShowAttached(this);
        }

        public bool IsChecked(int index)
        {
            return index >= 0 && index < states.Count && states[index];
        }

        public void AttachControls(int index, params IGCUIControl[] controls)
        {
            attached[index] = controls;
            Panel?.ShowAttached(this);
        }

        internal override IEnumerable<IGCUIControl> AttachedShown()
        {
            return attached.Where(a => IsChecked(a.Key)).OrderBy(a => a.Key).SelectMany(a => a.Value);
        }
    }

    public class GCButtonGroupControl : HeadlessControl, IGCButtonGroupControl
    {
        private readonly List<NLSmartString> texts = new List<NLSmartString>();

        private readonly List<EventHandler> handlers = new List<EventHandler>();

        private readonly List<bool> enabled = new List<bool>();

        public int Width { get; set; }

        public bool VisibleInLayoutButHide { get; set; }

        public int Columns { get; private set; }

        public int ExtraYMargin { get; private set; }

        public override string Display
        {
            get { return string.Join(" ", texts.Select(t => "[" + t + "]")); }
        }

        /// <summary>The buttons' texts (the start presses one by its text).</summary>
        public IEnumerable<string> Texts
        {
            get { return texts.Select(t => NLSmartString.SafeToString(t)); }
        }

        /// <summary>Presses the button with this text or index.</summary>
        public override void UserEnter(string value)
        {
            int index = FindIndex(texts.Select(t => NLSmartString.SafeToString(t)).ToList(), value);
            if (Enabled && enabled[index])
            {
                handlers[index]?.Invoke(this, EventArgs.Empty);
            }
        }

        public int AddButton(NLSmartString text, EventHandler handler)
        {
            texts.Add(text);
            handlers.Add(handler);
            enabled.Add(true);
            return texts.Count - 1;
        }

        public void ChangeButtonText(int index, NLSmartString text)
        {
            texts[index] = text;
        }

        public void EnableButton(int index, bool isEnabled)
        {
            enabled[index] = isEnabled;
        }

        public void SetButtonGrid(int columns)
        {
            Columns = columns;
        }

        public void SetExtraYMargin(int margin)
        {
            ExtraYMargin = margin;
        }
    }

    public class GCClickableTextControl : HeadlessControl, IGCClickableTextControl
    {
        public NLSmartString LabelText { get; set; } = NLSmartString.Empty;

        public NLSmartString ValueText { get; set; } = NLSmartString.Empty;

        public UIControlWidthType ValueWidthType { get; set; }

        public event EventHandler ButtonClicked;

        public override string Label
        {
            get { return NLSmartString.SafeToString(LabelText); }
        }

        public override string Display
        {
            get { return NLSmartString.SafeToString(ValueText); }
        }

        /// <summary>Any value clicks the text.</summary>
        public override void UserEnter(string value)
        {
            if (Enabled)
            {
                ButtonClicked?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class GCBitmapControl : HeadlessControl, IGCClickableBitmapControl
    {
        private readonly Dictionary<int, EventHandler> regionHandlers = new Dictionary<int, EventHandler>();

        private readonly Dictionary<int, int> regionBitmaps = new Dictionary<int, int>();

        private readonly HashSet<int> disabledRegions = new HashSet<int>();

        public NLSmartBitmap SmartBitmap { get; private set; }

        public string BitmapName { get; private set; }

        public Size Size { get; set; }

        public StringAlignment Alignment { get; set; }

        public bool DisablePaintBackground { get; set; }

        public bool RefreshAfterNotify { get; private set; }

        public UIActionBrimeto? Action { get; set; }

        public override string Display
        {
            get { return SmartBitmap == null ? "[no picture]" : "[picture " + (BitmapName ?? SmartBitmap.Text ?? string.Empty) + "]"; }
        }

        /// <summary>Clicks the region with this index.</summary>
        public override void UserEnter(string value)
        {
            int region = int.Parse(value, CultureInfo.InvariantCulture);
            if (!disabledRegions.Contains(region) && regionHandlers.TryGetValue(region, out EventHandler handler))
            {
                handler?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SetBitmap(NLSmartBitmap bitmap, bool scaled, string name = null)
        {
            SmartBitmap = bitmap;
            BitmapName = name;
            if (bitmap != null)
            {
                Size = new Size(bitmap.Width, bitmap.Height);
            }
        }

        public void DestroyBitmap()
        {
            SmartBitmap = null;
            BitmapName = null;
        }

        public void SetRefreshAfterNotify(bool refresh)
        {
            RefreshAfterNotify = refresh;
        }

        public void SetRegionBitmapIndex(int region, int index)
        {
            regionBitmaps[region] = index;
        }

        public void SetRegionClickEventHandler(int region, EventHandler handler)
        {
            regionHandlers[region] = handler;
        }

        public void EnableRegionClick(int region, bool enabled)
        {
            if (enabled)
            {
                disabledRegions.Remove(region);
            }
            else
            {
                disabledRegions.Add(region);
            }
        }
    }

    public class GCLabeledValueControl : HeadlessControl, IGCLabeledValueControl
    {
        public GCLabeledValueControl(NLSmartString label, IGCUIControl control)
        {
            LabelText = label ?? NLSmartString.Empty;
            Control = control;
        }

        public IGCUIControl Control { get; }

        public NLSmartString LabelText { get; set; }

        public UIControlWidthType ValueWidthType { get; set; }

        public bool DisplayCheckbox { get; set; }

        public bool Checked { get; set; }

        public override string Label
        {
            get { return NLSmartString.SafeToString(LabelText); }
        }

        public override string Display
        {
            get
            {
                string inner = (Control as IHeadlessControl)?.Display ?? string.Empty;
                return DisplayCheckbox ? (Checked ? "[x] " : "[ ] ") + inner : inner;
            }
        }

        /// <summary>"true"/"false" sets the check box when shown; anything else goes to the inner control.</summary>
        public override void UserEnter(string value)
        {
            if (DisplayCheckbox && bool.TryParse(value, out bool isChecked))
            {
                Checked = isChecked;
                return;
            }

            if (!(Control is IHeadlessControl inner))
            {
                throw new NotSupportedException("'" + Label + "' holds no control that takes input.");
            }

            inner.UserEnter(value);
        }
    }

    /// <summary>A typed number in a unit: keeps the text, parses and formats it (invariant culture).</summary>
    public abstract class HeadlessNumberControl : HeadlessControl
    {
        private string valueText = string.Empty;

        public NLSmartString LabelText { get; set; } = NLSmartString.Empty;

        public UIControlWidthType ValueWidthType { get; set; }

        public event EventHandler TextChanged;

        public event EventHandler ValueEdited;

        /// <summary>The unit shown after the number.</summary>
        protected abstract string UnitSymbol { get; }

        protected virtual int Decimals
        {
            get { return 1; }
        }

        public override string Label
        {
            get { return NLSmartString.SafeToString(LabelText); }
        }

        public override string Display
        {
            get { return valueText.Length == 0 ? string.Empty : valueText + " " + UnitSymbol; }
        }

        /// <summary>Typing: TextChanged, then ValueEdited.</summary>
        public override void UserEnter(string value)
        {
            if (!Enabled)
            {
                throw new InvalidOperationException("'" + Label + "' is disabled.");
            }

            valueText = value ?? string.Empty;
            TextChanged?.Invoke(this, EventArgs.Empty);
            ValueEdited?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Shows the value (a missing value leaves the box empty); a new text raises TextChanged.</summary>
        public void SetValue(double value)
        {
            string text = NLConstants.IsMissingValue(value) ? string.Empty : Format(value);
            if (text != valueText)
            {
                valueText = text;
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Parse(out double value)
        {
            return TryParse(valueText, out value);
        }

        protected virtual string Format(double value)
        {
            return value.ToString("F" + Decimals, CultureInfo.InvariantCulture);
        }

        protected virtual bool TryParse(string text, out double value)
        {
            string s = text.Trim();
            if (s.EndsWith(UnitSymbol, StringComparison.OrdinalIgnoreCase))
            {
                s = s.Substring(0, s.Length - UnitSymbol.Length).Trim();
            }

            return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }

    public class GCEnterPressureControl : HeadlessNumberControl, IGCEnterPressureControl
    {
        private readonly PressureUnits unit;

        public GCEnterPressureControl(PressureUnits unit)
        {
            this.unit = unit;
        }

        protected override string UnitSymbol
        {
            get { return unit == PressureUnits.inHg ? "inHg" : unit == PressureUnits.hPa ? "hPa" : "mbar"; }
        }

        protected override int Decimals
        {
            get { return unit == PressureUnits.inHg ? 2 : 1; }
        }

        public PressureUnits GetCurrentUnit()
        {
            return unit;
        }
    }

    public class GCEnterTemperatureControl : HeadlessNumberControl, IGCEnterTemperatureControl
    {
        private readonly TemperatureUnits unit;

        public GCEnterTemperatureControl(TemperatureUnits unit)
        {
            this.unit = unit;
        }

        protected override string UnitSymbol
        {
            get { return unit == TemperatureUnits.Fahrenheit ? "°F" : "°C"; }
        }

        public TemperatureUnits GetCurrentUnit()
        {
            return unit;
        }
    }

    /// <summary>Holds radians; shows and takes decimal degrees, or degrees, minutes and seconds (D°M'S").</summary>
    public class GCEnterBearingOrAzimuthControl : HeadlessNumberControl, IGCEnterBearingOrAzimuthControl
    {
        public Action PickOrMeasurePointHandler { get; private set; }

        protected override string UnitSymbol
        {
            get { return "°"; }
        }

        protected override int Decimals
        {
            get { return 6; }
        }

        public void EnablePickOrMeasurePointButton(Action handler)
        {
            PickOrMeasurePointHandler = handler;
        }

        protected override string Format(double value)
        {
            return base.Format(value * 180.0 / Math.PI);
        }

        protected override bool TryParse(string text, out double value)
        {
            value = double.NaN;
            string[] parts = text.Trim().Split(new[] { '°', '\'', '"', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts.Length > 3)
            {
                return false;
            }

            double degrees = 0;
            double scale = 1;
            bool negative = parts[0].StartsWith("-", StringComparison.Ordinal);
            foreach (string part in parts)
            {
                if (!double.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                {
                    return false;
                }

                degrees += Math.Abs(d) / scale;
                scale *= 60;
            }

            value = (negative ? -degrees : degrees) * Math.PI / 180.0;
            return true;
        }
    }

    public class GCEnterHeightOrElevationControl : HeadlessControl, IGCEnterHeightOrElevationControl
    {
        private DoubleValueType type;

        private string valueText = string.Empty;

        private double height = double.NaN;

        private double elevation = double.NaN;

        public GCEnterHeightOrElevationControl(DoubleValueType type)
        {
            this.type = type;
        }

        public NLSmartString LabelText { get; set; } = NLSmartString.Empty;

        public UIControlWidthType ValueWidthType { get; set; }

        public event EventHandler ValueEditing;

        public event EventHandler OnClickArrowButton;

        public override string Label
        {
            get { return NLSmartString.SafeToString(LabelText); }
        }

        public override string Display
        {
            get { return type + " " + valueText; }
        }

        /// <summary>"height" or "elevation" picks the kind (arrow button); a number is typed into the box.</summary>
        public override void UserEnter(string value)
        {
            if (string.Equals(value, "height", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "elevation", StringComparison.OrdinalIgnoreCase))
            {
                SetCurrentType(value.Length == 6 ? DoubleValueType.ePointHeight : DoubleValueType.ePointElevation);
                OnClickArrowButton?.Invoke(this, EventArgs.Empty);
                return;
            }

            valueText = value;
            if (Parse(out double d))
            {
                if (type == DoubleValueType.ePointHeight)
                {
                    height = d;
                }
                else
                {
                    elevation = d;
                }
            }

            ValueEditing?.Invoke(this, EventArgs.Empty);
        }

        public DoubleValueType GetCurrentType()
        {
            return type;
        }

        public void SetCurrentType(DoubleValueType newType)
        {
            type = newType;
            ShowCurrent();
        }

        public void SetHeightElevation(double newHeight, double newElevation)
        {
            height = newHeight;
            elevation = newElevation;
            ShowCurrent();
        }

        public double GetCurrentHeight()
        {
            return height;
        }

        public double GetCurrentElevation()
        {
            return elevation;
        }

        /// <summary>Reads the box: a number, or "?" (a missing value, as the formatters show and read it).</summary>
        public bool Parse(out double value)
        {
            value = NLConstants.MissingValue;
            return valueText.Trim() == NLSmartString.SafeToString(NLConstants.NL_MISSING_SMARTSTRING)
                || double.TryParse(valueText.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public void CloseDropDown()
        {
        }

        private void ShowCurrent()
        {
            double d = type == DoubleValueType.ePointHeight ? height : elevation;
            valueText = double.IsNaN(d) ? string.Empty
                : NLConstants.IsMissingValue(d) ? NLSmartString.SafeToString(NLConstants.NL_MISSING_SMARTSTRING) : d.ToString("F3", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Slope entry. The slope is a grade (rise over run), shown in percent; a typed value is taken
    /// in the current method: "5%" or "5" percent, "1:N" a ratio, or a distance or elevation.
    /// </summary>
    public class GCEnterSlopeControl : HeadlessControl, IGCEnterSlopeControl
    {
        private readonly List<GCEnterSlopeControl> linked = new List<GCEnterSlopeControl>();

        private SlopeMethod method;

        private string valueText = string.Empty;

        private bool unreadable;

        public GCEnterSlopeControl(bool first, bool second = false, bool showSlopeValue = true, bool showElevation = true, bool showVerticalDistance = true, bool showSurfaceElevation = true)
        {
            Options = new[] { first, second, showSlopeValue, showElevation, showVerticalDistance, showSurfaceElevation };
        }

        public bool[] Options { get; }

        public double Slope { get; set; } = double.NaN;

        public double VDist { get; set; } = double.NaN;

        public double Elevation { get; set; } = double.NaN;

        public double SurfaceElevation { get; set; } = double.NaN;

        public IGCUIControl LabeledBy { get; set; }

        public SlopeMethod SlopeMethodValue
        {
            get
            {
                return method;
            }

            set
            {
                if (method == value)
                {
                    return;
                }

                method = value;
                OnSlopeMethodChanged?.Invoke(value);
                foreach (GCEnterSlopeControl other in linked)
                {
                    other.SlopeMethodValue = value;
                }
            }
        }

        public event Action<SlopeMethod> OnSlopeMethodChanged;

        public override string Label
        {
            get { return (LabeledBy as IHeadlessControl)?.Label ?? string.Empty; }
        }

        public override string Display
        {
            get
            {
                if (unreadable)
                {
                    return method + " " + valueText;
                }

                switch (method)
                {
                    case SlopeMethod.VerticalDistance:
                        return method + " " + Number(VDist, "F3");
                    case SlopeMethod.Elevation:
                        return method + " " + Number(Elevation, "F3");
                    case SlopeMethod.SurfaceElevation:
                        return method + " " + Number(SurfaceElevation, "F3");
                    case SlopeMethod.NoElevation:
                        return method.ToString();
                    default:
                        return method + " " + (double.IsNaN(Slope) ? string.Empty : Number(Slope * 100.0, "F2") + "%");
                }
            }
        }

        /// <summary>A method name switches the method; otherwise the text is the value in the current method (kept as typed).</summary>
        public override void UserEnter(string value)
        {
            if (Enum.TryParse(value, out SlopeMethod newMethod) && !char.IsDigit(value[0]) && value[0] != '-')
            {
                SlopeMethodValue = newMethod;
                return;
            }

            // Text that is no value is kept and shown as typed: the task's RecalculateSlope judges it on accept.
            valueText = value;
            unreadable = !RecalculateSlope();
        }

        public void LinkSlopeMethod(IGCEnterSlopeControl other)
        {
            if (other is GCEnterSlopeControl control && !linked.Contains(control))
            {
                linked.Add(control);
            }
        }

        /// <summary>Takes the typed text as the value of the current method; false when it is no number.</summary>
        public bool RecalculateSlope()
        {
            if (valueText.Length == 0)
            {
                return method == SlopeMethod.NoElevation || !double.IsNaN(Slope);
            }

            string s = valueText.Trim();
            switch (method)
            {
                case SlopeMethod.VerticalDistance:
                    return TryNumber(s, v => VDist = v);
                case SlopeMethod.Elevation:
                    return TryNumber(s, v => Elevation = v);
                case SlopeMethod.SurfaceElevation:
                    return TryNumber(s, v => SurfaceElevation = v);
                case SlopeMethod.NoElevation:
                    return true;
                default:
                    // A slope typed: the vertical distance is not given.
                    if (!TryParseSlope(s))
                    {
                        return false;
                    }

                    VDist = NLConstants.MissingValue;
                    return true;
            }
        }

        public bool RecalculateSlopeForTies()
        {
            return RecalculateSlope();
        }

        private bool TryParseSlope(string s)
        {
            int colon = s.IndexOf(':');
            if (colon >= 0)
            {
                if (double.TryParse(s.Substring(0, colon), NumberStyles.Float, CultureInfo.InvariantCulture, out double rise)
                    && double.TryParse(s.Substring(colon + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out double run)
                    && run != 0)
                {
                    Slope = rise / run;
                    return true;
                }

                return false;
            }

            return TryNumber(s.TrimEnd('%').Trim(), v => Slope = v / 100.0);
        }

        private static bool TryNumber(string s, Action<double> set)
        {
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double v))
            {
                set(v);
                return true;
            }

            return false;
        }

        private static string Number(double value, string format)
        {
            return double.IsNaN(value) ? string.Empty : value.ToString(format, CultureInfo.InvariantCulture);
        }
    }

    public class GCEnterStationControl : HeadlessControl, IGCEnterStationControl
    {
        public NLSmartString LabelText { get; set; } = NLSmartString.Empty;

        public NLSmartString CurrentStation { get; set; } = NLSmartString.Empty;

        public UIControlWidthType EditBoxWidthType { get; set; }

        public bool LeftAlignBox { get; set; }

        public event EventHandler OnPlusButton;

        public event EventHandler OnMinusButton;

        public override string Label
        {
            get { return NLSmartString.SafeToString(LabelText); }
        }

        public override string Display
        {
            get { return NLSmartString.SafeToString(CurrentStation); }
        }

        /// <summary>"+" and "-" press the buttons; anything else is typed as the station.</summary>
        public override void UserEnter(string value)
        {
            if (value == "+")
            {
                OnPlusButton?.Invoke(this, EventArgs.Empty);
            }
            else if (value == "-")
            {
                OnMinusButton?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                CurrentStation = NLSmartString.FromFixedText(value);
            }
        }
    }

    public class GCListViewControl : HeadlessControl, IGCListViewControl
    {
        private sealed class Row
        {
            public INLFormattableSmartString[] Columns;
            public object Tag;
            public int Image = -1;
            public Color ForeColor;
        }

        private readonly List<Row> rows = new List<Row>();

        private readonly List<INLFormattableSmartString> headers = new List<INLFormattableSmartString>();

        private EventHandler activationHandler;

        public bool MultiSelect { get; set; } = true;

        public bool ShowColumnHeaders { get; set; }

        public int ViewableItemCount { get; set; }

        public ImageList ImageList { get; set; }

        public List<int> SelectedIndices { get; } = new List<int>();

        public event ColumnClickEventHandler ColumnClick;

        public override string Display
        {
            get { return string.Join("; ", rows.Select((r, i) => (SelectedIndices.Contains(i) ? "*" : string.Empty) + string.Join(", ", r.Columns.Select(Text)))); }
        }

        /// <summary>Selects (and activates) the row with this first-column text or index.</summary>
        public override void UserEnter(string value)
        {
            int index = FindIndex(rows.Select(r => r.Columns.Length > 0 ? Text(r.Columns[0]) : string.Empty).ToList(), value);
            SelectItem(index);
            activationHandler?.Invoke(this, EventArgs.Empty);
        }

        public void AddColumn(INLFormattableSmartString header)
        {
            headers.Add(header);
        }

        public void AddColumn(int width)
        {
            headers.Add(NLSmartString.Empty);
        }

        public int AddItem(params INLFormattableSmartString[] columns)
        {
            rows.Add(new Row { Columns = columns });
            return rows.Count - 1;
        }

        public void RemoveItem(int index)
        {
            rows.RemoveAt(index);
            SelectedIndices.Remove(index);
        }

        public void RemoveAll()
        {
            rows.Clear();
            SelectedIndices.Clear();
        }

        public int GetItemCount()
        {
            return rows.Count;
        }

        public void SelectItem(int index)
        {
            if (!MultiSelect)
            {
                SelectedIndices.Clear();
            }

            if (!SelectedIndices.Contains(index))
            {
                SelectedIndices.Add(index);
            }
        }

        /// <summary>
        /// A Windows Forms list view's EnsureVisible scrolls the item into view; this stub does
        /// nothing.
        /// </summary>
        public void EnsureVisible(int index)
        {
        }

        public object GetItemTag(int index)
        {
            return rows[index].Tag;
        }

        public void SetItemTag(int index, object tag)
        {
            rows[index].Tag = tag;
        }

        public void SetItemImage(int index, int imageIndex)
        {
            rows[index].Image = imageIndex;
        }

        public void SetItemForeColor(int index, Color color)
        {
            rows[index].ForeColor = color;
        }

        public void SetActivationHandler(ItemActivation activation, EventHandler handler)
        {
            activationHandler = handler;
        }

        public void Update()
        {
        }

        /// <summary>A click on a column header.</summary>
        public void UserClickColumn(int column)
        {
            ColumnClick?.Invoke(this, new ColumnClickEventArgs(column));
        }
    }

    public class GCListBoxControl : HeadlessControl, IGCListBoxControl
    {
        private readonly List<INLFormattableSmartString[]> rows = new List<INLFormattableSmartString[]>();

        private readonly List<object> tags = new List<object>();

        private int selectedIndex = -1;

        public List<INLFormattableSmartString> ColumnHeaders { get; set; } = new List<INLFormattableSmartString>();

        public bool AutoHeight { get; set; }

        public int ViewableRowCount { get; set; }

        public int RowCount
        {
            get { return rows.Count; }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set { selectedIndex = value >= 0 && value < rows.Count ? value : -1; }
        }

        public INLFormattableSmartString SelectedItem
        {
            get { return selectedIndex < 0 || rows[selectedIndex].Length == 0 ? null : rows[selectedIndex][0]; }
        }

        /// <summary>The object the selected row carries (its first column when it was added without one).</summary>
        public object SelectedItemTag
        {
            get { return selectedIndex < 0 ? null : tags[selectedIndex] ?? SelectedItem; }
        }

        public override string Display
        {
            get { return string.Join("; ", rows.Select((r, i) => (i == selectedIndex ? "*" : string.Empty) + string.Join(", ", r.Select(Text)))); }
        }

        /// <summary>Selects the row with this first-column text or index.</summary>
        public override void UserEnter(string value)
        {
            SelectedIndex = FindIndex(rows.Select(r => r.Length > 0 ? Text(r[0]) : string.Empty).ToList(), value);
        }

        public int AddRow(params INLFormattableSmartString[] columns)
        {
            return AddRow(columns, null);
        }

        public int AddRow(INLFormattableSmartString[] columns, object tag)
        {
            rows.Add(columns);
            tags.Add(tag);
            return rows.Count - 1;
        }

        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }
    }

    /// <summary>A floating message: recorded in GCUIFactory.Messages when shown.</summary>
    public class GCFloatingMessageBox : IFloatingMessageBox
    {
        private readonly ShownMessage message;

        public GCFloatingMessageBox(ShownMessage message)
        {
            this.message = message;
        }

        public bool Removed { get; private set; }

        public event Action messageBoxClickedAction;

        public void UpdateText(NLSmartString text)
        {
            message.Text = text;
        }

        public bool IsMessageBoxRemoved()
        {
            return Removed;
        }

        public void EndAndDispose()
        {
            Removed = true;
        }

        public Point MessageBoxLocation()
        {
            return Point.Empty;
        }

        public void GetBoxSize(out double width, out double height)
        {
            width = 0;
            height = 0;
        }

        /// <summary>A user tap on the message.</summary>
        public void UserClick()
        {
            messageBoxClickedAction?.Invoke();
        }
    }

    /// <summary>A status bar item: reports a tap to its MouseUp listeners and to the handler it was made with.</summary>
    public class GCStatusBarItem : IGCStatusBarModeItem, IGCStatusBarGPSItem, IGCStatusBarTSItem, IGCStatusBarBatteryItem,
        IGCStatusBarRemoteAssistanceItem, IGCStatusBarHeartbeatStatusItem, IGCStatusBarWANItem, IGCStatusBarFxlItem,
        IGCCheckMeasurementTypeItem, IGCRandomFixedStakeoutItem
    {
        private readonly StatusItemEventHandler handler;

        public GCStatusBarItem(string kind = "", StatusItemEventHandler handler = null)
        {
            Kind = kind;
            this.handler = handler;
        }

        /// <summary>Which item of the status bar this is (GPS, TS, Mode, ...).</summary>
        public string Kind { get; }

        public bool Enabled { get; set; } = true;

        public CheckMeasurementType MeasurementType { get; set; }

        public bool IsRandom { get; set; }

        public MEASUREMODE MeasureMode { get; private set; }

        public bool MeasureModeEnabled { get; private set; }

        public int GPSNumber { get; private set; }

        public bool GPSConnectionLost { get; private set; }

        /// <summary>How the receiver is connected; the stand-in is told nothing of it.</summary>
        public GPSConnectionTypes GPSConnectionType { get; set; } = GPSConnectionTypes.CONNECTION_TYPE_UNKNOWN;

        public GPSCorrectionTypes CorrectionMethod { get; private set; }

        public bool CorrectionMethodStatus { get; private set; }

        public string HorizontalPrecision { get; private set; } = string.Empty;

        public string VerticalPrecision { get; private set; } = string.Empty;

        public rtkSolutionType Solution { get; private set; } = rtkSolutionType.None;

        public EDMMODE EDMMode { get; private set; }

        public TSStatusMode StatusMode { get; private set; } = TSStatusMode.TSNotConnected;

        public Action UpdateAction { get; private set; }

        public int ControllerBattery1 { get; private set; } = -1;

        public int ControllerBattery2 { get; private set; } = -1;

        public int DeviceBattery { get; private set; } = -1;

        public bool DeviceBatteryVisible { get; private set; }

        public bool BrimetoAssistantRunning { get; private set; }

        public HeartbeatUIStatuses HeartbeatStatus { get; private set; } = HeartbeatUIStatuses.Disconnected;

        public int SignalStrength { get; private set; } = -1;

        public NLSmartString FxlCode { get; private set; } = NLSmartString.Empty;

        public event EventHandler Click;

        public void SetMeasureMode(MEASUREMODE mode, bool enabled)
        {
            MeasureMode = mode;
            MeasureModeEnabled = enabled;
        }

        public void SetGPSNumber(int number)
        {
            GPSNumber = number;
        }

        public uint GetGPSNumber()
        {
            return (uint)Math.Max(0, GPSNumber);
        }

        public void SetGPSConnection(bool connectionLost)
        {
            GPSConnectionLost = connectionLost;
        }

        public GPSConnectionTypes GetGPSConnection()
        {
            return GPSConnectionType;
        }

        public void SetGPSCorrectionMethod(GPSCorrectionTypes method)
        {
            CorrectionMethod = method;
        }

        public GPSCorrectionTypes GetGPSCorrectionMethod()
        {
            return CorrectionMethod;
        }

        public void SetCorrectionMethodStatus(bool ok)
        {
            CorrectionMethodStatus = ok;
        }

        public bool GetCorrectionMethodStatus()
        {
            return CorrectionMethodStatus;
        }

        public void SetCorrectionMethodOn(GPSCorrectionTypes method, bool ok)
        {
            CorrectionMethod = method;
            CorrectionMethodStatus = ok;
        }

        public void SetPrecision(INLFormattableSmartString horizontal, INLFormattableSmartString vertical, rtkSolutionType solution)
        {
            HorizontalPrecision = HeadlessControl.Text(horizontal);
            VerticalPrecision = HeadlessControl.Text(vertical);
            Solution = solution;
        }

        public void GetPrecision(out NLFixedTextSmartString horizontal, out NLFixedTextSmartString vertical, out rtkSolutionType solution)
        {
            horizontal = new NLFixedTextSmartString(HorizontalPrecision);
            vertical = new NLFixedTextSmartString(VerticalPrecision);
            solution = Solution;
        }

        public void SetEDMMode(EDMMODE mode)
        {
            EDMMode = mode;
        }

        public EDMMODE GetEDMMode()
        {
            return EDMMode;
        }

        public void SetStatusMode(TSStatusMode mode)
        {
            StatusMode = mode;
        }

        public TSStatusMode GetStatusMode()
        {
            return StatusMode;
        }

        public void SetUpdateAction(Action update)
        {
            UpdateAction = update;
        }

        public void SetControllerBattery1Status(int percent)
        {
            ControllerBattery1 = percent;
        }

        public int GetControllerBattery1Status()
        {
            return ControllerBattery1;
        }

        public void SetControllerBattery2Status(int percent)
        {
            ControllerBattery2 = percent;
        }

        public int GetControllerBattery2Status()
        {
            return ControllerBattery2;
        }

        public void SetDeviceBatteryStatus(int percent)
        {
            DeviceBattery = percent;
        }

        public int GetDeviceBatteryStatus()
        {
            return DeviceBattery;
        }

        public void SetDeviceBatteryVisibility(bool visible)
        {
            DeviceBatteryVisible = visible;
        }

        public void SetIsBrimetoAssistantRunning(bool running)
        {
            BrimetoAssistantRunning = running;
        }

        public void SetStatus(HeartbeatUIStatuses status)
        {
            HeartbeatStatus = status;
        }

        public void SetSignalStrength(int strength)
        {
            SignalStrength = strength;
        }

        public void SetFxlCode(NLSmartString code)
        {
            FxlCode = code ?? NLSmartString.Empty;
        }

        public bool IsDisposed { get; private set; }

        public event MouseEventHandler MouseUp;

        public void Dispose()
        {
            IsDisposed = true;
        }

        /// <summary>A user tap on the item (on its part <paramref name="itemNo"/>).</summary>
        public void UserClick(int itemNo = 0)
        {
            MouseUp?.Invoke(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Click?.Invoke(this, EventArgs.Empty);
            handler?.Invoke(itemNo);
        }

        public override string ToString()
        {
            return Kind;
        }
    }

    /// <summary>A menu entry: its text and what choosing it does.</summary>
    public class GCMenuItem : IGCMenuItem
    {
        public GCMenuItem(NLSmartString text, string icon, int group, EventHandler handler)
        {
            Text = text;
            Icon = icon;
            Group = group;
            Handler = handler;
        }

        public NLSmartString Text { get; }

        public string Icon { get; }

        public int Group { get; }

        public EventHandler Handler { get; }

        /// <summary>The user chooses the entry.</summary>
        public void UserChoose()
        {
            Handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
