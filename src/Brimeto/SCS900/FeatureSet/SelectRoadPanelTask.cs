/*
 * Turns the alignment-line selection task into a road picker, where a road is chosen by tapping
 * the map or from a combo box of named road polylines. The chosen polyline is returned through the
 * workflow args. OnInit takes a RoadSelectionModel, hides the line-editing and other extra
 * controls, and preloads any polyline already stored under the road key. The combo box is built on
 * the first top-control update and maps each display name to its polyline. Its selection feeds the
 * model, and OnNewMapPosition copies the model's current road back into the combo box.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.Base;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Task for selecting a road from the map
    /// </summary>
    internal class SelectRoadPanelTask : AlignmentLineSelectionTask
    {
        #region Properties

        protected override bool ShouldShowKeyboard
        {
            get { return false; }
        }

        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Lbl_TapARoad; }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Created once in OnUpdateSecondTopControl and set to null in OnDestroy, so a later update
        /// builds a new one.
        /// </summary>
        private IGCComboBoxControl m_roadNamesControl;
        /// <summary>
        /// Maps each combo-box entry back to its polyline; it is refilled each time the combo box
        /// is built.
        /// </summary>
        private Dictionary<NLSmartString,IGCPolyline> m_roadsByName;

        private RoadSelectionModel m_roadSelectionModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectRoadPanelTask"/> class.
        /// </summary>
        /// <param name="args">The workflow args.</param>
        public SelectRoadPanelTask(IWorkflowArgs args) : base(args)
        {
            SetActionButtonText(SCS900Strings.Btn_Select);
        }

        /// <summary>
        /// OnInit reads DataModel back as a RoadSelectionModel, so the model needs to come from
        /// this factory.
        /// </summary>
        protected override AlignmentSelectionModel CreateSelectionModel()
        {
            return new RoadSelectionModel();
        }

        #endregion

        #region Overriden methods

        protected override void OnInit()
        {
            base.OnInit();

            m_roadSelectionModel = DataModel as RoadSelectionModel;

            m_roadSelectionModel.ShapeObjectDB = SCS900ShapeObjectDB.Instance;
            m_roadsByName = new Dictionary<NLSmartString, IGCPolyline>();

            m_roadSelectionModel.ShouldShowStation = false;

            ShouldShowHelpButton = false;
            ShouldShowSettingButton = false;

            // Free line picking is turned off and road picking turned on; the new-line, reverse,
            // elevation, undo and reset extras are hidden.
            DisableLineSelection();
            EnableRoadSelection();
            ShowNewLineButton = false;
            ShowReverseLineButton = false;
            ShouldShowElevationOption = false;
            ShouldShowUndoButton = false;
            ShouldShowResetButton = false;

            NLSmartString errorMessage;
            // Preselects a road passed in by the caller; a missing or non-polyline value arrives
            // as null, and the error message is discarded. OK is shown only if the model is then
            // ready to save.
            m_roadSelectionModel.AddNewLine(Args.GetData(FeatureConstants.ROAD_POLYLINE_NAME_KEY) as IGCPolyline, out errorMessage);

            if (m_roadSelectionModel.IsReadyToSave)
            {
                ShowOkButton();
            }

            // Replaces the Select text set in the constructor with Accept.
            SetActionButtonText(SCS900Strings.Btn_Accept);
        }

        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);

            // Refreshes the map alignment after the base map setup has run.
            UpdateMapAlignment();
        }

        protected override void OnDestroy()
        {
            // Dropping the control makes the next OnUpdateSecondTopControl build a new one with
            // its own event subscription.
            m_roadNamesControl = null;
            base.OnDestroy();
        }

        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_roadNamesControl == null)
            {
                m_roadNamesControl = UIFactory.CreateComboBoxControl();
                m_roadNamesControl.WidthType = UIControlWidthType.OneThird;
                m_roadNamesControl.LabelText = SCS900Strings.Lbl_RoadName;

                // With no road chosen yet, a missing-value placeholder heads the list, and OK is
                // hidden below.
                if (m_roadSelectionModel.Alignment == null)
                {
                    m_roadNamesControl.AddItem(NLConstants.NL_MISSING_SMARTSTRING);
                }

                m_roadsByName.Clear();

                // Road polylines are listed in case-insensitive sorted order, and entries whose
                // text is empty are skipped. A duplicate name appears twice in the list, but the
                // map keeps the last polyline.
                foreach (object item in EnumeratorSorter.SortToArrayList(SCS900ShapeObjectDB.Instance.GetAllRoadPolylines().GetEnumerator(), new CaseInsensitiveStringComparer()))
                {
                    var name = item as IGCPolyline;

                    if (string.IsNullOrEmpty(name.ToString()))
                    {
                        continue;
                    }

                    m_roadsByName[name.ToSmartString()] = name;
                    m_roadNamesControl.AddItem(name.ToSmartString());
                }

                if (m_roadSelectionModel.Alignment != null)
                {
                    // The current road is selected before the handler is attached, so this
                    // selection does not trigger RoadNamesChanged.
                    m_roadNamesControl.SelectedItem = NLSmartString.FromFixedText(m_roadSelectionModel.Alignment.Name);
                }
                else
                {
                    ShowOkButton(false);
                }

                m_roadNamesControl.OnSelectedItemChanged += RoadNamesChanged;
            }

            // Runs on every update and adds the same control instance each time.
            topControl.AddLeftControl(m_roadNamesControl);
        }

        private void RoadNamesChanged(object sender, EventArgs e)
        {
            // The placeholder or an unknown entry hides OK. A known name is passed to the model;
            // if the model rejects it, the button state is left as it was.
            var name = m_roadNamesControl.SelectedItem as NLSmartString;

            if (name == null || !m_roadsByName.ContainsKey(name))
            {
                ShowOkButton(false);
                return;
            }

            NLSmartString errorMessage;

            if (!m_roadSelectionModel.AddNewLine(m_roadsByName[name], out errorMessage))
            {
                return;
            }

            ShowOkButton();
            OnUpdateData();
        }

        /// <summary>
        /// After the base handles the position, the combo box is set to the model's road; handled
        /// is set only when that changes the selected name.
        /// </summary>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            base.OnNewMapPosition(loc, ref handled);

            if (m_roadSelectionModel.Alignment == null)
            {
                return;
            }

            NLFixedTextSmartString name = NLSmartString.FromFixedText(m_roadSelectionModel.Alignment.Name);

            if (!m_roadNamesControl.SelectedItem.Equals(name))
            {
                handled = true;
            }

            m_roadNamesControl.SelectedItem = NLSmartString.FromFixedText(m_roadSelectionModel.Alignment.Name);
        }

        protected override bool OnAction()
        {
            // Writes back only the chosen road's polyline, under the same key OnInit reads, so
            // opening the task again preselects it.
            Args.SetData(FeatureConstants.ROAD_POLYLINE_NAME_KEY, m_roadSelectionModel.Alignment.PolyLine);
            return true;
        }

        #endregion
    }
}
