using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
	public class FxlCodeListEditTask : WorkflowPanelTask
	{

		#region WorkflowPanelTask virtual implementation
		public override NLSmartString TaskName
		{
			get { return SCS900Strings.Task_Feature_Code_Selection; }
		}
		#endregion

		private class FilterComboItem : INLFormattableSmartString
		{
			public FXLFILE_FILTER FilterType;
			public NLSmartString DisplayText;

			public NLSmartString ToSmartString()
			{
				return DisplayText;
			}

			public override string ToString()
			{
				return DisplayText.ToString();
			}

			public FilterComboItem(FXLFILE_FILTER eFxlType, NLSmartString sName)
			{
				FilterType = eFxlType;
				DisplayText = sName;
			}		
		}

		#region WorkflowTask Implementation

		protected override bool ShouldShowKeyboard
		{
			get { return false; }
		}

		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			// m_bSelectFxlCode determines whether the workflow should select the created FXL code on return.  This
			// differs from whether it should return the code to the calling workflow which is driven by the MODAL 
			// parameter
			object data = Args.GetData(WorkflowArgsData.DATA_SELECT_FXL_CODE);
			if (data != null)
			{
				m_bSelectFxlCode = (bool)data;
			}
			else
			{
				m_bSelectFxlCode = false;
			}

			data = Args.GetData(WorkflowArgsData.DATA_FXL_POINT_CODE_ONLY);
			if (data != null)
			{
				m_bPointFeatureOnly = (bool)data;
			}

			data = Args.GetData(WorkflowArgsData.DATA_FXL_LINE_CODE_ONLY);
			if (data != null)
			{
				m_bLineFeatureOnly = (bool)data;
			}

			m_FxlFilter = FxlFavoriteEditWorkflowArgs.GetLastFavoriteType();
			m_Group = FxlFavoriteEditWorkflowArgs.GetLastFavoriteGroup();
			m_panel = panel;
			m_uiFactory = UIFactory;

			m_filterCombobox = UIFactory.CreateComboBoxControl();
			m_filterCombobox.LabelText = SCS900Strings.Label_FXL_Code_Filter;
			m_filterCombobox.WidthType = UIControlWidthType.FULL;
			m_filterCombobox.OnSelectedItemChanged += new EventHandler(ListSelectedIndexChanged);
			panel.AddControl(m_filterCombobox);

			m_codeListView = UIFactory.CreateFxlCodeListControl();
			m_codeListView.AutoWidth = -1;
			panel.AddControl(m_codeListView);

			m_newButtonGroup = UIFactory.CreateButtonGroupControl();
			m_newButtonGroup.AddButton(SCS900Strings.Btn_New, new EventHandler(ClickNewButton));
			panel.AddControl(m_newButtonGroup);

			m_codeListView.ColumnClick += new ColumnClickEventHandler(ListColumnClick);

			m_bPopulatingList = true;
			PopulateGroups();
			PopulateLists();
			m_bPopulatingList = false;

			// Select the last edited FXL code
			string code = (string)Args.GetData(WorkflowArgsData.DATA_LAST_EDITED_FXL_CODE);
			if (!string.IsNullOrEmpty(code))
			{
				IGCListViewControl codeListView = m_codeListView;
				for (int iIndex = 0; iIndex < codeListView.GetItemCount(); iIndex++)
				{
					FxlCode acode = (FxlCode)codeListView.GetItemTag(iIndex);
					if (acode.GetCodeName() == code)
					{
						IGCForm selectFxlCode = UIFactory.GetActiveForm();
						selectFxlCode.BeginInvoke(new System.Action(delegate()
						{
							UIFactory.GetActiveForm().BeginInvoke(new System.Action(delegate()
							{
								codeListView.SelectItem(iIndex);
								codeListView.Focus();
								codeListView.Update();
							}));
						}));

						return true;
					}						
				}
			}

			return true;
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
			// Save Favorite Type to use for next load
			IntParam favType = FxlFavoriteEditWorkflowArgs.LastFavoriteType;
			SetIntParamValue(favType, (int)m_FxlFilter);

			// Save Favorite Group to use for next load
			StringParam favGrp = FxlFavoriteEditWorkflowArgs.LastFavoriteGroup;
			SetParamValue(favGrp, m_Group);

			// Save created code to select upon entering the task again
			StringParam createdCode = FxlFavoriteEditWorkflowArgs.LastCreatedCode;
			SetParamValue(createdCode, m_CreatedFxlCode);

			if (m_bSelectFxlCode)
			{
				// If no item is selected in the FeatureCode list
				if (m_codeListView.SelectedIndices.Count() == 0)
				{
					ShowErrorMessage(SCS900Strings.Warn_SelectFXLCode);
					return false;
				}


				FxlCode code = (FxlCode)m_codeListView.GetItemTag(m_codeListView.SelectedIndices[0]);

				bool bModal = false;       // default to false
				if (Args.GetData(WorkflowArgsData.DATA_MODAL_WORKFLOW) != null)
					bModal = (bool)Args.GetData(WorkflowArgsData.DATA_MODAL_WORKFLOW);

				if (bModal)
				{
					FxlCodeAttribute attribs = new FxlCodeAttribute(code);

					// Let the user edit the attributes if the code has any
					if (attribs.GetSupportedAttributeCount() > 0)
					{
						WorkflowArgsQuickModifier args = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
						args.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
						IWorkflow attribEditWF = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FXL_ATTRIBUTE_EDIT);
						attribEditWF.Args.SetData(FxlAttributeEditWorkflowArgs.DATA_FxlCodeAttribute, attribs);

						if (!ExecuteWorkflow(attribEditWF))
						{
							return false;
						}
					}

					// Return the attributes to the calling workflow
					Args.SetData(WorkflowArgsData.DATA_FXL_CODE_ATTRIBUTE, attribs);
				}

				// Set the selected fxl code for the workflows/forms that call this task to use
				Args.SetData(WorkflowArgsData.DATA_LAST_EDITED_FXL_CODE, code.GetCodeName());
			}

			return true;
		}
		#endregion

		#region FxlCodeListEditTask Variables
		protected FXLFILE_FILTER m_FxlFilter;

		protected NLSmartString m_Group;
		// FXL code created by the new code workflow
		protected NLSmartString m_CreatedFxlCode = NLSmartString.Empty;
		protected IGCExpandablePanel m_panel;

		protected List<FxlCode> m_FxlCodes = new List<FxlCode>();

		protected IGCUIFactory m_uiFactory;

		protected IGCListViewControl m_codeListView;
		protected IGCComboBoxControl m_filterCombobox;
		protected IGCButtonGroupControl m_newButtonGroup;

		protected int m_iSortedColumn = -1;
		protected bool m_SortAscend;
		protected bool m_bPopulatingList;
		protected bool m_bSelectFxlCode;
		// Only point type FXL codes are listed
		protected bool m_bPointFeatureOnly = false;     
		// Point type FXL codes are left out of the list
		protected bool m_bLineFeatureOnly = false;
		#endregion

		public FxlCodeListEditTask(IWorkflowArgs args) : base(args)
		{
		}

