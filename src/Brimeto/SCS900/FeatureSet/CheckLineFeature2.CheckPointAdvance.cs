/*
 * Decides how a line-check feature moves to its next check point and supplies its menus, status
 * items and activation hooks. GetNextCheckPoint builds a point straight away when the
 * fixed-interval setting is on. Otherwise, once a measurement completes the last segment of the
 * active pipe, it may step GlobalData.LastCheckObject to the next object on the active run and
 * launch the run/object selection workflow. CreateCheckPoint builds a LinePtCheckPoint from the
 * pending sync point, or falls back to that same selection workflow. Cancelled workflows restore
 * the previous LastCheckObject, so a failed advance leaves the selection unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Brimeto.Notelib;

using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    internal partial class CheckLineFeature2 : CheckPointFeature, IStakeHelperFeatureClient, IFeature, IAlignmentFeature, ICheckFeature, ICheckLineFeature
    {
        protected override void GetNextCheckPoint()
        {
            // With fixed-interval checking on, the end-of-run test below is skipped entirely.
            bool makeNextPoint = CheckSettingArgs.CheckLineIsFixedInterval.BoolValue;
            if (makeNextPoint)
            {
                CreateCheckPoint();
                return;
            }

            // if the current point is the last one in the run, ask to go to next
            // run before making the new check point.
            bool lastInRun = SCS900ShapeObjectDB.Instance.InspectionDataManager.DoesMeasurementCompleteLastSegmentOfPipe(SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject as IGCUtilityLinePolyline, m_checkPoint.Location);
            if (lastInRun)
            {
                if (m_bShouldAutoAdvance && !m_bAskedForAutoAdvance)
                {
                    // A Yes answer records that the question was asked, turns auto-advance off and
                    // returns without advancing. Any other answer falls through to the advance
                    // below.
                    if (m_UIFactory.ShowMessageBox(SCS900Strings.Info_QueryForAutoAdvance, MessageBoxType.YesNo) == MessageBoxResultType.Yes)
                    {
                        m_bAskedForAutoAdvance = true;
                        m_bShouldAutoAdvance = false;
                        return;
                    }
                }

                if (m_bShouldAutoAdvance)
                {
                    // The previous object is kept so that each cancelled selection workflow can
                    // put it back.
                    IGCShapeObject old = GlobalData.LastCheckObject;
                    IGCUtilityRunPolyline activeRun = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline;
                    if (activeRun != null)
                    {
                        IGCShapeObject next;
                        // LastCheckObject moves only when the run reports a next object. If the
                        // call returns false, the old selection stays in place.
                        if (activeRun.GetNextObject(old, out next))
                            GlobalData.LastCheckObject = next; // reset selection
                        // A non-null next object means the run continues, and the method ends
                        // after the workflow. A null next object means the run is exhausted: a
                        // successful selection clears the current check point and line so the
                        // following point comes from the new choice.
                        if (next != null)
                        {
                            if (SelectRunAndObjectWorkflow() == false)
                                GlobalData.LastCheckObject = old;
                        }
                        else
                        {
                            if (SelectRunAndObjectWorkflow() == true)
                            {
                                m_checkPoint = null;
                                LinePolyline = null;
                            }
                            else
                                GlobalData.LastCheckObject = old;
                            return;
                        }
                    }
                    else
                    {
                        // With no active run, the selection is cleared before the workflow runs
                        // and restored if the workflow returns false.
                        GlobalData.LastCheckObject = null;
                        if (SelectRunAndObjectWorkflow() == false)
                            GlobalData.LastCheckObject = old;
                        return;
                    }
                }
            }
        }

        protected override void stakeoutNewStation(object sender, EventArgs e)
        {
            RefreshStakeoutStation();
        }

        protected virtual void AutoAdvanceStation(bool bIsAdvancingForward)
        {
        }

        protected void CreateCheckPoint()
        {
            SyncDataPoint point = syncPoint;
            if (point != null)
            {
                // UpdateDesignLocation may return null, in which case the sync point's own design
                // location is used unchanged.
                NLLocation offsetDesignLoc = UpdateDesignLocation(point.DesignPoint.Location, point.Point.Location);
                LocationPoint pt1 = new LocationPoint(offsetDesignLoc != null ? offsetDesignLoc : point.DesignPoint.Location, "");
                m_checkPoint = new LinePtCheckPoint(LinePolyline, pt1, point.Point, point.SyncId, point.IssueId);
                SetTargetLocation(m_checkPoint.Location);
                return;
            }

            // Without a pending sync point, reinspection state and fixed-interval mode are reset
            // before asking for a new run and object. When reached from GetNextCheckPoint, this
            // also turns off the mode that led here.
            GlobalData.bIsReinspection = false;

            GlobalData.designPtOnLine = null;

            SetCheckLineFixedInterval(false);

            SelectRunAndObjectWorkflow(true);
        }

        protected override void GetStakeoutFeatureContextMenuItems(List<FeatureSet.BaseFeature.MenuItems> items, ref NLSmartString title)
        {
            title = SCS900Strings.Menu_Check;
        }
        protected override void GetSettingsContextMenuItems(List<FeatureSet.BaseFeature.MenuItems> items)
        {
            base.GetSettingsContextMenuItems(items);
        }

        protected override IGCStatusBarItem GetFeatureStatusItem()
        {
            MeasurementTypeItem = m_UIFactory.CreateCheckFeatureStatusItem(false, m_MeasurementType);
            return MeasurementTypeItem;
        }

        protected override IGCStatusBarItem GetFeatureStatusItem1()
        {
            IGCStatusBarFxlItem item = m_UIFactory.CreateFxlStatusItem();
            // The FXL code is applied only when a report type has been chosen. Otherwise the item
            // is returned without one.
            if (m_sCheckReportType.Value != null)
                item.SetFxlCode(m_sCheckReportType.Value);
            return item;
        }

        public override bool Deactivate(bool bFromWorkflow)
        {
            // Map alignment, temporary objects and the target marker are removed, and the four
            // controls stop flashing, before the base deactivation runs.
            RemoveMapAlignment("");
            RemoveTempObjects();
            SetTargetLocation(NLLocation.GetInvalidLoc());
            m_measuredStaCtrl.FlashBg = false;
            m_designStaCtrl.FlashBg = false;
            m_antennaHeightCtrl.FlashBg = false;
            m_measuredOffsetCtrl.FlashBg = false;

            return base.Deactivate(bFromWorkflow);
        }

        public override bool SelectReferenceAlignmentFromTapAndHold(int iCode, object shObj, NLLocation locTap, bool bPromptForSettings)
        {
            int curCode = iCode;
            int codeHandled = TapHoldHelper.constUnselectRefLine;

            // The unselect code clears the reference line. Any other code tries to select shObj as
            // a polyline, which is null when shObj is not an IGCPolyline.
            if (curCode == codeHandled)
            {
                return HandleClearReferenceLine();
            }

            if (TapHoldHelper.SelectReferenceLine(MapManager, shObj as IGCPolyline, false,
                ExecuteWorkflow, bPromptForSettings, UIFactory))
            {
                return true;
            }

            return false;
        }

        protected override void UpdateHingeLocation()
        {
            UpdateHingeFromStation();
        }

        public override bool Reactivate()
        {
            bool superRet = base.Reactivate();
            if (!superRet)
                return false;
            // Fixed-interval checking resumes only when a reinspection was in progress. Otherwise
            // it is switched off.
            SetCheckLineFixedInterval((GlobalData.bIsReinspection));
            return true;
        }
        public double Station
        {
            get { return DesignStationPoint.Station; }
        }

        private bool ValidateLineElevation()
        {
            // The alignment is 2D, ask if they wish to create a 3D copy,
            // within SCS900, do not alter the original alignment
            bool needs3DLine = (Alignment2.Is2D && CheckSettingArgs.CheckLineElevation.IntValue == 0)
                || CheckSettingArgs.CheckLineElevation.IntValue == 4;
            // A 3D copy is required for setting 0 on a 2D alignment, and for setting 4 regardless
            // of the alignment. Declining the copy, or failing to apply the alignment parameters,
            // makes validation fail.
            if (needs3DLine)
            {
                if (!RequireThreeDLine(true))
                    return false;

                if (!ApplyAlignmentParameters())
                    return false;
            }

            int checkElevation = CheckSettingArgs.CheckLineElevation.IntValue;
            // Settings 1 and 2 only warn when some segments lack grade. Validation still succeeds.
            if (checkElevation == 1 || checkElevation == 2)
                if (!AllSegmentsHaveGrade)
                    m_UIFactory.ShowMessageBox(SCS900Strings.Msg_EntireLineNotOverSurface, MessageBoxType.Warning);

            return true;
        }

        private bool RequireThreeDLine(bool displayMessage)
        {
            IWorkflow wf;
            // The error is shown every time, before the copy-line workflow opens. That workflow is
            // told whether the alignment is 2D and whether to display its own message.
            m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_LineMustBe3D);
            wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_DESIGN_COPY_LINE);
            {
                wf.Args.SetData(DesignCopyLineWorkflowArgs.ARGNAME_SHOW_ELEVATION_INFO, Alignment2.Is2D);
                wf.Args.SetData(DesignCopyLineWorkflowArgs.ARGNAME_DISPLAY_MESSAGE, displayMessage);
                if (!ExecuteWorkflow(wf))
                    return false;
            }
            return true;
        }

        protected virtual bool ChangeSideSlopes(object sender, EventArgs e)
        {
            bool ret = ExecuteWorkflow(WORKFLOW_TYPE.WORKFLOW_DESIGN_CHECKLINE_SIDESLOPES);
            if (!ret)
                return false;

            // Slopes are reinitialised only after the side-slope workflow succeeds, and the hinge
            // is then recomputed from the station. A cancelled workflow leaves both untouched.
            StakeHelper.ReInitSlopes();

            UpdateHingeFromStation();

            return true;
        }

        protected override void DisplayCheckTypeMenuItems()
        {
            bool hasChoices = false;
            CheckReportChooser chooser = new CheckReportChooser();
            chooser.ChoiceDialog = UIFactory.CreateSimpleChoiceDialog();
            // TryGetValue writes m_sDefaultCollectionName even on a miss, leaving it null. The
            // default collection, when found, is listed first.
            if (LinePolyline.AllInspectionCollections.TryGetValue(LinePolyline.InspectionCollectionGuid, out m_sDefaultCollectionName))
                chooser.ChoiceDialog.AddChoice(m_sDefaultCollectionName);

            // Example: with collections A (default), B and C, the dialog lists A, B, C and is
            // shown. With only A, an info message appears and no dialog opens. With none, nothing
            // is shown.
            if (LinePolyline.AllInspectionCollections.Count > 1)
            {
                foreach (KeyValuePair<Guid, NLSmartString> collection in LinePolyline.AllInspectionCollections)
                {
                    // hasChoices becomes true only if some collection name differs from the
                    // default, so duplicates of the default name never open the dialog.
                    if (collection.Value != m_sDefaultCollectionName)
                    {
                        chooser.ChoiceDialog.AddChoice(collection.Value);
                        hasChoices = true;
                    }
                }
            }
            else if (LinePolyline.AllInspectionCollections.Count > 0)
            {
                UIFactory.ShowInfoMessage(SCS900Strings.Info_OnlyOneInspectionCollection);
            }

            if (hasChoices)
            {
                chooser.ChoiceDialog.ShowCloseButton = false;
                chooser.ChoiceDialog.HighlightName = m_sCheckReportType.Value;
                chooser.ChoiceDialog.ShowDialog(UIFactory.GetActiveForm().WinForm);
                if (chooser.ChoiceDialog.Choice != null)
                    m_sCheckReportType = LinePolyline.AllInspectionCollections.FirstOrDefault(chooser.MatchesChoice);
            }

            // The status item is rebuilt so it carries the newly chosen report type. Measurements
            // are then no longer tied to the last report.
            GetFeatureStatusItem1();
            TieMeasurementToLastReport = false;
        }
    }
}
