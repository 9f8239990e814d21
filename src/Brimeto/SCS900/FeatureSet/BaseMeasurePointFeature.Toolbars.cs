/*
 * Sets up and tears down the toolbars of the point-measurement screen. It adds two menu items,
 * fills the scrolling top bar with data items in the configured order, and adds the light bar and
 * the licence-gated left toolbar. It also connects a cut/fill control to the light bar and keeps
 * the offset-point toggle and edit buttons in step with each other. AddLeftBars must run before
 * EventSubscription, because the light bar must exist to get a listener. It must also run before
 * the offset-button methods, which dereference the toggle button without a null check.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings.SCS937Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.UI.GTF;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Driver.GPS;

namespace Brimeto.SCS900.FeatureSet
{

    /*****************************************************************************/
    public partial class BaseMeasurePointFeature : BaseMeasureFeature
    {
        /// <summary>
        /// Handles only the measure-type and select-reference-line items; every other menu item
        /// falls through to the base class, so adding a new item here needs its own branch ahead of
        /// the base call.
        /// </summary>
        protected override Brimeto.SCS900.UI.IGCMenuItem GetMenuItem(BaseFeature.MenuItems item)
        {
            if (item == MenuItems.MI_MEASURETYPE)
            {
                return m_UIFactory.CreateMenuItem(SCS900Strings.Title_MeasureType, ResourceBitmaps.CMD_CHANGE_PARAM_ID, 7, new EventHandler(OnChangeMeasureType));
            }
            if (item == MenuItems.MI_SELECT_REFERENCE_LINE)
            {
                return m_UIFactory.CreateMenuItem(SCS900Strings.Menu_SelectReferenceLine, ResourceBitmaps.CMD_OPEN_MAP_ID, 7, onSelectReferenceLine);
            }
            return base.GetMenuItem(item);
        }

        /// <summary>
        /// Empty hook wired to the measure-type menu item; the menu entry does nothing unless a
        /// derived feature overrides this.
        /// </summary>
        protected virtual void OnChangeMeasureType(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds the top bar from scratch each call, so it can be re-run after a settings or
        /// connection change without leaving stale items behind.
        /// </summary>
        protected virtual void AddTopBarControls(IScrollingTopbarControl topBar, StringParam settings)
        {
            topBar.RemoveAllControls();
            List<TopbarConfigurationHelper.TopbarItems> topbarList;

            // Read the topbar configurtion from the setting file.
            topbarList = TopbarConfigurationHelper.Instance.ReadTopbarSettings(settings);

            // Entries with no matching branch are silently skipped, so a new configured item type
            // shows nothing until a branch is added below.
            foreach (var item in topbarList)
            {
                // Position items are not shown while an instrument is connected.
                if (IsInstrumentConnected() &&
                    (item == TopbarConfigurationHelper.TopbarItems.lat ||
                     item == TopbarConfigurationHelper.TopbarItems.lng ||
                     item == TopbarConfigurationHelper.TopbarItems.Height))
                {
                    // Skipping here means lat, lng and Height appear only when no instrument is
                    // connected, the opposite of the three TS offset items further down.
                    continue;
                }

                // The X, Y and Z configuration entries map to the surface station, elevation and
                // delta controls, not to separate coordinate controls.
                if (item == TopbarConfigurationHelper.TopbarItems.X)
                {
                    topBar.AddDataItem(SurfaceStationCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.Y)
                {
                    topBar.AddDataItem(SurfaceElevationCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.Z)
                {
                    topBar.AddDataItem(SurfaceDeltaCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.lat)
                {
                    topBar.AddDataItem(latitudeItem);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.lng)
                {
                    topBar.AddDataItem(longitudeItem);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.Height)
                {
                    topBar.AddDataItem(heightItem);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.cut1)
                {
                    topBar.AddDataItem(m_cutFill1Ctrl as IScrollingTopbarItem);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.cut2)
                {
                    topBar.AddDataItem(m_cutFill2Ctrl as IScrollingTopbarItem);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.HorizontalOffset && IsInstrumentConnected() && m_application.SupportsTS)
                {
                    topBar.AddDataItem(LineStationCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.VerticalOffset && IsInstrumentConnected() && m_application.SupportsTS)
                {
                    topBar.AddDataItem(LineElevationCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.SlopeDistance && IsInstrumentConnected() && m_application.SupportsTS)
                {
                    topBar.AddDataItem(LineDeltaCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.dsnElv1)
                {
                    topBar.AddDataItem(m_designElevation1Ctrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.dsnElv2)
                {
                    topBar.AddDataItem(m_designElevation2Ctrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.thick)
                {
                    topBar.AddDataItem(m_thicknessCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.dsnDelta)
                {
                    topBar.AddDataItem(m_designDeltaCtrl as IScrollingTopbarItem);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.refLineSta)
                {
                    topBar.AddDataItem(m_refLineStaCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.refLineOffset)
                {
                    topBar.AddDataItem(m_refLineOffsetCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.DeltaX)
                {
                    topBar.AddDataItem(m_dxCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.DeltaY)
                {
                    topBar.AddDataItem(m_dyCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.DeltaZ)
                {
                    topBar.AddDataItem(m_dzCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.measuredSta)
                {
                    topBar.AddDataItem(m_measuredStaCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.measuredOffset)
                {
                    topBar.AddDataItem(m_measuredOffsetCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.designSta)
                {
                    topBar.AddDataItem(m_designStaCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.GradeOffset)
                {
                    topBar.AddDataItem(m_goText);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.ahead)
                {
                    topBar.AddDataItem(m_aheadText);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.inward)
                {
                    topBar.AddDataItem(m_inwardText);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.dualRoadFeatureSegCut)
                {
                    topBar.AddDataItem(m_roadDualSegmentCutCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.dualRoadFeatureSegDsnElv)
                {
                    topBar.AddDataItem(m_roadDualSegmentdesignElevationCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.antennaHeight)
                {
                    topBar.AddDataItem(m_antennaHeightCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.lineOffsetH)
                {
                    topBar.AddDataItem(m_lineHOffsetCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.lineOffsetV)
                {
                    topBar.AddDataItem(m_lineVOffsetCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.surfaceOffset)
                {
                    topBar.AddDataItem(m_surfaceOffsetCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.secondSurfaceOffset)
                {
                    topBar.AddDataItem(m_secondSurfaceOffsetCtrl);
                }
                else if (item == TopbarConfigurationHelper.TopbarItems.fxlText)
                {
                    topBar.AddDataItem(m_fxlTextCtrl);
                }
            }
        }

        /// <summary>
        /// Called when the screen's side bars are built; RemoveLeftBars is its counterpart and
        /// disposes what this creates.
        /// </summary>
        protected override void AddLeftBars()
        {
            // The light bar is created once and reused while it lives; it is added to the form on
            // every call while the map option is on.
            if (MapOptionArgs.ShowLightBar.BoolValue == true)
            {
                if (m_lightBar == null)
                {
                    m_lightBar = m_UIFactory.CreateLightbar();
                }
                m_mainForm.AddLightbar(m_lightBar);
            }

            // Without the AdvancedMeasurement or Measure licence, no left toolbar is shown at all,
            // and the offset buttons are never created.
            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement) ||
                GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure))
            {
                if (m_leftToolBar == null)
                {
                    m_leftToolBar = m_UIFactory.GetToolbar();
                }


                // The stakeout plane button is shown only when the Stakeout licence is also
                // present.
                if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout))
                {
                    if (m_stakeoutPlaneButton == null)
                    {
                        m_stakeoutPlaneButton = m_UIFactory.CreateStakeoutPlanButton();
                        // Click handlers are attached only when a button is first created, so
                        // calling this method again does not stack duplicate handlers.
                        m_stakeoutPlaneButton.Click += new EventHandler(m_stakeoutPlaneButton_Click);
                    }
                    m_leftToolBar.AddControl(m_stakeoutPlaneButton);
                }

                if (m_toggleOffsetPointButton == null)
                {
                    m_toggleOffsetPointButton = m_UIFactory.CreateOffetPointButton();
                    m_toggleOffsetPointButton.Click += new EventHandler(m_toggleOffsetPointButton_Click);
                }
                if (m_offsetPointEditButton == null)
                {
                    // The edit button is created here but not added; RangeOffSetButtons adds it
                    // only while the toggle is pressed.
                    m_offsetPointEditButton = m_UIFactory.CreateOffetPointEditButton();
                    m_offsetPointEditButton.Click += new EventHandler(m_offsetPointEditButton_Click);
                }

                // Only the toggle goes on the toolbar at first, so the bar starts in the unpressed
                // layout.
                m_leftToolBar.AddControl(m_toggleOffsetPointButton);

                m_mainForm.AddLeftbar(m_leftToolBar);
            }
        }

        /// <summary>
        /// Disposes and nulls each control so the next AddLeftBars builds fresh instances and
        /// reattaches their Click handlers.
        /// </summary>
        protected override void RemoveLeftBars()
        {
            base.RemoveLeftBars();

            if (m_lightBar != null)
            {
                m_lightBar.Dispose();
                m_lightBar = null;
            }

            // The stakeout button is released only under the same Stakeout licence check that
            // AddLeftBars uses to create it.
            if (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Stakeout))
            {
                if (m_stakeoutPlaneButton != null)
                {
                    m_stakeoutPlaneButton.Dispose();
                    m_stakeoutPlaneButton = null;
                }
            }

            if (m_offsetPointEditButton != null)
            {
                m_offsetPointEditButton.Dispose();
                m_offsetPointEditButton = null;
            }
            if (m_toggleOffsetPointButton != null)
            {
                m_toggleOffsetPointButton.Dispose();
                m_toggleOffsetPointButton = null;
            }
        }

        /// <summary>
        /// Connects or disconnects the light bar as a cut/fill change listener, after the base
        /// class has done its own subscription work.
        /// </summary>
        protected override void EventSubscription(bool subscribe)
        {
            base.EventSubscription(subscribe);

            if (subscribe == true)
            {
                // With no second design surface loaded, the light bar follows the first cut/fill
                // control; with one loaded, it follows the second, so only one source drives it at
                // a time.
                if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded() == false)
                {
                    if (this.m_cutFill1Ctrl != null)
                    {
                        // When the light bar is off or not yet created, no listener is added, so
                        // subscribing before AddLeftBars leaves the light bar unconnected.
                        if (m_lightBar != null)
                            this.m_cutFill1Ctrl.AddDataItemCutFillChangeListener(m_lightBar);
                    }
                }
                else
                {
                    if (m_cutFill2Ctrl != null)
                    {
                        if (m_lightBar != null)
                            m_cutFill2Ctrl.AddDataItemCutFillChangeListener(m_lightBar);
                    }
                }
            }
            else
            {
                // Unsubscribing checks the surface state again rather than remembering which
                // control was subscribed, so it picks the control matching the current state.
                if (SCS900ShapeObjectDB.Instance.GetSecondDesignSurface().IsLoaded() == false)
                {
                    if (this.m_cutFill1Ctrl != null)
                    {
                        if (m_lightBar != null)
                            this.m_cutFill1Ctrl.RemoveDataItemCutFillChangeListener(m_lightBar);
                    }
                }
                else
                {
                    if (m_cutFill2Ctrl != null)
                    {
                        if (m_lightBar != null)
                            m_cutFill2Ctrl.RemoveDataItemCutFillChangeListener(m_lightBar);
                    }
                }
            }
        }
        #region Offset Points
        /// <summary>
        /// Reads the toggle's pressed state directly, so it requires the toggle button to exist,
        /// which happens only in AddLeftBars under the measure licences.
        /// </summary>
        public bool GetOffsetButtonPressStatus()
        {
            return m_toggleOffsetPointButton.Pressed;
        }
        /// <summary>
        /// Sets the toggle from outside the Click path; when the state is already the requested
        /// one, it returns early and the toolbar is left untouched.
        /// </summary>
        public void SetOffsetButtons(bool pressed)
        {
            if (pressed == m_toggleOffsetPointButton.Pressed)
                return;
            m_toggleOffsetPointButton.Pressed = pressed;
            // Releasing the toggle during dual measurement also ends that mode and clears the
            // flag, so dual measurement never outlives offset mode.
            if (!pressed && m_bIsDualMeasurement)
            {
                #region Stop Dual Measurement
                StopDualMeasurementMode();
                m_bIsDualMeasurement = false;
                #endregion

            }
            RangeOffSetButtons();
        }
        /// <summary>
        /// Brings the toolbar layout into line with the toggle state; both SetOffsetButtons and the
        /// Click handler call this after changing Pressed.
        /// </summary>
        public virtual void RangeOffSetButtons()
        {
            if (GetOffsetButtonPressStatus())
            {
                // Removing the toggle and adding it back after the edit button keeps the toggle in
                // the later position, next to the newly added edit button.
                m_leftToolBar.RemoveControl(m_toggleOffsetPointButton);
                m_leftToolBar.AddControl(m_offsetPointEditButton);
                m_leftToolBar.AddControl(m_toggleOffsetPointButton);
            }
            else
            {
                m_leftToolBar.RemoveControl(m_offsetPointEditButton);
                // Leaving offset mode discards the stored reference point, so the next offset
                // session starts without one.
                m_referencePoint = null;
            }
            m_leftToolBar.RefreshDisplay();
        }

        /// <summary>
        /// A press while pressed turns offset mode off; a press while unpressed runs the
        /// offset-point workflow and turns the mode on only if that workflow succeeds.
        /// </summary>
        protected virtual void m_toggleOffsetPointButton_Click(object sender, EventArgs e)
        {
            if (m_toggleOffsetPointButton.Pressed)
            {
                m_toggleOffsetPointButton.Pressed = false;
                if (m_bIsDualMeasurement)
                {
                    #region Stop Dual Measurement
                    StopDualMeasurementMode();
                    m_bIsDualMeasurement = false;
                    #endregion
                }
            }
            else
            {
                if (RunOffsetPointWorkflow() == false)
                {
                    // When the workflow does not succeed, the toggle stays unpressed and the
                    // layout is not rearranged, since nothing changed.
                    return;
                }
                m_toggleOffsetPointButton.Pressed = true;
            }
            RangeOffSetButtons();
        }
        #endregion
    }
}
