/*
 * Builds a workflow panel that lists every component item gathered from the static
 * ComponentController, with its name and description, and lets the user toggle a "do not show
 * version warning" option. Clicking a row flips a mark on that entry, and the whole list is
 * redrawn from _VersionData. Marked entries that have sub-components show their sub-component rows
 * beneath them. On validation, the checkbox is written back, inverted, to the
 * DisplayVersionWarning setting. LicenseUpdateCommand is a cancellable asynchronous command that
 * first checks for an internet connection and then runs the license update, sharing one reset
 * event between cancellation and the update call.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Workflow;
using System.Windows.Forms;
using System.Drawing;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.FeatureSet;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class VersionInfoTask : WorkflowPanelTask
    {
        /// <summary>
        /// Static and read in OnCreatePanel, so it must be assigned before the panel is created.
        /// </summary>
        public static IComponentController ComponentController;

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Task_Version;
            }
        }

        private const int NormalImageIndex = 1;
        private int WarningImageIndex;

        /// <summary>
        /// Holds the index that AddCheckBox returns, used later to read and set that checkbox's
        /// checked state.
        /// </summary>
        private int _DisplayVersionNumberBool;

        /// <summary>
        /// Pairs a component with its expand mark; list rows are rebuilt on every fill, so the mark
        /// has to live here rather than on a row.
        /// </summary>
        private class VersionEntry
        {
            internal ComponentItem Component;
            internal bool IsMarked;

            internal VersionEntry(ComponentItem compItem)
            {
                Component = compItem;
                IsMarked = false;
            }
        }

        private List<VersionEntry> _VersionData;

        private IGCListViewControl _versionControl;
        private IGCCheckBoxGroupControl _controlCheckBox;

        public VersionInfoTask(IWorkflowArgs args)
            : base(args)
        {
            _VersionData = new List<VersionEntry>();
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // All controllers' items are collected into one list first, then wrapped in entries
            // after the list control is set up.
            List<ComponentItem> items = new List<ComponentItem>();
            ImageList imageList = new ImageList();
            foreach (IComponentObject component in ComponentController.Components)
            {
                component.GetComponentItems(items);
            }

            _versionControl = UIFactory.CreateListViewControl();
            _versionControl.ViewableItemCount = 6;

            UIFactory.GetImage(UIImage.ImageList24x24).AddToImageList(imageList);
            UIFactory.GetImage(UIImage.ExpandCollapseImages24x24).AddToImageList(imageList);
            UIFactory.GetImage(UIImage.WarningImages24x24).AddToImageList(imageList);
            imageList.ImageSize = UIFactory.GetImage(UIImage.ImageList24x24).Size;

            _versionControl.ImageList = imageList;

            _versionControl.ShowColumnHeaders = true;

            _versionControl.AddColumn(SCS900Strings.Column_Component);
            _versionControl.AddColumn(SCS900Strings.Column_Version);

            // Cleared so that recreating the panel does not append duplicate entries from an
            // earlier creation.
            _VersionData.Clear();

            foreach (ComponentItem item in items)
            {
                _VersionData.Add(new VersionEntry(item));
            }

            FillVersionWindow();

            _versionControl.SetActivationHandler(ItemActivation.OneClick, ListItem_selected);

            _controlCheckBox = UIFactory.CreateCheckBoxGroupControl();
            // The checkbox reads "do not show", so it is checked when DisplayVersionWarning is
            // false.
            _DisplayVersionNumberBool = _controlCheckBox.AddCheckBox(SCS900Strings.Lbl_DoNotShowVersionWarning);
            _controlCheckBox.SetChecked(_DisplayVersionNumberBool,
                !SystemSettingsArgs.DisplayVersionWarning.BoolValue);

            panel.AddControl(_versionControl);
            panel.AddControl(_controlCheckBox);

            return true;
        }

        private void ListItem_selected(Object sender, EventArgs e)
        {
            // With one-click activation, only the first selected index is used; an empty selection
            // does nothing.
            if (_versionControl.SelectedIndices.Count > 0)
            {
                VersionEntry selected =
                    (VersionEntry)_versionControl.GetItemTag(_versionControl.SelectedIndices[0]);
                // Only root rows get a tag in FillVersionItem, so message and sub-component rows
                // are ignored when their tag is null.
                if (selected == null)
                    return;
                selected.IsMarked = !selected.IsMarked;
                FillVersionWindow();
            }
        }

        private void FillVersionWindow()
        {
            // Clearing and re-adding every entry means row IDs are not stable between fills.
            _versionControl.RemoveAll();

            foreach (VersionEntry item in _VersionData)
            {
                FillVersionItem(item);
            }
        }

        /// <summary>
        /// Adds rows for one entry in a fixed order: the root row, an optional red
        /// unsupported-version message, then sub-component rows if marked. For example, a marked,
        /// unsupported component with two sub-components adds four rows.
        /// </summary>
        private void FillVersionItem(VersionEntry item)
        {
            int rootID = 0;
            int tagID = 0;

            ComponentItem itemComponent = item.Component;
            {
                rootID = _versionControl.AddItem(itemComponent.Name,
                                          itemComponent.GetDescription());
                _versionControl.SetItemTag(rootID, item);
                // Components in an error state are drawn in red; the same check is repeated for
                // sub-component rows.
                if (itemComponent is InfoComponentItem)
                {
                    var itemInfo = itemComponent as InfoComponentItem;
                    if (itemInfo.InErrorState)
                    {
                        _versionControl.SetItemForeColor(rootID, Color.Red);
                    }
                }
            }

            {
                var versionedComponent = itemComponent as VersionedComponentItem;
                if (versionedComponent != null &&
                    versionedComponent.VersionState == VersionCompare.Unsupported)
                {
                    NLSmartString msg = SCS900Strings.Msg_LatestComponentVersionFormat(
                        versionedComponent.LatestSupportedVersion);
                    // The message row has an empty name, so it appears under the Version column
                    // beneath its component.
                    tagID = _versionControl.AddItem(NLSmartString.Empty,
                        msg);
                    _versionControl.SetItemForeColor(tagID, Color.Red);
                }
            }

            // The root image tells expandable entries apart: marked ones get NormalImageIndex and
            // unmarked ones get WarningImageIndex; entries without sub-components always get
            // NormalImageIndex.
            if (item.Component.HasSubComponents)
            {
                if (item.IsMarked)
                {
                    _versionControl.SetItemImage(rootID, NormalImageIndex);

                    foreach (ComponentItem subComponentItem in itemComponent.SubComponents)
                    {
                        var subItemID = _versionControl.AddItem(subComponentItem.Name,
                                                      subComponentItem.GetDescription());
                        if (subComponentItem is InfoComponentItem)
                        {
                            var subItemInfo = subComponentItem as InfoComponentItem;
                            if (subItemInfo.InErrorState)
                            {
                                _versionControl.SetItemForeColor(subItemID, Color.Red);
                            }
                        }
                    }
                }
                else
                {
                    _versionControl.SetItemImage(rootID, WarningImageIndex);
                }
            }
            else
            {
                _versionControl.SetItemImage(rootID, NormalImageIndex);
            }
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            // Inverts the checkbox back into the setting, mirroring how it was initialised in
            // OnCreatePanel.
            SetBoolParamValue(SystemSettingsArgs.DisplayVersionWarning, !_controlCheckBox.IsChecked(_DisplayVersionNumberBool));
            return base.OnValidateData(out errorMsg);
        }

        protected override bool OnAction()
        {
            return true;
        }
    }
}

/// <summary>
/// Cancellable asynchronous command that refreshes license information and records the outcome in
/// LicenseErrorCode.
/// </summary>
internal class LicenseUpdateCommand : AsynchronousCommand
{
    public override bool IsCancelEnabled
    {
        get { return true; }
    }

    protected override NLSmartString InitMsg
    {
        get { return SCS900Strings.Wait_UpdatingLicense; }
    }

    protected override bool ShouldDelayStart
    {
        get { return true; }
    }

    /// <summary>
    /// unchecked is required because the hex literal exceeds int.MaxValue; the value is cast into
    /// LicensingErrorCodes to report a missing connection.
    /// </summary>
    private const int NoConnectionErrorCode = unchecked((int)0x80004006);

    /// <summary>
    /// Shared between OnCancel, which sets it, and OnExecute, which waits on it and hands it to the
    /// license update.
    /// </summary>
    private readonly NLManualResetEvent _Cancelled = new NLManualResetEvent(false);

    internal LicensingErrorCodes LicenseErrorCode;


    internal LicenseUpdateCommand(WorkflowPanelTask task)
        : base(task)
    {
    }

    protected override bool OnStart()
    {
        // Reset at each start so a cancellation from an earlier run does not stop the new one.
        _Cancelled.Reset();
        return true;
    }

    protected override bool OnExecute()
    {
        if (!FeatureController.Application.CheckForInternetConnection(null, false))
        {
            LicenseErrorCode = (LicensingErrorCodes)NoConnectionErrorCode;
            return false;
        }
        // Waits up to 2000 ms; if cancel is signalled in that window, it reports KeyNotFound and
        // returns before the update is attempted.
        if (_Cancelled.WaitOne(2000, false))
        {
            LicenseErrorCode = LicensingErrorCodes.KeyNotFound;
            return false;
        }

        // Passing the event lets the update itself observe a cancellation that arrives while it
        // runs.
        LicenseErrorCode = FeatureController.Application.UpdateLicenseInformation(_Cancelled);

        if (IsCancelEnabled)
            return false;

        return LicenseErrorCode == LicensingErrorCodes.NoError;
    }

    protected override bool OnFinish()
    {
        // A cancelled run finishes as unsuccessful.
        if (IsCancelled)
            return false;
        return true;
    }

    protected override bool OnCancel()
    {
        NLSmartString msg = SCS900Strings.Wait_Cancelling;
        // The wait message is changed before the event is signalled, so the user sees the
        // cancelling state while OnExecute unwinds.
        UpdateWaitMessageBox(msg);
        _Cancelled.Set();
        return true;
    }
}
