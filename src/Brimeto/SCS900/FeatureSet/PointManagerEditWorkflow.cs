using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// This workflow is used to edit existing point in the project.
	/// The points are shown one at a time, with an edit tab and an info tab.
	/// </summary>
	public class PointManagerEditWorkflow : FeaturePanelBasedWorkflow
	{
		#region Private members

		private IPointManager m_PointManager;
		private WorkflowPanelTask m_FirstPanelTask;
		private PointManagerEditTask m_PointManagerEditTask;
		private PointManagerInfoTask m_PointManagerInfoTask;

		#endregion

		#region Workflow Overrides

		/// <summary>
		/// Name of the workflow.
		/// </summary>
		public override NLSmartString WorkflowName
		{
			get { return SCS900Strings.Lbl_EditPoint; }
		}

		// Returns the tab that is shown first
		private WorkflowPanelTask GetFirstPanelTask()
		{
			return m_FirstPanelTask;
		}

		/// <summary>
		/// Adds point manager edit and info tasks to the workflow as tabs.
		/// </summary>
		/// <param name="args">Argument for configuring the work flow.</param>
        public PointManagerEditWorkflow(IWorkflowArgs args)
            : base(args)
        {
            m_PointManagerEditTask = new PointManagerEditTask(Args);
            m_PointManagerInfoTask = new PointManagerInfoTask(Args);

			if (PointManagerWorkflowArgs.ShowPointInfoFirst.BoolValue)
			{
				m_FirstPanelTask = m_PointManagerInfoTask;
			}
			else
			{
				m_FirstPanelTask = m_PointManagerEditTask;
			}

			EnableTabView(new WorkflowPanelTask[] { m_PointManagerEditTask, m_PointManagerInfoTask },
				new PanelBasedWorkflow.GetTabViewFirstTaskDelegate(GetFirstPanelTask), false);

			// Add back button
			SetBackButtonText(SCS900Strings.Btn_Previous);
			SetCancelButtonText(SCS900Strings.Btn_Close);

            m_PointManager = GetData(XorStringDecoder.Decode("", 58337)) as IPointManager;

			SetActionButtonText(SCS900Strings.Btn_Next);

            if (PointManagerWorkflowArgs.AccessFromTapHold.BoolValue == true || m_PointManager.SortedPointList.Count <= 1)
            {
                ShowOkButton(false);
                ShowBackButton(false);
            }
            else
            {
                if (m_PointManager.GetIndexOf(m_PointManager.GetCurrentPoint()) > 0)
                {
                    ShowBackButton(true);
                }

                if (m_PointManager.GetIndexOf(m_PointManager.GetCurrentPoint()) == (m_PointManager.SortedPointList.Count - 1))
                {
                    ShowBackButton(false);
                    SetActionButtonText(SCS900Strings.Btn_Previous);
                }
            }

			// Specify that the Menu button for Next/Finish can be enabled even if we're on the last/first tasks
			ShouldAllTasksOpenable = true;
		}

		/// <summary>
		/// Called when current workflow is launched.
		/// </summary>
		protected override bool OnInit()
		{
			return base.OnInit();
		}

		/// <summary>
		/// Called when the user closes the workflow.
		/// If the point data has changed and the user has not been warned yet,
		/// the user is asked whether to stay in the workflow.
		/// </summary>
		/// <returns>False to stay in the workflow, otherwise the result of the base class.</returns>
		protected override bool OnWorkflowCancel()
		{
			if (m_PointManagerEditTask.IsOpened == true)
			{
				if (m_PointManagerEditTask.HasDataChanged() == true)
				{
					if (m_PointManagerEditTask.HaveShownDataWarning == false)
					{
						if (ShowMessageBox(SCS900Strings.Warning_ChangesNotSaved,
							MessageBoxType.YesNo) == MessageBoxResultType.Yes)
						{
							return false;
						}
					}
				}
			}

            SetData(XorStringDecoder.Decode("", 62293), null);

            ResetParamValue(PointManagerWorkflowArgs.FXLCodeUpdated);

            ResetParamValue(PointManagerWorkflowArgs.AccessFromTapHold);

            ResetParamValue(PointManagerWorkflowArgs.ShowPointInfoFirst);            
			return base.OnWorkflowCancel();
		}

		/// <summary>
		/// Called when user selects the Next/Previous button.
		/// Moves to the next point, or back to the previous one at the end of the list.
		/// </summary>
		/// <returns>Always false, so the workflow stays open.</returns>
		protected override bool OnWorkflowAccept()
		{
			bool pointExists = m_PointManager.MoveNextPoint();

			if (pointExists == true)
			{
				if (m_PointManager.GetIndexOf(m_PointManager.GetCurrentPoint()) == (m_PointManager.SortedPointList.Count - 1))
				{
					ShowBackButton(false);
					SetActionButtonText(SCS900Strings.Btn_Previous);
				}
				else
				{
					ShowBackButton(true);
					SetActionButtonText(SCS900Strings.Btn_Next);
				}
			}
			else
			{
				if (m_PointManager.GetIndexOf(m_PointManager.GetCurrentPoint()) == (m_PointManager.SortedPointList.Count - 1))
				{
					m_PointManager.MovePreviousPoint();
					ShowBackButton(true);
					SetActionButtonText(SCS900Strings.Btn_Next);
				}
				else
				{
					ShowBackButton(false);
					SetActionButtonText(SCS900Strings.Btn_Previous);
				}
			}

			return false;
		}

		/// <summary>
		/// Called when task is about to be closed.
		/// </summary>
		protected override void OnCleanUp()
		{
			base.OnCleanUp();
		}
		#endregion
	}
}
