/*
 * Builds the fieldwork main menu and context menus and starts the map configuration, coverage map
 * and utility locator setup workflows. ShowFeatureMenu titles the menu with the selected home site
 * and shows the items from BuildMenuItems. ShowContextMenu gathers the shared items from
 * GetBaseContextMenuItems, lets the concrete mode add its own items and title, then turns each
 * enum value into a menu item through GetMenuItem. The menu and utility locator handlers do
 * nothing while m_StockpileScanTimer is set. ReComputeCoverageMapOnActivate decides whether the
 * cut/fill coverage map must be recomputed, using the grid options, the design type and the last
 * computed design name.
 */
using System;
using System.Collections.Generic;

using Brimeto.Notelib;

using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;

using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
  public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
  {
    /// <summary>
    /// When the application supports TS, a fixed list is built here; otherwise the items come from
    /// CreateMainMenuItems. The Check item is added only when IsBNABuild is true.
    /// </summary>
    private IGCMenuItem[] BuildMenuItems()
    {
      bool SupportsTS = m_application.SupportsTS;
      if (SupportsTS)
      {
        // The list holds at most nine items (eight without Check), so a capacity of 10 never has
        // to grow.
        List<IGCMenuItem> Items = new List<IGCMenuItem>(10);

        Items.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Site, XorStringDecoder.Decode("", 60563), 9, new EventHandler(ShowSiteMenu)));
        Items.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Gps, XorStringDecoder.Decode("", 57655), 9, new EventHandler(OnGPSMenu)));
        Items.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_TotalStation, XorStringDecoder.Decode("", 59175), 9, new EventHandler(OnTSMenu)));
        Items.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ImportExport, XorStringDecoder.Decode("", 59552), 7, new EventHandler(ShowImportExportMenu)));
        Items.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Measure, XorStringDecoder.Decode("", 62796), 9, new EventHandler(OnMeasureMenuClicked)));
        Items.Add(GetMenuItem(BaseFeature.MenuItems.MI_STAKE));
        if (GCDocumentManager.Instance.IsBNABuild)
        {
          Items.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_Check, XorStringDecoder.Decode("", 62653), 9, new EventHandler(SelectCheckObject)));
        }
        Items.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_COGO, XorStringDecoder.Decode("", 59593), 9, new EventHandler(ShowCogoMenu)));

        Items.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ExitFormat(NLFixedTextSmartString.FromFixedText(XorStringDecoder.Decode("", 58409))), XorStringDecoder.Decode("", 61271), 9, new EventHandler(ExitApplication)));
        return Items.ToArray();
      }
      return CreateMainMenuItems();
    }

    private void ShowFeatureMenu(object sender, EventArgs e)
    {
      if (m_StockpileScanTimer != null)
        return;

      NLSmartString Title = NLSmartString.Empty;
      // The title stays empty unless the selected site parameter is valid and its value is not
      // empty.
      if (((Param)OpenWOWorkflowArgs.SelectedSite).IsValid)
      {
        NLSmartString Site = ((Param)OpenWOWorkflowArgs.SelectedSite).Value;
        if (!Site.IsEmpty())
          Title = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Home, Site);
      }
      m_mainForm.DisplayMenu(this.BuildMenuItems(), Title);
    }

    protected void displayMapConfiguration()
    {
      if (HasJobOpen())
      {
        IWorkflow ConfigureMapWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONFIGURE_MAP);
        // Both arguments are set before the workflow runs and reset to null after ExecuteWorkflow
        // returns, so the args keep no reference to the map or alignment once the run is over.
        ConfigureMapWorkflow.Args.SetData(XorStringDecoder.Decode("", 62492), MapManager.GetPlanMap());
        ConfigureMapWorkflow.Args.SetData(XorStringDecoder.Decode("", 63613), SCS900ShapeObjectDB.Instance.GetWorkingAlignment());
        ExecuteWorkflow(ConfigureMapWorkflow);
        ConfigureMapWorkflow.Args.SetData(XorStringDecoder.Decode("", 62492), null);
        ConfigureMapWorkflow.Args.SetData(XorStringDecoder.Decode("", 63613), null);
      }
    }

    protected void GenerateContoursOnActivate()
    {
      IWorkflow ContourGenWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.COMPUTE_COVERAGE_MAP);
      IGCAlignmentBasedMap pGCMap = MapManager.GetPlanMap();
      // With no plan map the workflow is created but never executed.
      if (pGCMap != null)
      {
        ContourGenWorkflow.Args.SetData(XorStringDecoder.Decode("", 62492), pGCMap);
        ExecuteWorkflow(ContourGenWorkflow);
        ContourGenWorkflow.Args.SetData(XorStringDecoder.Decode("", 62492), null);
      }
    }

    /// <summary>
    /// Check if we need to recompute the cut fill map, including:
    /// 1. when earthwork is toggled on
    /// 2. current design has been changed or updated
    /// </summary>
    protected virtual void ReComputeCoverageMapOnActivate(IFeature pPreviousMode,bool bForceRecompute)
    {
      // A hidden grid ends the method before anything else, even when bForceRecompute is true.
      bool bShowGrid = MapOptionArgs.ShowGrid.BoolValue;
      if (!bShowGrid)
        return;

      bool bDoRecompute = false;

      IGCAlignmentBasedMap pGCMap = MapManager.GetPlanMap();
      if (pGCMap == null)
        return;

      IDesignSurface pDesign = SCS900ShapeObjectDB.Instance.GetDesignSurface();
      if (pDesign != null)
      {
        // For a road design, recompute is needed only when the working alignment is a ray-based
        // earthwork polyline whose name differs from the last computed design name.
        if (pDesign.IsRoad())
        {
          IGCAlignment pAlignment = SCS900ShapeObjectDB.Instance.GetWorkingAlignment();
          if (pAlignment != null && pAlignment.PolyLine.Type == PolylineType.plRayBasedEarthWork)
          {
            if (pAlignment.Name != MapOptionArgs.CVMap_LastComputedDesignName.StringValue)
            {
              bDoRecompute = true;
            }
          }

          // With no working alignment and the cut/fill grid shown, a non-empty cache is cancelled
          // and cleared, and the elevations are refreshed. Because the last computed name is reset
          // to empty and an update is flagged, a later call sees a changed design. No workflow
          // runs here unless bForceRecompute is true.
          if (pAlignment == null)
          {
            if (MapOptionArgs.ShowCutFillGrid.BoolValue)
            {
              if (!GCCoverageMapCache.Cache.IsEmpty())
              {
                pGCMap.CancelCoverageMap();
                GCCoverageMapCache.Cache.Clear();
                SCS900ShapeObjectDB.Instance.UpdateDesignElevations();
                WorkflowArgsQuickModifier ShowEarthworkMapArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ComputeCoverageMapArgs));
                ShowEarthworkMapArgs.SetBoolValue(MapOptionArgs.CVMap_NeedUpdateElevation, true);
                ShowEarthworkMapArgs.SetValue(MapOptionArgs.CVMap_LastComputedDesignName, NLSmartString.Empty);
                pGCMap.Redraw();
              }
            }
          }
        }
        else if ((pDesign.GetDesignName() != MapOptionArgs.CVMap_LastComputedDesignName.StringValue)
                  || (string.IsNullOrEmpty(pDesign.GetDesignName())
                      && MapOptionArgs.CVMap_NeedUpdateElevation.BoolValue))
        {
          bDoRecompute = true;
        }
      }

      //Also re-do earthwork when:
      //1. showgrid is toggled
      //2. Active design is changed
      //3. current design has been updated

      if (bDoRecompute || bForceRecompute)
      {
        // NeedUpdateElevation is set through the quick modifier before the workflow is created, so
        // the coverage map run also refreshes elevations.
        WorkflowArgsQuickModifier ShowEarthworkMapArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ComputeCoverageMapArgs));
        ShowEarthworkMapArgs.SetBoolValue(MapOptionArgs.CVMap_NeedUpdateElevation, true);
        IWorkflow ContourGenWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.COMPUTE_COVERAGE_MAP);
        ContourGenWorkflow.Args.SetData(XorStringDecoder.Decode("", 62492), pGCMap);
        ExecuteWorkflow(ContourGenWorkflow);
      }
    }

    /// <summary>
    /// Add the context menu items shared by all the fieldwork modes.
    /// </summary>
    /// <param name="items">item containers to be populated</param>
    protected virtual void GetBaseContextMenuItems(List<BaseFeature.MenuItems> items)
    {
      // MI_LASTPOINTS always comes first. The centre line item follows only when
      // m_bShowRefLineMenuItem is set, and View Log, About and Settings are always added after it.
      foreach (BaseFeature.MenuItems item in new List<BaseFeature.MenuItems>()
      {
        BaseFeature.MenuItems.MI_LASTPOINTS
      })
      {
        items.Add(item);
      }

      if (m_bShowRefLineMenuItem)
      {
        items.Add(BaseFeature.MenuItems.MI_SHOW_CENTERLINE);
      }

      items.Add(BaseFeature.MenuItems.MI_VIEWLOG);
      items.Add(BaseFeature.MenuItems.MI_ABOUT);
      items.Add(BaseFeature.MenuItems.MI_SETTINGS);
      if (ShouldEnableUtilityLocatorSetup())
      {
        items.Add(BaseFeature.MenuItems.MI_UTILITY_LOCATOR_SETUP);
      }

      // The heartbeat item appears only when the service container resolves an event services
      // client.
      if (FeatureController.Application.ServiceContainer.Resolve<IEventServicesClient>() != null)
      {
        items.Add(BaseFeature.MenuItems.MI_HEARTBEAT);
      }
    }

    /// <summary>
    /// Both conditions must hold: the AdvancedMeasurement module is licensed and the
    /// EnableUtilityLocatorSetup setting is on.
    /// </summary>
    protected bool ShouldEnableUtilityLocatorSetup()
    {
      if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement))
      {
        if (EnableSettingsArgs.EnableUtilityLocatorSetup.BoolValue)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Set up a context menu for setting, we may not have different mode
    /// here. All the setting context menu are generic to all fieldwork modes
    /// </summary>
    /// <param name="items"></param>
    protected virtual void GetSettingsContextMenuItems(List<MenuItems> items)
    {
      items.Add(BaseFeature.MenuItems.MI_CONFIGURE_TOPBARS);
      items.Add(BaseFeature.MenuItems.MI_AVOIDANCE_ZONE_SETTINGS);
    }

    /// <summary>
    /// The place to set up different context menu for each of the fieldwork modes. This
    /// function will be overwritten by concrete fieldwork mode
    /// </summary>
    /// <param name="items">the context menu items to be displayed</param>
    protected virtual void GetFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
    {
    }

    /// <summary>
    /// Work out the fieldwork context menu items based on the actual fieldwork mode
    /// and display them.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void ShowContextMenu(object sender, EventArgs e)
    {
      if (m_StockpileScanTimer != null)
        return;

      // Returns without showing a menu when EnsureJobOpen returns false.
      if (!EnsureJobOpen())
        return;

      NLSmartString title = NLSmartString.Empty;
      List<MenuItems> items = new List<MenuItems>(10);
      // Base items are added before the mode's items, so the shared entries come first in the
      // menu.
      GetBaseContextMenuItems(items);
      GetFeatureContextMenuItems(items, ref title);
      // An override of GetBaseContextMenuItems can leave the list empty; in that case no menu is
      // shown.
      if (items.Count == 0)
        return;

      // Only a null title, set by a mode override, is replaced by the default; an empty title is
      // kept as it is.
      if (title == null)
        title = SCS900Strings.Menu_FeatureSettings;

      // The array has exactly items.Count slots and is filled in list order, so the menu follows
      // the order in which the items were added.
      IGCMenuItem[] itemArray = new IGCMenuItem[items.Count];
      int i = 0;
      foreach (MenuItems item in items)
      {
        itemArray[i++] = GetMenuItem(item);
      }
      m_mainForm.DisplayMenu(itemArray, title, false);
    }

    protected virtual void OnUtilityLocatorSetup(object sender, EventArgs e)
    {
      if (m_StockpileScanTimer != null)
        return;

      if (!EnsureJobOpen())
        return;

      // Like the other handlers, this starts the setup workflow only when no stockpile scan is
      // running and a job is open.
      IWorkflow UtilityLocatorSetupWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.UTILITY_LOCATOR_SETUP);
      ExecuteWorkflow(UtilityLocatorSetupWorkflow);
    }
  }
}
