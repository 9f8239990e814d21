using Brimeto.SCS900.ConfigurationManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.IO;
using Brimeto.SCS900.Map.ViewModel;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This workflow takes a photo with the device camera.
    /// </summary>
    public class TakePhotoUsingCameraWorkflow : FeatureSingleTaskWorkflow
    {
        protected override bool ShouldAlwaysCreateNewDialogForWorkflow
        {
            get { return true; }
        }

        public override Notelib.NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_TakePhoto; }
        }

        private TakePhotoTask PhotoTask
        {
            get { return (TakePhotoTask)m_task; }
        }

        public TakePhotoUsingCameraWorkflow(IWorkflowArgs args)
            : base(args, new TakePhotoTask(args))
        {
            SetActionButtonText(SCS900Strings.Btn_Record);
        }

        protected override bool OnWorkflowAccept()
        {
            // The Accept button first takes a snapshot, then accepts it.
            // Taking the snapshot does not close the workflow.

            if (!PhotoTask.InSnapshotPreview)
            {
                if (PhotoTask.TakeSnapshot())
                {
                    // Change the button label to Accept on success
                    SetActionButtonText(SCS900Strings.Btn_Accept);
                }
                
                // At this point we don't want to close the workflow
                return false;
            }
            else // Stop and save case
            { 
                if (!PhotoTask.AcceptSnapshot()) {
                    return false;
                }
                return base.OnWorkflowAccept();
            }
        }

        protected override bool OnWorkflowCancel()
        {
            if (PhotoTask.InSnapshotPreview)
            {
                SetActionButtonText(SCS900Strings.Btn_Record);
                PhotoTask.ExitSnapshotPreviewMode();

                // We don't close not accepting anything
                return false;
            }
            return base.OnWorkflowCancel();
        }
    }
}
