// Stand-in for the host application: the FxlFavoriteEditWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data.DataManagement;
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// Holds favourite-code parameters as StringParam objects, built on first request and then
    /// reused from a static dictionary. For example, GetFavoriteCodeInGroup("A", 2) asks for key
    /// "FavoriteCodeInGroup.A.2", so the parameter is named
    /// "FxlFavoriteEditWorkflowArgs.FavoriteCodeInGroup.A.2". GetDisplayGroupName and
    /// GetSavedGroupName return their argument unchanged. GetLastFavoriteType casts the stored
    /// integer straight to FXLFILE_FILTER.
    /// </summary>
    public static class FxlFavoriteEditWorkflowArgs
    {
        public static readonly StringParam LastCreatedCode = new StringParam("FxlFavoriteEditWorkflowArgs.LastCreatedCode", null, NLSmartString.Empty);
        public static readonly StringParam LastFavoriteGroup = new StringParam("FxlFavoriteEditWorkflowArgs.LastFavoriteGroup", null, NLSmartString.Empty);
        public static readonly IntParam LastFavoriteType = new IntParam("FxlFavoriteEditWorkflowArgs.LastFavoriteType", null, 0);

        public static readonly NLSmartString AllFxlGroup = NLSmartString.FromFixedText("All");
        public static NLSmartString GetDisplayGroupName(NLSmartString savedName)
        {
            return savedName;
        }
        public static StringParam GetFavoriteCode(int index)
        {
            return GetParam("FavoriteCode" + index);
        }
        public static StringParam GetFavoriteCodeInAll(int index)
        {
            return GetParam("FavoriteCodeInAll" + index);
        }
        public static StringParam GetFavoriteCodeInCategory(string category, int index)
        {
            return GetParam("FavoriteCodeInCategory." + category + "." + index);
        }
        public static StringParam GetFavoriteCodeInGroup(string group, int index)
        {
            return GetParam("FavoriteCodeInGroup." + group + "." + index);
        }
        public static NLSmartString GetFavoriteCodeInText(int index)
        {
            return GetFavoriteCode(index).Value;
        }
        public static NLSmartString GetLastFavoriteGroup()
        {
            return LastFavoriteGroup.Value;
        }
        public static FXLFILE_FILTER GetLastFavoriteType()
        {
            return (FXLFILE_FILTER)LastFavoriteType.IntValue;
        }
        public static NLSmartString GetSavedGroupName(NLSmartString displayName)
        {
            return displayName;
        }
        public static StringParam GetSelectedCode()
        {
            return SelectedCode;
        }
        public static BoolParam GetSelectedPopulateFlag()
        {
            return SelectedPopulateFlag;
        }

        public static readonly StringParam SelectedCode = new StringParam("FxlFavoriteEditWorkflowArgs.SelectedCode", null, NLSmartString.Empty);
        public static readonly BoolParam SelectedPopulateFlag = new BoolParam("FxlFavoriteEditWorkflowArgs.SelectedPopulateFlag", null, false);
        private static readonly Dictionary<string, StringParam> favoriteCodes = new Dictionary<string, StringParam>();

        private static StringParam GetParam(string key)
        {
            StringParam param;
            if (!favoriteCodes.TryGetValue(key, out param))
            {
                param = new StringParam("FxlFavoriteEditWorkflowArgs." + key, null, NLSmartString.Empty);
                favoriteCodes[key] = param;
            }
            return param;
        }
    }
}
