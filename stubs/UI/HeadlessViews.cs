// Stand-in for the host application: headless top bars, tool bars, dialogs, reports, draw operations and special controls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Brimeto.Notelib;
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

        public void CutFillValueWithParam(double cutFill, int index)
        {
            CutFill = cutFill;
            CutFillIndex = index;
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

    /// <summary>A bar of scrolling top bar items.</summary>
    public class GCScrollingTopbarControl : IScrollingTopbarControl
    {
        public List<IScrollingTopbarItem> Items { get; } = new List<IScrollingTopbarItem>();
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

    /// <summary>The left tool bar of the map.</summary>
    public class GCToolbar : IToolbar
    {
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

    /// <summary>A choice dialog that answers at once.</summary>
    public class GCSimpleChoiceDialog : IGCSimpleChoiceDialog
    {
    }

    /// <summary>A menu dialog that answers at once.</summary>
    public class GCSimpleMenuDialog : IGCSimpleMenuDialog
    {
    }

    /// <summary>A report shown in a panel.</summary>
    public class GCReportControl : HeadlessControl, IGCReportControl
    {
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

    public class GCViewImageControl : HeadlessControl, IGCViewImageControl
    {
    }

    public class GCFileControl : HeadlessControl, IGCFileControl
    {
        public GCFileControl(Func<Exception, string, bool> exceptionHandler)
        {
            ExceptionHandler = exceptionHandler;
        }

        public Func<Exception, string, bool> ExceptionHandler { get; }
    }

    public class GCFolderControl : HeadlessControl, IGCFolderControl
    {
    }

    public class GCFxlCodeListEditControl : HeadlessControl, IGCFxlCodeListEditControl
    {
    }

    public class GCJoystickControl : HeadlessControl, IGCJoystickControl
    {
    }

    public class GCSatelliteViewControl : HeadlessControl, IGCSatelliteViewControl
    {
    }

    public class GCTiltBubbleControl : HeadlessControl, IGCTiltBubbleControl
    {
    }
}
