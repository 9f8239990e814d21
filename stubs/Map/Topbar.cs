// Stand-in for the host application: the top bars, light bar and dashboards a feature shows over the map.
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Application
{
    /// <summary>A value shown in the scrolling top bar.</summary>
    public interface IScrollingTopbarItem
    {
        NLSmartString Text { get; set; }
        NLSmartBitmap Image { get; }
        bool FlashBg { get; set; }
        System.Drawing.Color BackColor { get; set; }
        event EventHandler Click;
        void SetImage(NLSmartBitmap image, string text);
    }

    /// <summary>Told when a cut/fill value changes.</summary>
    public interface IDataItemCutFillChangeListener
    {
    }

    /// <summary>A cut/fill value shown in the scrolling top bar.</summary>
    public interface ICutFillScrollingTopbarItem : IScrollingTopbarItem
    {
        void CutFillValueWithParam(double cutFill, int index);
        void AddDataItemCutFillChangeListener(IDataItemCutFillChangeListener listener);
        void RemoveDataItemCutFillChangeListener(IDataItemCutFillChangeListener listener);
    }

    /// <summary>A bar of controls at the top of the map.</summary>
    public interface IFixedTopbarControl
    {
        void AddControl(IGCUIControl control);
        void AddLeftControl(IGCUIControl control);
        void AddRightControl(IGCUIControl control);
        void RemoveAllControls();
        void RefreshDisplay();
    }

    /// <summary>The light bar that guides the user on line and grade.</summary>
    public interface ILightbar : IDataItemCutFillChangeListener, IDisposable
    {
        void RefreshDisplay();
    }

    /// <summary>The dashboard of a utility (check) measurement.</summary>
    public interface IUtilityDashboard
    {
        string PercentComplete { get; set; }
        void RefreshDisplay();
    }

    /// <summary>The tool bar of favourite feature codes.</summary>
    public interface IFxlToolbar
    {
        event Action<IGCBitmapButtonControl, System.Drawing.Point> DropFxlButton;
        event Action<IGCBitmapButtonControl, System.Drawing.Point> DragFxlButton;
        void AddControl(IGCUIControl control);
        void DragButtonToHere(IGCBitmapButtonControl button, System.Drawing.Point screenPoint);
        void ClearDraggedButton();
    }
}
