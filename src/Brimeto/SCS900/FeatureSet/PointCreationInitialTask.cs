/*
 * Supplies the opening step of point and line creation by giving the base task fixed prompt texts
 * for its two header rows, and inherits the rest of its behavior.
 */
namespace Brimeto.SCS900.FeatureSet
{
	using Brimeto.Notelib;
	using Brimeto.SCS900.Framework;
	using Brimeto.SCS900.Resources;
	using Brimeto.SCS900.Framework.Panels;
	using Brimeto.SCS900.DataModel;
	using Brimeto.SCS900.Framework.Model;
	using Brimeto.SCS900.Framework.Map;
	using Brimeto.SCS900.Framework.WorkflowArgs;
	using Brimeto.SCS900.Framework.Workflow;
	using Brimeto.SCS900.Framework.ModalAction;
	using Brimeto.SCS900.Framework.GestureActions;
	using Brimeto.SCS900.Framework.GestureArgs;
	using Brimeto.SCS900.Framework.UI;

	public class PointCreationInitialTask : PointCreationBaseTask
	{
		protected override NLSmartString InitFirstRowText
		{
			get => SCS900Strings.Menu_CreatePtsAndLines;
		}

		protected override NLSmartString InitSecondRowText
		{
			get => SCS900Strings.Lbl_TapAnIcon;
		}

		/// <summary>
		/// This step supplies no cogo model, and the getter always returns null.
		/// </summary>
		protected override ICogoModel DataModel
		{
			get => null;
		}

		public PointCreationInitialTask(IWorkflowArgs args) : base(args)
		{ }
	}
}
