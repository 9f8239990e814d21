/*
 * Defines a transparent-window map workflow that builds a measured surface through one
 * GenerateMeasuredSurfaceTask, which is both its initial and its final task. The task receives the
 * workflow's Args, so what its command stores there is shared with the workflow.
 */
using System.Windows.Forms;
using SCS900SurfaceUnmanaged;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Services;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Map.MapObjects;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class GenerateMeasuredSurfaceTTMWorkflow : MapBasePanelWorkflow
    {
        public override NLSmartString WorkflowName { get { return SCS900Strings.Wait_LoadingDesignSurface; } }
        public override bool IsTransparentWindow
        {
            get
            {
                return true;
            }
        }
        public GenerateMeasuredSurfaceTTMWorkflow(IWorkflowArgs args)
            : base(args)
        {


            // Registering the same task as initial and final makes it the workflow's only step.
            GenerateMeasuredSurfaceTask task = new GenerateMeasuredSurfaceTask(Args);

            AddInitialTask(task);
            SetFinalTask(task);

        }
    }
}
