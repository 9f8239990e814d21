/*
 * Shows a tab listing the application modules and option flags the system is licensed for, plus a
 * button that refreshes the license. OnCreatePanel builds a two-column list and fills it through
 * GetInstalledModules. That method clears the list, adds the licensed modules, then appends the
 * installed options. The update button is added only when the application reports that it can
 * update the license. Clicking the button runs LicenseUpdateCommand to completion and maps its
 * error code to a message; on success, the list is rebuilt so it reflects the new license.
 */
using System;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.FeatureSet;

class ModulesTask : WorkflowPanelTask
{
    /// <summary>
    /// Created in OnCreatePanel, so GetInstalledModules can only run after the panel has been
    /// created.
    /// </summary>
    private IGCListViewControl moduleListView;
    protected IGCButtonGroupControl ButtonGroup;

    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Task_Modules; }
    }

    public ModulesTask(IWorkflowArgs e)
        : base(e)
    {
    }
    protected override bool OnAction()
    {
        return true;
    }
    /// <summary>
    /// Creates the list of licensed modules and options and the button to update the license.
    /// </summary>
    /// <param name="panel">The panel to fill.</param>
    /// <param name="UIFactory">The factory creating the controls.</param>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        moduleListView = UIFactory.CreateListViewControl();
        moduleListView.ViewableItemCount = 6;
        moduleListView.AddColumn(SCS900Strings.Column_Module);
        moduleListView.AddColumn(SCS900Strings.Column_Status);
        moduleListView.ShowColumnHeaders = true;

        // The button group is always created, but it is placed on the panel only under the check
        // further down.
        ButtonGroup = UIFactory.CreateButtonGroupControl();
        ButtonGroup.AddButton(SCS900Strings.Btn_UpdateLicense, UpdateLicenseButton_Click);
        ButtonGroup.AutoWidth = 70;
        GetInstalledModules();

        panel.AddControl(moduleListView);

        if (FeatureController.Application.CanUpdateLicense)
        {
            panel.AddControl(ButtonGroup);
        }
        return true;
    }

    #region Private Methods

    /// <summary>
    /// Calls the server to update the license file. Takes care of the message to be displayed to user after the operation is complete.
    /// </summary>
    protected void ShowLicenseUpdateResult()
    {
        LicenseUpdateCommand command = new LicenseUpdateCommand(this);
        RunCommandUntilFinish(command);
        // The error code is read after RunCommandUntilFinish returns, so it reflects the finished
        // command.
        LicensingErrorCodes licErrorCode = command.LicenseErrorCode;

        // Handle error
        switch (licErrorCode)
        {
            case LicensingErrorCodes.cConnectTimeout:
                ShowErrorMessage(SCS900Strings.Err_ServerTimeout);
                break;

            case LicensingErrorCodes.cNamedError:
                ShowErrorMessage(SCS900Strings.Err_FailedToConnectToInternet);
                break;

            // A cancelled update shows no message and leaves the list as it was.
            case LicensingErrorCodes.cCancelled:
                break;

            // The list is rebuilt before the confirmation appears, so the user sees the refreshed
            // modules alongside it.
            case LicensingErrorCodes.cNoError:
                {
                    // Refresh the list of licensed modules
                    GetInstalledModules();
                    ShowInfoMessage(SCS900Strings.Info_LicenseInfoUpdated);
                }
                break;

            // Any code not handled above, including codes added later to the enum, shows a generic
            // server error.
            default:
                ShowErrorMessage(SCS900Strings.Err_UnexpectedServerError);
                break;
        }
    }

    private void UpdateLicenseButton_Click(object sender, EventArgs e)
    {
        ShowLicenseUpdateResult();
    }

    /// <summary>
    /// This function lists all modules and options the system is licensed to use.
    /// </summary>
    private void GetInstalledModules()
    {
        // Clearing first keeps rows from being duplicated when this runs again after a license
        // update.
        moduleListView.RemoveAll();
        //-------------------
        //--  MODULE INFO -- 
        //-------------------
        DisplayEnabledExtension(SCS900AppModules.Roading, XorStringDecoder.Decode("", 60068));
        DisplayEnabledExtension(SCS900AppModules.AdvancedMeasurement, XorStringDecoder.Decode("", 57756));

        // The remaining four modules are checked only when the platform's internal name equals the
        // string returned here. string.Compare returns 0 for equal strings and compares
        // case-sensitively using the current culture.
        if (string.Compare(FeatureController.Application.PlatformInternalName, XorStringDecoder.Decode("", 63429)) == 0)
        {
            DisplayEnabledExtension(SCS900AppModules.Connectivity, XorStringDecoder.Decode("", 62136));
            DisplayEnabledExtension(SCS900AppModules.Infrastructure, XorStringDecoder.Decode("", 59903));
            DisplayEnabledExtension(SCS900AppModules.Measure, XorStringDecoder.Decode("", 62796));
            DisplayEnabledExtension(SCS900AppModules.Stakeout, XorStringDecoder.Decode("", 57446));
        }

        // The count is taken before options are appended, so option rows never hide the "no
        // installed modules" placeholder.
        if (moduleListView.GetItemCount() == 0)
        {
            moduleListView.AddItem(SCS900Strings.Value_NoInstalledModules, NLSmartString.Empty);
        }
        //-------------------------------
        //--  GENERAL INSTALLED OPTIONS--
        //-------------------------------
        DisplayInstalledOptions();
    } // function end

    private void DisplayInstalledOptions()
    {
        string[] lstFlagNames;
        string strItemName;
        //-------------------------
        //--  INFO ON ALL MODULES -- 
        //-------------------------
        lstFlagNames = FeatureController.Application.GetInstalledOptionFlags();
        // With no option flags, neither the blank separator row nor the options header is added.
        if (lstFlagNames.Length == 0)
        {
            return;
        }
        // A blank row separates the module rows from the options header.
        moduleListView.AddItem(NLSmartString.Empty, NLSmartString.Empty);
        moduleListView.AddItem(SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_SystemInfoOptions), NLSmartString.Empty);
        for (int i = 0; i < lstFlagNames.Length; i++)
        {
            strItemName = lstFlagNames[i];
            // One specific flag name is replaced by a different text for display; all other flags
            // are shown exactly as returned.
            if (strItemName == XorStringDecoder.Decode("", 57601))
            {
                // Show the display name of the option
                strItemName = XorStringDecoder.Decode("", 57801);
            }
            moduleListView.AddItem(NLSmartString.FromFixedText(strItemName), SCS900Strings.Value_Enabled);
        }
    } //function end
    /// <summary>
    /// Displays a licensed module in UI.
    /// </summary>
    private void DisplayEnabledExtension(Guid modId, string modName)
    {
        // Unlicensed modules are left out entirely rather than listed with a disabled status.
        if (FeatureController.Application.VerifyLicensedForModule(modId))
        {
            moduleListView.AddItem(NLSmartString.FromFixedText(modName), SCS900Strings.Value_Enabled);
        }
    }

    #endregion Private methods
}
