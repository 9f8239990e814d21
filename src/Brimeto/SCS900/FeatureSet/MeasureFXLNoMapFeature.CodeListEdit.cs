using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class MeasureFXLNoMapFeature
    {
        /// <summary>
        /// Edit the favorite codes; once the edit is accepted the filter list, the code list and
        /// the favorite bar are rebuilt from what it saved.
        /// </summary>
        private void ClickCodeListEditButton()
        {
            IWorkflow codeListEditWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FxlCodeListEditWorkflow);
            if (!ExecuteWorkflow(codeListEditWorkflow))
                return;

            ChangeFxlFilter();
        }
    }
}
