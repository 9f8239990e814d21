// Stand-in for the host application: the data keys of the host's view-image workflow element.
namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>What a caller puts in the args of a workflow that shows an image.</summary>
    public static class ViewImageWorkflowElement
    {
        public const string TaskName = "ViewImageWorkflowElement.TaskName";
        public const string ImagePath = "ViewImageWorkflowElement.ImagePath";
        public const string ShowBackButton = "ViewImageWorkflowElement.ShowBackButton";
    }
}
