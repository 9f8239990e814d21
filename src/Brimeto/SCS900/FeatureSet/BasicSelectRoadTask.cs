using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// A workflow task allows the user to select a road.
    /// </summary>
    public abstract class BasicSelectRoadTask : MapBasedWorkflowTaskWithTopControls
    {
        #region XSection, VertProfile and ZoomToHere buttons are not needed in these task.

        protected override bool HasZoomToHereButton()
        {
            return false;
        }

        /// <summary>
        /// The XSection button is not needed
        /// </summary>
        protected override bool HasXSectionButton()
        {
            return false;
        }

        /// <summary>
        /// The Profile button is not needed
        /// </summary>
        protected override bool HasVProfileButton()
        {
            return false;
        }

        #endregion

        #region abstract method
        /// <summary>
        /// A subclass must override this method to check user's selection.
        /// </summary>
        protected abstract bool ValidateSelectionOnHideUI();
        #endregion

        #region constructor
        public BasicSelectRoadTask(IWorkflowArgs args)
            : base(args)
        {            
            this.InitialFocusOnMap = true;
        }
        #endregion

        #region Tap and Hold
        /// <summary>
        /// To process the tap and hold event.
        /// </summary>
        protected virtual bool TapHoldProcess(int id, object tappedObject, NLLocation locTap)
        {
            if (id == TapHoldHelper.constSelectAsReferenceLine)
            {
                TapHoldHelper.SelectReferenceLine(m_mapManager,
                    tappedObject as IGCPolyline, true, ExecuteWorkflow, true, GetUIFactory());
                return true;
            }

            return TapHoldHelper.WorkflowProcessTapAndHold(
                id, tappedObject, locTap, CurrentUIFactory, m_mapManager,
                SendCancelEvent, ExecuteWorkflow);
        }

        /// <summary>
        /// To enable or disable tap and hold menu items. Very useful to disable unexpected items.
        /// </summary>
        protected virtual bool EnableTapHoldOperation(int id, object tappedObject)
        {
            switch (id)
            {
                case TapHoldHelper.constStakeLine:
                case TapHoldHelper.constStakePoint:
                case TapHoldHelper.constCheckLine:
                case TapHoldHelper.constCheckPoint:
                case TapHoldHelper.constContinueMeasuring:
                case TapHoldHelper.constStakeoutRoadway:
                case TapHoldHelper.constStakeRoadSurface:
                case TapHoldHelper.constStakeNonRoadSurface:
                    // Disable all functions about stake and check, no matter toggle ot list
                    return false;
            }
            return true;
        }

        protected override void OnTapAndHold(NLLocation tapLoc)
        {
            TapHoldHelper.onTapAndHold(tapLoc, null, this.CurrentMapControl.MapFrame, CurrentUIFactory, TapHoldProcess, EnableTapHoldOperation);
        }
        #endregion
    }
}
