// Stand-in for the host application: the main window that features fill (headless: it keeps what it is given).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.UI
{
    /// <summary>
    /// The main window: keeps the top bars, left bars, status items, menu buttons, map frames and the
    /// menu shown, for the start or a test to read. Work handed to BeginInvoke runs after the current
    /// user action, as the window's message loop runs it.
    /// </summary>
    public class GCMainForm : GCForm, IGCMainForm, IGCMapBaseForm
    {
        public List<object> Topbars { get; } = new List<object>();
        public List<object> Leftbars { get; } = new List<object>();
        public List<object> Lightbars { get; } = new List<object>();
        public List<object> StatusBarItems { get; } = new List<object>();
        public List<object> MenuButtons { get; } = new List<object>();
        public List<object> EnterKeys { get; } = new List<object>();
        public List<object> MapCoverControls { get; } = new List<object>();
        public List<IGCMapFrame> Frames { get; } = new List<IGCMapFrame>();

        /// <summary>The items of the menu shown last and its title (null when none is shown).</summary>
        public object[] MenuItems { get; private set; }
        public NLSmartString MenuTitle { get; private set; }

        public NLSmartString ViewText { get; private set; }
        public NLSmartString CatchPointText { get; private set; }
        public bool SwitchViewButton { get; private set; }
        public bool ShowSwitchViewButton { get; set; }
        public object SwitchViewButtonHandler { get; set; }

        public event KeyEventHandler KeyDownActions;

        public IEnumerable<IGCMapFrame> MapFrames
        {
            get { return Frames; }
        }

        public bool InvokeRequired
        {
            // Fixed at false here, so callers never marshal across threads; a Windows Forms
            // control gives true when asked from a thread other than the one that created it.
            get { return false; }
        }

        /// <summary>Headless: the user presses a key on the main window.</summary>
        public void UserKeyDown(Keys key)
        {
            KeyDownActions?.Invoke(this, new KeyEventArgs(key));
        }

        public void BeginInvoke(Action action)
        {
            WorkflowManager.Instance.Post(action);
        }

        public void BeginInvoke(EventHandler handler)
        {
            WorkflowManager.Instance.Post(() => handler(this, EventArgs.Empty));
        }

        public void Invoke(Action action)
        {
            // Runs the action at once on the caller's thread; Windows Forms Invoke also waits for
            // the action but runs it on the control's own thread.
            action();
        }

        public void Invoke(object method, object args)
        {
            ((Delegate)method).DynamicInvoke(args as object[] ?? new[] { args });
        }

        public void AddDualRightButtons(object left, object right)
        {
            MenuButtons.Add(left);
            MenuButtons.Add(right);
        }

        public void AddEnterKey(object enterKey)
        {
            EnterKeys.Add(enterKey);
        }

        public void AddLeftbar(object leftbar)
        {
            Leftbars.Add(leftbar);
        }

        public void AddLightbar(object lightbar)
        {
            Lightbars.Add(lightbar);
        }

        public void AddMapCoverControl(object control)
        {
            MapCoverControls.Add(control);
        }

        public void AddMapFrame(object frame)
        {
            AddMapFrame(frame as IGCMapFrame);
        }

        public void AddMapFrame(IGCMapFrame frame)
        {
            if (frame != null && !Frames.Contains(frame))
            {
                Frames.Add(frame);
            }
        }

        public void AddMenuButtons(object buttons)
        {
            AddAll(MenuButtons, buttons);
        }

        public void AddMenuButtons(object buttons, object more)
        {
            AddAll(MenuButtons, buttons);
            AddAll(MenuButtons, more);
        }

        public void AddStatusBarItems(object items)
        {
            AddAll(StatusBarItems, items);
        }

        public void AddTopbarControl(object topbar)
        {
            Topbars.Add(topbar);
        }

        public void DisplayMenu(object items, NLSmartString title)
        {
            DisplayMenu(items, title, false);
        }

        /// <summary>
        /// The showBack argument is ignored in this stub; only the items and the title are kept.
        /// </summary>
        public void DisplayMenu(object items, NLSmartString title, bool showBack)
        {
            MenuItems = items is System.Collections.IEnumerable list ? list.Cast<object>().ToArray() : new[] { items };
            MenuTitle = title;
        }

        public bool ShowingMenus()
        {
            return MenuItems != null;
        }

        /// <summary>
        /// Empty in this stub, so no map frames are made here and Frames fills only through
        /// AddMapFrame.
        /// </summary>
        public void InitMapFrames()
        {
        }

        public void RefreshTopBars(bool all)
        {
        }

        public void RemoveAllControls()
        {
            RemoveAllTopControls();
            RemoveAllLeftbars();
            RemoveMenuButtons();
            RemoveStatusBars();
            Lightbars.Clear();
            EnterKeys.Clear();
            MapCoverControls.Clear();
        }

        public void RemoveAllLeftbars()
        {
            Leftbars.Clear();
        }

        public void RemoveAllTopControls()
        {
            Topbars.Clear();
        }

        public void RemoveMenuButtons()
        {
            MenuButtons.Clear();
            MenuItems = null;
            MenuTitle = null;
        }

        public void RemoveStatusBars()
        {
            StatusBarItems.Clear();
        }

        public void RemoveTopbarControl(object topbar)
        {
            Topbars.Remove(topbar);
        }

        public void ResumeLayout()
        {
        }

        public void SuspendLayout()
        {
        }

        public void SetCatchPointText(NLSmartString text)
        {
            CatchPointText = text;
        }

        public void SetSwitchViewButton(bool bSwitch)
        {
            SwitchViewButton = bSwitch;
        }

        public void SetViewText(NLSmartString text)
        {
            ViewText = text;
        }

        public void ShowMapButtons()
        {
        }

        private static void AddAll(List<object> to, object items)
        {
            if (items is System.Collections.IEnumerable list && !(items is string))
            {
                to.AddRange(list.Cast<object>());
            }
            else if (items != null)
            {
                to.Add(items);
            }
        }
    }
}
