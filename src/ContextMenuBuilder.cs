/*
 * Builds the shared context menu entries that both stakeout features below append through their
 * GetBaseContextMenuItems overrides.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.NativeDrivers;
using Brimeto.SCS900.IO;
using Brimeto.SCS900.FeatureSet.Common;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Common;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using static Brimeto.SCS900.FeatureSet.BaseFeature;
using static Brimeto.SCS900.FeatureSet.FeatureController;


internal class ContextMenuBuilder
{
    /// <summary>
    /// Appends to the caller's list without clearing it, in a fixed order: quit, the optional
    /// reference line entry, log, about, and then heartbeat.
    /// </summary>
    public static void AddContextMenuItems(List<MenuItems> items, bool bShowRefLineMenuItem)
    {
        // Base items that any feature will add in its menu.
        items.Add(MenuItems.MI_QUIT);
        if (bShowRefLineMenuItem)
            items.Add(MenuItems.MI_REFLINE);
        items.Add(MenuItems.MI_VIEWLOG);
        items.Add(MenuItems.MI_ABOUT);
        // The heartbeat entry is added only when the service container returns a non-null event
        // services client.
        if (Brimeto.SCS900.FeatureSet.FeatureController.Application.ServiceContainer.Resolve<IEventServicesClient>() != null)
            items.Add(MenuItems.MI_HEARTBEAT);
    }
}