/// <summary>
/// Function to sort FXL codes
/// </summary>
		protected void SortFxlCodes()
		{
			// If the list is sorted by one of the headers / columns in the listview
			if (m_iSortedColumn >= 0)
			{
				m_FxlCodes.Sort(delegate(FxlCode e, FxlCode g)
				{
					switch (m_iSortedColumn)
					{
						// Sort by FXL code column
						case 0:
						{
							if (m_SortAscend)
							{
								return e.GetCodeName().CompareTo(g.GetCodeName());
							}
							else
							{
								return -e.GetCodeName().CompareTo(g.GetCodeName());
							}
						}
						// Sort by FXL description column
						default:
						{
							if (m_SortAscend)
							{
								return e.GetName().CompareTo(g.GetName());
							}
							else
							{
								return -e.GetName().CompareTo(g.GetName());
							}
						}
					}
				});
			}
		}

/// <summary>
/// Function to populate the FXL filter combobox with "All", the category groups and the workflow groups
/// </summary>
		protected void PopulateGroups()
		{
			IGCComboBoxControl combobox = m_filterCombobox;

			// Current combobox index number
			int iIndex = 0;

			// Store the combobox index of the FXL group that is currently selected.
			int iSelectedIndex = -1;
			bool bLastCategoryGroup = false;

			combobox.RemoveAll();
			combobox.RemoveAll();

			combobox.Enabled = true;

			// Add the "All" entry
			iIndex = combobox.AddItem(new FilterComboItem(FXLFILE_FILTER.All, FxlFavoriteEditWorkflowArgs.GetDisplayGroupName(FxlFavoriteEditWorkflowArgs.AllFxlGroup)), false, false, true);

			if (m_Group.IsEmpty() || (m_FxlFilter == FXLFILE_FILTER.All))
			{
				iSelectedIndex = iIndex;
				m_Group = FxlFavoriteEditWorkflowArgs.AllFxlGroup;
			}

			// Enumerate the category groups
			for (int i = 0; i < SCS900ShapeObjectDB.Instance.GetFxlFile().m_CategoryGroupList.Count(); i++)
			{
				FxlGroup grp = SCS900ShapeObjectDB.Instance.GetFxlFile().m_CategoryGroupList[i];

				// Make sure there is a valid group name
				if (!string.IsNullOrEmpty(grp.m_sGroupName))
				{
					bLastCategoryGroup = false;
					if (i == SCS900ShapeObjectDB.Instance.GetFxlFile().m_CategoryGroupList.Count() - 1)
					{
						bLastCategoryGroup = true;
					}

					iIndex = combobox.AddItem(new FilterComboItem(FXLFILE_FILTER.Category, NLSmartString.FromFixedText(grp.m_sGroupName)), false, false, bLastCategoryGroup);

					if (m_FxlFilter == FXLFILE_FILTER.Category && m_Group == NLSmartString.FromFixedText(grp.m_sGroupName))
					{
						iSelectedIndex = iIndex;
					}
				}
			}

			// Enumerate the workflow groups
			for (int i = 0; i < SCS900ShapeObjectDB.Instance.GetFxlFile().m_GroupLists.Count(); i++)
			{
				FxlGroup grp = SCS900ShapeObjectDB.Instance.GetFxlFile().m_GroupLists[i];

				// Make sure there is a valid group name
				if (!string.IsNullOrEmpty(grp.m_sGroupName))
				{
					iIndex = combobox.AddItem(new FilterComboItem(FXLFILE_FILTER.Group, NLSmartString.FromFixedText(grp.m_sGroupName)), false, false);

					if (m_FxlFilter == FXLFILE_FILTER.Group)
					{
						if (m_Group == NLSmartString.FromFixedText(grp.m_sGroupName))
						{
							iSelectedIndex = iIndex;
						}
					}
				}
			}

			combobox.SelectedIndex = iSelectedIndex;
		}

