/*
 * Shows a warning for a component whose version is out of date, together with a checkbox to
 * suppress the warning in future. OnCreatePanel reads a VersionedComponentItem stored under
 * "BadVersionItem" in the workflow arguments and formats a message from its name and version
 * fields. The checkbox shows the inverse of the DisplayVersionWarning setting, and OnValidateData
 * writes the inverse of its state back. OnAction does nothing beyond returning true.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;


internal class VersionWarningTask : WorkflowPanelTask
{
    /// <summary>
    /// Created in OnCreatePanel, so OnValidateData depends on the panel having been built first.
    /// </summary>
    private IGCCheckBoxGroupControl verWarnCheckGroup;
    private int verWarnCheckGroupIndex = 0;

    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Task_Warning; }
    }
    

    public VersionWarningTask(IWorkflowArgs e)
        : base(e)
    {
    }

    protected override bool OnCreatePanel(Brimeto.SCS900.UI.IGCExpandablePanel panel, Brimeto.SCS900.UI.IGCUIFactory UIFactory)
    {
        // The arguments must already hold the item under this key, or the cast and the message
        // formatting fail.
        VersionedComponentItem parentItem = (VersionedComponentItem)Args.GetData("BadVersionItem");
        NLSmartString message = SCS900Strings.Msg_VerExpired_UpgradeRecommendedFormat(parentItem.Name, 
            parentItem.VersionName, parentItem.CurrentVersion, parentItem.LatestSupportedVersion);

        IGCStaticTextControl warningControl = UIFactory.CreateDialogStaticTextControl();
        warningControl.StaticText = message;
        warningControl.AutoWidth = 100;
        warningControl.IsMultiLine = true;
        warningControl.HasBorder = false;
        panel.AddControl(warningControl);

        verWarnCheckGroup = UIFactory.CreateCheckBoxGroupControl();
        panel.AddControl(verWarnCheckGroup);

        verWarnCheckGroupIndex = verWarnCheckGroup.AddCheckBox(SCS900Strings.Lbl_DoNotShowVersionWarning, 100);

        // Checked means "do not show", so the box is set to the negation of the display setting.
        verWarnCheckGroup.SetChecked(verWarnCheckGroupIndex, !SystemSettingsArgs.DisplayVersionWarning.BoolValue);

        return true;
    }

    protected override bool OnValidateData(out Brimeto.Notelib.NLSmartString errorMsg)
    {
        errorMsg = null;

        // The setting is written before the base validation runs, so the base result does not stop
        // it from being stored.
        SetBoolParamValue(SystemSettingsArgs.DisplayVersionWarning, !verWarnCheckGroup.IsChecked(verWarnCheckGroupIndex));

        return base.OnValidateData(out errorMsg);
    }


    protected override bool OnAction()
    {
        return true;
    }
}
