using System;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class TSMeasureModeStatusHelper : IWorkflowStatusItem
    {
        #region Member Variables

        /// <summary>
        /// Delegate to fire when the mode item has been clicked.
        /// </summary>
        public Action<int> ClickItem;

        /// <summary>
        /// The workflow in which the item is being used.
        /// </summary>
        protected PanelBasedWorkflow m_Workflow;

        /// <summary>
        /// The measure mode part of the status item.
        /// </summary>
        public IGCStatusBarModeItem m_ModeItem = null;
        
        #endregion

        #region constructor

        public TSMeasureModeStatusHelper(PanelBasedWorkflow workflow)
        {
            m_Workflow = workflow;
        }

        #endregion

        #region IWorkflowStatusItem Methods

        /// <summary>
        /// Sets up the item for use.
        /// </summary>
        public void Setup()
        {
            m_ModeItem = m_Workflow.GetUIFactory().CreateModeStatusItem(new StatusItemEventHandler(MeasureModeStatusItemClicked));
            m_Workflow.AddStatusItem(m_ModeItem);
        }

        /// <summary>
        /// Called to clean up the item when it is done.
        /// </summary>
        public void Cleanup()
        {
            if (null != m_ModeItem)
            {
                m_ModeItem.Dispose();
                m_ModeItem = null;
            }
        }

        /// <summary>
        /// Subscribes/Unsubscribes the event associated with the status item.
        /// </summary>
        /// <param name="subscribe">True to subscribe false to unsubscribe.</param>
        public void SubscribeEvents(bool subscribe)
        {
            if (subscribe)
            {
                BaseMeasureFeature measureFeature = null;
                if(null != m_Workflow)
                {
                    measureFeature = (BaseMeasureFeature)m_Workflow.Args.GetData(BaseWorkflowArgs.Feature_Data);
                }
                m_ModeItem.SetMeasureMode(measureFeature.MeasureMode, false);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Fire the ClickItem event when the control is clicked.
        /// </summary>
        /// <param name="iItemNo">Mode type of the item clicked on.</param>
        protected void MeasureModeStatusItemClicked(int iItemNo)
        {
            if (null != ClickItem)
            {
                ClickItem(iItemNo);
            }
        }

        #endregion
    }
}