/// <summary>
/// Function to populate the FxlCode list box
/// </summary>
		protected void PopulateLists()
		{
			m_codeListView.RemoveAll();

			m_FxlCodes.Clear();

			if (m_Group.IsEmpty() || m_FxlFilter == FXLFILE_FILTER.All)
			{
				m_Group = FxlFavoriteEditWorkflowArgs.AllFxlGroup;
			}

			if (m_FxlFilter == FXLFILE_FILTER.All)
			{
				// Populate the list view with all FXL codes
				foreach (FxlCode code in SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists)
				{
					if (m_bPointFeatureOnly && !code.IsPointFeatureCode())
					{
						continue;
					}
					if (m_bLineFeatureOnly && code.IsPointFeatureCode())
					{
						continue;
					}
					m_FxlCodes.Add(code);
				}
			}
			else if (m_FxlFilter == FXLFILE_FILTER.Group)
			{
				if (m_Group.IsEmpty())
				{
					m_Group = FxlFavoriteEditWorkflowArgs.AllFxlGroup;
				}

				if (m_Group == FxlFavoriteEditWorkflowArgs.AllFxlGroup)
				{
					// Populate the list view with all FXL codes under all groups
					foreach (FxlCode code in SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists)
					{
						if (m_bPointFeatureOnly && !code.IsPointFeatureCode())
						{
							continue;
						}
						if (m_bLineFeatureOnly && code.IsPointFeatureCode())
						{
							continue;
						}
						m_FxlCodes.Add(code);
					}
				}
				else
				{
					// Populate the listview with all FXL codes under the selected group in the groups filter
					foreach (FxlGroup grp in SCS900ShapeObjectDB.Instance.GetFxlFile().m_GroupLists)
					{
						if (grp.GetGroupName() == m_Group.ToString())
						{
							foreach (FxlCode code in grp.m_GroupFeatureCodes)
							{
								if (m_bPointFeatureOnly && !code.IsPointFeatureCode())
								{
									continue;
								}
								if (m_bLineFeatureOnly && code.IsPointFeatureCode())
								{
									continue;
								}
								m_FxlCodes.Add(code);
							}
							break;
						}
					}
				}
			}
			else
			{
				if (m_Group.IsEmpty())
				{
					m_Group = FxlFavoriteEditWorkflowArgs.AllFxlGroup;
				}

				if (m_Group == FxlFavoriteEditWorkflowArgs.AllFxlGroup)
				{
					// Populate the list view with all FXL codes under all groups
					foreach (FxlCode code in SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists)
					{
						if (m_bPointFeatureOnly && !code.IsPointFeatureCode())
						{
							continue;
						}
						if (m_bLineFeatureOnly && code.IsPointFeatureCode())
						{
							continue;
						}
						m_FxlCodes.Add(code);
					}
				}
				else
				{
					// Populate the listview with all FXL codes under the selected group in the category filter
					foreach (FxlGroup grp in SCS900ShapeObjectDB.Instance.GetFxlFile().m_CategoryGroupList)
					{
						if (grp.GetGroupName() == m_Group.ToString())
						{
							foreach (FxlCode code in grp.m_GroupFeatureCodes)
							{
								if (m_bPointFeatureOnly && !code.IsPointFeatureCode())
								{
									continue;
								}
								if (m_bLineFeatureOnly && code.IsPointFeatureCode())
								{
									continue;
								}
								m_FxlCodes.Add(code);
							}
							break;
						}
					}
				}
			}

			//sort FXL code list
			SortFxlCodes();

			foreach (FxlCode code in m_FxlCodes)
			{
				int iItemIndex = m_codeListView.AddItem((INLFormattableSmartString)NLSmartString.FromFixedText(code.GetCodeName()), NLSmartString.FromFixedText(code.GetName()));
				m_codeListView.SetItemTag(iItemIndex, code);
				m_codeListView.SetItemImage(iItemIndex, GetCodeImageIndex(code));
			}

		}

