/*
 * Reads up to three text sources for the selected work order and shows them as pages in a log text
 * box, with first, previous, next and last buttons. LoadLogCommand is the pre-command and runs in
 * the background. It feeds lines through AddLine and NewLine into m_sCurrentPage, calls
 * BeginSection at group boundaries, and finishes with EndAddingLines. OnFinish then shows page
 * m_nCurrentPage and refreshes the buttons. A page is closed only at a section boundary once it
 * holds at least 100 lines, so a single long group can make a page longer than 100 lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
	public class LogTask : WorkflowPanelTask
	{
		public IGCEditableTextControl m_TextControl;
		protected IGCButtonGroupControl m_ButtonGroupControl;
		protected IGCButtonGroupControl m_ButtonGroupControl1;

		public string m_sCurrentPage = "";
		public int m_nPageLineCount = 0;
		public List<String> m_textPages = new List<string>();
		public int m_nCurrentPage = 0;
		/// <summary>
		/// Head text of the last tab-prefixed line passed to AddLine; an empty string means no head
		/// is active, so the next tabbed line repeats its header.
		/// </summary>
		private string m_sHeadType = "";


		public override NLSmartString TaskName
		{
			get
			{
				return SCS900Strings.Menu_Log;
			}
		}

		protected override bool ShouldShowKeyboard
		{
			get
			{
				return false;
			}
		}

		public LogTask(IWorkflowArgs args)
			: base(args)
		{
			SetPreCommand(new LoadLogCommand(this));
		}
		/// <summary>
		/// Splits on tab characters. For "A\tB\tC" the head is "A" and the rest is "B\tC". If "A"
		/// differs from the previous head, a section begins and the head plus the task-log header
		/// are written, then "B: C" is added. Only the first remaining tab is split, so "B\tC\tD"
		/// becomes "B: C\tD".
		/// </summary>
		public void AddLine(string line)
		{
			int nPos = line.IndexOf((char)9);
			if (nPos >= 0)
			{
				string sHead = line.Substring(0, nPos);
				line = line.Substring(nPos + 1, line.Length - nPos - 1);

				if (m_sHeadType != sHead)
				{
					BeginSection();
					NewLine(sHead);
					NewLine(SCS900Strings.Head_TaskLogFile.ToString());
					m_sHeadType = sHead;
				}
			}
			else
			{
				// Untabbed lines clear the head, so a later tabbed line with the same head prints
				// its header again.
				m_sHeadType = "";
			}
			nPos = line.IndexOf((char)9);
			if (nPos >= 0)
			{
				string sText = line.Substring(0, nPos);
				line = line.Substring(nPos + 1, line.Length - nPos - 1);
				NewLine(sText + ": " + line);
				return;
			}
			NewLine(line);
		}
		/// <summary>
		/// Private, but LoadLogCommand can still call it because it is nested in this class; it
		/// adds text with no tab parsing.
		/// </summary>
		void NewLine(string line)
		{
			m_sCurrentPage = m_sCurrentPage + line + "\r\n";
			m_nPageLineCount++;
		}
		/// <summary>
		/// Does nothing on an empty page. Resetting the head makes the next page start with its own
		/// header.
		/// </summary>
		public void EndAddingLines()
		{
			if (!string.IsNullOrEmpty(m_sCurrentPage))
			{
				m_textPages.Add(m_sCurrentPage);
				m_sCurrentPage = "";
				m_nPageLineCount = 0;
				m_sHeadType = "";
			}
		}
		/// <summary>
		/// Returns true only when the current page reached 100 lines and was moved into
		/// m_textPages; the CSV loader uses this result.
		/// </summary>
		public bool BeginSection()
		{

			if (m_nPageLineCount >= 100)
			{
				EndAddingLines();
				return true;
			}
			return false;
		}

		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			m_TextControl = UIFactory.CreateLogTextBox();

			panel.AddControl(m_TextControl);
			m_ButtonGroupControl = UIFactory.CreateButtonGroupControl();

			m_ButtonGroupControl.AddButton(SCS900Strings.Btn_PrevLog, BtnPrevLog_OnClick);
			m_ButtonGroupControl.AddButton(SCS900Strings.Btn_NextLog, BtnNextLog_OnClick);
			panel.AddControl(m_ButtonGroupControl);
			m_ButtonGroupControl1 = UIFactory.CreateButtonGroupControl();

			m_ButtonGroupControl1.AddButton(SCS900Strings.Btn_FirstLog, BtnFirstLog_OnClick);
			m_ButtonGroupControl1.AddButton(SCS900Strings.Btn_LastLog, BtnLastLog_OnClick);
			panel.AddControl(m_ButtonGroupControl1);
			UpdateButtonStatus();

			return true;
		}
		/// <summary>
		/// Button index 0 in each group is the first one added in OnCreatePanel (previous or first
		/// page), and index 1 is next or last page. With a single page, all four buttons are
		/// disabled.
		/// </summary>
		public void UpdateButtonStatus()
		{
			if (m_textPages.Count == 0)
			{
				m_ButtonGroupControl.EnableButton(0, false);

				m_ButtonGroupControl.EnableButton(1, false);
				m_ButtonGroupControl1.EnableButton(0, false);
				m_ButtonGroupControl1.EnableButton(1, false);
			}
			else
			{
				m_ButtonGroupControl.EnableButton(0, (m_nCurrentPage > 0));
				m_ButtonGroupControl.EnableButton(1, (m_nCurrentPage < m_textPages.Count - 1));
				m_ButtonGroupControl1.EnableButton(0, (m_nCurrentPage != 0));
				m_ButtonGroupControl1.EnableButton(1, (m_nCurrentPage != m_textPages.Count - 1));

			}
		}

		protected void PrevPage()
		{
			if (m_nCurrentPage == 0)
				return;
			m_nCurrentPage--;
			m_TextControl.ValueText = NLSmartString.FromFixedText(m_textPages[m_nCurrentPage]);
			UpdateButtonStatus();
		}

		protected void NextPage()
		{
			// When there are no pages, Count - 1 is -1, so this guard does not stop the call; the
			// disabled button is what keeps it from running.
			if (m_nCurrentPage == m_textPages.Count - 1)
				return;
			m_nCurrentPage++;
			m_TextControl.ValueText = NLSmartString.FromFixedText(m_textPages[m_nCurrentPage]);
			UpdateButtonStatus();
		}
		/// <summary>
		/// Needs at least one page. UpdateButtonStatus disables this button and the Last button
		/// when m_textPages is empty.
		/// </summary>
		protected void FirstPage()
		{
			m_nCurrentPage = 0;
			m_TextControl.ValueText = NLSmartString.FromFixedText(m_textPages[m_nCurrentPage]);
			UpdateButtonStatus();
		}
		protected void LastPage()
		{
			m_nCurrentPage = m_textPages.Count - 1;
			m_TextControl.ValueText = NLSmartString.FromFixedText(m_textPages[m_nCurrentPage]);
			UpdateButtonStatus();
		}


		protected override void OnDestroyPanel()
		{
			base.OnDestroyPanel();
		}

		protected override bool OnValidateData(out NLSmartString errorMsg)
		{
			errorMsg = null;
			return true;
		}

		protected override bool OnAction()
		{
			// the "commit" or ok button was pressed let's move to the next task
			return true;
		}
		private void BtnPrevLog_OnClick(object sender, EventArgs e)
		{
			this.PrevPage();
		}
		private void BtnNextLog_OnClick(object sender, EventArgs e)
		{
			NextPage();
		}

		private void BtnFirstLog_OnClick(object sender, EventArgs e)
		{
			FirstPage();
		}
		private void BtnLastLog_OnClick(object sender, EventArgs e)
		{
			LastPage();
		}

		private class LoadLogCommand : AsynchronousCommand
		{
			public LogTask owner;
			public NLSmartString errorMessage = null;

			public override bool IsCancelEnabled
			{
				get
				{
					return true;
				}
			}
			/// <summary>
			/// owner is null if parent is not a LogTask.
			/// </summary>
			public LoadLogCommand(WorkflowPanelTask parent)
				: base(parent)
			{
				this.owner = parent as LogTask;

			}
			protected override bool OnStart()
			{
				this.UpdateWaitMessageBox(SCS900Strings.Msg_LoadLogFile);
				return true;
			}
			protected void LoadLogFiles()
			{
				SCS900Project scsProject = SCS900Project.GetProject(AllSiteSettings.ProjectPath);
				string siteId = WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue;
				string workOrderId = WorkflowArgs.OpenWOWorkflowArgs.SelectedWorkOrder.StringValue;
				string sTaskGuid = "";

				// First choice of instruction file is any work-order file whose lower-cased name
				// contains the Txt_LogFile text. Failing that, the first file with a .txt
				// extension is used, with the extension compared case-insensitively.
				String[] workOrderFiles = scsProject.GetWorkOrderFiles(siteId, workOrderId);
				String szFileName = null;
				foreach (string file in workOrderFiles)
				{
					if (file.ToLower().IndexOf(SCS900Strings.Txt_LogFile.StringValue) >= 0)
					{
						szFileName = file;
						break;
					}
				}

				if (String.IsNullOrEmpty(szFileName))
				{
					workOrderFiles = scsProject.GetWorkOrderFiles(siteId, workOrderId);
					string szExtension = ".txt";
					foreach (string file in workOrderFiles)
					{
						if (String.Compare(szExtension, Path.GetExtension(file), true) == 0)
						{
							szFileName = file;
							break;
						}
					}

				}

				FileStream fileInfoStream;
				StreamReader fileInfoReader;
				// File.Exists returns false for a null name, so with no match this section is
				// skipped.
				if (System.IO.File.Exists(szFileName))
				{
					// FileShare.ReadWrite lets the file be read while another writer still has it
					// open; text is decoded with the active display language's encoding.
					fileInfoStream = new FileStream(szFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					fileInfoReader = new StreamReader(fileInfoStream, GCDocumentManager.Instance.Application.LanguageController.ActiveDisplayLanguage.TextEncoding);

					//show instruction file
					owner.NewLine(SCS900Strings.Head_InstructionFile.ToString());
					while (!fileInfoReader.EndOfStream) //show instruction file
					{
						if (this.IsCancelled)
							break;

						string instructionLine = fileInfoReader.ReadLine();
						if (!string.IsNullOrEmpty(instructionLine))
						{
							owner.AddLine(instructionLine);
						}
					}
				}
				// Starts the operation log on a new page if the instruction text already filled
				// 100 lines.
				owner.BeginSection();


				String logFileName = Path.Combine(scsProject.GetWorkOrderPath(siteId, workOrderId), "Log_" + workOrderId + ".txt");
				String logTaskFileName = Path.Combine(scsProject.GetWorkOrderPath(siteId, workOrderId), "Log_" + workOrderId + ".csv");
				if (System.IO.File.Exists(logFileName))
				{
					FileStream fsLog = new FileStream(logFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					Encoding logEncoding = GCDocumentManager.Instance.Application.LanguageController.ActiveDisplayLanguage.TextEncoding;


					StreamReader srLogFile = new StreamReader(fsLog, logEncoding);
					string sPrev = "";

					owner.NewLine(SCS900Strings.Head_LogFile.ToString());
					while (!srLogFile.EndOfStream)
					{
						if (this.IsCancelled)
							break;

						// Expected form is "group_head_text". For "G1_Start_Done", G1 opens a new
						// group with headers, and "Start: Done" is then added.
						string szLine = srLogFile.ReadLine();				// read operation log
						if (!string.IsNullOrEmpty(szLine))
						{
							int nPos = szLine.IndexOf("_", 0);
							if (nPos >= 0)
							{
								sTaskGuid = szLine.Substring(0, nPos);
								szLine = szLine.Substring(nPos + 1);
								if (sPrev != sTaskGuid)
								{
									owner.BeginSection();
									owner.AddLine(sTaskGuid);
									owner.AddLine(SCS900Strings.Head_TaskLogFile.ToString());
									sPrev = sTaskGuid;
								}
							}
							else
							{
								// A line with no underscore clears the group, so the next prefixed
								// line always prints its group header.
								sPrev = "";
							}

							nPos = szLine.IndexOf("_", 0);
							if (nPos >= 0)
							{
								string sHead = szLine.Substring(0, nPos);
								szLine = szLine.Substring(nPos + 1);
								owner.AddLine(sHead + ": " + szLine);
							}
							else
							{
								owner.AddLine(szLine);
							}
						}
					}
					// Adds a blank separator line and clears m_sHeadType through AddLine's
					// untabbed path.
					owner.AddLine("");

				}
				owner.BeginSection();
				if (System.IO.File.Exists(logTaskFileName))
				{
					FileStream logTaskFile = new FileStream(logTaskFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
					Encoding logTaskEncoding = GCDocumentManager.Instance.Application.LanguageController.ActiveDisplayLanguage.TextEncoding;


					StreamReader logTaskReader = new StreamReader(logTaskFile, logTaskEncoding);
					owner.NewLine(SCS900Strings.Head_TaskLogFile.ToString());
					while (!logTaskReader.EndOfStream)
					{
						if (this.IsCancelled)
							break;
						// Lines are trimmed, so whitespace-only lines count as blank.
						string szLine = logTaskReader.ReadLine().Trim();
						if (!string.IsNullOrEmpty(szLine))
						{
							owner.AddLine(szLine);
						}
						else if (!owner.BeginSection())
						{
							owner.AddLine(szLine);

						}
					}
				}

				// Flushes the last partial page, which may not have reached the 100-line
				// threshold.
				owner.EndAddingLines();
				return;
			}
			protected override bool OnExecute()
			{

				LoadLogFiles();
				return true;
			}

			/// <summary>
			/// On cancel, any pages built before cancellation stay in m_textPages but are not
			/// displayed here.
			/// </summary>
			protected override bool OnFinish()
			{
				if (IsCancelled == true)
					return false;

				if (errorMessage != null)
				{
					this.ShowErrorMessage(errorMessage);
					return false;
				}
				// Shows the page at m_nCurrentPage, which is 0 unless it was changed before
				// loading finished.
				if (owner.m_textPages.Count > 0)
					owner.m_TextControl.ValueText = NLSmartString.FromFixedText(owner.m_textPages[owner.m_nCurrentPage]);
				owner.UpdateButtonStatus();

				return true;
			}
			protected override bool OnCancel()
			{
				this.UpdateWaitMessageBox(SCS900Strings.Wait_Cancelling);
				return true;
			}
		}
	}
}
