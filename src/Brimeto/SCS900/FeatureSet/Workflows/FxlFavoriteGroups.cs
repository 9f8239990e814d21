/*
 * Builds in-memory lists of favorite code slots from the FXL file in SCS900ShapeObjectDB: six
 * slots for the overall list, six for each named group and six for each category. Each slot pairs
 * a StringParam from FxlFavoriteEditWorkflowArgs with the value it held when loaded. Load fills
 * all three structures and GetGroup then picks one list. Call Load only once per instance, because
 * a second call adds the same keys again and Dictionary.Add throws on an existing key.
 */
using Brimeto.Notelib;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Data;
using System.Linq;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class FxlFavoriteGroups
    {
        /// <summary>
        /// Keyed by group name. Load adds the AllFxlGroup entry first, then one entry for each
        /// named group in the FXL file.
        /// </summary>
        public Dictionary<NLSmartString, FxlFavoriteList> m_Groups = new Dictionary<NLSmartString, FxlFavoriteList>();
        public Dictionary<NLSmartString, FxlFavoriteList> m_Categories = new Dictionary<NLSmartString, FxlFavoriteList>();
        public FxlFavoriteList m_AllFavorite = new FxlFavoriteList(NLSmartString.Empty);

        public FxlFavoriteGroups()
        {
        }

        /// <summary>
        /// Group and category lookups scan the dictionary and compare keys with ==. An unknown name
        /// yields the default pair, so the result is null. Any other filter returns m_AllFavorite
        /// and ignores groupName.
        /// </summary>
        public FxlFavoriteList GetGroup(FXLFILE_FILTER fxlFilter, NLSmartString groupName)
        {
            if (FXLFILE_FILTER.FXL_GROUP == fxlFilter)
            {
                var fav = m_Groups.FirstOrDefault(e => e.Key == groupName);
                return fav.Value;
            }
            else if (FXLFILE_FILTER.FXL_CATEGORY == fxlFilter)
            {
                var fav = m_Categories.FirstOrDefault(e => e.Key == groupName);
                return fav.Value;
            }
            return m_AllFavorite;
        }

        public void Load()
        {
            for (int j = 0;  j < 6; j++)
            {
                StringParam param = FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInAll(j);
                // m_Value stores param.Value as read at this moment, alongside the param itself.
                m_AllFavorite.m_List.Add(new FxlFavoriteItem() { m_Param = param, m_Value = param.Value });
            }
            FxlFavoriteList groupAll = new FxlFavoriteList(FxlFavoriteEditWorkflowArgs.AllFxlGroup);
            for (int j = 0;  j < 6; j++)
            {
                StringParam param = FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInGroup(groupAll.m_GroupName.ToString(), j);
                groupAll.m_List.Add(new FxlFavoriteItem() { m_Param = param, m_Value = param.Value });
            }
            m_Groups.Add(groupAll.m_GroupName, groupAll);
            foreach (FxlGroup fxlGroup in SCS900ShapeObjectDB.Instance.GetFxlFile().m_GroupLists)
            {
                // Groups with a null or empty name get no entry. Two groups whose keys compare
                // equal make m_Groups.Add throw.
                if (!string.IsNullOrEmpty(fxlGroup.GetGroupName()))
                {
                    FxlFavoriteList group = new FxlFavoriteList(NLSmartString.FromFixedText(fxlGroup.GetGroupName()));
                    for (int j = 0;  j < 6; j++)
                    {
                        StringParam param = FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInGroup(fxlGroup.GetGroupName(), j);
                        group.m_List.Add(new FxlFavoriteItem() { m_Param = param, m_Value = param.Value });
                    }
                    m_Groups.Add(group.m_GroupName, group);
                }
            }
            // Categories repeat the group pattern: an AllFxlGroup entry first, then one list for
            // each named category group.
            FxlFavoriteList cateAll = new FxlFavoriteList(FxlFavoriteEditWorkflowArgs.AllFxlGroup);
            for (int j = 0; j < 6; j++)
            {
                StringParam param = FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInCategory(cateAll.m_GroupName.ToString(), j);
                cateAll.m_List.Add(new FxlFavoriteItem() { m_Param = param, m_Value = param.Value });
            }
            m_Categories.Add(cateAll.m_GroupName, cateAll);
            foreach (FxlGroup fxlGroup in SCS900ShapeObjectDB.Instance.GetFxlFile().m_CategoryGroupList)
            {
                if (!string.IsNullOrEmpty(fxlGroup.GetGroupName()))
                {
                    FxlFavoriteList group = new FxlFavoriteList(NLSmartString.FromFixedText(fxlGroup.GetGroupName()));
                    for (int j = 0;  j  < 6; j++)
                    {
                        StringParam param = FxlFavoriteEditWorkflowArgs.GetFavoriteCodeInCategory(fxlGroup.GetGroupName(), j);
                        group.m_List.Add(new FxlFavoriteItem() { m_Param = param, m_Value = param.Value });
                    }
                    m_Categories.Add(group.m_GroupName, group);
                }
            }
        }
    }
}