/// <summary>
/// Function to apply the filter selected in the filter combobox
/// </summary>
		protected void ChangeCodeFilterType()
		{
			if (m_bPopulatingList)
			{
				return;
			}

			FilterComboItem caller = m_filterCombobox.SelectedItem as FilterComboItem;

			m_FxlFilter = caller.FilterType;

			// retrieve the last selected group
			m_Group = FxlFavoriteEditWorkflowArgs.GetSavedGroupName(caller.DisplayText);

			m_bPopulatingList = true;

			// 1. populate the filter combobox
			PopulateGroups();

			// 2. populate the FxlCode list
			PopulateLists();

			m_bPopulatingList = false;
		}

/// <summary>
/// Function to get the Point or Line FXL code image index
/// </summary>
		protected int GetCodeImageIndex(FxlCode fxlCode)
		{
			int imageIndex = 0;

			// Preset the point/line type code
			if (fxlCode.IsPointFeatureCode() == true)
			{
				imageIndex = 0;
			}
			else
			{
				imageIndex = 2;
			}

			// Set the image for codes in the surface
			if (fxlCode.IsCodeInSurface() == true)
			{
				imageIndex++;
			}

			// Set the Attribute flag
			if (fxlCode.GetSupportedAttributeCount() > 0)
			{
				imageIndex += 4;
			}

			return imageIndex;
		}

