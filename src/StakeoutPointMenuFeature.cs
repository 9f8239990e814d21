/*
 * A point stakeout feature that reports the EZ level window feature type and removes its own
 * extras. It has no Enter key, both feature status item getters return null, and it adds no
 * feature-specific menu entries. Its context menu therefore holds only the shared base entries
 * from ContextMenuBuilder.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

using Brimeto.Notelib;
using static Brimeto.SCS900.FeatureSet.BaseFeature;
using static Brimeto.SCS900.FeatureSet.FeatureController;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.ServiceLibrary;
using Brimeto.SCS900.Framework.Traverse;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.FeatureSet.Common;
using Brimeto.SCS900.FeatureSet.Stakeout;
using Brimeto.SCS900.FeatureSet.TopBase.MessageBroadcast;
using Brimeto.SCS900.Instrument;
using Brimeto.SCS900.IO;
using Brimeto.SCS900.MapUtils;
using Brimeto.SCS900.NativeDrivers;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Common;
using Brimeto.SCS900.UI;

internal class StakeoutPointMenuFeature : StakeoutPointFeature
{
    #region StakeoutPointFeature

    public override FEATURE_TYPE FeatureID
    {
        get { return FEATURE_TYPE.EZ_LEVEL_WINDOW_FEATURE; }
    }

    /// <summary>
    /// This override and SetEnterKeyText below both act to keep the Enter key out of this feature.
    /// </summary>
    protected override bool ShouldShowEnteryKey()
    {
        return false;
    }

    protected override void SetEnterKeyText()
    {
        // No Enter key for this feature.
        HideEnterKey();
    }

    /// <summary>
    /// Both status item getters return null, and the click handler for the second item does
    /// nothing.
    /// </summary>
    protected override IGCStatusBarItem GetFeatureStatusItem()
    {
        return null;
    }
    protected override IGCStatusBarItem GetFeatureStatusItem1()
    {
        return null;
    }
    protected override void FeatureStatusItemClicked1(object sender, MouseEventArgs e)
    {
    }
    /// <summary>
    /// Leaves both the list and the title untouched, so no feature-specific entries are added.
    /// </summary>
    protected override void GetFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
    {
    }

    /// <summary>
    /// The inherited m_bShowRefLineMenuItem flag decides whether the reference line entry is
    /// included.
    /// </summary>
    protected override void GetBaseContextMenuItems(List<MenuItems> items)
    {
        // Add base menu items.
        ContextMenuBuilder.AddContextMenuItems(items, m_bShowRefLineMenuItem);
    }
    #endregion
}
