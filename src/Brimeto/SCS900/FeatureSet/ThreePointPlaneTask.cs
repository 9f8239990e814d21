#pragma warning disable 108
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Ebubble.DrawOperation;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Resource;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Config;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.GPS;
using Brimeto.SCS900.Framework.Instrument;
using Brimeto.SCS900.Framework.Instrument.DrawOperation;
using Brimeto.SCS900.FeatureSet.MultiRTKReceiverGPS;
using Brimeto.SCS900.Data.ProData;
using System.Windows.Forms;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The task to measure or pick three points together. 
    /// It extends MapBasedWorkflowTaskWithMeasureCapability.
    /// </summary>
    public class ThreePointPlaneTask : MapBasedWorkflowTaskWithMeasureCapability
    {
        #region instance member, accessor, creator, destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">the argument to create the workflow</param>
        /// <param name="panelWorkflow">Panel Based Workflow. We use in this class to update the buttons on the Left Panel </param>
        public ThreePointPlaneTask(IWorkflowArgs args,
            PanelBasedWorkflow panelWorkflow)
            : base(args)
        {
            this.m_PanelBasedWorkflow = panelWorkflow;

            m_PlaneFirstPoint = SCS900ShapeObjectDB.Instance.GetPointByName(WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneFirstPoint.StringValue);
            m_PlaneSecondPoint = SCS900ShapeObjectDB.Instance.GetPointByName(WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneSecondPoint.StringValue);
            m_PlaneThirdPoint = SCS900ShapeObjectDB.Instance.GetPointByName(WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneThirdPoint.StringValue);
            UpdateButtons();
        }
        #endregion

        #region data member, accessor
        /// <summary>
        /// The pointer to the panel based workflow. 
        /// We use it to update the buttons on the Left Panel.
        /// </summary>
        private PanelBasedWorkflow m_PanelBasedWorkflow
        {
            get { return p_panelBasedWorkflow; }
            set { p_panelBasedWorkflow = value; }
        }

        /// <summary>
        /// The param to process the point types for the tap-and-hold on the map.
        /// It default enables all types except line and polyline by clearing the corresponding bits to zero. 
        /// Its value is used in the tap hold helper.
        /// </summary>
        protected uint m_SelectedPointTypes = ~0x2800u;

        /// <summary>
        /// Is new point selected
        /// </summary>
        protected bool PointSelected { get { return null != m_SelectedPoint; } }

        /// <summary>
        /// The selected points by tap and hold.
        /// </summary>
        protected IGCPoint m_SelectedPoint = null;

        /// <summary>
        /// The static text left top control.
        /// </summary>
        protected IGCStaticTextControl m_textCtrl;

        /// <summary>
        /// The reset button on the left top of the panel.
        /// </summary>
        protected IGCBitmapButtonControl m_ResetBtnCtrl;

        /// <summary>
        /// The new button on the left top of the panel.
        /// </summary>
        protected IGCBitmapButtonControl m_NewBtnCtrl;

        /// <summary>
        /// The first point of the plane.
        /// </summary>
        private IGCPoint m_PlaneFirstPoint = null;

        /// <summary>
        /// The second point of the plane.
        /// </summary>
        private IGCPoint m_PlaneSecondPoint = null;

        /// <summary>
        /// The third point of the plane.
        /// </summary>
        private IGCPoint m_PlaneThirdPoint = null;

        /// <summary>
        /// The backing field of the panel based workflow.
        /// </summary>
        private PanelBasedWorkflow p_panelBasedWorkflow;
        #endregion

        #region AlgorithmMember, SetMemberComponent, sequence logic
        /// <summary>
        /// Update the buttons.
        /// </summary>
        protected void UpdateButtons()
        {
            if (null != m_PlaneFirstPoint && null != m_PlaneSecondPoint && null != m_PlaneThirdPoint)
            {
                m_PanelBasedWorkflow.SetActionButtonText(SCS900Strings.Btn_Accept);
            }
            else
            {
                m_PanelBasedWorkflow.SetActionButtonText(SCS900Strings.Btn_Measure);
            }
            RefreshPanelDisplay();
        }

        /// <summary>
        /// Get name of the task. It implements IPanelBasedWorkflow.
        /// </summary>
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Txt_PickOrMeasureThreePoint;
            }
        }

        /// <summary>
        /// Get the defaule RefreshCompleted value IU update 
        /// The default delay is false which sends a refresh worfkflow immediately that immediately updates the UI 
        /// </summary>
        protected override bool DelayRefresh
        {
            get { return false; }
        }

        /// <summary>
        /// When measuring is not allowed, the status bar items in the left panel should be hided away.
        /// </summary>
        /// <returns>the status bar item as hided away</returns>
        public override StatusItemVisible GetStatusItemVisibility()
        {
            if (!m_bAllowMeasuring)
            {
                return StatusItemVisible.Hide;
            }

            return StatusItemVisible.Show;
        }

        /// <summary>
        /// The number of the top controls.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get { return 1; }
        }

        /// <summary>
        /// Update the three points on the map. It implements OnUpdatePlanObjects method from theh parent class.
        /// </summary>
        /// <param name="mapTempDB">the temporary map db pointer</param>
        protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
            if (null != m_PlaneFirstPoint && !m_PlaneFirstPoint.Location.Is1d())
            {
                MapPoint pt = new MapPoint();
                pt.Location = m_PlaneFirstPoint.Location;
                pt.SelectFlag = true;
                pt.SelectedWidth = 5;
                pt.PointWidth = 5;
                pt.Color = Color.Blue;
                mapTempDB.AddTempObject(pt);
            }
            if (null != m_PlaneSecondPoint && !m_PlaneSecondPoint.Location.Is1d())
            {
                MapPoint pt = new MapPoint();
                pt.Location = m_PlaneSecondPoint.Location;
                pt.SelectFlag = true;
                pt.SelectedWidth = 5;
                pt.PointWidth = 5;
                pt.Color = Color.Blue;
                mapTempDB.AddTempObject(pt);
            }
            if (null != m_PlaneThirdPoint && !m_PlaneThirdPoint.Location.Is1d())
            {
                MapPoint pt = new MapPoint();
                pt.Location = m_PlaneThirdPoint.Location;
                pt.SelectFlag = true;
                pt.SelectedWidth = 5;
                pt.PointWidth = 5;
                pt.Color = Color.Blue;
                mapTempDB.AddTempObject(pt);
            }
        }

        /// <summary>
        /// Handle the new map position. It implements OnNewMapPosition method from the parent class.
        /// </summary>
        /// <param name="loc">the far read position in the user data pixel in the current map</param>
        /// <param name="handled">bool value indicating if it's handled</param>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            try
            {
                // show selectable points
                int deviceDistToView = (0 == string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, PDDataModule.PD_KEY_PLATFORM_SURVEY)) ? 30 : 24;
                IEnumerator<IGCPoint> pointsEnumerator
                    = SCS900ShapeObjectDB.Instance.SelectPoints(
                        loc.x,
                        loc.y,
                        this.CurrentMapControl.DeviceDistanceToView(deviceDistToView),
                        m_SelectedPointTypes).GetEnumerator();
                List<IGCPoint> pointlist = new List<IGCPoint>(20);
                Func<Object, bool> fixedPointPredicate = this.Args.GetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.WORKFLOW_EXTERNAL_TASK_FIXEDPOINT);
                while (pointsEnumerator.MoveNext())
                {
                    if (null != fixedPointPredicate
                        && false == fixedPointPredicate(pointsEnumerator.Current))
                    {
                        continue;
                    }
                    pointlist.Add(OfficeTempControlPoint.ConverterPointToOfficeTempPointIfNeeded(pointsEnumerator.Current));
                }

                if (pointlist.Count < 1)
                {
                    return;
                }

                IGCPoint selectedpt = pointlist[0];
                // more than one selected points, let the user to pick
                if (pointlist.Count > 1)
                {
                    IGCSimpleChoiceDialog dialog = this.GetUIFactory().CreateSimpleChoiceDialog();
                    int count = 1;
                    foreach (IGCPoint pt in pointlist)
                    {
                        dialog.AddChoiceWithLabel(pt,
                            SCS900Strings.Lbl_PointWithElevationFormat(NLSmartString.FromFixedText(pt.Name),
                                Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SCS900_DFT_NORTH).ToString(pt.Location.z)));
                        ++count;
                    }
                    dialog.ShowDialog(this.GetUIFactory().GetActiveForm().WinForm);
                    selectedpt = dialog.Choice as IGCPoint;
                }

                if (null == selectedpt)
                {
                    return;
                }

                handled = true;

                // Check if selected point is eligible
                if (!selectedpt.Location.Is3d())
                {
                    this.ShowErrorMessage(SCS900Strings.Err_InvalidPointType);
                    return;
                }

                if (selectedpt is OfficeTempControlPoint)
                {
                    m_SelectedPoint = ((OfficeTempControlPoint)selectedpt).Point;
                }
                else
                {
                    m_SelectedPoint = selectedpt;
                }

                // Update the plan
                UpdateThreePoints();
            }
            finally
            {
                // Update position on devices
                InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition(loc);
                GPSInterface.TheReceivers.UpdateMouseClickedPosition(loc);
            }
        }

        /// <summary>
        /// Update the task. 
        /// </summary>
        protected void UpdateThreePoints()
        {
            if (null != m_SelectedPoint)
            {
                if (m_PlaneFirstPoint == m_SelectedPoint)
                {
                    m_PlaneFirstPoint = null;
                }
                else if (m_PlaneSecondPoint == m_SelectedPoint)
                {
                    m_PlaneSecondPoint = null;
                }
                else if (m_PlaneThirdPoint == m_SelectedPoint)
                {
                    m_PlaneThirdPoint = null;
                }
                else if (null == m_PlaneFirstPoint)
                {
                    m_PlaneFirstPoint = m_SelectedPoint;
                }
                else if (null == m_PlaneSecondPoint)
                {
                    m_PlaneSecondPoint = m_SelectedPoint;
                }
                else
                {
                    m_PlaneThirdPoint = m_SelectedPoint;
                }
                UpdatePlanObjects();
                UpdateButtons();
            }
        }

        /// <summary>
        /// Initialize the task.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();
        }

        /// <summary>
        /// Update the first top control. It sets the text of the control to be the menu command (task) name.
        /// </summary>
        /// <param name="topControl"></param>
        /// <param name="UIFactory"></param>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (null == m_textCtrl)
            {
                m_textCtrl = UIFactory.CreateStaticTextControl();
            }
            m_textCtrl.StaticText = this.TaskName;
            m_textCtrl.IsMultiLine = true;
            if (null == m_ResetBtnCtrl)
            {
                m_ResetBtnCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.bbMeasurerestart);
                m_ResetBtnCtrl.Click += new EventHandler(m_ResetBtnCtrl_Click);
            }
            if (null == m_NewBtnCtrl)
            {
                m_NewBtnCtrl = UIFactory.CreateBitmapButtonControl(UIBitmapButton.bbLandmark);
                m_NewBtnCtrl.Click += new EventHandler(m_NewBtnCtrl_Click);
            }
            topControl.AddLeftControl(m_textCtrl);
            topControl.AddRightControl(m_NewBtnCtrl);
            topControl.AddRightControl(m_ResetBtnCtrl);
        }

        /// <summary>
        /// Reset button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void m_ResetBtnCtrl_Click(object sender, EventArgs e)
        {
            m_PlaneFirstPoint = null;
            m_PlaneSecondPoint = null;
            m_PlaneThirdPoint = null;
            m_SelectedPoint = null;

            UpdatePlanObjects();
            UpdateButtons();
        }

        /// <summary>
        /// New point button clicked to create new point.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void m_NewBtnCtrl_Click(object sender, EventArgs e)
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_NEWLANDMARK);

            // when a legacy workflow returns, it comes with a RefreshPlan already posted, 
            // no need for a SendRefreshPlan here
            this.ExecuteWorkflow(workflow);
            UpdatePlanObjects();
        }

        /// <summary>
        /// To destroy this task.
        /// </summary>
        protected override void OnDestroy()
        {
            m_textCtrl = null;
            base.OnDestroy();
        }

        /// <summary>
        /// Cancel this task. It implements OnCancel method from the pareent class.
        /// </summary>
        protected override void OnCancel()
        {
        }

        /// <summary>
        /// Initialize the map. It implements the method from the parent class.
        /// </summary>
        /// <param name="map">the map</param>
        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);
            SetupTiltEbubbleDrawOperation();
        }

        /// <summary>
        /// Validate if data entry is ok. It implements the method from the parent class.
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns>true if entered data gets successfully validated.</returns>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            if (null != m_PlaneFirstPoint && null != m_PlaneSecondPoint && null != m_PlaneThirdPoint)
            {
                this.SetParamFixedTextValue(WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneFirstPoint, m_PlaneFirstPoint.Name);
                this.SetParamFixedTextValue(WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneSecondPoint, m_PlaneSecondPoint.Name);
                this.SetParamFixedTextValue(WorkflowArgs.StakeoutPlaneSettingsArgs.PlaneThirdPoint, m_PlaneThirdPoint.Name);
                return true;
            }
            
            return true;
        }

        /// <summary>
        /// Action would be taken on actionButton On Click event from the parent class.
        /// </summary>
        /// <returns></returns>
        protected override bool OnAction()
        {
            if (null != m_PlaneFirstPoint && null != m_PlaneSecondPoint && null != m_PlaneThirdPoint)
            {
                return true;
            }
            else if (PerformMeasuringAction())
            {
                UpdateThreePoints();
            }
            return false;
        }

        /// <summary>
        /// The action would be taken to measure and store position to the job. It overrides the PerformMeasuringAction from the parent class.
        /// </summary>
        /// <returns></returns>
        protected override bool PerformMeasuringAction()
        {
            if (false == base.PerformMeasuringAction())
            {
                return false;
            }

            IGCPoint selectedpt = SCS900ShapeObjectDB.Instance.GetLastStoredJobPoint();
            m_SelectedPoint = selectedpt;

            return true;
        }

        /// <summary>
        /// To deal with tap and hold on the map
        /// </summary>
        /// <param name="id">the tap and hold on map id</param>
        /// <param name="tappedObject">tap and hold on map object</param>
        /// <param name="locTap">tap and hold on map location</param>
        /// <returns>true if the tap and hold can be handled; false otherwise </returns>
        protected bool TapHoldProcess(int id, object tappedObject, NLLocation locTap)
        {
            return TapHoldHelper.WorkflowProcessTapAndHold(
                    id,
                    tappedObject,
                    locTap,
                    this.GetUIFactory(),
                    m_mapManager,
                    SendCancelEvent,
                    this.ExecuteWorkflow);
        }

        /// <summary>
        /// Enable tap and hold operation on the map based on the id and obbject passed in.
        /// </summary>
        /// <param name="id">the id for tap and hold</param>
        /// <param name="tappedObject">the object from tap and hold method.</param>
        /// <returns></returns>
        protected virtual bool EnableTapHoldOperation(int id, Object tappedObject)
        {
            if (id == TapHoldHelper.constStakeLine
                || id == TapHoldHelper.constStakePoint
                || id == TapHoldHelper.constCheckLine
                || id == TapHoldHelper.constCheckPoint
                || id == TapHoldHelper.constContinueMeasuring
                || id == TapHoldHelper.constStakeoutRoadway
                || id == TapHoldHelper.constStakeRoadSurface
                || id == TapHoldHelper.constStakeNonRoadSurface)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handle tap and hold. It implements the method from the parent class.
        /// </summary>
        /// <param name="tapLoc"></param>
        protected override void OnTapAndHold(NLLocation tapLoc)
        {
            TapHoldHelper.onTapAndHold(tapLoc,
                null,
                this.CurrentMapControl.MapFrame,
                this.GetUIFactory(),
                TapHoldProcess,
                EnableTapHoldOperation);
        }
        #endregion

    } // class ThreePointPlaneTask
}
