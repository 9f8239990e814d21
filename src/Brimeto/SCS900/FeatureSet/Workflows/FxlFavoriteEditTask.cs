using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    /// <summary>
    /// Edits the six codes of the quick pick list of favorites that belongs to the code filter
    /// last chosen in the code list (all codes, a group or a category).
    /// </summary>
    public class FxlFavoriteEditTask : WorkflowPanelTask
    {
        /// <summary>
        /// One combo box per favorite slot: an empty entry, then the codes of the filter.
        /// </summary>
        protected List<IGCComboBoxControl> m_codeControls = new List<IGCComboBoxControl>();

        /// <summary>
        /// The favorites list being edited.
        /// </summary>
        protected FxlFavoriteList m_FavoriteList;

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Task_Quick_Pick_List_Selection_FXL;
            }
        }

        /// <summary>
        /// Construct FxlFavoriteEditTask
        /// </summary>
        public FxlFavoriteEditTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Create one combo box per favorite slot, showing the code the slot holds.
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            FxlFavoriteGroups favorites = new FxlFavoriteGroups();
            favorites.Load();

            // The code list saves its filter as All, Category or Group; the favorites are kept
            // per FXL_CATEGORY and FXL_GROUP.
            FXLFILE_FILTER filter = FxlFavoriteEditWorkflowArgs.GetLastFavoriteType();
            NLSmartString groupName = FxlFavoriteEditWorkflowArgs.GetLastFavoriteGroup();
            FxlGroup group = null;
            if (filter == FXLFILE_FILTER.Category || filter == FXLFILE_FILTER.FXL_FILTER_CATEGORY || filter == FXLFILE_FILTER.FXL_CATEGORY)
            {
                filter = FXLFILE_FILTER.FXL_CATEGORY;
                group = SCS900ShapeObjectDB.Instance.GetFxlFile().GetCategoryGroup(groupName.ToString());
            }
            else if (filter == FXLFILE_FILTER.Group || filter == FXLFILE_FILTER.FXL_FILTER_GROUP || filter == FXLFILE_FILTER.FXL_GROUP)
            {
                filter = FXLFILE_FILTER.FXL_GROUP;
                group = SCS900ShapeObjectDB.Instance.GetFxlFile().GetGroup(groupName.ToString());
            }

            // A group that is no longer in the FXL file falls back to the list of all codes.
            m_FavoriteList = (group == null ? null : favorites.GetGroup(filter, groupName)) ?? favorites.m_AllFavorite;
            IEnumerable<FxlCode> codes = group == null
                ? SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists
                : group.m_GroupFeatureCodes;
            List<string> codeNames = codes.Select(c => c.GetCodeName()).Distinct().ToList();

            m_codeControls.Clear();
            for (int i = 0; i < m_FavoriteList.m_List.Count; i++)
            {
                IGCComboBoxControl combobox = UIFactory.CreateComboBoxControl();
                combobox.LabelText = NLSmartString.FromFixedText(string.Format("{0} {1}", SCS900Strings.Label_Code_FXL, i + 1));
                combobox.WidthType = UIControlWidthType.HomonymousForLabel;
                combobox.AddItem(NLSmartString.Empty);
                foreach (string codeName in codeNames)
                {
                    combobox.AddItem(NLSmartString.FromFixedText(codeName));
                }

                // A slot holding a code that is no longer in the list shows empty.
                combobox.SelectedIndex = codeNames.IndexOf(m_FavoriteList.m_List[i].m_Value.ToString()) + 1;
                m_codeControls.Add(combobox);
                panel.AddControl(combobox);
            }

            return true;
        }

        /// <summary>
        /// A code may stand in one slot only.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            List<string> chosen = m_codeControls.Where(c => c.SelectedIndex > 0)
                                                .Select(c => c.SelectedItem.ToSmartString().ToString())
                                                .ToList();
            if (chosen.Count != chosen.Distinct().Count())
            {
                errorMsg = SCS900Strings.Err_Duplicate_FXL_Code;
                return false;
            }

            errorMsg = null;
            return true;
        }

        /// <summary>
        /// Save the slots to the list's favorites and to the favorite buttons of the measure screens.
        /// </summary>
        protected override bool OnAction()
        {
            for (int i = 0; i < m_codeControls.Count; i++)
            {
                NLSmartString code = m_codeControls[i].SelectedIndex > 0
                    ? NLSmartString.FromFixedText(m_codeControls[i].SelectedItem.ToSmartString().ToString())
                    : NLSmartString.Empty;
                FxlFavoriteItem item = m_FavoriteList.m_List[i];
                item.m_Value = code;
                SetParamValue(item.m_Param, code);
                SetParamValue(FxlFavoriteEditWorkflowArgs.GetFavoriteCode(i), code);
            }

            return true;
        }
    }
}
