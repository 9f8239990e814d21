/*
 * Main-menu click handlers for the field work feature, each one turning a menu choice into a
 * workflow run or a mode change. Most handlers first return at once while m_StockpileScanTimer is
 * non-null, so menu actions do nothing during a stockpile scan. Work is done by creating a
 * workflow from WorkflowManager, filling its Args where needed and passing it to ExecuteWorkflow.
 * Mode-changing handlers also require EnsureJobOpen to succeed before calling SwitchMode. Shared
 * state read or written here includes GlobalData's check objects, the stakeout surface offset
 * settings and the coverage map options.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Resources;


namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
    {
        #region MainMenuActionHandlers

        /// <summary>
        /// Runs the compact-object workflow for one supervisor report template: with no templates
        /// it shows an error, with one it uses it directly, and with two or more the user picks one
        /// from a choice dialog.
        /// </summary>
        private void ChooseSupervisorReport(object sender, EventArgs e)
        {
            // A non-null stockpile scan timer makes this click a no-op; the same guard opens most
            // handlers below.
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            List<string> compactTemplates = RTFDocument.SupervisorReportNames;
            if (compactTemplates.Count == 0)
            {
                UIFactory.ShowErrorMessage(SCS900Strings.Err_NoJournalTemplatesDefined);
                return;
            }
            // Defaulting to the first name lets the single-template case skip the dialog entirely.
            string chosenReport = compactTemplates[0];

            if (compactTemplates.Count > 1)
            {

                IGCSimpleChoiceDialog idlg = UIFactory.CreateSimpleChoiceDialog();
                foreach (string reportName in compactTemplates)
                {
                    idlg.AddChoice(NLSmartString.FromFixedText(reportName));
                }
                // Any result other than OK, such as a cancel, leaves without creating a workflow.
                DialogResult result = idlg.ShowDialog(UIFactory.GetActiveForm().WinForm);
                if (result != DialogResult.OK)
                {
                    return;
                }
                // The choice text is used as the report name for the code attribute lookup, since
                // each choice was built from a template name.
                chosenReport = idlg.Choice.ToString();
            }

            FxlCodeAttribute codeAtrr =
                RTFDocument.GetCodeAttribute(chosenReport);
            // A report without a code attribute is dropped silently, with no message and no
            // workflow.
            if (codeAtrr == null)
            {
                return;
            }
            IWorkflow workflow =
                WorkflowManager.Instance.CreateWorkflow(
                    WORKFLOW_TYPE.COMPACT_OBJECT);

            // The report name and its code attribute travel to the workflow as two separate
            // entries in its argument data.
            workflow.Args.SetData(XorStringDecoder.Decode("qo9sf", 62785),
                chosenReport);
            workflow.Args.SetData(XorStringDecoder.Decode("wdy4n", 62087),
                codeAtrr);
            ExecuteWorkflow(workflow);
        }




        /// <summary>
        /// Before exiting, offers to power down a connected physical GPS receiver, then disconnects
        /// any connected instrument, and finally calls Application.Exit.
        /// </summary>
        private void ExitApplication(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            bool bIsGPSConnected = IsGPSConnected();
            if (bIsGPSConnected)
            {
                // Fake GPS and NMEA sources skip the power-down question; answering No leaves the
                // receiver on but the application still exits.
                if (GPSInterface.TheReceivers.IsFakeGPS == false && GPSInterface.TheReceivers.IsUsingNmea() == false)
                {
                    MessageBoxResultType confirmResult =
                        m_UIFactory.ShowMessageBox(SCS900Strings.Msg_ConfirmPowerReceiverDown, MessageBoxType.YesNo);

                    if (confirmResult == MessageBoxResultType.Yes)
                    {
                        PowerDownDevice();
                    }
                }
            }
            if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                // The disconnect workflow runs before Application.Exit, and its result is not
                // checked, so the exit goes ahead whatever the workflow returns.
                IWorkflow disconnectWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.DISCONNECT_INSTRUMENT);
                ExecuteWorkflow(disconnectWorkflow);
            }

            System.Windows.Forms.Application.Exit();
        }

        /// <summary>
        /// Method invoked when workflow menu creation clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ChangeStakeObject(object sender, EventArgs e)
        {
            // Virtual so derived features can replace the menu action; the base version just
            // switches to the stake-object mode.
            SwitchToStakeObjectMode(sender, e);
        }

        private void SwitchToStakeObjectMode(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            // Without an open job the current mode is kept.
            if (!EnsureJobOpen())
            {
                return;
            }

            // Stake-object mode corresponds to the EDIT_DESIGN feature type.
            SwitchMode(FEATURE_TYPE.EDIT_DESIGN);

        }

        /// <summary>
        /// Method invoked when workflow menu change check object clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void ChangeCheckObject(object sender, EventArgs e)
        {
            SelectCheckObject(sender, e);
        }

        /// <summary>
        /// Requires an open job and at least one utility run polyline, then runs the road
        /// inspection workflow and, on success, enters EDIT_CHECK with the resulting active
        /// inspection object.
        /// </summary>
        private void SelectCheckObject(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            if (!EnsureJobOpen())
            {
                return;
            }
            int numUilityLine = SCS900ShapeObjectDB.Instance.GetAllUtilityRunPolylines().Count;
            // With zero utility run polylines the user gets an error and nothing else changes.
            if (numUilityLine <= 0)
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_UtilityNetworkNeededForFeature);
                return;
            }

            // Both globals start from the current active object so the workflow sees them equal;
            // the explicit casts throw InvalidCastException if the active object is not an
            // IGCShapeObject, while null passes through as null.
            GlobalData.LastCheckObject = (IGCShapeObject)SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject;
            GlobalData.NewCheckObject = (IGCShapeObject)SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject;


            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CREATE_ROAD_INSPECTION);
            workflow.ShouldShowPreLoadDialog = true;
            // If the workflow returns false, the globals keep the pre-workflow object and the mode
            // is not changed.
            if (!ExecuteWorkflow(workflow))
            {
                return;
            }

            // new check(point) is updated.
            IGCUtilityObject activeObject = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject;
            GlobalData.LastCheckObject = (IGCShapeObject)activeObject;
            GlobalData.NewCheckObject = (IGCShapeObject)activeObject;

            SwitchMode(FEATURE_TYPE.EDIT_CHECK);
        }


        private void SwitchToDefaultMode(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            if (!EnsureJobOpen())
            {
                return;
            }

            // The default mode is the CREATE_OBJECT feature type.
            SwitchMode(FEATURE_TYPE.CREATE_OBJECT);
        }

        protected virtual void definePlaneClicked(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            // Unlike the mode switches, defining a plane does not require an open job.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.DEFINE_PLANE);
            workflow.ShouldShowPreLoadDialog = true;
            if (!ExecuteWorkflow(workflow))
            {
                return;
            }
        }

        protected virtual void avoidanceZoneSettingsClicked(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
           // No job check is made before the avoidance line settings workflow.
           IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.AVOIDANCE_LINE_SETTINGS);
           ExecuteWorkflow(workflow);
        }

        protected virtual void stakeoutNewStation(object sender, EventArgs e)
        {

        }


        #endregion
        protected virtual void stakeoutSettingsMenuClicked(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            // The workflow's return value is ignored; settings changes take effect through the
            // workflow itself.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_SETTINGS);
            ExecuteWorkflow(workflow);
        }

        protected virtual void surfaceOffsetMenuClicked(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }

            // The offset value and type are captured before the workflow so that a change can be
            // detected afterwards.
            double oldOffset = StakeoutSettingArgs.SurfaceOffset.DoubleValue;
            int oldOffsetType = StakeoutSettingArgs.SurfaceOffsetType.IntValue;

            IWorkflow changeHeightLevelWorkFlow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.STAKEOUT_SURFACEOFFSET_ZERO);
            bool success = ExecuteWorkflow(changeHeightLevelWorkFlow);

            // A failed or cancelled workflow leaves elevations and the coverage map untouched.
            if (!success)
            {
                return;
            }

            //figure height level from setting it's changed by the user.
            double offset = StakeoutSettingArgs.SurfaceOffset.DoubleValue;
            int offsetType = StakeoutSettingArgs.SurfaceOffsetType.IntValue;

            // Exact comparison: changing the offset from 0.0 to 0.1, or changing only the type,
            // triggers the updates, while re-entering the same values skips them.
            if (offset != oldOffset || offsetType!=oldOffsetType)
            {
                // The coverage map arguments are flagged for an elevation update and their last
                // computed design name is cleared.
                WorkflowArgsQuickModifier computeCovMapArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(ComputeCoverageMapArgs));

                computeCovMapArgs.SetBoolValue(MapOptionArgs.CVMap_NeedUpdateElevation, true);

                computeCovMapArgs.SetValue(
                   MapOptionArgs.CVMap_LastComputedDesignName, NLSmartString.Empty);

                // Design elevations are recomputed with the new offset before any coverage map is
                // computed from them.
                SCS900ShapeObjectDB.Instance.UpdateDesignElevations();

                // The coverage map is recomputed only while the grid is shown, using the plan map
                // as its target.
                if (MapOptionArgs.ShowGrid.BoolValue)
                {
                    IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.COMPUTE_COVERAGE_MAP);

                    workflow.Args.SetData(XorStringDecoder.Decode("", 62492),
                        MapManager.GetPlanMap());

                    // If the coverage map workflow fails, the hinge location update below is
                    // skipped as well.
                    if (!ExecuteWorkflow(workflow))
                    {
                        return;
                    }
                }
              
                UpdateHingeLocation();
            }
          
        }

        /// <summary>
        /// Does nothing in the base class; derived features can override it to react to a changed
        /// surface offset.
        /// </summary>
        protected virtual void UpdateHingeLocation()
        {
        }

        /// <summary>
        /// Carries no stockpile scan guard of its own; the click handler below checks before
        /// calling it.
        /// </summary>
        protected virtual void DoStakeoutLineSettings()
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.LINE_STAKEOUT_SETTING);
            ExecuteWorkflow(workflow);
        }

        private void OnStakeoutLineSettingsClicked(object sender, EventArgs e)
        {
            if( m_StockpileScanTimer != null )
            {
                return;
            }
            DoStakeoutLineSettings();
        }

        /// <summary>
        /// Builds a COGO pop-up menu filtered by license: Measure or Stakeout adds three items,
        /// Roading adds one, and with none of these licensed an empty menu is still displayed.
        /// </summary>
        private void ShowCogoMenu(object sender, EventArgs e)
        {
            if (m_StockpileScanTimer != null)
            {
                return;
            }
            List<IGCMenuItem> menuList = new List<IGCMenuItem>();

            IGCLicense theLicense = GCDocumentManager.Instance.Application;
            // The Measure and Stakeout checks are combined, so holding either licence is enough
            // for the three items.
            if (theLicense.VerifyLicensedForModule(SCS900AppModules.Measure)
                || theLicense.VerifyLicensedForModule(SCS900AppModules.Stakeout))
            {
                // EDIT VOLUME DATA
                IGCMenuItem editVolDataItem = m_UIFactory.CreateMenuItem(SCS900Strings.Menu_VolumeEditData,
                                                                      XorStringDecoder.Decode("uffaa", 58528),
                                                                      (int) MENU_GROUP_ID.MAIN,
                                                                      ExecuteCogoSelectionWorkflow);
                menuList.Add(editVolDataItem);

                // COGO
                IGCMenuItem cogoItem = m_UIFactory.CreateMenuItem(SCS900Strings.Menu_CreatePtsAndLines,
                                                                      XorStringDecoder.Decode("1pe16", 60213),
                                                                      (int) MENU_GROUP_ID.COGO,
                                                                      RunCogoSettingsWorkflow);
                menuList.Add(cogoItem);

                // POINT MANAGER
                IGCMenuItem pointManagerItem = m_UIFactory.CreateMenuItem(SCS900Strings.Menu_PointManager,
                                                                          XorStringDecoder.Decode("ia8l0", 58337),
                                                                          (int) MENU_GROUP_ID.MAIN,
                                                                          pointManagerClicked);
                menuList.Add(pointManagerItem);
            }
            if (theLicense.VerifyLicensedForModule(SCS900AppModules.Roading))
            {
                // KEY IN ROADS
                IGCMenuItem keyInRoadItem = m_UIFactory.CreateMenuItem(SCS900Strings.Menu_KeyInRoads,
                                                                      XorStringDecoder.Decode("1xh0w", 58839),
                                                                      (int) MENU_GROUP_ID.MAIN,
                                                                      RunReferenceLineWorkflow);
                menuList.Add(keyInRoadItem); 
            }

            // Items appear in the order added: edit volume data, COGO, point manager, then key-in
            // roads.
            m_mainForm.DisplayMenu(menuList.ToArray(), SCS900Strings.Menu_COGO, true);
        }

    }
}
