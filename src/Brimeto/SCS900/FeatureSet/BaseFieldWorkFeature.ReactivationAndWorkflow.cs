/*
 * Reactivate rebuilds the feature UI, shows the device battery only when the GPS is not internal,
 * marks the mode active and pending restore, then queues RestoreStateOnCancel on the main form
 * before the base reactivation. ExecuteWorkflow runs the base workflow and, only for level-zero
 * workflows with a pending tap object, consumes that object and queues a transfer to it.
 */
using System;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The base class for all FieldWork mode features.
    /// </summary>
    public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
    {
        #region Operations

        /// <summary>
        /// Re-activates the mode feature.
        /// This performs the feature activation steps.
        /// </summary>
        public override bool Reactivate()
        {
            BuildFeatureUi();
            if (IsInternalGps())
            {
                m_BatteryItem.SetDeviceBatteryVisibility(false);
            }
            else
            {
                m_BatteryItem.SetDeviceBatteryVisibility(true);
            }
            m_isModeActive = true;
            // Set before the restore is queued, since BeginInvoke runs it later rather than
            // inline.
            m_bWaitingForRestorePreviousState = true;
            m_mainForm.BeginInvoke(new Action(RestoreStateOnCancel));
            return base.Reactivate();
        }

        /// <summary>
        /// Base features report no selection; subclasses may override.
        /// </summary>
        public virtual object GetSelectedObject()
        {
            return null;
        }

        public override bool ExecuteWorkflow(IWorkflow workflow)
        {
            bool result = base.ExecuteWorkflow(workflow);
            // Nested workflows leave any pending tap untouched.
            if (workflow.UseLevel != 0)
            {
                return result;
            }
            if (GlobalData.TapObject == null)
            {
                return result;
            }
            var tapHelper = ((TapHoldHelper)GlobalData.TapObject);
            BaseFieldWorkFeature tempThis = this;
            // Cleared before queuing so the tap is consumed exactly once.
            GlobalData.TapObject = null;
            m_mainForm.BeginInvoke(new Action(() => { tempThis.TransferToFeature(tapHelper); }));

            return result;
        }

        #endregion
    }
}
