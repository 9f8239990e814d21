using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Interfaces;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract partial class BaseFieldWorkFeature : BaseFeature, IFeatureUsingReferenceLine
    {
        /// <summary>
        /// Handles the reference line clearing operations:
        /// removes the reference line and forgets the last reference line.
        /// </summary>
        protected virtual bool HandleClearReferenceLine()
        {
            if (GlobalData.HasReferenceAlignment)
            {
                //always clear the reference line.
                GlobalData.ClearReferenceLine(!IsReferenceAlignmentStillInUse);

                GlobalData.LastReferenceLine = null;

                //update the map to not show the reference line
                MapManager.GetPlanMap().SetAlignmentShape(SCS900Resources.klSelectedAlignment, null);

                if (ShouldClearRefLineChangeWorkingAlignment)
                {
                    SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(null);
                    ReComputeCoverageMapOnActivate(null, false);
                }

                var taskLogger = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Log_UnselectReferenceLine, LoggerFlags.Verbose);
                taskLogger.Save();
                return true;
            }

            GlobalData.LastReferenceLine = null;
            return true;
        }

        /// <summary>
        /// Indicates if should clear the working alignment if the reference line is removed.
        /// </summary>
        protected virtual bool ShouldClearRefLineChangeWorkingAlignment { get { return true; } }

        /// <summary>
        /// Derived classes using reference line should return true if the code really needs to hold off on deleting
        /// the reference line even if checked (like defaults, which can be used as a reference line)
        /// </summary>
        protected virtual bool IsReferenceAlignmentStillInUse { get { return false; } }

        /// <summary>
        /// Select the reference alignment or clear the reference alignment.
        /// </summary>
        /// <param name="iCode">taphold action code</param>
        /// <param name="shObj">the reference alignment to select, null if clear the current one</param>
        /// <param name="locTap">current tap location</param>
        /// <param name="bPromptForSettings">indicates whether a prompt for settings is desired when the selection is processed.</param>
        public virtual bool SelectReferenceAlignmentFromTapAndHold(int iCode, object shObj, NLLocation locTap, bool bPromptForSettings)
        {
            if (iCode == TapHoldHelper.constUnselectRefLine)
            {
                return HandleClearReferenceLine();
            }

            bool result = TapHoldHelper.SelectReferenceLine(MapManager, shObj as IGCPolyline, this.ExecuteWorkflow, bPromptForSettings, UIFactory);

            ReComputeCoverageMapOnActivate(null, false);
            return result;
        }

        /// <summary>
        /// Restricts the operation from Tap&Hold based on id and tappedObject.
        /// </summary>
        /// <param name="id">id/ action code</param>
        /// <param name="tappedObject">the shape object</param>
        /// <returns></returns>
        protected virtual bool EnableTapHoldOperation(int id, object tappedObject)
        {
            if (id == TapHoldHelper.constCheckPoint || id == TapHoldHelper.constCheckLine)
            {
                return false;
            }

            if (id == TapHoldHelper.constReinspection)
            {
                return false;
            }

            if (id == TapHoldHelper.constRecheckLine)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the Tap and Hold event
        /// </summary>
        /// <param name="locTap"></param>
        protected virtual void OnTapAndHold(NLLocation locTap)
        {
            IGCMapFrame map = CurrentMapFrame();
            if (map == null)
            {
                return;
            }

            NLLocation currLoc = null;
            if (CurrentMapFrame().Map.MapMode == eMapViewMode.ViewMode3D)
            {
                currLoc = MapManager.GetPlanMap().GetCurrentLocation();
            }

            TapHoldHelper.onTapAndHold(locTap, currLoc, CurrentMapFrame(), m_UIFactory, ProcessTapHold, EnableTapHoldOperation, FilterPointsFromTapAndHold, FilterLinesFromTapAndHold);
        }

        /// <summary>
        /// filter the points if disabled from the data model
        /// </summary>
        /// <param name="points"> the lists of points</param>
        /// <returns> whether this was able to filter the points</returns>
        protected virtual bool FilterPointsFromTapAndHold(List<IGCShapeObject> points)
        {
            for (int index = points.Count - 1; index >= 0; index--)
            {
                IGCUtilityNodePoint up = points[index] as IGCUtilityNodePoint;
                if (up != null)
                {
                    if (!MapOptionArgs.ShowDesignMap.BoolValue)
                    {
                        points.RemoveAt(index);
                        continue;
                    }
                }

                IGCInspectionPoint ip = points[index] as IGCInspectionPoint;
                if (ip == null)
                    continue;

                object dataGrp = ip[PointAttributes.DataGroup];
                if (dataGrp == null)
                    continue;

                if ((jobDataGroup)dataGrp == jobDataGroup.Pavement)
                    points.RemoveAt(index);
            }
            return true;
        }

        /// <summary>
        /// filter the lines that are disabled from the data model
        /// </summary>
        /// <param name="lines"> the list of lines</param>
        /// <returns> whether this was able to filter the points</returns>
        protected virtual bool FilterLinesFromTapAndHold(List<IGCShapeObject> lines)
        {
            for (int index = lines.Count - 1; index >= 0; index--)
            {
                IGCUtilityLinePolyline up = lines[index] as IGCUtilityLinePolyline;
                if (up != null)
                {
                    if (!MapOptionArgs.ShowDesignMap.BoolValue)
                        lines.RemoveAt(index);
                }
            }
            return true;
        }

        public override bool Deactivate(bool bFromWorkflow)
        {
            if (CurrentMapFrame() != null)
            {
                if (SupportsSwitchView)
                {
                    if (!m_bWaitingForRestorePreviousState)
                    {
                        //Saving up the current mode of the feature.
                        GlobalData.SetLastMap(GetSelectedObject(), CurrentMapFrame().Map);
                    }
                }
            }

            ReleaseControls();

            m_isModeActive = false;


            return base.Deactivate(bFromWorkflow);
        }

        public override bool RestorePreviousState()
        {
            m_bWaitingForRestorePreviousState = false;

            IGCMapFrame map = CurrentMapFrame();
            if (map == null)
            {
                return false;
            }

            //Restoring to the previously set mode.
            IGCMap mapBeingRestored = GlobalData.GetLastMap(GetSelectedObject());
            if (mapBeingRestored == null || CurrentMapFrame() == null || !SupportsSwitchView)
            {
                return true;
            }

            CurrentMapFrame().Map.GetTemporaryDB().RemoveAllTempObjects();

            if (mapBeingRestored == MapManager.GetPlanMap())
            {
                m_mainForm.SetSwitchViewButton(true);
                CurrentMapFrame().ChangeToMap(mapBeingRestored);
                CurrentMapFrame().tapAndHoldActionHandler = new Action<NLLocation>(OnTapAndHold);
                m_mainForm.SetViewText(NLSmartString.Empty);
            }
            else if (mapBeingRestored == MapManager.GetXSectionMap())
            {
                m_mainForm.SetSwitchViewButton(false);
                CurrentMapFrame().ChangeToMap(MapManager.GetXSectionMap());
                CurrentMapFrame().tapAndHoldActionHandler = null;
                m_mainForm.SetViewText(NLSmartString.Empty);
            }
            else
            {
                m_mainForm.SetSwitchViewButton(false);
                CurrentMapFrame().ChangeToMap(MapManager.GetVProfileMap());
                CurrentMapFrame().tapAndHoldActionHandler = null;
                m_mainForm.SetViewText(NLSmartString.Empty);
            }
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether in XS view.
        /// </summary>
        protected bool IsInXSView
        {
            get 
            {
                if (CurrentMapFrame() == null)
                {
                    return false;
                }

                return CurrentMapFrame().Map == MapManager.GetXSectionMap();
            }
        }

        /// <summary>
        /// Switches the view from 2D to XS or XS to 2D views.
        /// This is the handler for SwitchView button press.
        /// </summary>
        /// <returns></returns>
        protected virtual bool SwitchView()
        {
            if (CurrentMapFrame() == null)
            {
                return false;
            }

            if (!SupportsSwitchView)
            {
                return false;
            }

            IGCMap mapNow = CurrentMapFrame().Map;
            IGCAlignmentBasedMap mapPlan = MapManager.GetPlanMap();
            if (mapNow == mapPlan)
            {
                //must have a valid position in order to switch to XS view
                if (MapManager.GetPlanMap().GetCurrentLocation() == null || MapManager.GetPlanMap().GetCurrentLocation().IsValid() == false)
                {
                    return false;
                }
            }

            CurrentMapFrame().Map.GetTemporaryDB().RemoveAllTempObjects();

            if (CurrentMapFrame().Map == MapManager.GetPlanMap())
            {
                m_mainForm.SetSwitchViewButton(false);
                CurrentMapFrame().ChangeToMap(MapManager.GetXSectionMap());
                m_mainForm.SetViewText(NLSmartString.Empty);
            }
            else
            {
                m_mainForm.SetSwitchViewButton(true);
                CurrentMapFrame().ChangeToMap(MapManager.GetPlanMap());
                m_mainForm.SetViewText(NLSmartString.Empty);
            }
            
            if (CurrentMapFrame().Map == MapManager.GetPlanMap())
            {
                CurrentMapFrame().tapAndHoldActionHandler = new System.Action<NLLocation>(OnTapAndHold);
            }
            else
            {
                CurrentMapFrame().tapAndHoldActionHandler = null;
            }

            return true;
        }

        /// <summary>
        /// Handles the Switch View button press.
        /// </summary>
        /// <returns></returns>
        protected bool SwitchViewButton_Click()
        {
            return SwitchView();
        }

        /// <summary>
        /// Creates an instance of IGCMapFrame.
        /// </summary>
        /// <param name="map">map to use</param>
        protected virtual IGCMapFrame CreateMapFrame(IGCMap map)
        {
            IGCMapFrame mapFrame = this.m_UIFactory.CreateMapFrame();
            mapFrame.Map = map;
            mapFrame.Location = new System.Drawing.Point(0, 0);

            return mapFrame;
        }

        /// <summary>
        /// Updates the key-in position
        /// </summary>
        /// <param name="newLoc"></param>
        protected virtual void UpdateKeyInPosition(NLLocation newLoc)
        {
            if (GPSInterface.TheReceivers.IsFakeGPS)
            {
                GPSInterface.TheReceivers.UpdateMouseClickedPosition(newLoc);
            }
            else
            {
                InstrumentsInterface.TheInstruments.UpdateMouseClickedPosition(newLoc);
            }
        }

        #region Selecting Utility Run

        /// <summary>
        /// Gets the selected utility run, such as an "extend line", that is associated with the selected utility object
        /// </summary>
        /// <param name="selectedObj">Selected utility object</param>
        /// <returns>The selected utility run, or null if none is found (or cancelled)</returns>
        protected IGCUtilityRunPolyline GetSelectedRun(IGCUtilityObject selectedObj)
        {
            if (selectedObj == null)
            {
                return null;
            }

            List<IGCUtilityRunPolyline> runList = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetRunsOfSelectedObject(selectedObj);

            if (runList.Count > 1)
            {
                // Prompt for selection among the runs
                IGCSimpleChoiceDialog choiceDlg = UIFactory.CreateSimpleChoiceDialog();
                choiceDlg.SetTitle(SCS900Strings.Lbl_SelectUtilityrun);

                for (int count = 0; count < runList.Count; count++)
                {
                    choiceDlg.AddChoice(runList[count]);
                }

                choiceDlg.ShowDialog(UIFactory.GetActiveForm().WinForm);
                IGCUtilityRunPolyline newSelection = (IGCUtilityRunPolyline)choiceDlg.Choice;

                return newSelection;
            }

            if (runList.Count == 1)
            {
                // There is only one run that applies to the target point.  Use it.
                return runList[0];
            }

            // There are no runs that apply to the target point.
            return null;
        }

        #endregion Selecting Utility Run
    }
}
