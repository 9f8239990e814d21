/*
 * Edits a photo attribute of a feature through a row made of a label, a read-only file-name box
 * and camera, browse and view buttons. The constructor turns the stored value, either the user
 * value or the default, into an absolute path under the work order media path and keeps it in
 * PhotoPath. TakePhoto and BrowseForPhoto replace PhotoPath and refresh the box, and ViewPhoto
 * only reads it. ApplyValue later writes just the file name of PhotoPath back to the attribute.
 * GetControls hands the controls to the host in row order.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.UI;
using System.IO;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.WorkflowArgs;

class PhotoAttributeControl : AttributeControl
{
    #region [Variables]

    /// <summary>
    /// Absolute path of the current photo, or null or empty when none is set. Every button handler
    /// and ApplyValue read or replace it.
    /// </summary>
    protected string PhotoPath;
    /// <summary>
    /// Geodetic position handed to the camera workflow so the captured photo can be tagged with it.
    /// </summary>
    protected NLGeodeticLocation Location;
    protected IGCStaticTextControl NameLabel;
    protected IGCEditableTextControl PhotoPathTextBox;
    protected IGCBitmapButtonControl CameraButton;
    protected IGCBitmapButtonControl BrowseButton;
    protected IGCBitmapButtonControl ViewButton;
    protected IGCStaticNewLineControl m_controlNewLine;
    /// <summary>
    /// Feature that runs every workflow this control starts.
    /// </summary>
    protected IFeature Feature;

    // The work order's media folder under the site: PATH_STRING + work order name + PATH_MEDIA_FOLDER.
    protected const string PATH_STRING = "";
    /// <summary>
    /// Starts with the separator so that appending it to the work order name gives a sub-path, e.g.
    /// work order "W1" becomes "W1\Media" on Windows.
    /// </summary>
    protected static readonly string PATH_MEDIA_FOLDER = Path.DirectorySeparatorChar + "Media";

    #endregion

    #region Constructor

    public PhotoAttributeControl(IGCUIFactory uiFactory, FXLAttribute fxlAttribute, IFeature feature, NLGeodeticLocation geoLocation)
        : base(uiFactory, fxlAttribute)
    {
        // Requires the attribute to be an FXLPhotoAttribute; any other type leaves this null and
        // the next line throws.
        FXLPhotoAttribute photoAttribute = DataAttribute as FXLPhotoAttribute;

        // Photo Path
        if (photoAttribute.IsUserValueAvailable())
        {
            PhotoPath = photoAttribute.GetUserValue();
        }
        else
        {
            PhotoPath = photoAttribute.m_sDefault;
        }

        if (string.IsNullOrEmpty(PhotoPath) == false)
        {
            // The stored value is a name relative to the media path, so it is made absolute here.
            // Path.Combine returns the stored value unchanged if it is already rooted.
            PhotoPath = System.IO.Path.Combine(WOSettings.Instance.MediaPath, PhotoPath);
        }

        // Geo Location
        Location = geoLocation;

        // Feature
        Feature = feature;

        // Title Control
        NameLabel = UIFactory.CreateStaticTextControl();
        NameLabel.StaticTextLabel = NLSmartString.FromFixedText(fxlAttribute.m_sName);
        NameLabel.AutoWidth = 20;

        // TextBox
        PhotoPathTextBox = UIFactory.CreateEditableTextControl();
        PhotoPathTextBox.ReadOnly = true;
        if (UIFactory.Application.IsWVGAUIMode)
        {
            PhotoPathTextBox.AutoWidth = 45;
        }
        else
        {
            PhotoPathTextBox.AutoWidth = 50;
        }
        PhotoPathTextBox.ValueWidthType = UIControlWidthType.Fill;

        if (string.IsNullOrEmpty(PhotoPath) == false)
        {
            PhotoPathTextBox.ValueText = NLSmartString.FromFixedText(System.IO.Path.GetFileName(PhotoPath));
        }

        // The box is read-only, so any attempt to edit it opens the file browser instead.
        // BeginInvoke posts this to the form so it runs after the editing event returns, and focus
        // moves to the browse button first.
        PhotoPathTextBox.ValueEditing += (s, e) =>
            {
                UIFactory.GetActiveForm().BeginInvoke(new Action(() =>
                {
                    BrowseButton.Focus();
                    BrowseForPhoto();
                }));
            };

        // Camera Button
        CameraButton = UIFactory.CreateCameraBitmapControl();
        CameraButton.AutoWidth = 10;

        CameraButton.Click += (s, e) =>
        {
            TakePhoto();
        };

        // Browse Button
        BrowseButton = UIFactory.CreateFileBrowseBitmapControl();
        BrowseButton.AutoWidth = 10;

        BrowseButton.Click += (s, e) =>
        {
            BrowseForPhoto();
        };

        // View Button
        ViewButton = UIFactory.CreateViewPhotoBitmapControl();
        ViewButton.AutoWidth = 10;

        ViewButton.Click += (s, e) =>
        {
            ViewPhoto();
        };

        m_controlNewLine = UIFactory.CreateStaticNewLineControl();
    }

    #endregion


    #region [Protected Methods]

    /// <summary>
    /// Opens the document viewer on the current photo in read-only mode. Shows an error instead
    /// when no photo is set.
    /// </summary>
    protected void ViewPhoto()
    {
        if (string.IsNullOrEmpty(this.PhotoPath))
        {
            UIFactory.ShowErrorMessage(SCS900Strings.Err_NoPhotoSelected);
            return;
        }

        IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.VIEW_DOCUMENT);
        wf.Args.SetData(PWorkflow.WORKFLOW_ARGS.DOCUMENTNAME, NLSmartString.FromFixedText(System.IO.Path.GetFileNameWithoutExtension(PhotoPath)));

        wf.Args.SetData(PWorkflow.WORKFLOW_ARGS.DOCUMENT_ABSPATH, NLSmartString.FromFixedText(PhotoPath));

        wf.Args.SetData(PWorkflow.WORKFLOW_ARGS.READ_ONLY, true);

        Feature.ExecuteWorkflow(wf);

        wf.Args.SetData(PWorkflow.WORKFLOW_ARGS.READ_ONLY, null);
    }

    /// <summary>
    /// Runs the camera workflow with the stored location. Only a true result changes the box and
    /// PhotoPath; a cancelled or failed capture leaves both as they were.
    /// </summary>
    protected void TakePhoto()
    {
        IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TAKE_PHOTO);

        TakePhotoArgs tpa = (TakePhotoArgs)wf.Args;
        tpa.GeoLocation = this.Location;

        bool bReturn = Feature.ExecuteWorkflow(wf);

        if (bReturn == true)
        {
            string capturedPhoto = ((TakePhotoArgs)wf.Args).PhotoFilename;
            PhotoPathTextBox.ValueText = NLSmartString.FromFixedText(System.IO.Path.GetFileName(capturedPhoto));

            // The returned filename is combined with the media path. Combine keeps it unchanged if
            // the workflow returned an absolute path.
            PhotoPath = System.IO.Path.Combine(WOSettings.Instance.MediaPath, capturedPhoto);
        }
    }

    /// <summary>
    /// Builds the next numbered variant of a file name, keeping the extension. A name without a
    /// trailing bracketed number gets "(1)" appended, which is then incremented. Returns an empty
    /// string when the name part is empty.
    /// </summary>
    private string GenerateNewFilename(string sFilename)
    {
        string sExtension = System.IO.Path.GetExtension(sFilename);
        string sEndFilename = System.IO.Path.GetFileNameWithoutExtension(sFilename);
        string sNewFilename = sFilename;
        int index;

        if (string.IsNullOrEmpty(sEndFilename))
        {
            return "";
        }

        // index of the second to last character in the filename
        index = sEndFilename.Length - 2;

        // if name is length 3 or more, ends with ')' and a digit comes
        // before it i.e "Name (1)"
        if ((sEndFilename.Length < 3) || (sEndFilename[sEndFilename.Length - 1] != ')') || !char.IsDigit(sEndFilename[index]))
        {
            sEndFilename += " (1)";
            index = sEndFilename.Length - 2;
        }
        else
        {
            // go backwards until you find the opening '('
            for (index--; index >= 0 && char.IsDigit(sEndFilename[index]); index--) ;

            if (sEndFilename[index] != '(')
            {
                sEndFilename += " (1)";
                index = sEndFilename.Length - 2;
            }
            else
            {
                // move to the value in the brackets
                index++;
            }
        }

        // get the number inside the brackets
        ulong ulIndex;

        try
        {
            // Reads the digits between '(' and ')', e.g. "12" gives 12. Digits too long for a
            // ulong make Parse throw, and the counter then restarts at 0.
            ulIndex = ulong.Parse(sEndFilename.Substring(index, sEndFilename.Length - index - 1));
        }
        catch (Exception)
        {
            ulIndex = 0;
        }

        // get the end filename
        sEndFilename = sEndFilename.Substring(0, index - 1);

        // Runs once: a counter at ulong.MaxValue wraps to 0 before the increment, so it becomes 1
        // instead of overflowing. For example, 12 becomes 13.
        do
        {
            // Overflow control just in case 
            if (ulIndex == ulong.MaxValue)
            {
                ulIndex = 0;
            }

            // increment filename
            ulIndex++;

        } while (false);

        // new name
        string sNewIndex = ulIndex.ToString();

        sNewFilename = sEndFilename + " (" + sNewIndex + ")" + sExtension;

        return sNewFilename;
    }

    /// <summary>
    /// Lets the user pick a file, previews it, and then copies it into the work order's media
    /// folder under a free name. Cancelling the browser or the preview leaves PhotoPath untouched.
    /// </summary>
    protected void BrowseForPhoto()
    {
        string sNewName;
        string sOriginalFilename;
        // Gets the media folder of the selected work order.
        string sStoredFolder = Path.Combine(AllSiteSettings.ProjectPath, OpenWOWorkflowArgs.SelectedSite.StringValue);
        sStoredFolder = Path.Combine(sStoredFolder, PATH_STRING + (OpenWOWorkflowArgs.SelectedWorkOrder.Value) + PATH_MEDIA_FOLDER);

        IWorkflow select = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FILE_BROWSE_FILE);
        select.Args.SetData(FILEBROWSE_ARGS.ENABLE_MULTIPLE_FILE_SELECTION, false);
        select.Args.SetData(FILEBROWSE_ARGS.INITIAL_FOLDER, sStoredFolder);
        select.Args.SetData(FILEBROWSE_ARGS.ALLOW_FOLDER_NAVIGATION, true);
        List<string> dames = new List<string>();
        dames.Add("*.*");
        select.Args.SetData(FILEBROWSE_ARGS.FILE_FILTER_LIST, dames);
        List<NLSmartString> name = new List<NLSmartString>();
        name.Add(SCS900Strings.Filter_Jpeg_Files);
        select.Args.SetData(FILEBROWSE_ARGS.FILE_FILTER_NAMELIST, name);

        // Preselects the current photo in the browser when one is set.
        if (!string.IsNullOrEmpty(PhotoPath))
        {
            select.Args.SetData(FILEBROWSE_ARGS.SELECTED_FILE, PhotoPath);
        }

        Feature.ExecuteWorkflow(select);

        sOriginalFilename = (string)select.Args.GetData(FILEBROWSE_ARGS.SELECTED_FILE);

        // No selection, or a path that no longer exists, ends the method without changes.
        if (string.IsNullOrEmpty(sOriginalFilename) || (File.Exists(sOriginalFilename) == false))
        {
            return;
        }

        IWorkflow preview = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.VIEW_DOCUMENT);
        preview.Args.SetData(PWorkflow.WORKFLOW_ARGS.DOCUMENT_ABSPATH, NLSmartString.FromFixedText(sOriginalFilename));
        preview.Args.SetData(PWorkflow.WORKFLOW_ARGS.DOCUMENTNAME, NLSmartString.FromFixedText(Path.GetFileNameWithoutExtension(sOriginalFilename)));

        // The preview acts as a confirmation step, and a false result aborts the pick.
        if (!Feature.ExecuteWorkflow(preview))
        {
            return;
        }

        PhotoPath = Path.Combine(sStoredFolder, Path.GetFileName(sOriginalFilename));
        // copy the file into the media folder unless it is already there.
        if (Path.GetFullPath(sOriginalFilename) != Path.GetFullPath(PhotoPath))
        {

            // Keeps renaming until the name is free, so an existing file in the media folder is
            // never overwritten.
            while (File.Exists(PhotoPath))
            {
                sNewName = GenerateNewFilename(Path.GetFileName(PhotoPath));
                PhotoPath = Path.Combine(sStoredFolder, sNewName);
            }

            // Creates the folder before copying, because File.Copy does not create missing
            // folders.
            if (!Directory.Exists(sStoredFolder))
            {
                Directory.CreateDirectory(sStoredFolder);
            }

            File.Copy(sOriginalFilename, PhotoPath);

            if (Path.GetFileName(sOriginalFilename) != Path.GetFileName(PhotoPath))
            {
                // let the user know that the name was changed.
                UIFactory.ShowMessageBox(SCS900Strings.Msg_RenameCopiedFileFormat(NLSmartString.FromFixedText(Path.GetFileName(sOriginalFilename)), NLSmartString.FromFixedText(Path.GetFileName(PhotoPath))), MessageBoxType.OK);
            }
        }

        if (!string.IsNullOrEmpty(PhotoPath))
        {
            PhotoPathTextBox.ValueText = NLSmartString.FromFixedText(System.IO.Path.GetFileName(PhotoPath));
        }
    }
    #endregion

    #region [IAttributeField Implementation]

    /// <summary>
    /// Validates and stores the selection. Only the file name is saved, which matches the way the
    /// constructor rebuilds the full path from the media path.
    /// </summary>
    public override bool ApplyValue(out NLSmartString errorMessage)
    {
        errorMessage = NLSmartString.Empty;
        string sPhotoRelativePath = "";

        if (string.IsNullOrEmpty(PhotoPath) == false)
        {
            // A path whose file no longer exists is treated the same as no photo.
            if (File.Exists(PhotoPath))
            {
                sPhotoRelativePath = System.IO.Path.GetFileName(PhotoPath);
            }
        }

        if (string.IsNullOrEmpty(sPhotoRelativePath))
        {
            // An empty value fails only when the attribute is mandatory; otherwise the user value
            // is deleted so that the default applies again.
            if (DataAttribute.m_eKeyinProperties == FXLAttribute.KeyinProperties.Mandatory)
            {
                errorMessage = SCS900Strings.Err_No_Photo;
                return false;
            }

            DataAttribute.DeleteUserValue();
            return true;
        }


        FXLPhotoAttribute photoAttribute = this.DataAttribute as FXLPhotoAttribute;

        photoAttribute.SetUserValue(sPhotoRelativePath);

        return true;
    }

    #endregion
    #region [IBrowsableObject Members]

    /// <summary>
    /// Yields the controls lazily in the order they appear in the row, and the new-line control
    /// ends the row.
    /// </summary>
    public override IEnumerable<IGCUIControl> GetControls()
    {
        yield return NameLabel;
        yield return PhotoPathTextBox;
        yield return CameraButton;
        yield return BrowseButton;
        yield return ViewButton;
        yield return m_controlNewLine;
    }
    #endregion
}
