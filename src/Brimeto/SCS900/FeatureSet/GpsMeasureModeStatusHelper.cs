/*
 * Puts a measure-mode item on a workflow's status bar and passes its clicks on to the ClickItem
 * callback. Setup must run first, because SubscribeEvents(true) writes the current feature's
 * measure mode into the item it creates; passing false does nothing. Cleanup disposes the item.
 */
using System;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class GpsMeasureModeStatusHelper : IWorkflowStatusItem
    {
        public Action<int> ClickItem = null;
        protected PanelBasedWorkflow m_Workflow = null;
        public IGCStatusBarModeItem m_ModeItem = null;

        public GpsMeasureModeStatusHelper(PanelBasedWorkflow workflow)
        {
            m_Workflow = workflow;
        }

        public void Setup()
        {
            m_ModeItem = m_Workflow.GetUIFactory().CreateModeStatusItem(new StatusItemEventHandler(MeasureModeStatusItemClicked));
            m_Workflow.AddStatusItem(m_ModeItem);
        }

        public void Cleanup()
        {
            if (m_ModeItem != null)
            {
                m_ModeItem.Dispose();
                // Clearing the field makes a later Cleanup call skip the dispose.
                m_ModeItem = null;
            }
        }

        /// <summary>
        /// Subscribes or unsubscribes from the necessary events
        /// </summary>
        /// <param name="subscribe">If true, the event handlers will be subscribed; otherwise they will be unsubscribed</param>
        public void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
            {
                IFeature feature = null;
                if (m_Workflow != null)
                {
                    feature = (IFeature)(m_Workflow.Args.GetData(BaseWorkflowArgs.Feature_Data));
                }
                // The cast throws InvalidCastException if the workflow's feature data is not a
                // BaseMeasureFeature.
                BaseMeasureFeature baseFeature = (BaseMeasureFeature)feature;
                // The mode comes from the feature stored in the workflow arguments, so the status
                // bar matches that feature's mode.
                m_ModeItem.SetMeasureMode(baseFeature.MeasureMode, true);
            }
        }

        protected void MeasureModeStatusItemClicked(int iItemNo)
        {
            // A click arriving while no callback is assigned is ignored.
            if (ClickItem != null)
            {
                ClickItem(iItemNo);
            }
        }
    }
}
