using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseFieldWorkFeature
    {
        /// <summary>The object of the last tap and hold; its menu actions run on it.</summary>
        private object m_tapHoldObject;

        /// <summary>Continue measuring the tapped line.</summary>
        private void ResumeCollection(bool bFromTapHold)
        {
            ModifyMeasureLine(m_tapHoldObject);
        }

        /// <summary>Delete the tapped point or line (each asks first).</summary>
        private void DeleteFeature(bool bFromTapHold)
        {
            if (m_tapHoldObject is IGCPoint)
            {
                DeletePoint(m_tapHoldObject);
            }
            else
            {
                DeleteLine(m_tapHoldObject);
            }
        }

        private void EditData()
        {
            EditObjectDataAction(m_tapHoldObject);
        }

        private void PointInformation()
        {
            ShowPointInfo(m_tapHoldObject);
        }

        private void PreStakeoutReport()
        {
            ShowStakeoutReport(m_tapHoldObject);
        }

        /// <summary>The text of a resource string.</summary>
        protected string GetResource(NLSmartString resource)
        {
            return resource.ToString();
        }
    }
}
