using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

internal class AboutInfoTask : WorkflowPanelTask
{
    /// <summary>
    /// Created only outside BNA builds and left null otherwise, which is why OnAction checks the
    /// same flag before reading it.
    /// </summary>
    private IGCCheckBoxGroupControl m_sendDiagnosticsCheckBox;

    public override NLSmartString TaskName
    {
        get { return SCS900Strings.Task_AboutInfo; }
    }

    public AboutInfoTask(IWorkflowArgs args) : base(args)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        Version version = FeatureController.Application.ProgramVersion;
        NLIntSmartString major = (NLSmartString.From(version.Major));
        NLIntSmartString minor = (NLSmartString.From(version.Minor));
        NLIntSmartString revision = (NLSmartString.From(version.Revision));
        NLIntSmartString build = (NLSmartString.From(version.Build));

        NLSmartString versionInfo = SCS900Strings.Value_App_VersionFormat(
                                        NLSmartString.FromFixedText("{0}.{1}.{2}", major, minor, build),
                                        revision);

        // BNA builds get a " (BNA)" suffix after the already formatted version text.
        if (GCDocumentManager.Instance.IsBNABuild)
            versionInfo = NLSmartString.FromFixedText("{0} (BNA)", versionInfo);

        var serialNumber = SCS900Strings.ValueLabelWithValueFormat(
                                        SCS900Strings.Lbl_SerialNumber,
                                        NLSmartString.FromFixedText(FeatureController.Application.ControllerSerialNumber));

        var fullNameControl = CreateInfoTextControl(NLSmartString.FromFixedText(FeatureController.Application.ApplicationFullname));
        var subNameControl = CreateInfoTextControl(NLSmartString.FromFixedText(FeatureController.Application.ApplicationSubName));
        fullNameControl.TextFontType = UIFontType.Bold;
        subNameControl.TextFontType = UIFontType.Large;

        var softwareControl = UIFactory.CreateButtonGroupControl();
        softwareControl.AddButton(SCS900Strings.Btn_LegalNotice, LegalMouseClick);
        softwareControl.AutoWidth = 100;

        NLSmartString editionInfo;
        if (FeatureController.Application.Emulated)
            editionInfo = SCS900Strings.Info_About_Edition_EmulatedFormat(FeatureController.Application.PlatformDisplayName);
        else
            editionInfo = SCS900Strings.Info_About_EditionFormat(FeatureController.Application.PlatformDisplayName);

        // Controls appear in the order added: names, edition, version, serial number, expiry date,
        // then the legal-notice button.
        panel.AddControl(fullNameControl);
        panel.AddControl(subNameControl);
        panel.AddControl(CreateInfoTextControl(editionInfo));
        panel.AddControl(CreateInfoTextControl(versionInfo));
        panel.AddControl(CreateInfoTextControl(serialNumber));
        // The expiry date uses the "d" format, the short date pattern.
        panel.AddControl(CreateInfoTextControl(SCS900Strings.ValueLabelWithValueFormat(
                                        SCS900Strings.Lbl_SoftwareExpiry,
                                        NLSmartString.From(FeatureController.Application.WarrantyExpiraryDate, "d"))));
        panel.AddControl(softwareControl);

        if (!GCDocumentManager.Instance.IsBNABuild)
        {
            m_sendDiagnosticsCheckBox = UIFactory.CreateCheckBoxGroupControl();
            m_sendDiagnosticsCheckBox.AddCheckBox(SCS900Strings.Lbl_LogDiagnostics);
            // Index 0 is the only box in this group, and its initial state comes from the stored
            // parameter.
            m_sendDiagnosticsCheckBox.SetChecked(0, OpenWOWorkflowArgs.SendDiagnosticsData.BoolValue);
            panel.AddControl(m_sendDiagnosticsCheckBox);
        }
        return true;
    }

    protected void ShowCopyright()
    {
        ShowInfoMessage(FeatureController.Application.AboutBoxCopyrightNotice);
    }

    protected void RejectEmulatorFeature()
    {
        ShowErrorMessage(SCS900Strings.Err_FeatureNotSupportedOnEmulator);
        PostOKEvent();
    }

    protected override bool OnAction()
    {
        if (!GCDocumentManager.Instance.IsBNABuild)
            SetBoolParamValue(OpenWOWorkflowArgs.SendDiagnosticsData, m_sendDiagnosticsCheckBox.IsChecked(0));

        return true;
    }

    private void LegalMouseClick(object sender, EventArgs e)
    {
        ShowCopyright();
    }
}
