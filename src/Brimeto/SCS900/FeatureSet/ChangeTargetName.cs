/*
 * ChangeTargetName holds a prism target's type, name and constant, and formats as its name both as
 * a smart string and through ToString. A target comes either from a predefined prism type looked
 * up on the instrument or from an explicit name and constant.
 */
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    public class ChangeTargetName : INLFormattableSmartString
    {
        /// <summary>
        /// Public fields that both constructors fill; no other code here changes them after
        /// construction.
        /// </summary>
        public PrismTypes m_prismType;
        public string m_prismName;
        public double m_prismConstant;
        public ChangeTargetName(PrismTypes prismType)
        {
            m_prismType = prismType;
            // Name and constant come from the instrument interface for this prism type, so that
            // interface must be available when this constructor runs.
            m_prismName = InstrumentsInterface.TheInstruments.GetPrismName(m_prismType).ToString();
            m_prismConstant = InstrumentsInterface.TheInstruments.GetPrismConstant(m_prismType) * 1000.0;  // constant in meters
        }

        public ChangeTargetName(string prismName, double prismConstant)
        {
            // PrismTypes.Max is stored as the type, and the name and constant are kept exactly as
            // passed, with no instrument lookup and no 1000 scaling.
            m_prismType = PrismTypes.Max;
            m_prismName = prismName;
            m_prismConstant = prismConstant;
        }

        NLSmartString INLFormattableSmartString.ToSmartString()
        {
            return NLSmartString.FromFixedText(m_prismName);
        }

        public override string ToString()
        {
            return m_prismName;
        }
    }
}
