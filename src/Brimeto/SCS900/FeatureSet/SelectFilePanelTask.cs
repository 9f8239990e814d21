/*
 * Builds a file-browser panel that takes its settings from the workflow args and writes the chosen
 * path back to them. OnCreatePanel reads the last path, the initial folder, and the filter names
 * and extensions from Args. It clears the stored last path and wires the file-control events and
 * the workflow's key handler. The change handlers show or hide the OK button and set its text as
 * the user types a name or selects a Folder, File or Exe entry. OnAction handles shortcut commands
 * typed in the name box, checks for invalid characters and applies the overwrite and must-exist
 * options. It then stores the selected path under the last-path key.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using KeyEventArgs = System.Windows.Forms.KeyEventArgs;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Task for selecting file
    /// </summary>
    internal class SelectFilePanelTask : WorkflowPanelTask
{
#region Fields

/// <summary>
/// Created in OnCreatePanel and then used by every event handler, by validation, by OnAction and by
/// OnDestroyPanel.
/// </summary>
protected IGCFileControl FileControl;
/// <summary>
/// The owning workflow; its Panel_KeyDown handler is attached to the panel, so Escape cancels and
/// Enter posts OK.
/// </summary>
protected SelectFileWorkflow Workflow;

#endregion

#region IWorkflowTask implementation

public override NLSmartString TaskName
{
get { return SCS900Strings.Task_SelectXFormat(SCS900Strings.Item_File); }
}

#endregion

#region Constructor

/// <summary>
/// Initializes a new instance of the <see cref="SelectFilePanelTask" /> class.
/// </summary>
/// <param name="args">The workflow args.</param>
public SelectFilePanelTask(IWorkflowArgs args, SelectFileWorkflow workflow)
: base(args)
{
    Workflow = workflow;
}

#endregion

#region Overriden methods

protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
{
    // OK stays hidden until a name is typed or a File or Exe entry is selected.
    ShowOkButton(false);

    string lastOpenFile = Args.GetData(FeatureConstants.FILE_BROWSER_LAST_PATH_DATAKEY) != null
                          ? Args.GetData(FeatureConstants.FILE_BROWSER_LAST_PATH_DATAKEY).ToString()
                          : "";

    // After this clear, Args holds a path only once OnAction succeeds, so a browse that never
    // succeeds leaves the key empty.
    Args.SetData(FeatureConstants.FILE_BROWSER_LAST_PATH_DATAKEY, "");

    string initialPath = "";

    if (Args.GetData(FeatureConstants.FILE_BROWSER_INIT_PATH_DATAKEY) != null)
    {
        initialPath = Args.GetData(FeatureConstants.FILE_BROWSER_INIT_PATH_DATAKEY).ToString();
    }

    var filterNames = Args.GetData(FeatureConstants.FILE_BROWSER_FILTER_NAMES_DATAKEY) as List<NLSmartString>;
    var fileExtensions = Args.GetData(FeatureConstants.FILE_BROWSER_EXTENSIONS_DATAKEY) as List<string>;

    // Both lists are required; because of the as casts, a missing value or one of another type
    // counts as null, and the panel is not created.
    if (fileExtensions == null || filterNames == null)
    {
        return false;
    }
    
    // Names and extensions are paired by index, so two names with one extension would leave the
    // second filter without a pattern; mismatched counts abort creation.
    if (filterNames.Count != fileExtensions.Count)
    {
        return false;
    }

    FileControl = UIFactory.CreateFileControl(ProcessException);
    FileControl.AutoWidth = -1;
    FileControl.SelectedFilePath = lastOpenFile;
    FileControl.OnFileNameChange += FileNameChanged;
    FileControl.OnSelectedItemChange += FileControlSelectedItemChanged;

    // An empty initial path leaves the control's own default folder in place.
    if (!string.IsNullOrEmpty(initialPath))
    {
        FileControl.InitialPath = initialPath;
    }


    for (int i = 0; i < filterNames.Count; i++)
    {
        FileControl.AddFilter(filterNames[i], fileExtensions[i]);
    }

    panel.AddControl(FileControl);
    panel.KeyDown += Workflow.Panel_KeyDown;

    return true;
}

/// <summary>
/// Error callback given to the control. Only UnauthorizedAccessException shows a no-access message
/// naming the path and returns true; any other exception returns false.
/// </summary>
private bool ProcessException(Exception e, string path)
{
    if (e is UnauthorizedAccessException)
    {
        ShowErrorMessage(
            SCS900Strings.Err_NoAccessToPathFormat(NLSmartString.FromFixedText(path)));

        return true;
    }

    return false;
}

private void FileNameChanged()
{
    // Keeps OK in step with the name box: an empty box hides it, and any text shows it labelled
    // Accept.
    if (String.IsNullOrEmpty(FileControl.SelectedFileName))
    {
        ShowOkButton(false);
    }
    else
    {
        SetActionButtonText(SCS900Strings.Btn_Accept);
        ShowOkButton();
    }
}

/// <summary>
/// A Folder selection hides OK, a File shows it as Accept, and an Exe shows it as Open; any other
/// value leaves the button unchanged.
/// </summary>
private void FileControlSelectedItemChanged(FileControlSelectType value)
{
    switch (value)
    {
        case FileControlSelectType.Folder:
            ShowOkButton(false);
            break;

        case FileControlSelectType.File:
            SetActionButtonText(SCS900Strings.Btn_Accept);
            ShowOkButton();
            break;

        case FileControlSelectType.Exe:
            SetActionButtonText(SCS900Strings.Btn_Open);
            ShowOkButton();
            break;
    }
}

protected override void OnDestroyPanel()
{
    // Releases the control's image list before the base class tears down the panel.
    FileControl.ClearImageList();
    base.OnDestroyPanel();
}

protected override bool OnValidateData(out NLSmartString errorMsg)
{
    errorMsg = null;

    // Validation passes only when the control reports a folder selected; otherwise it calls
    // SelectCurrentFolder and fails, leaving errorMsg null.
    if (!FileControl.IsFolderSelected())
    {
        FileControl.SelectCurrentFolder();
        return false;
    }
    return true;
}

protected override bool OnAction()
{
    if (String.IsNullOrEmpty(FileControl.SelectedFileName))
    {
        ShowErrorMessage(SCS900Strings.Err_NotAValidValue);
        return false;
    }

    string fileName = FileControl.SelectedFileName;

    if (!string.IsNullOrEmpty(fileName))
    {
        // After trimming, the name box doubles as a command line: '!' clears it, '-' clears it and
        // goes up one folder, and '~' or '/' clear it and go to the root. Each command returns
        // false, so the panel stays open.
        fileName = fileName.Trim();

        if (fileName == "!")
        {
            FileControl.SelectedFileName = "";
            return false;
        }
        
        if (fileName == "-")
        {
            FileControl.SelectedFileName = "";
            FileControl.UpDirectory();
            return false;
        }

        if (fileName == "~" || fileName == "/")
        {
            FileControl.SelectedFileName = "";
            FileControl.ToRootDirectory();
            return false;
        }

        // Any characters the helper reports are shown back to the user together with the name, and
        // the action fails.
        string invalidChars = NLHelper.GetInvalidFileNameChars(fileName);
        if (invalidChars.Length > 0)
        {
            ShowMessageBox(SCS900Strings.Err_InvalidCharInFileNameFormat(NLSmartString.FromFixedText(fileName), NLSmartString.FromFixedText(invalidChars)), MessageBoxType.OK);
            return false;
        }
    }
    
    // The full path, not just the name, is what gets checked against the disk and stored.
    string filePath = FileControl.SelectedFilePath;
    
    if (String.IsNullOrEmpty(filePath))
    {
        ShowErrorMessage(SCS900Strings.Err_NotAValidValue);
        return false;
    }

    // A missing option key defaults to false; a value that is present must be a boxed bool, or the
    // cast throws.
    bool overwrite = false;
    object overwriteObj = Args.GetData(FeatureConstants.FILE_BROWSER_OVERWRITE_DATAKEY);
    if (overwriteObj != null)
    {
        overwrite = (bool)overwriteObj;
    }

    // With overwrite set, an existing file needs a Yes from the user, and No keeps the panel open;
    // without it, an existing file is accepted with no prompt.
    if (overwrite)
    {
        if (File.Exists(filePath))
        {
            if (ShowMessageBox(SCS900Strings.Msg_OverwriteFilePrompt, MessageBoxType.YesNo) ==
                MessageBoxResultType.No)
            {
                return false;
            }
        }
    }

    bool mustExist = false;
    object mustExistObj = Args.GetData(FeatureConstants.FILE_BROWSER_MUSTEXIST_DATAKEY);
    if (mustExistObj != null)
    {
        mustExist = (bool)mustExistObj;
    }
    // Checked after the overwrite prompt, so with both options set an existing file is prompted
    // for overwrite and then passes this check.
    if (mustExist)
    {
        if (!(File.Exists(filePath)))
        {
            ShowMessageBox(SCS900Strings.Err_FileDoesNotExist, MessageBoxType.OK);
            return false;
        }
    }

    // Records the chosen path under the same key that OnCreatePanel reads, so the next browse
    // starts on it.
    Args.SetData(FeatureConstants.FILE_BROWSER_LAST_PATH_DATAKEY, filePath);

    return true;
}

#endregion
}
}
