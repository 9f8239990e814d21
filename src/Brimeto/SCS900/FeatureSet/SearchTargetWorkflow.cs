/*
 * Lets the user choose horizontal and vertical search window sizes in degrees and a target type,
 * then asks the instrument to search for the target inside that window. SearchTargetWorkflow uses
 * one SearchTargetTask as both its initial and final task. The task builds the panel, writes the
 * chosen ranges and a timeout from its lookup table into the shared SearchTargetArgs when data is
 * validated, and then runs SearchWindowCommand. The command reads those same args, starts an
 * asynchronous search and polls it, either keeps the instrument on the found target or turns it
 * back, and reports failures in OnFinish.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework;
using System.Linq;
using System;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using System.Threading;
using Brimeto.SCS900.Driver.Instrument;
using static Brimeto.SCS900.Driver.Instrument.InstrumentsInterface;
using Brimeto.Notelib;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Configuration;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.DataModel.Survey;
using System.Linq.Expressions;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Resources.Strings;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class SearchTargetTask : WorkflowPanelTask
    {
        protected const int search_sets = 42;
        protected const int search_elements_in_set = 3;

        /// <summary>
        /// Horizontal window sizes offered in the combo box, in degrees, since the command passes
        /// the stored value through DEG2RAD. Each value is a horizontal key in
        /// search_time_out_table.
        /// </summary>
        protected int[] HRanges = new int[]
        {
            4,
            8,
            12,
            20
        };

        /// <summary>
        /// Vertical window sizes, in degrees. Each one is paired with every horizontal size in the
        /// timeout table, which gives 4 × 6 = 24 rows.
        /// </summary>
        protected int[] VRanges = new int[]
        {
            4,
            6,
            8,
            10,
            12,
            20
        };

        /// <summary>
        /// Flat triples of horizontal size, vertical size and timeout in seconds, which
        /// GetSearchTimeout scans in steps of three. For example, the row 8, 10, 31 gives 31000 ms
        /// for an 8° by 10° window.
        /// </summary>
        protected int[] search_time_out_table = new int[] 
        {
            4, 4, 25,
            4, 6, 26,
            4, 8, 27,
            4, 10, 28,
            4, 12, 39,
            4, 20, 26,
            8, 4, 27,
            8, 6, 24,
            8, 8, 27,
            8, 10, 31,
            8, 12, 30,
            8, 20, 28,
            12, 4, 27,
            12, 6, 26,
            12, 8, 26,
            12, 10, 31,
            12, 12, 28,
            12, 20, 27,
            20, 4, 26,
            20, 6, 27,
            20, 8, 24,
            20, 10, 28,
            20, 12, 29,
            20, 20, 25,
        };

		/// <summary>
		/// These three controls are only assigned in OnCreatePanel, so GetHRange and GetVRange need
		/// the panel to have been created first.
		/// </summary>
		protected IGCComboBoxControl m_HorzRange;
		protected IGCComboBoxControl m_VertRange;
		protected IGCClickableTextControl m_Target;

		protected SearchWindowCommand m_command;

        public SearchTargetTask(IWorkflowArgs args)
            : base(args)
        {
            // One command is created per task, and OnAction runs this same instance each time.
            m_command = new SearchWindowCommand(this);
        }
        #region retro compatability

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_SearchForTsTarget; }
        }
        #endregion
        /// <summary>
        /// Falls back to the saved range when the combo box holds no SearchWindowRangeNumber selection.
        /// </summary>
        public int GetHRange()
        {
			// The cast yields null when nothing is selected. This happens when the saved range
			// matched none of HRanges in OnCreatePanel and the selection was left null.
			SearchWindowRangeNumber range = m_HorzRange.SelectedItem as SearchWindowRangeNumber;
            if (range == null)
                return WorkflowArgs.SearchTargetArgs.SearchHorzRange.IntValue;

            return range.m_iRange;
        }

        /// <summary>
        /// Works like GetHRange but uses the vertical combo box and falls back to the saved
        /// vertical range.
        /// </summary>
        public int GetVRange()
        { 
			SearchWindowRangeNumber range = m_VertRange.SelectedItem as SearchWindowRangeNumber;
            if (range == null)
                return WorkflowArgs.SearchTargetArgs.SearchVertRange.IntValue;

            return range.m_iRange;
        }

        /// <summary>
        /// Both sizes must match a row exactly, and the first matching triple wins. The result is
        /// in milliseconds, so 12° by 20° gives 27 × 1000 = 27000.
        /// </summary>
        public int GetSearchTimeout(int iHorzRange, int iVertRange) {
            for (int i = 0; i < search_time_out_table.Length; i += 3)
            {
                int itable_horz = search_time_out_table[i];
                if (itable_horz == iHorzRange)
                {
                    if (search_time_out_table[i + 1] == iVertRange)
                    {
                        return search_time_out_table[i + 2] * 1000;
                    }
                }
            }
            // Any pair missing from the table, such as a saved horizontal value of 6, gets 5 × 60
            // × 1000 = 300000 ms.
            return 5 * 60 * 1000;
        }

		protected void ClickSelectTargetButton(object sender, EventArgs e)
		{
			// The target label is refreshed from CustomTargetName after the change-prism workflow
			// has been executed.
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CHANGE_PRISM_WORKFLOW);
			ExecuteWorkflow(workflow);
			Param param = WorkflowArgs.ChangeTargetArgs.CustomTargetName;
			m_Target.ValueText = param.Value;
		}

        protected void ClickJoystick()
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SEARCH_JOYSTICK);
            ExecuteWorkflow(workflow);
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            IGCStaticTextControl staticText = UIFactory.CreateStaticTextControl();
            staticText.HasBorder = false;
            staticText.StaticText = SCS900Strings.Task_SearchWindowSize;
            panel.AddControl(staticText);

            // now set up list
            m_HorzRange = UIFactory.CreateComboBoxControl();
            m_HorzRange.LabelText = SCS900Strings.Lbl_TsHorzSearchWindow;
            m_HorzRange.WidthType = UIControlWidthType.PERCENT_OF_SCREEN_WIDTH;

            // The size ranges don't necessarily include the default.
            SearchWindowRangeNumber savedhorz = null;
            // Builds one item per size and remembers the item equal to the saved value. If none is
            // equal, savedhorz stays null and the combo box starts with no selection.
            for (int i = 0; i < HRanges.Count(); i++)
            {
                SearchWindowRangeNumber horzrange = new SearchWindowRangeNumber(HRanges[i]);
                if (HRanges[i] == WorkflowArgs.SearchTargetArgs.SearchHorzRange.IntValue)
                {
                    savedhorz = horzrange;
                }
                m_HorzRange.AddItem(horzrange);
            }
			m_HorzRange.SelectedItem = savedhorz;
			panel.AddControl(m_HorzRange);

            m_VertRange = UIFactory.CreateComboBoxControl();
            m_VertRange.LabelText = SCS900Strings.Lbl_TsVertSearchWindow;
			m_VertRange.WidthType = UIControlWidthType.PERCENT_OF_SCREEN_WIDTH;

			SearchWindowRangeNumber savedvert = null;
			// Builds the vertical list the same way, matching items against the saved vertical
			// range.
			for (int i = 0; i < VRanges.Count(); i++)
			{
				SearchWindowRangeNumber vertrange = new SearchWindowRangeNumber(VRanges[i], true);
				if (VRanges[i] == WorkflowArgs.SearchTargetArgs.SearchVertRange.IntValue)
				{
					savedvert = vertrange;
				}
				m_VertRange.AddItem(vertrange);
			}
			m_VertRange.SelectedItem = savedvert;
			panel.AddControl(m_VertRange);

            m_Target = UIFactory.CreateClickableTextControl();
            m_Target.LabelText = SCS900Strings.Lbl_TargetType;
            // Shows the built-in prism name when a prism type is defined, and otherwise shows the
            // custom target name.
            if (WorkflowArgs.ChangeTargetArgs.GetChangeTargetType != PrismTypes.UNDEFINED)
            {
                m_Target.ValueText = TheInstruments.GetPrismName(WorkflowArgs.ChangeTargetArgs.GetChangeTargetType);
            }
            else
            {
                Param param = WorkflowArgs.ChangeTargetArgs.CustomTargetName;
                m_Target.ValueText = param.Value;
            }
            panel.AddControl(m_Target);
            m_Target.ButtonClicked += ClickSelectTargetButton;

            IGCStaticSpacerControl spacer = UIFactory.CreateStaticSpacerControl();
            spacer.AutoWidth = 50;
            panel.AddControl(spacer);

			IGCButtonGroupControl btnGroup = UIFactory.CreateButtonGroupControl();
			btnGroup.AutoWidth = 50;
            // The lambda adapts the button's event signature to the parameterless ClickJoystick.
            btnGroup.AddButton(SCS900Strings.Task_Joystick, (s, e) => { ClickJoystick(); });
            panel.AddControl(btnGroup);
            return true;
        }

        protected override void OnDestroyPanel()
        {
            base.OnDestroyPanel();
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
			errorMsg = NLSmartString.Empty;
			// The ranges are saved to the args first because the timeout on the next line is
			// looked up from those saved values. The command later reads the ranges, SearchTimeOut
			// and SaveSettingsOnly back from the same args.
			SetIntParamValue(WorkflowArgs.SearchTargetArgs.SearchHorzRange, GetHRange());
            SetIntParamValue(WorkflowArgs.SearchTargetArgs.SearchVertRange, GetVRange());
            int timeoutVal = GetSearchTimeout(WorkflowArgs.SearchTargetArgs.SearchHorzRange.IntValue, WorkflowArgs.SearchTargetArgs.SearchVertRange.IntValue);
            Args.SetData(WorkflowArgs.SearchTargetArgs.SearchTimeOut, timeoutVal);
            return true;
        }

        protected override bool OnAction()
        {
            // Blocks until the command completes. A cancelled run reports false here even though
            // OnExecute returns true on cancel.
            RunCommandUntilFinish(m_command);
            if (m_command.IsCancelled)
            {
                return false;
            }
            if (!m_command.IsSuccess)
            {
                return false;
            }
            return true;
        }		
	}
    
    /// <summary>
    /// Runs one window search on the instrument and restores its pointing and autolock state
    /// afterwards, depending on the outcome.
    /// </summary>
    public class SearchWindowCommand : SynchronousCommand
    {
        /// <summary>
        /// Angles measured before the search starts, so the instrument can be turned back when the
        /// target is not found.
        /// </summary>
        private double m_dHorzAngRad;
        private double m_dVertAngRad;

		    private InstrumentsInterface.InstrumentOperation m_opsearch;

        /// <summary>
        /// Set only when SearchAsync returns no operation. OnFinish uses it to choose between the
        /// "unable to search" and "not found" messages.
        /// </summary>
        private bool m_bNotFoundOrNotPerformed;

        public override bool IsCancelEnabled
        {
            get { return true; }
        }

        public SearchWindowCommand(WorkflowPanelTask task)
            : base(task)
        {

			    m_bNotFoundOrNotPerformed = false;

        }


        protected override bool OnExecute()
        {
            bool old_autolock;
            double hrange;
            double vrange;
            int timeout;
            // When SaveSettingsOnly is true the command succeeds without touching the instrument.
            // A missing value or false continues with the search.
            if (Args.GetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly) != null)
            {
                if ((bool)Args.GetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly))
                {
                    return true;
                }
            }
            UpdateWaitMessageBox(SCS900Strings.Wait_SearchingForTarget);
            hrange = NLMath.DEG2RAD(WorkflowArgs.SearchTargetArgs.SearchHorzRange.IntValue);
            vrange = NLMath.DEG2RAD(WorkflowArgs.SearchTargetArgs.SearchVertRange.IntValue);
            // Falls back to 60000 ms when no timeout was stored in the args, which differs from
            // the 300000 ms table fallback.
            if (Args.GetData(WorkflowArgs.SearchTargetArgs.SearchTimeOut) != null)
            {
                timeout = (int)Args.GetData(WorkflowArgs.SearchTargetArgs.SearchTimeOut);
            }
            else
            {
                timeout = 60 * 1000;
            }
            // Autolock is forced on for the search, and the previous state is kept so it can be
            // restored if no target is found.
            old_autolock = TheInstruments.IsAutolockOn();
            TheInstruments.SetAutolock(true);
            TheInstruments.MeasureAngles(out m_dHorzAngRad, out m_dVertAngRad);
			m_opsearch = TheInstruments.SearchAsync(hrange, vrange, true, (uint)timeout);
            if (m_opsearch == null)
            {
                m_bNotFoundOrNotPerformed = true;
                return false;
            }
			// Polls every 10 ms until the operation finishes or the user cancels, so a cancel is
			// noticed within about one sleep.
			while (!m_opsearch.IsFinished() && !IsCancelled)
            {
                Thread.Sleep(10);
            }
            bool found = false;
            // The search result is only read when not cancelled, so a cancelled search always
            // counts as not found.
            if (!IsCancelled)
            {
                found = m_opsearch.IsSearchTargetFound();
            }
            else
            {
                UpdateWaitMessageBox(SCS900Strings.Wait_Cancelling);
            }

			if (m_opsearch != null)
			{
				// The operation is cancelled and disposed on every path that gets here, whether it
				// finished, found the target or was cancelled.
				m_opsearch.Cancel();
				m_opsearch.Dispose();
				m_opsearch = null;
			}

            // The turn back is skipped on cancel so the user does not wait for another motion,
            // and on a find so the instrument stays on the target.
            if (!IsCancelled && !found)
            {
                TheInstruments.TurnTo(m_dHorzAngRad, m_dVertAngRad);
            }
            // On a find, autolock stays on and DR mode is switched off. On a miss or a cancel, the
            // autolock state saved before the search is restored.
            if (found)
            {
                UpdateWaitMessageBox(SCS900Strings.Wait_TargetFound);
                //set the autolock to true while staring at the target - so that the
                //next record function will be fast.
				TheInstruments.SetAutolock(true);
				if (TheInstruments.IsInDRMode)
                {
                    TheInstruments.SetDRMode(false);
                }
            }
            else
            {
                TheInstruments.SetAutolock(old_autolock);
            }

			// A cancel returns true, so OnFinish shows no error. Only a real miss returns false.
			if (IsCancelled)
			{
				return true;
			}

			if (!found)
			{
				return false;
			}
            // Added a 4 second delay to give the user a chance to read the 'Target found message'
            Thread.Sleep(4000);
            return true;
        }

        protected override bool OnFinish()
        {
            // Shows "unable to search" when no search could be started, and "target not found" for
            // any other failure.
            if (!this.IsSuccess)
            {
                if (m_bNotFoundOrNotPerformed)
                {
                    ShowErrorMessage(SCS900Strings.Err_UnableToSearch);
                }
                else
                {
                    ShowErrorMessage(SCS900Strings.Err_TargetNotFound);
                }
            }
            return true;
        }
    }

}

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// A workflow with a single panel, the search task, which is both its first and last task.
    /// </summary>
    public class SearchTargetWorkflow : FeaturePanelBasedWorkflow
    {
        protected SearchTargetTask m_SearchTask;
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_SearchForTsTarget; }
        }

        public SearchTargetWorkflow(IWorkflowArgs args)
            : base(args)
        {

            m_SearchTask = new SearchTargetTask(args);
            AddInitialTask(m_SearchTask);
            SetFinalTask(m_SearchTask);
			
        }
        /// <summary>
        /// Accepting always succeeds, because the search itself runs in the task's OnAction.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }
}
