/*
 * Builds a workflow panel where the user either types a name for a new roadway or picks an
 * existing road from a combo box, and then prepares the roadway element tables for later steps.
 * OnCreatePanel builds the radio group, fills the combo and a name-to-polyline dictionary from the
 * shape database, and disables the existing-road option when there is nothing to pick. Switching
 * radio options re-initialises the horizontal and vertical element tables held in the workflow
 * data. The combo's clear-all button runs a ClearRoadway workflow on the selected polyline.
 * OnValidateData then checks the name or loads the chosen road, stores the element tables, and
 * sets the overwrite flag and road name parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Drawing;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.FeatureSet.Work;
using Brimeto.SCS900.FeatureSet.Controls.GridsAndGroups;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Interface;
using Brimeto.SCS900.UI.Drawing;

    /// <summary>
    /// This task lets the user create a new roadway or select an existing one.
    /// </summary>
    class RoadCreationTask : WorkflowPanelTask
    {
        /// <summary>
        /// the necessary UI controls.
        /// </summary>
        protected IGCRadioButtonGroupControl RoadModeRadios;
        /// <summary>
        /// Holds the name typed for a new road; it is only read when the create-new option is
        /// selected.
        /// </summary>
        private IGCEditableTextControl m_tbxLayerName;
        /// <summary>
        /// Lists existing road names; each item text is also a key in m_dictionary.
        /// </summary>
        private IGCComboBoxControl m_pickCreated;
        private IGCBitmapButtonControl m_clearAllButton;
        
        /// <summary>
        /// the radio button indexes.
        /// </summary>
        private int m_idxCreateNew;
        /// <summary>
        /// Index returned by AddRadioButton for the select-existing option, used to enable, disable
        /// and compare selections.
        /// </summary>
        private int m_idxCreateExisting;
        /// <summary>
        /// Last selected radio index; RoadModeRadios_ItemClick compares against it so that only a
        /// real change of option resets the tables.
        /// </summary>
        private int m_idxSelectedOption;

        /// <summary>
        /// Maps each combo item text to its polyline so the clear-all handler can pass the polyline
        /// itself to the workflow; it is only filled in OnCreatePanel.
        /// </summary>
        private Dictionary<NLSmartString, IGCPolyline> m_dictionary;

        /// <summary>
        /// the name of the task
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_RoadwayCreationOption; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="args"></param>
        public RoadCreationTask(IWorkflowArgs args) : base(args)
        {
            // Created here rather than in OnCreatePanel, so lookups in btnClearAll_Click work even
            // when no items were added.
            this.m_dictionary = new Dictionary<NLSmartString, IGCPolyline>();
        }

        /// <see cref="WorkflowPanelTask.OnCreatePanel"/>
		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			// create radio button group
			RoadModeRadios = UIFactory.CreateRadioButtonGroupControl();
			m_idxCreateNew = RoadModeRadios.AddRadioButton( SCS900Strings.Item_CreateNewRoadway ); 
			m_tbxLayerName = UIFactory.CreateEditableTextControl();
			m_tbxLayerName.ValueWidthType = UIControlWidthType.Fixed; 
			m_tbxLayerName.LabelText = SCS900Strings.Lbl_RoadName_Abbr;
			m_tbxLayerName.MaxLength = 16;
			// The name text box is shown under the create-new option only.
			RoadModeRadios.AttachControls(m_idxCreateNew, new IGCUIControl[] { m_tbxLayerName });

			m_idxCreateExisting = RoadModeRadios.AddRadioButton( SCS900Strings.Item_SelectExistingRoadway );			
			// Local aliases of the same group and index; the combo is attached to the
			// select-existing option.
			IGCRadioButtonGroupControl rdoRoadFrom = RoadModeRadios;
			int idxRdoRoadFrom = m_idxCreateExisting;
			m_pickCreated = UIFactory.CreateComboBoxControl();
			m_pickCreated.LabelText = SCS900Strings.Lbl_RoadName_Abbr;
            m_pickCreated.WidthType = UIControlWidthType.Fixed;
			// The clear-all button is embedded in the combo and starts a ClearRoadway workflow for
			// the selected road.
			m_clearAllButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.ClearAllButton, false);
			m_clearAllButton.Click += new EventHandler(btnClearAll_Click);
			m_pickCreated.AddBitmapButton(m_clearAllButton);
			rdoRoadFrom.AttachControls(idxRdoRoadFrom, new IGCUIControl[] { m_pickCreated });

			RoadModeRadios.ItemClick += new ItemClickHandler(RoadModeRadios_ItemClick);


            // The road document is read once here to decide whether the select-existing option can
            // be offered.
            IGCShapeRoadDocument roadDoc = SCS900ShapeObjectDB.Instance.GetRoadDoc();

			#region Populate road drawing list
            {
                // populate the combobox list.                 
                if (roadDoc == null || roadDoc .IsSCS900Road() == false)
                {   // disable the menu is the road drawing is missing or is not a SCS900 road
                    RoadModeRadios.EnableRadioButton(m_idxCreateExisting, false);
                }
                else
                {
					int j = 0; // for counting how many item has been added into the combobox.
                    // Polylines are sorted with a case-insensitive comparer before being added, so
                    // the combo lists names alphabetically regardless of case.
                    foreach (IGCPolyline polyline in EnumeratorSorter.SortToArrayList(
                        SCS900ShapeObjectDB.Instance.GetAllRoadPolylines().GetEnumerator(), new CaseInsensitiveStringComparer()))
                    {
                        // Skip any empty roadway polylines.
                        if (!string.IsNullOrEmpty(polyline.ToString()))
                        {
                            // The indexer assignment lets a repeated name replace the earlier
                            // polyline without throwing, while the combo still receives both
                            // items, so both entries map to the last polyline.
                            m_dictionary[polyline.ToSmartString()] = polyline;
                            m_pickCreated.AddItem(polyline.ToSmartString());
                            j++;
                        }
                    }

                    // if no existing roadway was found, disable this option. 
                    if (j == 0)
                    {
                        // A road document can exist while every polyline has empty text; in that
                        // case the option is disabled as well.
                        RoadModeRadios.EnableRadioButton(m_idxCreateExisting, false);
                    }
                }

            }
			#endregion            

            // create the road creation.
            // set as default value for general selection.
            RoadModeRadios.SelectedIndex = m_idxCreateNew;
            // remember the initial selection.
            m_idxSelectedOption = RoadModeRadios.SelectedIndex;

            // add controls
            panel.AddControl(RoadModeRadios);

			return true;
        }

        /// <summary>
        /// track the control state change, 
        /// and reset the element tables when the selection changes.
        /// </summary>
        /// <param name="radioIndex"></param>
        private void RoadModeRadios_ItemClick(int radioIndex)
        {
            // Clicking the already-selected option does nothing; changing option calls Init on
            // both element tables so rows built for the previous mode are not carried into the new
            // one.
            if (m_idxSelectedOption != radioIndex)
            {
                {
                    HalElementTable table = GetData(EnumData.DT_ROADWAY_HAL_ELEMENT_TABLE) as HalElementTable;
                    if (table != null)
                    {
                        table.Init();
                    }
                }
                {
                    ValElementTable table = GetData(EnumData.DT_ROADWAY_VAL_ELEMENT_TABLE) as ValElementTable;
                    if (table != null)
                    {
                        table.Init();
                    }
                }
                m_idxSelectedOption = radioIndex;
            }

        }

        void btnClearAll_Click(object sender, EventArgs e)
        {
            // The workflow is created and run whether or not a road is selected; with no selection
            // or an unknown name, it receives a null alignment.
            IWorkflow clearRoadWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ClearRoadway);

            // The as-cast yields null when nothing is selected or the item is not an
            // NLSmartString.
            NLSmartString roadName = m_pickCreated.SelectedItem as NLSmartString;
            if (roadName != null)
            {
                if (m_dictionary.ContainsKey(roadName))
                {
                    IGCPolyline polyline = m_dictionary[roadName];
                    clearRoadWorkflow.Args.SetData(EnumData.DT_ROADWAY_ALIGNMENT, polyline);
                }
                else
                    clearRoadWorkflow.Args.SetData(EnumData.DT_ROADWAY_ALIGNMENT, null);
            }
            else
                clearRoadWorkflow.Args.SetData(EnumData.DT_ROADWAY_ALIGNMENT, null);

            // On success, whatever alignment the workflow left in its arguments is selected in the
            // combo, and the argument is then cleared so the workflow args no longer hold the
            // polyline.
            if (this.ExecuteWorkflow(clearRoadWorkflow))
            {
                // select the alignment that the workflow left in its arguments.
                IGCPolyline resultPolyline = clearRoadWorkflow.Args.GetData(EnumData.DT_ROADWAY_ALIGNMENT) as IGCPolyline;
                if (resultPolyline != null)
                {
                    m_pickCreated.SelectedItem = resultPolyline.ToSmartString();
                }
                clearRoadWorkflow.Args.SetData(EnumData.DT_ROADWAY_ALIGNMENT, null);
            }
        }

        /// <summary>
        /// validate the required value, and tell if to go ahead, or abort.
        /// </summary>
        /// <see cref="WorkflowPanelTask.OnValidateData"/>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // Set first because several failure paths, such as a failed LoadRoad, return false
            // without a message.
            errorMsg = null;
            IKeyInRoadBuilder recipe;
            {
                // The recipe is optional; when present, Start is called before either branch runs.
                recipe = GetData(EnumData.DT_ROADWAY_KEYIN_RECIPE) as IKeyInRoadBuilder;
            }
            if (recipe != null)
            {
                recipe.Start();
            }

                // create new design is selectd, create roadDesignAlignment shape in database.
                if (RoadModeRadios.SelectedIndex == m_idxCreateNew)
                {
                    // populate main data for later design
                    IElementTable<IHalElement> table = null;
                    // The horizontal table type follows the entry method in KeyInRoadArgs:
                    // BasedOnSegment gives a segment-based table, and any other value gives a
                    // PI-based table.
                    if (KeyInRoadArgs.HalSegmentEntryMethod.IntValue
                        == (int)HalSegmentEntryMethods.BasedOnSegment)
                        table = new SegmentBasedHalElementTable();
                    else
                        table = new PIBasedHalElementTable();

                    ValElementTable valTable = new ValElementTable(
                        (ValSymParabolaMethods)KeyInRoadArgs.ValSymParabolaMethod.IntValue);

                    // change mode:
                    SetData(EnumData.DT_ROADWAY_HAL_ELEMENT_TABLE, table);
                    SetData(EnumData.DT_ROADWAY_VAL_ELEMENT_TABLE, valTable);

                    if (!SCS900ShapeObjectDB.Instance.IsValidRoadAlignmentName(m_tbxLayerName.ValueText.ToString()))
                    {
                        errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Road, 17,
                            SCS900ShapeObjectDB.Instance.ValidRoadChars);
                        return false;
                    }

                    // The duplicate-name check runs only when a road document exists and is an
                    // SCS900 road; otherwise any name that passes the validity check is accepted.
                    IGCShapeRoadDocument roadDoc = SCS900ShapeObjectDB.Instance.GetRoadDoc();
                    if (roadDoc != null)
                    {
                        if (roadDoc.IsSCS900Road())
                        {
                            if (SCS900ShapeObjectDB.Instance.GetRoadByName(m_tbxLayerName.ValueText.ToString()) != null)
                            {
                                // duplicate name
                                errorMsg = SCS900Strings.Msg_RoadNameAlreadyExistsFormat(m_tbxLayerName.ValueText);
                                return false;
                            }
                        }
                    }

                    // A new road is never written over an existing one; the select-existing branch
                    // sets this flag to true instead.
                    SetBoolParamValue(KeyInRoadArgs.OverwriteFlag, false);
                }
                else
                {
                    // Without a recipe, the existing-road branch loads no tables and only sets the
                    // overwrite flag and the road name.
                    if (recipe != null)
                    {
                        // populate data of an exiting design.
                        HalElementTable segmentTable = new SegmentBasedHalElementTable();
                        HalElementTable piTable = new PIBasedHalElementTable();
                        ValElementTable valTable = new ValElementTable(ValSymParabolaMethods.BasedOnPITable);
                        ValElementTable simpleValTable = new ValElementTable(ValSymParabolaMethods.BasedOnSimple);
                        IGCPolyline polyLine = null;
                        bool isXSection = false;
                        {
                            // The polyline is looked up only to learn whether its working
                            // alignment defines cross-sections; isXSection stays false if either
                            // lookup returns null.
                            polyLine = SCS900ShapeObjectDB.Instance.GetRoadByName(m_pickCreated.SelectedItem.ToString());
                            if (polyLine != null)
                            {
                                IGCAlignment tfh = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(polyLine);
                                if (tfh != null)
                                {
                                    isXSection = tfh.IsXSectionDefined;
                                }


                            }
                        }
                        // If loading fails, validation stops with errorMsg still null.
                        if (recipe.LoadRoad(m_pickCreated.SelectedItem.ToString(),
                            isXSection, segmentTable, piTable, valTable, simpleValTable) == false)
                        {
                            return false;
                        }
                        // Marks a mismatch between the loaded road's settings and the current
                        // KeyInRoadArgs, which triggers a warning before continuing.
                        bool dialogShowed = false;
                        {
                            // Any difference in the horizontal entry method counts as a mismatch.
                            if ((int)recipe.GetHalSegmentEntryMethod()
                                != KeyInRoadArgs.HalSegmentEntryMethod.IntValue)
                            {
                                dialogShowed = true;
                            }

                            if (!dialogShowed && (int)recipe.GetValSymParabolaMethod()
                                != KeyInRoadArgs.ValSymParabolaMethod.IntValue)
                            {
                                // Since && binds tighter than ||, a vertical method difference
                                // counts only when the table for the recipe's own method has data.
                                // For example, if the recipe uses BasedOnSimple, the args use the
                                // PI table and simpleValTable is empty, no warning appears.
                                if (recipe.GetValSymParabolaMethod() == ValSymParabolaMethods.BasedOnPITable &&
                                    (!valTable.IsEmptyAlignment()) ||
                                    recipe.GetValSymParabolaMethod() == ValSymParabolaMethods.BasedOnSimple &&
                                    (!simpleValTable.IsEmptyAlignment()))
                                {
                                    dialogShowed = true;
                                }
                            }

                            if (dialogShowed)
                            {
                                // Cancel aborts validation; any other answer continues with the
                                // recipe's settings.
                                if (ShowMessageBox(SCS900Strings.Warning_Road_Setting_Notmatch, MessageBoxType.RetryCancelButtons) == MessageBoxResultType.Cancel)
                                    return false;
                            }
                        }

                        // The stored tables follow the loaded recipe's methods rather than
                        // KeyInRoadArgs, which is why the warning above is shown first.
                        SetData(EnumData.DT_ROADWAY_HAL_ELEMENT_TABLE,
                            recipe.GetHalSegmentEntryMethod() == HalSegmentEntryMethods.BasedOnSegment
                            ? segmentTable as HalElementTable
                            : piTable);
                        // Any vertical method other than BasedOnPITable selects the simple table.
                        SetData(EnumData.DT_ROADWAY_VAL_ELEMENT_TABLE,
                            recipe.GetValSymParabolaMethod() == ValSymParabolaMethods.BasedOnPITable
                            ? valTable 
                            : simpleValTable);
                    }
                    // An existing road is written over, and the road name stored below comes from
                    // the combo selection rather than the text box.
                    SetBoolParamValue(KeyInRoadArgs.OverwriteFlag, true);
                }

                // always store the road name.            
                SetParamValue(KeyInRoadArgs.RoadName, RoadModeRadios.SelectedIndex == m_idxCreateNew ? m_tbxLayerName.ValueText : (NLSmartString)m_pickCreated.SelectedItem);
            
            return true;
        }


        /// <summary>
        /// no action taken.
        /// </summary>
        protected override bool OnAction()
		{
            // All work of this task happens in OnValidateData, so the action step always succeeds.
            return true;
        }

    }
