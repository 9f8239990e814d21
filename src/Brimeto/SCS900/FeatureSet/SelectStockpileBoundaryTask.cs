/*
 * Collects four stockpile boundary points through a clickable diagram and, on accept, passes them
 * to the stockpile scan data manager. A click on a diagram region sets ActivePointSide and the
 * click flag, then sends an OK event; OnAction returns true at once while that flag is set.
 * PickPoint stores a point for the active side and sets that region's bitmap index to 1 to mark it
 * done. Without the flag, OnAction requires all four points, stores them, requires a valid station
 * setup, stores the instrument location raised by HI, and finally asks the data manager to verify
 * the setup.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.Scanning.Properties;
using Brimeto.SCS900.DataModel.Scanning;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Events;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Snippets;
using System;

namespace Brimeto.SCS900.FeatureSet
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling",
        Justification="The amount of coupling is acceptable for this case."
    )]
    public class SelectStockpileBoundaryTask : WorkflowPanelTask
	{         
        #region Class and Instance Variables
        /// <summary>
        /// Side chosen by the last diagram click. PickPoint and GetHelpText both branch on it, and
        /// PickPoint stores nothing for a value outside the four boundary sides.
        /// </summary>
        internal StakeOption ActivePointSide;
        public PointLocation m_leftPoint;
        public PointLocation m_rightPoint;
        public PointLocation m_topPoint;
        public PointLocation m_bottomPoint;
        /// <summary>
        /// Scale factor for the diagram bitmap. OnCreatePanel overwrites it every time: 0.80 in
        /// portrait, 1 otherwise.
        /// </summary>
        double _ratio = (0.80);
        /// <summary>
        /// True only while ChangeEditMode runs SendOKEvent, so OnAction can tell a region click
        /// from a real accept.
        /// </summary>
        protected bool m_bClickPoint = false;
        
        /// <summary>
        /// Gets a value indicating whether IsClickingPoint
        /// </summary>
        public bool IsClickingPoint
        {
            get
            {
                return m_bClickPoint;
            }
        }
        /// <summary>
        /// Gets a value indicating whether AreAllPointsDone
        /// </summary>
        public bool AreAllPointsDone
        {
            get
            {
                // OnAction refuses to continue until this is true, so every one of the four points
                // must have been picked at least once.
                return m_leftPoint != null && m_rightPoint != null && m_topPoint != null && m_bottomPoint != null;
            }
        }

        public StockpileScanWorkflow m_Workflow;
        protected IGCClickableBitmapControl m_bitmapControl;
        #endregion

        #region Accessor / Mutator methods
        /// <summary>
        /// Gets the task name.  Defined as the name
        /// that appears in the workflow navigator panel (top left panel).
        /// </summary>
        public override NLSmartString TaskName { get { return SCS900Strings.Task_Stockpile_Scanning_Setup; } }

        /// <summary>
        /// Get Help view Task panel visibility
        /// </summary>
        /// <returns>Help view status item visibility</returns>
        public override WorkflowPanelTask.StatusItemVisible GetStatusItemVisibility()
        {
            return WorkflowPanelTask.StatusItemVisible.NONE;
        }

        public NLSmartString GetHelpText()
        {
            // Eastern maps to the left prompt, so this mapping must stay in line with PickPoint.
            // West, and any value not listed, falls to the right-point prompt.
            switch(ActivePointSide)
            {
                case StakeOption.BoundaryPointEast:
                    return SCS900Strings.Task_Pick_Left_Point;
                case StakeOption.BoundaryPointSouth:
                    return SCS900Strings.Task_Pick_Bottom_Point;
                case StakeOption.BoundaryPointNorth:
                    return SCS900Strings.Task_Pick_Top_Point;                
                default:
                    return SCS900Strings.Task_Pick_Right_Point;
            }
        }

		#endregion
		#region Constructors / Creation

        public SelectStockpileBoundaryTask(IWorkflowArgs args)
            : base(args)
		{
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            bool isPortrait = UIFactory.IsPortrait;

            if (isPortrait)
                _ratio = 0.80;
            else
                _ratio = 1;

            m_bitmapControl = UIFactory.CreateClickableBitmapControl(
                UIFactory.ScaleClickableBitmapWithExtraScaleFactor(Brimeto.SCS900.Resources.SCS900Bitmaps.stockpile_boundary_diagram, _ratio),
                UIActionBrimeto.ClickStockpileBoundary
            ); 
            
            // Region indices match PickPoint's SetRegionBitmapIndex calls: 0 is left (East), 1 is
            // right (West), 2 is bottom (South), 3 is top (North).
            m_bitmapControl.SetRegionClickEventHandler(1, delegate(object sender, EventArgs e)
            {
                ChangeEditMode(sender, e, 1);
            });
            m_bitmapControl.SetRegionClickEventHandler(0, delegate(object sender, EventArgs e)
            {
                ChangeEditMode(sender, e, 0);
            });
            m_bitmapControl.SetRegionClickEventHandler(3, delegate(object sender, EventArgs e)
            {
                ChangeEditMode(sender, e, 3);
            });
            m_bitmapControl.SetRegionClickEventHandler(2, delegate(object sender, EventArgs e)
            {
                ChangeEditMode(sender, e, 2);
            });

            m_bitmapControl.SetRefreshAfterNotify(true);
            // Points already held survive panel destruction, so a newly created panel marks their
            // regions done again instead of showing them as unpicked.
            if (m_topPoint != null)
               m_bitmapControl.SetRegionBitmapIndex(3, 1);
            if (m_bottomPoint != null)
                m_bitmapControl.SetRegionBitmapIndex(2, 1);
            if (m_leftPoint != null)
                m_bitmapControl.SetRegionBitmapIndex(0, 1);
            if (m_rightPoint != null)
                m_bitmapControl.SetRegionBitmapIndex(1, 1);

            panel.AddControl(m_bitmapControl);

            return true;
        }

        protected override void OnDestroyPanel()
        {
            // Assumes OnCreatePanel ran first, because m_bitmapControl is only assigned there.
            m_bitmapControl.DestroyBitmap();
        }

		#endregion
		#region Public & Protected

        /// <summary>
        /// Always passes; the real checks are made in OnAction.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }


        /// <summary>
        /// PickPoint
        /// </summary>
        /// <param name="point">point</param>
        public void PickPoint(IGCPoint point)
        {
            // The point must implement INLPointLocation or the cast throws. Its Description
            // attribute must be a string or null. Picking the same side again replaces the earlier
            // point.
            switch (ActivePointSide)
            {
                case StakeOption.BoundaryPointNorth:
                    m_topPoint = new PointLocation(((INLPointLocation)point).Location, point.Name,
                        (string)point[PointAttributes.Description]);
                    m_bitmapControl.SetRegionBitmapIndex(3, 1);
                    break;
                case StakeOption.BoundaryPointSouth:
                    m_bottomPoint = new PointLocation(((INLPointLocation)point).Location, point.Name,
                        (string)point[PointAttributes.Description]);
                    m_bitmapControl.SetRegionBitmapIndex(2, 1);
                    break;
                case StakeOption.BoundaryPointEast:
                    m_leftPoint = new PointLocation(((INLPointLocation)point).Location, point.Name,
                        (string)point[PointAttributes.Description]);
                    m_bitmapControl.SetRegionBitmapIndex(0, 1);
                    break;
                case StakeOption.BoundaryPointWest:
                    m_rightPoint = new PointLocation(((INLPointLocation)point).Location, point.Name,
                        (string)point[PointAttributes.Description]);
                    m_bitmapControl.SetRegionBitmapIndex(1, 1);
                    break;
            }
        }
        
        /// <summary>
        /// ChangeEditMode
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        /// <param name="fEditMode">fEditMode</param>
        private void ChangeEditMode(object sender, System.EventArgs e, int fEditMode)
        {
            // Index 3 and any other value fall through to North, so an unexpected region index
            // selects the top point.
            switch (fEditMode)
            {
                case 0:
                    ActivePointSide = StakeOption.BoundaryPointEast;    
                    break;
                case 1:
                    ActivePointSide = StakeOption.BoundaryPointWest;
                    break;
                case 2:
                    ActivePointSide = StakeOption.BoundaryPointSouth;
                    break;
                default:
                    ActivePointSide = StakeOption.BoundaryPointNorth;
                    break;
            }
            // The flag is cleared right after the event returns, so a later accept runs the full
            // checks.
            m_bClickPoint = true;
            SendOKEvent();
            m_bClickPoint = false;
        }

        /// <summary>
        /// Called when/if the user presses the finish or next button.
        /// If you want to perform some action when one of those buttons is clicked, you can over-ride this equivalent of OnOk()
        /// Return true to exit the workflow after this call to OnAction()
        /// Return false to remain in teh workflow after the Finish or Next or Last button is pressed. 
        /// </summary>
        /// <returns>True to go to the next step, otherwise false.</returns>
        protected override bool OnAction()
        {
            // A region click only changes the active side, so none of the point or instrument
            // checks apply here.
            if (m_bClickPoint)
            {
                return true;
            }

            if (!AreAllPointsDone)
            {
                MessageBoxResultType showValue = ShowErrorMessage(SCS900Strings.Warning_Not_All_Points_Defined);
                return false;
            }

            StockpileScanDataManager data = StockpileScanDataManager.GetInstance();
            // The manager is invalidated before the new points are set. The points stay stored
            // even if a later check below fails and the step is kept.
            data.Invalidate();
		    StockpileScanDataManager.GetInstance().SetBoundaryPoints(m_leftPoint, m_rightPoint, m_topPoint, m_bottomPoint);

            // The instrument position below is read from the current station, so a station setup
            // must exist first.
            if (!InstrumentsInterface.TheInstruments.StationSetupValid)
            {
                ShowErrorMessage(SCS900Strings.Warning_Instrument_Not_Setup);
                return false;
            }

            NLLocation tsPosition = InstrumentsInterface.TheInstruments.CurrentStation.Location;
            // Only the height is raised by the instrument height. For example, a station at z
            // 100.0 with HI 1.5 gives z 101.5, with x and y unchanged.
            NLLocation TSHILocation = new NLLocation(tsPosition.x, tsPosition.y, tsPosition.z + InstrumentsInterface.TheInstruments.HI);
            StockpileScanDataManager.GetInstance().SetTsInstrumentLoc(TSHILocation);
            
            // The last gate: if the data manager rejects the combined boundary and instrument
            // data, the user stays in this step.
            if (!StockpileScanDataManager.GetInstance().VerifySetup())
            {    
                ShowErrorMessage(SCS900Strings.Warning_Stockpile_Scanning_NotSetup);
                return false;
            }
			
			// if true, go to next step otherwise remain in this step.
            return true;
        }

		#endregion
	}

}
