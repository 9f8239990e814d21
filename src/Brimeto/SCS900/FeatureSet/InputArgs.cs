using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;


namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// To specify names of input/output/error names for programming with workflow.
    /// </summary>
	public class InputArgs : BaseWorkflowArgs
	{
        /// <summary>
        /// The name of input prompt data.
        /// </summary>
		public const string Prompt = "Prompt";
		/// <summary>
        /// The name of input data.
        /// </summary>
		public const string Input = "Input";//输入
		/// <summary>
        /// The name of error message data.
        /// </summary>
		public const string Error = "Error";
		/// <summary>
        /// The name of workflow panel data.
        /// </summary>
		public const string WorkflowPanel = "WorkflowPanel";

		public InputArgs()
		{
			AddDataType(Error, typeof(NLSmartString));
			AddDataType(Input, typeof(NLSmartString));
			AddDataType(Prompt, typeof(NLSmartString));
			AddDataType(WorkflowPanel, typeof(WorkflowPanelTask));
		}
	}
}
