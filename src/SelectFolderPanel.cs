/*
 * Shows a folder browser panel that starts at a restore path from the workflow arguments or, if
 * none is given, at the data directory. As the selection changes between nothing, a folder and a
 * file, the panel updates the OK button and the action button text. Validation forces a folder to
 * be selected before it passes. OnAction then writes the selected path to the backup-directory
 * argument for the owning workflow. Key presses on the panel are forwarded to that workflow's
 * handler.
 */
using System.Windows.Forms;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Utility;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.FeatureSet;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs.WorkflowArgs;

internal class SelectFolderPanel : WorkflowPanelTask
{
    protected IGCFolderControl FolderControl;
    /// <summary>
    /// The owning workflow, which receives the panel's key events.
    /// </summary>
    protected SelectFolderWorkflow FolderWorkflow;

    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Task_SelectXFormat(SCS900Strings.Item_Folder);
        }
    }

    public SelectFolderPanel(IWorkflowArgs e, SelectFolderWorkflow swf)
        : base(e)
        {
        FolderWorkflow = swf;
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        this.ShowOkButton(true);

        // Existing file
        string existingFile = "";
        // A null restore argument and an empty string both fall through to the data directory.
        if (Args.GetData(WorkflowArgs.WORKFLOW_ARG_RESTORE_FROM_BU) != null)
        {
            existingFile = Args.GetData(WorkflowArgs.WORKFLOW_ARG_RESTORE_FROM_BU).ToString();
        }

        FolderControl = UIFactory.CreateFolderControl();
        FolderControl.AutoWidth = -1;
        // set initial folder path
        string folderPath = existingFile;

        // if empty or null, use default
        if (string.IsNullOrEmpty(folderPath))
        {
            folderPath = PathUtility.DataDirectory;
        }

        FolderControl.InitialPath = folderPath;
        FolderControl.OnSelectedItemChange += new FileControlSelectItemEvent(OnSelectedItemChanged);

        panel.AddControl(FolderControl);
        // The handler is attached to the panel, so the workflow sees its key presses while the
        // panel is shown.
        panel.KeyDown += new KeyEventHandler(FolderWorkflow.Panel_KeyDown);
        return true;
    }

    void OnSelectedItemChanged(FileControlSelectType fileSel)
    {
        switch (fileSel)
        {
            case FileControlSelectType.NOTHING_VALID:
            {
                // With no valid item selected, the OK button is hidden until a folder or file is
                // chosen.
                this.ShowOkButton(false);
                break;
            }
            case FileControlSelectType.FOLDER_SELECTED:
            {
                this.SetActionButtonText(SCS900Strings.Btn_Accept);
                this.ShowOkButton(true);
                break;
            }
            case FileControlSelectType.FILE_SELECTED:
            {
                this.SetActionButtonText(SCS900Strings.Btn_Open);
                this.ShowOkButton(true);
                break;
            }
        }
    }

    protected override void OnDestroyPanel()
    {
        // The folder control's image list is cleared before the base teardown runs.
        FolderControl.ClearImageList();
        base.OnDestroyPanel();
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        // If nothing is selected as a folder, the current folder is selected and validation fails.
        // The user then has to press Accept again, this time with a folder chosen.
        if (!FolderControl.IsFolderSelected())
        {
            FolderControl.SelectCurrentFolder();
            SetActionButtonText(SCS900Strings.Btn_Accept);
            ShowOkButton(true);
            return false;
        }
        return true;
    }

    protected override bool OnAction()
    {
        string folderPath = FolderControl.SelectedFilePath;

        // The path is passed back through the workflow arguments instead of a return value.
        Args.SetData(WorkflowArgs.WORKFLOW_ARG_BACK_UP_DIR, folderPath);

        return true;
    }
}
