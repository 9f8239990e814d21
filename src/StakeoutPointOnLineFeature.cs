/*
 * An alignment stakeout feature that reports the EZ level map view feature type and turns off the
 * fixed interval setting when it is built. Like the menu feature, it hides the Enter key, returns
 * no status items and adds no feature menu entries. GetStakeoutObject can rebuild the alignment
 * from a polyline supplied by the previous feature. It then places an unnamed stake point at the
 * alignment's start station, with zero offset and with its elevation set through
 * ApplyLineElevation.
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

internal class StakeoutPointOnLineFeature : AlignmentStakeoutFeature
{
    public StakeoutPointOnLineFeature()
        : base()
    {
        // The fixed interval setting is switched off once here, before any stakeout object is set
        // up.
        SetFixedIntervalSetting(false);
    }

    #region AlignmentStakeoutFeature

    public override FEATURE_TYPE FeatureID
    {
        get { return FEATURE_TYPE.EZ_LEVEL_MAPVIEW_FEATURE; }
    }

    protected override bool ShouldShowEnteryKey()
    {
        return false;
    }

    protected override void SetEnterKeyText()
    {
        // No Enter key for this feature.
        HideEnterKey();
    }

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
    protected override void GetFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
    {
    }

    /// <summary>
    /// Returns false only when the previous feature exposes a staking object that is not an
    /// IGCPolyline, or when CreateAlignment fails. If pPreviousMode is null or not an
    /// IStakeoutPointOrLineStartFeature, the current alignment is kept and the point is still
    /// created.
    /// </summary>
    protected override bool GetStakeoutObject(IFeature pPreviousMode)
    {
        NLLocation pt;
        double station;

        IStakeoutPointOrLineStartFeature pSource = pPreviousMode as IStakeoutPointOrLineStartFeature;
        if (pSource != null)
        {
            // The polyline is stored before CreateAlignment is called.
            alignmentPolyline = pSource.StakingObject as IGCPolyline;

            if (alignmentPolyline == null)
                return false;

            if (!CreateAlignment())
                return false;
        }

        // Each call replaces any earlier stake point with a new one whose name is empty.
        m_stakeoutPoint = new StakePoint();
        ((StakePoint)m_stakeoutPoint).m_name = "";
        // An offset of 0.0 from the start station puts the point on the line at its start. The
        // station output is not used afterwards.
        PolyAlignment.GetOffsetLoc(PolyAlignment.StartStationPoint, 0.0, out pt, out station);
        ((INLPointLocation)m_stakeoutPoint).Location = ApplyLineElevation(pt);
        return true;
    }

    /// <summary>
    /// Same shared base entries as the menu feature, gated by the inherited reference line flag.
    /// </summary>
    protected override void GetBaseContextMenuItems(List<MenuItems> items)
    {
        // Add base menu items.
        ContextMenuBuilder.AddContextMenuItems(items, m_bShowRefLineMenuItem);
    }
    #endregion AlignmentStakeoutFeature
}
