/*
 * Builds, drives and tears down the on-screen controls of a field-work feature. Activate calls
 * BuildFeatureUi, which creates the Enter, Home and optional feature buttons, status bar, map
 * frames and toolbar, sets the switch-view button, and then attaches the event handlers.
 * HandleKeyDown turns hardware keys and Ctrl chords into button clicks, workflows or virtual
 * hooks. ReleaseControls undoes this: it detaches handlers first, then removes, disposes and nulls
 * the shared control fields so the next build starts fresh.
 */
using System;
using System.Linq;
using Brimeto.SCS900.UI;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.DataModel.EntityManagers.GPS;
using Brimeto.SCS900.GPS_Instrument_Shared.SettingsPages;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.IoC;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Properties;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.GPSOnly.FeatureSet.NonJob.facets;
using Brimeto.SCS900.Configure.SettingsPages;
using Brimeto.SCS900.Utilities;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary> Abstract base for feature sets that involve little or no user input. </summary>
    /// <remarks>This class is intended to include code that is common to many features, like
    /// the shared UI configuration, whilst not having the baggage of the many collection and
    /// data handling methods that make the BaseFeatureSet class so big. A feature extended
    /// from this base can, however, override any methods associated with BaseFeatureSet and
    /// so take upon itself the characteristics of either class, construct dependent.
    /// </remarks>
    public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
    {
        private void BuildFeatureUi()
        {
            UIFactory.KillKeyboard();

            m_mainForm.Focus();
            // Paired with ResumeLayout near the end, so all controls added in between are laid out
            // in one pass instead of after each addition.
            m_mainForm.SuspendLayout();

            m_enterKey = m_UIFactory.CreateEnterButton();
            m_mainForm.AddEnterKey(m_enterKey);

            //Top or Bottom items
            m_homeKey = m_UIFactory.CreateHomeButton();        // [Home] menu
            // When m_addFeatureButton is false the field stays null, and every later use
            // (subscription, key handling, disposal) checks for null before touching it.
            m_featureKey = m_addFeatureButton ? m_UIFactory.CreateFeatureButton() : null;

            m_mainForm.AddMenuButtons(m_homeKey, m_featureKey);
            AddTopControls();
            CreateStatusBar();
            AddMapFrames();

            // Switch view button
            if (SupportsSwitchView)
            {
                // Switch-view visibility: on the plan map it is shown only when a current location
                // exists and is 3D; on any other map it is always shown; without
                // SupportsSwitchView it is always hidden. For example, plan map with a 2D fix
                // hides it, and a non-plan map shows it even with no fix.
                IGCMap map = this.CurrentMapFrame().Map;
                if (map == MapManager.GetPlanMap())
                {
                    NLLocation kipLocation = ((IGCMap)MapManager.GetPlanMap()).GetCurrentLocation();

                    if (kipLocation != null && kipLocation.Is3d())
                    {
                        m_mainForm.ShowSwitchViewButton = true;
                    }
                    else
                    {
                        m_mainForm.ShowSwitchViewButton = false;
                    }
                }
                else
                {
                    m_mainForm.ShowSwitchViewButton = true;
                }
            }
            else
            {
                m_mainForm.ShowSwitchViewButton = false;
            }
            // The click handler is attached whatever the visibility, and ReleaseControls sets it
            // back to null.
            m_mainForm.SwitchViewButtonHandler = SwitchViewButton_Click;

            AddLeftBars(); //adds toolbar
            m_mainForm.RefreshDisplay();        // some menus were not showing up correctly
            m_mainForm.InitMapFrames();
            // Must follow the button creation above, because the subscribe path uses m_enterKey
            // and m_homeKey without null checks.
            EventSubscription(true);
            m_mainForm.ResumeLayout();
            // Assigned after layout resumes and the frames are initialised, on whichever frame is
            // current at that moment.
            this.CurrentMapFrame().mapSettingHandler = this.displayMapConfiguration;
        }

        /// <summary>
        /// Attaches (true) or detaches (false) the same set of handlers. Each call with true adds
        /// them again, so it should be balanced by one call with false, as BuildFeatureUi and
        /// ReleaseControls do. The event service is looked up from the service container on each
        /// call and skipped if it resolves to null.
        /// </summary>
        protected virtual void EventSubscription(bool subscribe)
        {
            if (subscribe)
            {
                //Top or Bottom items
                if (m_featureItem != null)
                {
                    m_featureItem.MouseUp += FeatureStatusItemClicked;
                }
                if (m_featureItem1 != null)
                {
                    m_featureItem1.MouseUp += FeatureStatusItemClicked1;
                }

                m_enterKey.Click += new System.EventHandler(this.EnterKeyClicked);
                m_homeKey.Click += new System.EventHandler(this.ShowFeatureMenu);
                //Enable main fuction key
                if (m_featureKey != null)
                {
                    m_featureKey.Click += new System.EventHandler(this.ShowContextMenu);
                }

                m_mainForm.KeyDownActions += HandleKeyDown;

                IEventServicesClient eventServices = m_UIFactory.Application.ServiceContainer.Resolve<IEventServicesClient>();
                if (eventServices != null)
                {
                    eventServices.StatusChanged += new Action<IEventServicesClient>(ApplyEventServiceStatus);
                }
            }
            else
            {
                IEventServicesClient eventServices = m_UIFactory.Application.ServiceContainer.Resolve<IEventServicesClient>();
                if (eventServices != null)
                {
                    // A newly created delegate still removes the one added earlier, because
                    // delegates with the same target and method compare equal.
                    eventServices.StatusChanged -= new Action<IEventServicesClient>(ApplyEventServiceStatus);
                }

                //Top or Bottom items
                if (m_featureItem != null)
                {
                    m_featureItem.MouseUp -= FeatureStatusItemClicked;
                }
                if (m_featureItem1 != null)
                {
                    m_featureItem1.MouseUp -= FeatureStatusItemClicked1;
                }

                m_enterKey.Click -= new System.EventHandler(this.EnterKeyClicked);
                m_homeKey.Click -= new System.EventHandler(this.ShowFeatureMenu);

                //Disable main fuction key
                if (m_featureKey != null)
                {
                    m_featureKey.Click -= new System.EventHandler(this.ShowContextMenu);
                }

                // Detaching needs m_enterKey and m_homeKey to be non-null, so this must run before
                // those fields are disposed and cleared.
                m_mainForm.KeyDownActions -= HandleKeyDown;
            }
        }

        /// <summary>
        /// KeyDown handler for 'Key plus' pressed. +
        /// </summary>
        protected virtual void OnKeyPlus(KeyEventArgs e) { }

        /// <summary>
        /// KeyDown handler for 'Key minus' pressed. -
        /// </summary>
        protected virtual void OnKeyMinus(KeyEventArgs e) { }

        /// <summary>
        /// KeyDown handler for 'Left button' pressed.
        /// </summary>
        protected virtual void OnLeftButton(KeyEventArgs e) { }

        /// <summary>
        /// KeyDown handler for 'Right button' pressed.
        /// </summary>
        protected virtual void OnRightButton(KeyEventArgs e) { }

        /// <summary> Process key presses. </summary>
        private void HandleKeyDown(Object e, KeyEventArgs g)
        {
            // While the stockpile scan timer exists every key is ignored, including the Ctrl
            // chords below, because this return comes before all handling.
            if(m_StockpileScanTimer!=null)
            {
                return;
            }

            // Events already marked handled elsewhere are skipped entirely, Ctrl chords included.
            if(g.Handled == true)
            {
                return;
            }

            switch (g.KeyCode)
            {
                case Keys.Enter:
                    m_enterKey.PerformButtonClick();
                    g.Handled = true;
                    break;
                default:
                    // 49 and 50 are the key values of the top-row digits 1 and 2, so the top-row
                    // digit, the numpad digit and the function key all act as the same button.
                    if(g.KeyValue == 49 || g.KeyCode == Keys.NumPad1 || g.KeyCode == Keys.F1)
                    {
                        m_homeKey.PerformButtonClick();
                        g.Handled = true;
                    }
                    else if(g.KeyValue == 50 || g.KeyCode == Keys.NumPad2 || g.KeyCode == Keys.F2)
                    {
                        if(m_featureKey!=null)
                        {
                            m_featureKey.PerformButtonClick();
                        }
                        // F2 is marked handled even when there is no feature button, so the key is
                        // consumed either way.
                        g.Handled = true;
                    }
                    else if(g.KeyValue == 196 || g.KeyCode == Keys.F3)
                    {
                        // F3 is only consumed for a connected instrument of the S-series check;
                        // otherwise Handled stays false and the key passes on unchanged.
                        if(InstrumentsInterface.TheInstruments.ConnectedToInstrument && InstrumentsInterface.TheInstruments.IsBrimetoSSeriesInstrument())
                        {
                            if (InstrumentsInterface.TheInstruments.IsConnectionLost())
                            {
                                if (InstrumentsInterface.TheInstruments.IsInRemoteMode())
                                {
                                    m_UIFactory.ShowErrorMessage(SCS900Strings.Err_LostConnectionRemote);
                                }
                                else
                                {
                                    m_UIFactory.ShowErrorMessage(SCS900Strings.Err_LostConnectionWithInstrument);
                                }
                            }
                            else
                            {
                                IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_GetLaserTarget);
                                ExecuteWorkflow(wf);
                            }
                            g.Handled = true;
                        }
                    }
                    else if (g.KeyCode == Keys.Add)
                    {
                        // Plus, minus, arrows and Escape are passed to virtual hooks, which do
                        // nothing here, and Handled is not set, so an override decides whether to
                        // consume the key.
                        OnKeyPlus(g);
                    }
                    else if (g.KeyCode == Keys.Subtract)
                    {
                        OnKeyMinus(g);
                    }
                    else if(g.KeyCode == Keys.Left)
                    {
                        OnLeftButton(g);
                    }
                    else if (g.KeyCode == Keys.Right)
                    {
                        OnRightButton(g);
                    }
                    else if (g.KeyCode == Keys.Escape)
                    {
                        OnCancel();
                    }
                    break;
            }


            //ctrl + M, new commentary
            if (g.Control && g.KeyCode == Keys.M)
            {
                IWorkflow newCommentary = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_AddCommentary);
                ExecuteWorkflow(newCommentary);
            }
            //ctrl + K, set manual position
            else if (g.Control && g.KeyCode == Keys.K)
            {
                // Manual key-in is only allowed when the GPS is fake or the instrument connection
                // is manual.
                if (GPSInterface.TheReceivers.IsFakeGPS || InstrumentsInterface.TheInstruments.IsManualConnection())
                {
                    IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_SetManualInPos);
                    if (ExecuteWorkflow(wf))
                    {
                        // The location is used only if the workflow reports success and its
                        // arguments actually hold data.
                        if (wf.Args.GetData(String.Empty) != null)
                        {
                            NLLocation location = (NLLocation)wf.Args.GetData(String.Empty);
                            UpdateKeyInPosition(location);
                        }
                    }
                }
            }//ctrl + O, view captured objects.
            else if (g.Control && g.KeyCode == Keys.O)
            {
                IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_ListCapturedObjects);
                ExecuteWorkflow(wf);
            }
            else if (g.Control && g.KeyCode == Keys.T)
            {
                if (InstrumentsInterface.TheInstruments.IsManualConnection())
                {
                    // Toggles the simulated target lock, so repeated Ctrl+T presses alternate
                    // between locked and unlocked.
                    InstrumentsInterface.TheInstruments.SetFakeTsTargetLocked(!InstrumentsInterface.TheInstruments.IsLockedOnTarget());
                }
            }
            else if(g.Control && g.KeyCode == Keys.E)
            {
                // Shows the version resource text with the antenna file version appended directly
                // after it.
                UIFactory.ShowInfoMessage(NLSmartString.FromFixedText(GetResource(SCS900.Resources.SCS900Strings.Version) + Antenna.m_antennaFileVersion));
            }
        }

        /// <summary>
        /// Unsubscribe from Events and release the controls of the feature.
        /// </summary>
        private void ReleaseControls()
        {
            // Handlers are detached first, while the buttons they hang on still exist.
            EventSubscription(false);

            //always remove control bars when exiting the mode.
            RemoveTopControls();
            m_mainForm.RemoveAllControls();
            m_mainForm.RemoveMenuButtons();
            m_mainForm.RemoveStatusBars();
            m_mainForm.SwitchViewButtonHandler = null;

            //top or bottom items
            {
                // Each item is disposed and then nulled, so a second call finds nothing to
                // dispose, and the next BuildFeatureUi creates new buttons rather than reusing
                // disposed ones.
                if (m_ModeItem != null)
                {
                    m_ModeItem.Dispose();
                    m_ModeItem = null;
                }
                if (m_featureItem != null)
                {
                    m_featureItem.Dispose();
                  
                    m_featureItem = null;
                }

                if (m_featureItem1 != null)
                {
                    m_featureItem1.Dispose();
                   
                    m_featureItem1 = null;
                }

                if (m_GpsItem != null)
                {
                    m_GpsItem.Dispose();
                    
                    m_GpsItem = null;
                }

                if (m_NoConnectionItem != null)
                {
                    m_NoConnectionItem.Dispose();
                 
                    m_NoConnectionItem = null;
                }

                if (m_TSItem != null)
                {
                    m_TSItem.Dispose();
                
                    m_TSItem = null;
                }

                if (m_BatteryItem != null)
                {
                    m_BatteryItem.Dispose();
            
                    m_BatteryItem = null;
                }

                if (m_WanItem != null)
                {
                    m_WanItem.Dispose();
            
                    m_WanItem = null;
                }

                // The feature button may never have been created when m_addFeatureButton was
                // false, hence the null check.
                if (m_featureKey != null)
                {
                    m_featureKey.Dispose();
                  
                    m_featureKey = null;
                }

                if (m_homeKey != null)
                {
                    m_homeKey.Dispose();
                   
                    m_homeKey = null;
                }

                if (m_enterKey != null)
                {
                    m_enterKey.Dispose();
                   
                    m_enterKey = null;
                }
            }            

            // These remaining removals run after the control items are disposed, finishing the
            // teardown of temporary objects, toolbar and map frames.
            RemoveTempObjects();
            RemoveLeftBars();
            RemoveMapFrames();
        }

        private void RemoveTopControls()
        {
            m_mainForm.RemoveAllTopControls();
        }

        /// <summary> Activation of the feature.
        ///           Usually involves sending of FeatureChangedMessage to the application
        ///           including the required features UI, map overlays and mouse acceptance
        ///           handling.
        /// </summary>
        /// <param name="pPreviousMode">the Feature activated prior to us.</param>
        /// <returns>True if success.</returns>
        public override bool Activate(IFeature pPreviousMode)
        {
            // The UI is built before anything else, because the battery item is used right after
            // this call and must exist by then.
            BuildFeatureUi();

            // Device battery display is shown only when the GPS is not internal.
            if (IsInternalGps() == false)
            {
                m_BatteryItem.SetDeviceBatteryVisibility(true);
            }
            else
            {
                m_BatteryItem.SetDeviceBatteryVisibility(false);
            }

            //brimeto 92 #893: Restore previous view window state after switch view
            m_bWaitingForRestorePreviousState = true;

            // BeginInvoke queues the restore on the form's message loop, so it runs only after
            // Activate, including base.Activate, has returned and the new UI is in place.
            m_mainForm.BeginInvoke(new Action(RestoreStateOnDismiss));

            // The result of activation is whatever the base class reports. The UI above is already
            // built even if it returns false.
            return base.Activate(pPreviousMode);
        }
    }
}