/// <summary>
/// Function to get the column that was clicked by the user
/// </summary>
		protected void ClickColumn(int iColumn)
		{
			// If this clicked item is the old
			if (iColumn == m_iSortedColumn)
			{
				// Then just change the sort order
				m_SortAscend = !m_SortAscend;
			}
			else
			{
				// Otherwise we're going to shift to a new column and sort by ascending
				m_iSortedColumn = iColumn;
				m_SortAscend = true;
			}

			// Sort FXL codes
			SortFxlCodes();

			IGCListViewControl codeListView = m_codeListView;
			codeListView.RemoveAll();

			// Re-populating FXL code list
			int itemIndex;
			foreach (FxlCode code in m_FxlCodes)
			{
				INLFormattableSmartString[] columns = { NLSmartString.FromFixedText(code.GetCodeName()), NLSmartString.FromFixedText(code.GetName()) };
				itemIndex = codeListView.AddItem(columns);
				codeListView.SetItemTag(itemIndex, code);
				codeListView.SetItemImage(itemIndex, GetCodeImageIndex(code));
			}
		}

/// <summary>
/// Function to handle the "+" (NEW) button click event on "FxlCodeListEditTask" panel in UI
/// </summary>
		protected void ClickNewButton(object sender, EventArgs e)
		{
			// Run the creation workflow. After the workflow exits, the created
			// code will be saved in the last created code parameter.
			IWorkflow createEditWF = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.FXLFILE_EDIT);

			if (ExecuteWorkflow(createEditWF))
			{
				NLSmartString createdCode = FxlFavoriteEditWorkflowArgs.LastCreatedCode.Value;

				if (createdCode.IsEmpty())
				{
					return;
				}

				FxlCode code = null;
				SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(createdCode.ToString(), out code);
				if (code == null)
				{
					return;
				}

				m_CreatedFxlCode = createdCode;

				// Show the category of the new FXL code
				m_FxlFilter = FXLFILE_FILTER.Category;

				m_Group = NLSmartString.FromFixedText(code.GetCategory());

				m_bPopulatingList = true;

				// Need to repopulate the Groups combobox
				PopulateGroups();

				// Need to populate the master lists since changing group filter
				PopulateLists();

				m_bPopulatingList = false;

				// Select the row which contains the matching FxlCode
				int iIndex = 0;
				while (iIndex < m_codeListView.GetItemCount())
				{
					if (((FxlCode)m_codeListView.GetItemTag(iIndex)).GetCodeName() == createdCode.ToString())
					{
						m_codeListView.SelectItem(iIndex);

						// puts cursor in the code list
						m_codeListView.Focus();
						return;
					}

					iIndex++;
				}
			}
		}

/// <summary>
/// Functions to handle the filter combobox and list view events
/// </summary>
		private void ListSelectedIndexChanged(object sender, EventArgs e)
		{
			ChangeCodeFilterType();
		}

		private void ListColumnClick(object sender, ColumnClickEventArgs e)
		{
			ClickColumn(e.Column);
		}
	}
}
