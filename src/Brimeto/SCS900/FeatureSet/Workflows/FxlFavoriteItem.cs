/*
 * A plain holder pairing a StringParam with an NLSmartString value.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class FxlFavoriteItem
    {
        public StringParam m_Param;
        public NLSmartString m_Value;
    }
}
