/*
 * Runs a road-template editing task on top of the road deflection workflow. A third top control
 * shows the current template name with next, previous and delete buttons. The task moves between
 * template stations and starts a cross-section point data workflow to edit the template at the
 * current station. A RoadTemplateSelectionModel, built in CreateSelectionModel around the key-in
 * data source and cached in OnInit, holds the alignment, station and template state that every
 * handler reads. The bar's buttons are created in OnUpdateThirdTopControl, and
 * RefreshStationDisplay keeps their visibility in step with the model.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    internal class RoadTemplateWorkflow : RoadDeflectionTask
    {
        /// <summary>
        /// Reports three top controls; the third is the template bar that OnUpdateThirdTopControl
        /// fills.
        /// </summary>
        protected override int NumberOfTopControls => 3;
        /// <summary>
        /// Always true, so the base task treats this workflow as having a cross-section button.
        /// </summary>
        protected override bool HasXSectionButton() {
            return true;
        }
        
        /// <summary>
        /// Set the first row text of the workflow
        /// </summary>
        protected override NLSmartString InitFirstRowText { get => SCS900Strings.Task_CreateEditTemplate; }

        /// <summary>
        /// Template bar controls, including a spacer bitmap between next and previous. Each is
        /// created on first use in OnUpdateThirdTopControl, reused on later rebuilds and set to
        /// null in OnDestroy, so other methods null-check them before use.
        /// </summary>
        private IGCStaticTextControl m_stcTemplateInfo;
        private IGCBitmapButtonControl m_bbuNext;
        private IGCBitmapButtonControl m_bbuNextD;
        private IGCBitmapButtonControl m_bbuPrev;
        private IGCBitmapButtonControl m_bbuPrevD;
        private IGCBitmapControl m_bmTemplateSpacer;
        private IGCBitmapButtonControl m_bbuDelete;
        /// <summary>
        /// Set true once OnUpdateThirdTopControl has filled the bar for a loaded alignment and
        /// false when there is no alignment; while true, UpdateMapAlignment returns before
        /// refreshing template stations or re-enabling view switching.
        /// </summary>
        private bool m_bInserting;
        /// <summary>
        /// Template data source that OnAction activates for the current road, alignment and station
        /// and hands to the editing workflow; the same instance is given to the selection model.
        /// </summary>
        private IKeyInRoadTemplateEditor m_dataSource;
        /// <summary>
        /// DataModel cast to RoadTemplateSelectionModel in OnInit; it is null if the data model is
        /// another type, and the methods here use it without a null check.
        /// </summary>
        private RoadTemplateSelectionModel m_template;

        /// <summary>
        /// Constructor of RoadTemplateWorkflow
        /// </summary>
        /// <param name="argsInput">IWorkflowArgs object which contains the workflow arguments</param>
        public RoadTemplateWorkflow(Brimeto.SCS900.Framework.Workflow.IWorkflowArgs argsInput) : base(argsInput)
        {
            // The key-in template editor is the default source; CreateSelectionModel passes this
            // same instance into the model.
            m_dataSource = new KeyInProTemplateEditor(); //default data source
        }

        /// <summary>
        /// Adds help entries only for the enabled template buttons that are visible; the disabled
        /// next and previous placeholders get no entry.
        /// </summary>
        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            EntryItemList<NLSmartBitmap> listHelpItems = base.GetHelpIconList();

            if (IsTopControlVisible(m_bbuNext))
            {
                listHelpItems.AddToTop(m_bbuNext.Image, SCS900Strings.Lbl_GoToNextTemplatePosition, default(UIBitmapButton));
            }
            if (IsTopControlVisible(m_bbuPrev))
            {
                listHelpItems.AddToTop(m_bbuPrev.Image, SCS900Strings.Lbl_GoToPreviousTemplatePosition, default(UIBitmapButton));
            }
            if (IsTopControlVisible(m_bbuDelete))
            {
                listHelpItems.AddToTop(m_bbuDelete.Image, SCS900Strings.Lbl_DeleteTemplateAtPosition, default(UIBitmapButton));
            }

            return listHelpItems;
        }

        protected override AlignmentSelectionModel CreateSelectionModel() {
            // The model shares the workflow's data source and the shape object database instance,
            // so edits made through the data source are what the model reloads.
            return new RoadTemplateSelectionModel(m_dataSource, SCS900ShapeObjectDB.Instance);
        }

        protected override void OnInit()
        {
            base.OnInit();
            ShouldShowSettingButton = false;

            // Cached after base.OnInit, which is where the data model is expected to be in place.
            m_template = DataModel as RoadTemplateSelectionModel;

            m_bInserting = false;
        }

        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);

            // The model gets the map control only after the base has set up the map.
            m_template.CurrentMapControl = this.CurrentMapControl;

            // View switching stays off until UpdateMapAlignment finds an alignment while the bar
            // is not yet built.
            this.DisableSwitchView();
        }

        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            IGCAlignment halignment = m_template.Alignment;
            // With no alignment nothing is added to the third top control and the inserting flag
            // is cleared, so the next UpdateMapAlignment runs its full refresh.
            if (halignment == null)
            {
                m_bInserting = false;
                return;
            }

            string strTemplateName = m_template.TemplateName;
            if (m_stcTemplateInfo == null)
            {
                m_stcTemplateInfo = UIFactory.CreateStaticTextControl();
            }

            // A null template name shows the no-templates label; otherwise the name is shown as
            // fixed text.
            m_stcTemplateInfo.StaticText = (strTemplateName == null) ? SCS900Strings.Lbl_NoTemplates : NLSmartString.FromFixedText(strTemplateName);

            topControl.AddLeftControl(m_stcTemplateInfo);

            if (m_bbuNext == null)
            {
                m_bbuNext = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Next);
                m_bbuNext.Click += m_bbuNext_Click;
                // Visibility is set only when the button is created; later changes come from
                // RefreshStationDisplay. The enabled button and its disabled twin form a pair with
                // exactly one visible.
                m_bbuNext.Visible = m_template.HasNextTemplate;
            }
            topControl.AddRightControl(m_bbuNext);

            if (m_bbuNextD == null)
            {
                m_bbuNextD = UIFactory.CreateBitmapButtonControl(UIBitmapButton.NextD);
                m_bbuNextD.Visible = !m_template.HasNextTemplate;
                // Disabled placeholder shown when there is no next template; it has no click
                // handler and clicks are off.
                m_bbuNextD.ClickEnabled = false;
            }
            topControl.AddRightControl(m_bbuNextD);

            if (m_bmTemplateSpacer == null)
            {
                m_bmTemplateSpacer = UIFactory.CreateBitmapControl();
                m_bmTemplateSpacer.SetBitmap(SCS900Bitmaps.TemplateSpacer, true, "");
            }
            topControl.AddRightControl(m_bmTemplateSpacer);

            if (m_bbuPrev == null)
            {
                m_bbuPrev = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Prev);
                m_bbuPrev.Click += m_bbuPrev_Click;
                m_bbuPrev.Visible = m_template.HasPrevTemplate;
            }
            topControl.AddRightControl(m_bbuPrev);

            if (m_bbuPrevD == null)
            {
                m_bbuPrevD = UIFactory.CreateBitmapButtonControl(UIBitmapButton.PrevD);
                m_bbuPrevD.Visible = !m_template.HasPrevTemplate;
                m_bbuPrevD.ClickEnabled = false;
            }
            topControl.AddRightControl(m_bbuPrevD);

            if (m_bbuDelete == null)
            {
                m_bbuDelete = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Delete);
                m_bbuDelete.Click += m_bbuDelete_Click;
            }
            // Unlike next and previous, delete visibility is recomputed on every rebuild: it shows
            // only when the current station has a template name.
            m_bbuDelete.Visible = (strTemplateName != null);
            topControl.AddRightControl(m_bbuDelete);

            m_bInserting = true;
        }

        /// <summary>
        /// Removes the template at the current station, refreshes the bar and cross-section for the
        /// model's station, forces a data update, then flags the cross-section info for update.
        /// </summary>
        void m_bbuDelete_Click(object sender, System.EventArgs e)
        {
            //delete the template
            m_template.RemoveTemplateStation();

            //update door control
            this.RefreshStationDisplay(m_template.StationPoint);

            //update
            OnUpdateData();

            //update appearance
            SetData(XSEC_INFO_UPDATE, true);
        }

        /// <summary>
        /// With no alignment, view switching is disabled and the cross-section map is cleared
        /// before the base redraw.
        /// </summary>
        protected override void UpdateMapAlignment()
        {
            IGCAlignment halignment = m_template.Alignment;
            if (halignment == null)
            {
                //disable the road info bar button to switch the view mode of the info bar
                this.DisableSwitchView();

                IGCXSectionMap map_xsection = MapManager.GetXSectionMap();
                // Typed local so that null is passed as an IGCXSection.
                IGCXSection xsection = null;
                map_xsection.SetXSection(xsection);
            }

            base.UpdateMapAlignment();

            // No alignment after the base update: the top controls are rebuilt, which leaves the
            // template bar empty, and template stations are not refreshed.
            if (m_template.Alignment == null)
            {
                //no alignment, go back to the original state
                this.UpdateTopControls(TopControlType.OneRoadInfoControlAndButtons);
                return;
            }

            // Once the bar has been built for an alignment, the template station refresh, switch
            // enabling and top-control rebuild are skipped.
            if (m_bInserting)
            {
                return;
            }

            m_template.RefreshTemplateStations();

            //re-enable the road info bar button to switch the view mode of the info bar
            this.EnableSwitchView();

            this.UpdateTopControls(TopControlType.OneRoadInfoControlAndButtons);
        }

        private void m_bbuPrev_Click(object sender, System.EventArgs e)
        {
            this.ProcessPrevAction();
        }
        private void m_bbuNext_Click(object sender, System.EventArgs e)
        {
            this.ProcessNextAction();
        }

        /// <summary>
        /// Does nothing when the model reports no next template station. Otherwise it refreshes the
        /// display for the new station and forces a data update. In fully zoomed map mode it
        /// re-applies the full zoom after the move.
        /// </summary>
        private void ProcessNextAction()
        {
            if (!m_template.GoToNextTemplateStation()) return;

            //update map position
            this.RefreshStationDisplay(m_template.StationPoint);

            //force RTF and UDM update
            OnUpdateData();

            if (CurrentMap.MapMode == eMapViewMode.FULLYZOOMED)
            {
                CurrentMap.ZoomFull();
            }
        }

        /// <summary>
        /// Mirror of ProcessNextAction for the previous template station.
        /// </summary>
        private void ProcessPrevAction()
        {
            if (!m_template.GoToPreviousTemplateStation()) return;

            //update map position
            this.RefreshStationDisplay(m_template.StationPoint);

            //force RTF and UDM update
            OnUpdateData();

            if (CurrentMap.MapMode == eMapViewMode.FULLYZOOMED)
            {
                CurrentMap.ZoomFull();
            }
        }

        /// <summary>
        /// The left key moves to the previous template station and the right key to the next; both
        /// mark the key as handled.
        /// </summary>
        protected override void OnLeftButton(System.Windows.Forms.KeyEventArgs e)
        {
            ProcessPrevAction();
            e.Handled = true;
        }

        protected override void OnRightButton(System.Windows.Forms.KeyEventArgs e)
        {
            ProcessNextAction();
            e.Handled = true;
        }

        /// <summary>
        /// After the base refresh, updates delete visibility, the cross-section map, the template
        /// text and the next/previous pairs. It rebuilds the top controls only if the text or a
        /// pair actually changed. The disabled twins are used without a null check because they are
        /// created alongside their enabled buttons.
        /// </summary>
        protected override void RefreshStationDisplay(StationPoint dStation)
        {
            base.RefreshStationDisplay(dStation);

            if (m_bbuDelete != null)
            {
                m_bbuDelete.Visible = (m_template.TemplateName != null);
            }

            IGCXSectionMap map_xsection = MapManager.GetXSectionMap();
            map_xsection.SetXSection(((RoadSelectionModel)SelectionModel).GetXSection());

            bool bUpdated = false;
            if (m_stcTemplateInfo != null)
            {
                // Compares against TemplateInfo, which can differ from the TemplateName text set
                // when the bar was built.
                if (!m_stcTemplateInfo.StaticText.Equals(m_template.TemplateInfo))
                {
                    m_stcTemplateInfo.StaticText = m_template.TemplateInfo;
                    bUpdated = true;
                }
            }

            if (m_bbuNext != null && m_bbuNext.Visible != m_template.HasNextTemplate)
            {
                m_bbuNext.Visible = m_template.HasNextTemplate;
                m_bbuNextD.Visible = !m_template.HasNextTemplate;
                bUpdated = true;
            }

            if (m_bbuPrev != null && m_bbuPrev.Visible != m_template.HasPrevTemplate)
            {
                m_bbuPrev.Visible = m_template.HasPrevTemplate;
                m_bbuPrevD.Visible = !m_template.HasPrevTemplate;
                bUpdated = true;
            }

            //only refresh the top controls when the template info has changed
            if (bUpdated)
            {
                RefreshTopControls(TopControlType.OneRoadInfoControlAndButtons);
            }
        }

        /// <summary>
        /// Accepts a station only inside the alignment, snapping values just past either end when
        /// NLMath.IsZeroStationDistance accepts the gap as zero. Example: with a start of 0 and an
        /// end of 500, an input of 500 is accepted unchanged and 600 is rejected. A value a hair
        /// above 500 that passes the tolerance check becomes exactly 500.
        /// </summary>
        protected override bool ValidateInputStation(ref double dLocation, IGCAlignment halignment)
        {
            if (halignment == null) return false;

            //return false if this is still the orignal position
            if (dLocation == NLConstants.MissingValue)
            {
                return false;
            }

            //alignment start
            if (dLocation < halignment.HalStartStationPoint.Station)
            {
                if (NLMath.IsZeroStationDistance(dLocation - halignment.HalStartStationPoint.Station))
                {
                    dLocation = halignment.HalStartStationPoint.Station;
                }
                else
                {
                    //outside the alignment
                    return false;
                }
            }

            //alignment end
            if (dLocation > halignment.HalEndStationPoint.Station)
            {
                if (NLMath.IsZeroStationDistance(dLocation - halignment.HalEndStationPoint.Station))
                {
                    dLocation = halignment.HalEndStationPoint.Station;
                }
                else
                {
                    //outside the alignment
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Nulling the fields makes the next OnUpdateThirdTopControl create fresh controls.
        /// </summary>
        protected override void OnDestroy()
        {
            //these are created on demand, so release them here
            m_stcTemplateInfo = null;
            m_bbuNext = null;
            m_bbuNextD = null;
            m_bbuPrev = null;
            m_bbuPrevD = null;
            m_bmTemplateSpacer = null;
            m_bbuDelete = null;

            base.OnDestroy();
        }

        /// <summary>
        /// Opens template editing at the current station. Roads that are not SCS900 roads show an
        /// error, and non-Pro or closed alignments return at once. The station's template status is
        /// read before the edit, because it decides what cleanup follows if the editing workflow
        /// does not succeed.
        /// </summary>
        protected override bool OnAction()
        {
            if (!SCS900ShapeObjectDB.Instance.GetRoadDoc().IsSCS900Road())
            {
                ShowErrorMessage(SCS900Strings.Err_NonSCS900RoadNotEditable);
                return false;
            }

            bool bIsTemplateStation = m_template.IsTemplateStation(out _, out _);

            // The editing workflow receives the selection model itself under the template-name
            // key.
            IWorkflow loRoadTemplate = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CROSS_SECTION_POINT_DATA_WORKFLOW);
            loRoadTemplate.Args.SetData(XSecWorkflowArgKeys.PARAM_TEMPLATE_NAME, m_template);

            //get the selected road
            IGCAlignment halignment = m_template.Alignment;
            // The polyline is captured before ReloadRoad, so UpdateStationOrigin acts on this
            // instance rather than one fetched after the reload.
            IGCPolyline ppolyline = halignment.PolyLine;
            ProRoadingAlignment proAlignment = halignment as ProRoadingAlignment;

            if (proAlignment == null)
            {
                return false;
            }
            if (!proAlignment.IsOpen)
            {
                return false;
            }

            // The pre-edit station is kept for UpdateTemplateInfo at the end, whatever the
            // outcome.
            StationPoint oldSPoint = m_template.StationPoint;

            //Step 1: open the data source at the current station and allow the user to edit
            m_dataSource.Activate(proAlignment.RoadID, proAlignment.HalID, m_template.StationPoint.Station);
            // The activated data source is passed under a decoded key; the same key is cleared to
            // null after Deactivate.
            loRoadTemplate.Args.SetData(XorStringDecoder.Decode("", 59667), m_dataSource);

            if (ExecuteWorkflow(loRoadTemplate))
            {
                //Step 2: refresh the road since this road might be a copy of the saved one
                m_template.ReloadRoad();

                //Step 3: since the road is still opened for editing, update the station origin of the road line
                ppolyline.UpdateStationOrigin();

                //Step 4: update the map to display the new road
                UpdateMapAlignment();

                //refresh the template list since template changes may be made
                m_template.RefreshTemplateStations();
            }
            else if (!bIsTemplateStation)
            {
                m_dataSource.DeleteTemplate();

                m_template.ReloadRoad();

                //update the map to display the road
                UpdateMapAlignment();

                m_template.RefreshTemplateStations();
            }
            else
            {
                m_template.ReloadRoad();

                //update the map to display the road
                UpdateMapAlignment();

                m_template.RefreshTemplateStations();

                SCS900Polyline roadLine = SelectionModel.Alignment.PolyLine as SCS900Polyline;
                if (roadLine == null)
                {
                    roadLine = SelectionModel.Alignment.PolyLine.ConvertToPolySeg();
                }
                List<SCS900Polyline> xsectionLines = SelectionModel.Alignment.GetXSectionLines();
                this.SetMapAlignment("l2curve", roadLine, SelectionModel.TangentPoints, xsectionLines);
            }

            // Reached on all three outcomes, so the data source is always deactivated once it has
            // been activated.
            m_dataSource.Deactivate();
            loRoadTemplate.Args.SetData(XorStringDecoder.Decode("", 59667), null);

            m_template.UpdateTemplateInfo(oldSPoint);

            RefreshStationDisplay(m_template.StationPoint);

            OnUpdateData(); //force RTF and UDM update

            // Returns false on every path.
            return false;
        }
    }
}
