/*
 * A named group of FxlFavoriteItem entries. The list starts empty for callers to fill.
 */
using System.Collections.Generic;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Application;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class FxlFavoriteList
    {
        public FxlFavoriteList(NLSmartString groupName)
        {
            // The initializer runs before this body, so the group name ends up as the argument,
            // even when it is null, not Empty.
            m_GroupName = groupName;
        }

        public NLSmartString m_GroupName = NLSmartString.Empty;

        public List<FxlFavoriteItem> m_List = new List<FxlFavoriteItem>();
    }
}
