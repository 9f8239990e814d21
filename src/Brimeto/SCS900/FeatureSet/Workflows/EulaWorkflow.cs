using System;
using System.IO;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    // Workflow for displaying the EULA.
    public class EulaWorkflow : FeaturePanelBasedWorkflow
    {
        private EulaPanelTask eulaInfo;

        public override NLSmartString WorkflowName
        {
            get { return eulaInfo.TaskName; }
        }

        public EulaWorkflow(IWorkflowArgs args)
            : base(args)
        {
            eulaInfo = new EulaPanelTask(args);

            AddInitialTask(eulaInfo);
            SetFinalTask(eulaInfo);
        }
    }
}

// Panel implementation that shows the User License Agreement.
internal class EulaPanelTask : WorkflowPanelTask
{
    protected IGCCheckBoxGroupControl CheckBoxGroup;

    public override Brimeto.Notelib.NLSmartString TaskName { get { return SCS900Strings.Title_EulaInfo; } }

    protected override bool ShouldShowKeyboard
    {
        get { return false; }
    }

    public EulaPanelTask(IWorkflowArgs e)
        :base(e)
    {
        // For this particular workflow, we dont want to show the default cancel button.
        ShowCancelButton(false);
        SetActionButtonText(SCS900Strings.Btn_Close);
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        string eulaText;

        // Get an input stream to get the CommonUserLicenseAgreement.htm embedded resource text.
        using (Stream s = this.GetType().Assembly.GetManifestResourceStream(@"CommonUserLicenseAgreement.htm"))
        using (StreamReader reader = new StreamReader(s))
        {
            // Get file contents.
            eulaText = reader.ReadToEnd();
        }

        IGCEditableTextControl textControl = UIFactory.CreateEulaTextBox();
        
        // Set its text and add it to the panel.
        textControl.ValueText = NLSmartString.FromFixedText(eulaText);
        panel.AddControl(textControl);
        
        checkBoxControlCreate(UIFactory);
        
        // We just need to display the EULA once.
        // We can base that on the timestamp of the EulaInfo.htm file.
        // Lets get the file path of the EULA. Assume that it is next to the exe.
        string filePath = Path.GetDirectoryName(NLWinAPI.GetExecutableFileName());
        filePath = Path.Combine( filePath, @"EulaInfo.htm" );
        
        if ( File.Exists( filePath ) )
        {
            // Lets check with file write time.
            string timeString = OpenWOWorkflowArgs.InstallEulaDateTime.StringValue;
            bool showAgain = true;

            if ( !string.IsNullOrEmpty( timeString ) )
            {
                long eulaTime = long.Parse( timeString );
                DateTime eulaFileWriteTime = File.GetLastWriteTime(filePath);

                // if the file has been updated to a later time since the user last accepted it, show it again.
                showAgain = eulaTime < eulaFileWriteTime.Ticks;
            }

            if (showAgain)
            {
                SetBoolParamValue( OpenWOWorkflowArgs.ShowEula, true);
            }
        }
        
        CheckBoxGroup.SetChecked(0, OpenWOWorkflowArgs.ShowEula.BoolValue);

        // The diagnostics check box only exists for non BNA builds.
        if ( GCDocumentManager.Instance.IsBNABuild == false )
        {
            CheckBoxGroup.SetChecked( 1, OpenWOWorkflowArgs.SendDiagnosticsData.BoolValue );
        }

        panel.AddControl(CheckBoxGroup);

        return true;
    }

    private void checkBoxControlCreate(IGCUIFactory UIFactory)
    {
        CheckBoxGroup = UIFactory.CreateCheckBoxGroupControl();

        CheckBoxGroup.AddCheckBox(SCS900Strings.Option_ShowEverytime);

        if (!GCDocumentManager.Instance.IsBNABuild)
        {
            CheckBoxGroup.AddCheckBox(SCS900Strings.Lbl_LogDiagnostics);
        }
    }
    
    protected override bool OnAction()
    {
        // Save the EULA timestamp on the workflow args
        string eulaTimeString = string.Empty;
        string filePath = Path.GetDirectoryName(NLWinAPI.GetExecutableFileName());
        filePath = Path.Combine( filePath, @"EulaInfo.htm" );
        
        if ( File.Exists( filePath ) == true )
        {
            DateTime eulaFileWriteTime = File.GetLastWriteTime(filePath);
            
            eulaTimeString = eulaFileWriteTime.Ticks.ToString();

            SetParamValue(OpenWOWorkflowArgs.InstallEulaDateTime, NLSmartString.FromFixedText( eulaTimeString ) );
        }
        
        SetBoolParamValue(OpenWOWorkflowArgs.ShowEula, CheckBoxGroup.IsChecked(0));

        if ( GCDocumentManager.Instance.IsBNABuild == false )
        {
            SetBoolParamValue( OpenWOWorkflowArgs.SendDiagnosticsData, CheckBoxGroup.IsChecked(1) );
        }

        return true;
    }
}
