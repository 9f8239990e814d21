/*
 * Measures control points. Activate saves the instrument's measure mode and EDM shot mode, then
 * picks a measure mode that suits the connected device, and a Deactivate that does not come from a
 * workflow puts both back. DoMeasure uses m_ignoreData to block re-entry, checks the device, and
 * calls MeasureCtrlPoint. MeasureCtrlPoint runs a GPS measure-progress workflow or a total-station
 * measure workflow, depending on which device is connected. measureModeInFeature carries the mode
 * across Deactivate and Reactivate, and the stakeout plane button appears on the left bar only
 * when the Stakeout module is licensed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.SCS900.Framework.FeaturesMgmt;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;

using System.Drawing;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Events;
using Brimeto.SCS900.UI;
using Brimeto.Notelib.Util;
using Brimeto.SCS900.UI.Framework;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Core;
using Brimeto.SCS900.Framework.Part;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.Logging;
using UIElementType = Brimeto.SCS900.Framework.UI.UIElementType;

namespace Brimeto.SCS900.FeatureSet
{
    // control point observation measurement.
    public class MeasureControlPointFeature : MeasurePointFeature
    {
        #region fields - other items
        /// <summary>
        /// Both values are captured in Activate before the mode is changed. Deactivate restores
        /// them when it is not called from a workflow, and SwitchMode also reads lastMeasureMode.
        /// </summary>
        protected Brimeto.SCS900.Framework.Position.MEASUREMODE lastMeasureMode;        
        protected InstrumentsInterface.EdmModes lastShotEdmMode;
	    /// <summary>
	    /// Set at the end of Activate and in Deactivate, then reapplied by Reactivate, so the
	    /// feature resumes with the mode it was using.
	    /// </summary>
	    protected Brimeto.SCS900.Framework.Position.MEASUREMODE measureModeInFeature;
        #endregion

        public override FEATURE_TYPE FeatureID
        {
            get { return FEATURE_TYPE.FEATURE_MEASURECTRLPT; }
        }

        #region fields - measure data
        /// <summary>
        /// Reset to invalid on each Activate and replaced by every PositionUpdated call.
        /// </summary>
        protected NLLocation m_LastMeasuredLocation = NLLocation.GetInvalidLoc();

        // This is used to disable sounds and confirmation messages at 
        // program start when the first control point is measured.
        protected bool m_bFirstPoint = true;
        #endregion

        #region constructor
        public MeasureControlPointFeature()
            : base()
        {
            // Hides the reflector line menu item.
            m_bShowRefLineMenuItem = false;
        }
        #endregion


        #region IFeature Members

        /// <summary>
        /// Handles any initialization of feature data that needs to be done 
        /// prior to the UI being setup for this feature. 
        /// </summary>
        public override bool PreHandleActivate(IFeature pPreviousMode, out bool bSuccess)
        {
            // bSuccess is always true. The method returns true only when the previous feature was
            // an OpenWorkOrderFeature that was cancelled; control then goes to the main menu
            // instead of this feature.
            bSuccess = true;
            OpenWorkOrderFeature openWorkOrder = pPreviousMode as OpenWorkOrderFeature;
            if (openWorkOrder != null && openWorkOrder.WasCancelled())
            {
                SwitchMode(FEATURE_TYPE.FEATURE_MAINMENU);
                return true;
            }
            return false;
        }

        /// <returns>True if the activation is successful.</returns>
        public override bool Activate(IFeature pPreviousMode)
        {
            // With no previous feature, activation fails without calling the base class.
            if (pPreviousMode == null)
                return false;

            if (base.Activate(pPreviousMode))
            {
                m_mainForm.RemoveAllLeftbars();
                m_referencePoint = null;
                //save instrument information
                lastMeasureMode = m_measureMode;
                lastShotEdmMode = InstrumentsInterface.TheInstruments.ShotEdmMode;
                // Cleared so that a location from an earlier activation is not kept.
                m_LastMeasuredLocation = NLLocation.GetInvalidLoc();

                AddLeftBars();

                // With an instrument connected: in DR mode, AUTOGPS is kept and any other mode
                // becomes CONTINUOUS; outside DR mode, ROBOTIC is kept and anything else becomes
                // TPS. For example, ROBOTIC in DR mode becomes CONTINUOUS. Without an instrument
                // the mode becomes VISION.
                if (BaseFieldWorkFeature.IsInstrumentConnected())
                {                    
                    if (InstrumentsInterface.TheInstruments.IsInDRMode)
                    {
                        if (m_measureMode == MEASUREMODE.MODE_AUTOGPS)
                        {
                            ChangeMeasureMode(MEASUREMODE.MODE_AUTOGPS);
                        }
                        else
                        {
                            ChangeMeasureMode(MEASUREMODE.MODE_CONTINUOUS);
                        }
                    }
                    else if (m_measureMode == MEASUREMODE.MODE_ROBOTIC)
                    {
                        ChangeMeasureMode(MEASUREMODE.MODE_ROBOTIC);
                    }
                    else
                    {
                        ChangeMeasureMode(MEASUREMODE.MODE_TPS);
                    }
                    // Measuring here always uses one-shot EDM. The previous EDM mode was saved
                    // above for restoring later.
                    InstrumentsInterface.TheInstruments.SetShotEdmMode(InstrumentsInterface.EdmModes.ONE_SHOT);
                }
				else 
                {
                    if (IsSwitchingVehicleDynamicTiltMode())
                    {
		                 // The vehicle dynamic tilt switch is made from the current mode to VISION
		                 // before ChangeMeasureMode applies VISION.
		                 SwitchVehicleDynamicTiltMode(m_measureMode, MEASUREMODE.MODE_VISION);
                    }
                    ChangeMeasureMode(MEASUREMODE.MODE_VISION);
                }
                // Saved after the mode choice so that Reactivate can reapply it.
                measureModeInFeature = m_measureMode;

                return true;
            }
            return false;
        }

        public override bool Reactivate()
        {
            // The stored mode is reapplied before base.Reactivate. The left bars are then removed
            // and rebuilt from scratch.
            ChangeMeasureMode(this.measureModeInFeature);
            bool bResult = base.Reactivate();

            m_mainForm.RemoveAllLeftbars();
            AddLeftBars();
            return bResult;
        }

        public override bool Deactivate(bool bFromWorkflow)
        {
            // Temporary objects are removed, and the map's temporary objects are redrawn with an
            // empty rectangle. The current mode is saved for Reactivate before any restore below
            // changes it.
            RemoveTempObjects();
            this.measureModeInFeature = m_measureMode;
            RemoveLeftBars();

            IGCMap currentMap = _currentMapFrame.Map;
            Rectangle rc = new Rectangle();
            currentMap.RedrawTemporaryObjects(rc, true);

            // Only a deactivation that does not come from a workflow restores the mode and EDM
            // mode saved in Activate. A workflow-driven deactivation leaves the instrument as it
            // was set here.
            if (!bFromWorkflow)
            {
                //restore instrument information
                ChangeMeasureMode(lastMeasureMode);
                InstrumentsInterface.TheInstruments.SetShotEdmMode(lastShotEdmMode);
            }            

            return base.Deactivate(bFromWorkflow);
        }

        protected override IFeature SwitchMode(FEATURE_TYPE newMode)
        {
            // This covers activation from vehicle tilt with no instrument connected, where
            // Activate switched to VISION. The user is informed and tilt mode is switched back
            // before leaving.
            if (lastMeasureMode == MEASUREMODE.MODE_VEHICLE_TILT
                && m_measureMode == MEASUREMODE.MODE_VISION)
            {
                m_UIFactory.ShowMessageBox(SCS900Strings.Info_ChangeToDynamicTiltReset, MessageBoxType.INFORMATIONAL);
                SwitchVehicleDynamicTiltMode(MEASUREMODE.MODE_VISION, MEASUREMODE.MODE_VEHICLE_TILT);
            }            
            return base.SwitchMode(newMode);
        }
        #endregion

        #region control inits
        /// <summary>
        /// Add the top controls.
        /// </summary>
        protected override void AddTopControls()
        {
            // The Enter key text is set before the topbars are filled from the stored control
            // point topbar settings.
            SetEnterKeyText();

            // populate topbar fields. 
            PopulateTopBars(TopbarSettingsArg.MeasureControlPointFirstTopbar,
                            TopbarSettingsArg.MeasureControlPointSecondTopbar);
        }

        /// <summary>
        /// Update the topbar configruation stored in the measure control panel's
        /// argument set.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void ConfigureTopbars(object sender, EventArgs e)
        {
            // Create the workflow
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(
                WORKFLOW_TYPE.WORKFLOW_TYPE_MEASURECTRLPT);
            // The current first and second topbar settings are passed in the workflow's args as
            // its starting values.
            wf.Args.SetData(MeasureControlPointArgSet.FIRST_TOPBAR, TopbarSettingsArg.MeasureControlPointFirstTopbar);
            wf.Args.SetData(MeasureControlPointArgSet.SECOND_TOPBAR, TopbarSettingsArg.MeasureControlPointSecondTopbar);
            ExecuteWorkflow(wf);

        }

        /// <summary>
        /// Add yhe left bars
        /// </summary>
        protected override void AddLeftBars()
        {
            // Without a Stakeout license nothing is added. The toolbar and the plane button are
            // created only when null and then reused. On every call the button is added to the
            // toolbar and the toolbar to the main form.
            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(
                SCS900AppModules.Stakeout))
            {
                if (m_leftToolBar == null)
                {
                    // create the left tool bar
                    m_leftToolBar = m_UIFactory.GetToolbar();
                }

                if (m_stakeoutPlaneButton == null)
                {
                    // get the plane button
                    m_stakeoutPlaneButton = m_UIFactory.CreateStakeoutPlanButton();

                    // add event handler...
                    m_stakeoutPlaneButton.Click += new EventHandler(m_stakeoutPlaneButton_Click);
                }
                m_leftToolBar.AddControl(m_stakeoutPlaneButton);
                m_mainForm.AddLeftbar(m_leftToolBar);
            }
     
        }

        /// <summary>
        /// Remove the left bars
        /// </summary>
        protected override void RemoveLeftBars()
        {
            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout) 
                && m_stakeoutPlaneButton != null)
            {
                // Disposing the button and setting it to null makes AddLeftBars build a new button
                // with its Click handler next time. The toolbar itself is kept.
                m_stakeoutPlaneButton.Dispose();
                m_stakeoutPlaneButton = null;
            }
        }

        /// <summary>
        /// change the text of the enter control
        /// </summary>
        protected override void SetEnterKeyText()
        {
            if (m_enterKey != null)
                m_enterKey.Text = SCS900Strings.Btn_Measure;
        }

        /// <summary>
        /// Override the get status item to not show anything.
        /// </summary>
        /// <returns></returns>
        protected override IGCStatusBarItem GetFeatureStatusItem()
        {
            // Returning null means the feature adds no status bar item.
            return null;
        }

        /// <summary>
        /// Override the get status item to not show anything.
        /// </summary>
        /// <returns></returns>
        protected override IGCStatusBarItem GetFeatureStatusItem1()
        {
            return null;
        }
        #endregion

        #region methods - position notification
        public override void PositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            m_LastMeasuredLocation = newLoc;
            //We need to call the base method so that it can display the position.
            base.PositionUpdated(data, lastData, newLoc);
        }
        #endregion

        #region handle context menu and search
        
        /// <summary>
        /// Populate the context menu items
        /// </summary>
        /// <param name="items"></param>
        protected override void GetBaseContextMenuItems(List<MenuItems> items)
        {
            items.Add(MenuItems.MI_CHANGEMEASUREMETHOD);
            items.Add(MenuItems.MI_SETTINGS);
            items.Add(MenuItems.MI_VIEWLOG);

            items.Add(MenuItems.MI_ABOUT);

            // The heartbeat item is offered only when an event services client is registered in
            // the service container.
            IEventServicesClient client = FeatureController.Application.ServiceContainer.Resolve<IEventServicesClient>();
            if (client != null)
            {
                items.Add(MenuItems.MI_HEARTBEAT);
            }
        }

        /// <summary>
        /// get the title
        /// </summary>
        /// <param name="items"></param>
        protected override void GetFeatureContextMenuItems(List<MenuItems> items, ref NLSmartString title)
        {
            // Only the title is set; no feature-specific menu items are added.
            title = SCS900Strings.Task_MeasureControlPt;
        }

        /// <summary>
        /// get settings menu items
        /// </summary>
        /// <param name="items"></param>
        protected override void GetSettingsContextMenuItems(List<MenuItems> items)
        {
            items.Add(MenuItems.MI_CONFIGURE_TOPBARS);
            items.Add(MenuItems.MI_AVOIDANCE_ZONE_SETTINGS);
        }

        /// <summary>
        /// Change the feature display object (or prism) selection depends on what the state we are
        /// in.
        /// </summary>
        /// <param name="bInMeasuring"></param>
        protected override bool DisplayObjectChoice(bool bInMeasuring)
        {
            // Returns true whatever the measuring state.
            return true;
        }
        #endregion

        protected override void SetShotEdmMode()
        {
            // Always forces one-shot EDM, matching Activate.
            InstrumentsInterface.TheInstruments.SetShotEdmMode(InstrumentsInterface.EdmModes.ONE_SHOT); 
        }

        protected override bool DoMeasure(bool bManualClick, bool bAdvanceToNext)
        {
            // If a measurement is already running, the call returns true without measuring. The
            // finally block clears the flag on every exit path, including the early returns and
            // exceptions.
            if (m_ignoreData)
                return true;

            m_ignoreData = true;
            try
            {
                // A missing device or a failed readiness check returns false.
                if (!EnsureDeviceConnected())
                    return false;

                if (!EnsureReadyToMeasure(bManualClick))
                    return false;

                // The result of MeasureCtrlPoint is not passed on. Once the checks pass, DoMeasure
                // reports true.
                MeasureCtrlPoint();
                return true;
            }
            finally
            {
                m_ignoreData = false;
            }

        }

        /// <summary>
        /// Measure the control point and then store it if the point is valid
        /// </summary>
        /// 
        protected bool MeasureCtrlPoint()
        {
            // GPS is checked first, so when both a GPS and an instrument are connected the GPS
            // workflow is used. Its args mark the point as not a stakeout point and pass on the
            // first-point flag.
            if (BaseFieldWorkFeature.IsGPSConnected())
            {
                // Launch the measure activity

                IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_MEASUREPROGRESS);

                wf.Args.SetData(MeasureProgressArgSet.STAKEOUT_POINT_FLAG, false);

                wf.Args.SetData(MeasureProgressArgSet.FIRST_POINT_FLAG, m_bFirstPoint);

                if (!ExecuteWorkflow(wf))
                    return false; 
            }
            else if (BaseFieldWorkFeature.IsInstrumentConnected())
            {
                // A measurement counts as automatic in ROBOTIC or AUTOGPS mode and as manual in
                // every other mode.
                var isAutomaticMeasure = m_measureMode == MEASUREMODE.MODE_ROBOTIC 
                                            || m_measureMode == MEASUREMODE.MODE_AUTOGPS;

                IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_MEASURETSDATA);
                wf.Args.SetData(MeasureTSDataArgSet.IS_AUTOMATIC_MEASURE, isAutomaticMeasure);
                if (!ExecuteWorkflow(wf))
                    return false;
            }
            else
            {
                // With no device connected, the method returns false without a sound and leaves
                // the first-point flag unchanged.
                return false;
            }

            // The sound and the clearing of m_bFirstPoint happen only after a measure workflow
            // succeeds. The first-point flag therefore stays true until a measurement workflow
            // succeeds.
            m_application.SoundManager.PlayAsyncSound(SoundType.SND_TASK_DONE );

            m_bFirstPoint = false;

            return true;
        }

        /// -------------------------------------------------
        /// <summary>
        /// Tells fieldbook framework whether this feature wants to get triggered
        /// on TPS radio detection.
        /// </summary>
        /// -------------------------------------------------
        public override bool ShouldHandleRadioDetection
        {
            // The feature does not respond to TPS radio detection.
            get { return false; }
        }
    }
}
