/*
 * Runs a workflow panel that shows a live camera view, captures a JPEG into a temporary file,
 * previews it, and then either deletes it or moves it to the next free work-order photo name
 * recorded in the task's args. Stored camera settings are pushed to the camera when the panel is
 * built and again after the settings workflow succeeds. The stream is stopped while that workflow
 * runs. Capture results arrive through the PictureTaken and TakingPictureFailed events, which
 * switch the Ok, Cancel and settings buttons between their live and preview states. A separate
 * method runs an external helper with a file name and position and reports success by its exit
 * code.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
namespace Brimeto.SCS900.FeatureSet
{
	public class TakePhotoTask : WorkflowPanelTask
	{
		private IGCCameraControl cameraControl;

		private IGCBitmapButtonControl settingsButton;

		private IGCStaticTextControl instructionText;

		/// <summary>
		/// Path of the snapshot in preview, set by OnSnapOK. It is cleared to null once the file is
		/// deleted or moved, so AcceptSnapshot returns false until a new capture succeeds.
		/// </summary>
		private string fileName;

		protected override bool ShouldShowKeyboard
		{
			get
			{
				return false;
			}
		}

		internal bool InSnapshotPreview
		{
			get
			{
				return this.cameraControl.IsInSnapshotPreviewMode;
			}
		}

		public override NLSmartString TaskName
		{
			get
			{
				return SCS900Strings.Task_TakePhoto;
			}
		}

		public TakePhotoTask(IWorkflowArgs args)
		    : base(args)
		{
		}

		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			panel.ShouldHideTitle = true;
			this.instructionText = UIFactory.CreateStaticTextControl();
			this.instructionText.TextFontType = UIFontType.SmallBoldBlack;
			this.instructionText.AutoWidth = 90;
			this.instructionText.StaticText = SCS900Strings.Task_TakePhoto;
			panel.AddControl(this.instructionText);
			this.settingsButton = UIFactory.CreateWorkflowSettingsBitmapControl();
			this.settingsButton.AutoWidth = 10;
			this.settingsButton.Click += new EventHandler(this.OnSettingsClicked);
			panel.AddControl(this.settingsButton);
			this.cameraControl = UIFactory.CreateCameraControl();
			this.cameraControl.AutoWidth = 100;
			this.cameraControl.Height = 100;
			this.cameraControl.PictureTaken += new EventHandler<CameraSnappedEventArgs>(this.OnSnapOK);
			this.cameraControl.TakingPictureFailed += new EventHandler<CameraSnapFailedEventArgs>(this.OnSnapFailed);
			// Settings are applied before the control joins the panel, so the first stream already
			// uses the stored brightness, contrast, saturation, white balance, flash and
			// resolution.
			this.ApplyCameraSettings();
			panel.AddControl(this.cameraControl);
			return true;
		}

		private void ApplyCameraSettings()
		{
			this.ApplyCameraSettings(this.cameraControl.Camera, CameraVideoPropertyId.Brightness, CameraSettingsArgs.Brightness);
			this.ApplyCameraSettings(this.cameraControl.Camera, CameraVideoPropertyId.Contrast, CameraSettingsArgs.Contrast);
			this.ApplyCameraSettings(this.cameraControl.Camera, CameraVideoPropertyId.Saturation, CameraSettingsArgs.Saturation);
			this.ApplyCameraSettings(this.cameraControl.Camera, CameraVideoPropertyId.WhiteBalance, CameraSettingsArgs.WhiteBalance);
			this.cameraControl.Camera.ChangeFlash(CameraSettingsArgs.FlashEnabled.BoolValue);
			// Resolution changes only when both stored dimensions are valid and neither equals
			// USE_DEFAULT; otherwise the camera keeps its current resolution.
			if (!CameraSettingsArgs.ResolutionX.IsValid || !CameraSettingsArgs.ResolutionY.IsValid)
			{
				return;
			}
			CameraResolution resolution = new CameraResolution(CameraSettingsArgs.ResolutionX.IntValue, CameraSettingsArgs.ResolutionY.IntValue);
			if (resolution.Width != CameraSettingsArgs.USE_DEFAULT && resolution.Height != CameraSettingsArgs.USE_DEFAULT)
			{
				this.cameraControl.Camera.ChangeResolution(resolution, false);
			}
		}

		private void ShowCameraSettings()
		{
			// The stream is restarted after the settings workflow whether or not the user
			// confirmed, but the settings are reapplied only when the workflow succeeds.
			this.cameraControl.Camera.StopStream();
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CAMERA_SETTINGS);
			CameraSettingsArgs settingsArgs = (CameraSettingsArgs)workflow.Args;
			IGCCamera camera = this.cameraControl.Camera;
			// The settings workflow starts from the camera's current values, not from the stored
			// parameters.
			settingsArgs.InitFromCamera(camera);
			if (this.ExecuteWorkflow(workflow))
			{
				this.ApplyCameraSettings();
			}
			this.cameraControl.Camera.StartStream();
		}

		private void OnSnapFailed(object sender, CameraSnapFailedEventArgs e)
		{
			// On failure the preview is left and the buttons return to the live state. Only
			// NoSpace has its own message; any other error code is shown as its integer value.
			this.cameraControl.ExitSnapshotPreviewMode();
			Cursor.Current = Cursors.Default;
			CameraSnapFailedEventArgs.ErrorCodes errorCode = e.ErrorCode;
			if (errorCode == CameraSnapFailedEventArgs.ErrorCodes.NoSpace)
			{
				base.ShowErrorMessage(SCS900Strings.Err_FailedToTakeSnapshot_NoSpace);
			}
			else
			{
				base.ShowErrorMessage(SCS900Strings.Err_FailedToTakeSnapshotFormat(NLSmartString.From((int)e.ErrorCode)));
			}
			base.ShowCancelButton(true);
			base.ShowOkButton(true);
			this.settingsButton.VisibleInLayout = true;
			base.RefreshPanelDisplay();
		}

		private void OnSnapOK(object sender, CameraSnappedEventArgs e)
		{
			this.fileName = e.Filename;
			this.cameraControl.EnterPreviewMode(e.Filename);
			this.settingsButton.VisibleInLayout = false;
			base.RefreshPanelDisplay();
			base.SetActionButtonText(SCS900Strings.Btn_Accept);
			base.SetCancelButtonText(SCS900Strings.Btn_Back);
			base.ShowCancelButton(true);
			base.ShowOkButton(true);
			Cursor.Current = Cursors.Default;
		}

		private void ApplyCameraSettings(Brimeto.SCS900.UI.IGCCamera camera, CameraVideoPropertyId id, IntParam param)
		{
			int value = param.IntValue;
			// One stored integer covers three cases: USE_AUTO sets the auto flag, USE_DEFAULT sets
			// the default flag, and any other value is a manual setting. The raw value is passed
			// in every case.
			bool isAuto = value == CameraSettingsArgs.USE_AUTO;
			bool isDefault = value == CameraSettingsArgs.USE_DEFAULT;
			this.cameraControl.Camera.ChangeVideoProperty(id, new CameraVideoProperty(value, isAuto, isDefault));
		}

		protected override bool OnValidateData(out NLSmartString errorMsg)
		{
			return base.OnValidateData(out errorMsg);
		}

		public bool TakeSnapshot()
		{
			Cursor.Current = Cursors.WaitCursor;
			bool pictureTaken;
			// StartTakingPicture can fail at once (false), finish at once (pictureTaken true), or
			// continue in the background. Only the last case hides the buttons and returns false,
			// leaving the snapshot events to restore them.
			if (!this.cameraControl.StartTakingPicture(Path.GetTempFileName(), ImageFormat.Jpeg, out pictureTaken))
			{
				Cursor.Current = Cursors.Default;
				return false;
			}
			if (pictureTaken)
			{
				return true;
			}
			base.ShowOkButton(false);
			base.ShowCancelButton(false);
			this.settingsButton.VisibleInLayout = false;
			base.RefreshPanelDisplay();
			return false;
		}

		public void ExitSnapshotPreviewMode()
		{
			this.cameraControl.ExitSnapshotPreviewMode();
			// The temporary capture is deleted only if it still exists. The Cancel and Record
			// labels and the settings button are then restored for live capture.
			if (!string.IsNullOrEmpty(this.fileName) && File.Exists(this.fileName))
			{
				File.Delete(this.fileName);
				this.fileName = null;
			}
			base.SetCancelButtonText(SCS900Strings.Btn_Cancel);
			base.SetActionButtonText(SCS900Strings.Btn_Record);
			this.settingsButton.VisibleInLayout = true;
			base.RefreshPanelDisplay();
		}

		public bool AcceptSnapshot()
		{
			if (string.IsNullOrEmpty(this.fileName))
			{
				return false;
			}
			try
			{
				// The preview image is cleared before the move. If any step throws, the preview is
				// restored from the unchanged temporary path and false is returned.
				this.cameraControl.EnterPreviewMode((string)null);
				string newFileName = WOSettings.Instance.GetNextAvailableWOPhotoName();
				string photoDir = Path.GetDirectoryName(newFileName);
				if (!Directory.Exists(photoDir))
				{
					Directory.CreateDirectory(photoDir);
				}
				// Moving rather than copying means the temporary file is gone on success, which is
				// why fileName is cleared afterwards.
				File.Move(this.fileName, newFileName);
				((TakePhotoArgs)base.Args).PhotoFilename = newFileName;
				this.fileName = null;
			}
			catch
			{
				this.cameraControl.EnterPreviewMode(this.fileName);
				base.ShowErrorMessage(SCS900Strings.Err_FailedToTakeSnapshot_NoSpace);
				return false;
			}
			return true;
		}

		public bool WriteExifPositionData(string fileName, NLGeodeticLocation geoLoc)
		{
			if (geoLoc == null)
			{
				return false;
			}
			if (!geoLoc.IsValid2D())
			{
				return false;
			}
			// False is returned without starting a process when the location is null, has no valid
			// 2D position, or the helper executable under the program path is missing.
			string toolPath = base.GetUIFactory().Application.ProgramPath + XorStringDecoder.Decode("49q39<5<27vw3h 6432m\"f2-.j$j*\"-22~-)z+.", 58450);
			if (!File.Exists(toolPath))
			{
				return false;
			}
			double latitude = geoLoc.m_dLatitude;
			double longitude = geoLoc.m_dLongitude;
			// Height falls back to 0.0 when the location has no valid 3D position.
			double height = geoLoc.IsValid3D() ? geoLoc.m_dHeight : 0.0;
			string argsFormat = XorStringDecoder.Decode("45545=<e=8l6a./26qRv!#%19+-2Ty``~4#1#~tyTx}{~~4&}ww}siiy&~}~c9:eob~&99RH{_rx", 61265);
			object[] formatArgs = new object[4];
			// Double quotes are removed from the file name before it is formatted into the
			// command-line arguments.
			formatArgs[0] = (fileName == null) ? null : fileName.Replace("\"", string.Empty);
			formatArgs[1] = latitude.ToString(XorStringDecoder.Decode("1>>C/", 58657));
			formatArgs[2] = longitude.ToString(XorStringDecoder.Decode("1>>C/", 58657));
			formatArgs[3] = height.ToString(XorStringDecoder.Decode("1>>C/", 58657));
			string args = string.Format(argsFormat, formatArgs);
			Process process = Process.Start(toolPath, args);
			if (process == null)
			{
				return false;
			}
			// Blocks the calling thread until the helper exits; only exit code 0 counts as
			// success.
			process.WaitForExit();
			if (process.ExitCode != 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Does no work and always succeeds; capturing, accepting and discarding are handled by the
		/// public snapshot methods.
		/// </summary>
		protected override bool OnAction()
		{
			return true;
		}

		private void OnSettingsClicked(object sender, EventArgs e)
		{
			this.ShowCameraSettings();
		}
	}
}
