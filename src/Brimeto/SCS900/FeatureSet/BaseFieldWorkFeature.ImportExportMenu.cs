namespace Brimeto.SCS900.FeatureSet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Brimeto.SCS900.Framework;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.EWF;
    using Brimeto.SCS900.Framework.Screen;
    using System.Windows.Forms;
    using Brimeto.SCS900.UI;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Framework.Application;
    using Brimeto.SCS900.Map;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.ProData;
    using Brimeto.SCS900.Data.Document;
    using Brimeto.SCS900.Framework.Logging;
    using Brimeto.SCS900.Resources;
    using Brimeto.SCS900.MapApp;
    using Brimeto.SCS900.Framework.DataModel;
    using Brimeto.SCS900.GridMapApp;
    using Brimeto.SCS900.Data.DDXF;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Data.DataAccess;
    using Brimeto.SCS900.Data.JobDataModel;
    using Brimeto.SCS900.Data.JobData;
    
    #if TESTING
    using Brimeto.SCS900.Testing.API;
    #endif

    public abstract partial class BaseFieldWorkFeature : BaseFeature, Brimeto.SCS900.Data.DataManagement.IFeatureUsingReferenceLine
    {
        #region Event Handlers

        protected virtual void onSettings(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            if (EnsureJobOpen())
            {
                List<BaseFeature.MenuItems> contextMenu = new List<BaseFeature.MenuItems>(10);
                GetSettingsContextMenuItems(contextMenu);

                IGCMenuItem[] menuItems = new IGCMenuItem[contextMenu.Count];
                int index = 0;
                foreach (BaseFeature.MenuItems menuItem in contextMenu)
                {
                    menuItems[index++] = this.GetMenuItem(menuItem);
                }
                NLSmartString title = SCS900Strings.Menu_FeatureSettings;
                m_mainForm.DisplayMenu(menuItems, title, false);
            }
        }

        protected virtual void onSiteSettings(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            m_UIFactory.ShowErrorMessage(Notelib.NLSmartString.FromFixedText("Title_SiteSettingsViewData"));
        }

        private void RunTccSettings(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONFIGURE_TCC_WORKFLOW);
            this.ExecuteWorkflow(w);
        }

        private void RunTccWorkflow(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            IWorkflow tempWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONFIGURE_TCC_WORKFLOW);

            if ((TccArgs.Org.StringValue.Length == 0) ||
                (TccArgs.Password.StringValue.Length == 0) ||
                (TccArgs.DeviceFriendlyName.StringValue.Length == 0))
            {
                if (!this.ExecuteWorkflow(tempWorkflow))
                {
                    return;
                }
            }

            if (!this.ExecuteWorkflow(WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONNECT_TO_TCC_WORKFLOW)))
            {
                return;
            }

            if (TccArgs.ClosedSite.BoolValue)
            {
                this.OpenWorkorder(false, true);
            }
        }

        private void RunVerityWorkflow(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONFIGURE_VERITY_WORKFLOW);
            ExecuteWorkflow(w);
        }

        private void RunVerityLoginWorkflow(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            IWorkflow VerityWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONFIGURE_VERITY_WORKFLOW);
            if ((VerityArgs.URL.StringValue.Length == 0) ||
                (VerityArgs.Username.StringValue.Length == 0) ||
                (VerityArgs.Password.StringValue.Length == 0))
            {
                if (!ExecuteWorkflow(VerityWorkflow))
                {
                    return;
                }
            }

            IWorkflow tccWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONNECT_TO_VERITY_WORKFLOW);
            ExecuteWorkflow(tccWorkflow);
        }

        private void RunSaveSurfaceAsDesign(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            if (SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), 8u).Count() < 3)
            {
                m_UIFactory.ShowMessageBox(SCS900Strings.Err_UnableSaveSurfaceAsNoMeasData, MessageBoxType.Error);
                return;
            }
            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SAVE_SURFACE_AS_DESIGN_WKFLW);
            ExecuteWorkflow(w);
        }

        private void RunDataWorkflow(object e, EventArgs g)
        {
            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.START_SUPERVISOR_WKFLW);
            this.ExecuteWorkflow(w);
            w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SUPERVISOR_SYNC_WKFLW);
            this.ExecuteWorkflow(w);
        }

        private void ShowSiteMenu(object e, EventArgs g)
        {
            List<IGCMenuItem> menuItems = new List<IGCMenuItem>();
            menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_OpenSite, "Menu_OpenSite", 9, new EventHandler(OpenWorkorderIfSiteOpen)));
            menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_SiteSettingsReview, "Menu_ReviewSyncSettings", 9, new EventHandler(RunSiteSettingsReview)));
            m_mainForm.DisplayMenu(menuItems.ToArray(), SCS900Strings.Menu_Site, true);
        }

        private void OpenWorkorderIfSiteOpen(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            this.OpenWorkorder(false, false);
        }

        private void RunSiteSettingsReview(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONFIGURE_SUPERVISOR_WKFLW);
            this.ExecuteWorkflow(w);
        }

        private void ShowImportExportMenu(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            List<IGCMenuItem> menuItems = new List<IGCMenuItem>(10);
            bool v10Mode = (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, CompatibleFunctionLib.PlatformName.V10) == 0) ? true : false;

            if (!v10Mode
                || GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure)
                || GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout))
            {
                menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_SaveSurfaceAsDesign, "SaveSurfaceAsDesign_Dialog", 7, new EventHandler(RunSaveSurfaceAsDesign)));
                menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ExportMeasuredData, "ExportMeasuredData_Dialog", 7, new System.EventHandler(RunExportMeasuredData)));
                menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ImportPointFile, "ImportPointFile_Dialog", 7, new System.EventHandler(RunImportPointFile)));
                menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_ExportToGCS900, "ExportToGCS900_Dialog", 7, new System.EventHandler(RunExportToGcs900)));

                if (GCDocumentManager.Instance.IsBNABuild)
                {
                    menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Title_SupervisorReport, "EWF_RPT_SUPERVISOR_WORKLOG_WINDOW_TITLE", 7, new EventHandler(ChooseSupervisorReport)));
                }
            }

            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Connectivity))
            {
                menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_TCC, "NLEWF_BRIMETO_CONNECTED_COMMUNITY", 6, new EventHandler(RunTccWorkflow)));
                menuItems.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Menu_TCCSettings, "Menu_TCCSettings", 6, new EventHandler(RunTccSettings)));
                if (GCDocumentManager.Instance.Application.IsOptionInstalled("OPT_SCS900AUTODROP"))
                {
                    menuItems.Add(m_UIFactory.CreateMenuItem(NLSmartString.FromFixedText("NLEWF_BRIMETO_VERITY_SYSTEM"), "Menu_ImportExport_Description_Verity", 6, new EventHandler(RunVerityLoginWorkflow)));
                    menuItems.Add(m_UIFactory.CreateMenuItem(NLSmartString.FromFixedText("NLEWF_BRIMETO_BUSINESS_CENTER"), "Menu_ImportExport_Description_TBC", 6, new EventHandler(RunVerityWorkflow)));
                }
            }

            m_mainForm.DisplayMenu(menuItems.ToArray(), SCS900Strings.Menu_ImportExport, true);
        }

        private void RunExportMeasuredData(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            if (!EnsureJobOpen())
            {
                return;
            }
            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.EXPORT_MEASURED_DATA_WKFLW);
            ExecuteWorkflow(w);
        }

        private void RunImportPointFile(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            if (!EnsureJobOpen())
            {
                return;
            }
            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.IMPORT_POINT_FILE_WKFLW);
            ExecuteWorkflow(w);
        }

        private void ShowInfoMessage(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            m_UIFactory.ShowMessageBox(NLSmartString.FromFixedText(""), MessageBoxType.Information);
        }

        private void RunExportToGcs900(object e, EventArgs g)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            IWorkflow w = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.EXPORT_TO_GCS900_WKFLW);
            ExecuteWorkflow(w);
        }

        #endregion
    }
}
