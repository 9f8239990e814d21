/*
 * Edits a road cross-section template: the top rows take a node code, a horizontal offset and a
 * vertical offset or slope, used to insert a node beside the selected node, plus cut and fill tie
 * slopes. OnInitMap builds a CreateEditRoadTemplateModel from objects shared through GetData,
 * shows its cross-section, and subscribes to the model's node-selection event, which moves the map
 * and refreshes the tie slope fields. Validation takes one of two paths, chosen by
 * m_bSkipRedisplayMessage: during the add-node click only the node inputs are parsed, and
 * otherwise the tie slopes are normalised and written to the model. OnAction saves a modified
 * template through a save workflow, while import, export, copy, delete and arrow-key node stepping
 * are passed to the model.
 */
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet.A3DXS.BCE.Impl;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.Srtm.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    class RoadTemplateEditTask : BaseCogoTask
    {
        /// <summary>
        /// Each UI control field starts null, is created once by the OnUpdate*TopControl method
        /// that places it, is reused when the rows are rebuilt, and is cleared in OnDestroy.
        /// </summary>
        IGCEditableTextControl m_NodeCode;
        IGCBitmapControl m_HOffsetBitmap;
        IGCEditableTextControl m_HOffset;
        IGCBitmapControl m_VOffsetBitmap;
        /// <summary>
        /// Shows the model's fill tie slope as a positive value. It sits in the third row after
        /// m_CutSlopeBitmap.
        /// </summary>
        IGCEnterSlopeControl m_RightSlope;
        IGCBitmapButtonControl m_AddNormalNodeButton;
        IGCBitmapControl m_CutSlopeBitmap;
        /// <summary>
        /// Vertical offset entry for new nodes. It either holds a direct VDist or a slope that
        /// InvalidInput applies to the horizontal offset.
        /// </summary>
        IGCEnterSlopeControl m_LeftSlope;
        IGCBitmapControl m_FillSlopeBitmap;
        /// <summary>
        /// Shows the model's cut tie slope with its sign flipped, so a cut slope of -0.5 appears as
        /// 0.5. OnValidateData flips it back.
        /// </summary>
        IGCEnterSlopeControl m_FillCutSlope;
        /// <summary>
        /// Map location from before the task started. OnDestroy restores it.
        /// </summary>
        NLLocation m_OriginalLoc;
        /// <summary>
        /// Set by InvalidInput and consumed by the add-node click handler.
        /// </summary>
        double m_dHOffset;
        double m_dVOffset;
        string m_sNodeCode;
        /// <summary>
        /// True only while the add-node button handler runs. It makes OnValidateData check the node
        /// inputs instead of the tie slopes.
        /// </summary>
        bool m_bSkipRedisplayMessage;
        CreateEditRoadTemplateModel m_DataModel;
        RoadSelectionModel m_RoadSelectionModel;

        /// <summary>
        /// Three rows: node code, offsets with the add-node button, then cut and fill tie slopes.
        /// </summary>
        protected override int NumberOfTopControls { get { return 3; } }
        protected override eMapViewMode InitMapMode { get { return eMapViewMode.XSECTATIONANDORDINATE; } }
        protected override NLSmartString InitFirstRowText { get { return NLSmartString.Empty; } }
        protected override NLSmartString InitSecondRowText { get { return NLSmartString.Empty; } }

        protected override ICogoModel DataModel { get { return m_DataModel; } }


        public RoadTemplateEditTask(IWorkflowArgs wfArg)
            :base(wfArg)
        {
            m_bSkipRedisplayMessage = false;
        }

        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);

            m_RoadSelectionModel = GetData(CGCDataStringUtility.GeneralDataStrings.kNameRoadSelectionModel) as RoadSelectionModel;

            IKeyInRoadTemplateEditor templatesList = GetData(CGCDataStringUtility.GeneralDataStrings.kNameKeyInRoadTemplateEditor) as IKeyInRoadTemplateEditor;
            m_DataModel = new CreateEditRoadTemplateModel(m_RoadSelectionModel, CurrentMapControl, templatesList);
            // When the model selects a node, OnNewSelectedNodeHandler moves the map to it and
            // refreshes the tie slope fields.
            m_DataModel.OnNewSelectedNode += new CreateEditRoadTemplateModel.OnNewSelectedNodeLocHandler(OnNewSelectedNodeHandler);
            MapManager.GetXSectionMap().SetXSection(m_DataModel.GetXSection());

            // Captured only once. A second OnInitMap would otherwise store the invalid location
            // set on the next line and lose the real one.
            if (m_OriginalLoc == null)
            {
                m_OriginalLoc = map.GetCurrentLocation();
            }
            map.SetCurrentLocation(NLLocation.GetInvalidLoc(), 0.0);
            map.ZoomFull();

            NLLocation selectedLoc;
            m_RoadSelectionModel.GetXSection().XSectionPlane.MapPointOntoXSection(m_DataModel.InitialSelectedLoc, out selectedLoc);

            // Fills the tie slope fields from the model's current values.
            OnUpdateFillCutSlopeControlForCutFill();
        }

        /// <summary>
        /// Puts back the location saved in OnInitMap, then drops the control references so the next
        /// row build creates fresh controls.
        /// </summary>
        protected override void OnDestroy()
        {
            if (CurrentMap != null)
            {
                CurrentMap.SetCurrentLocation(m_OriginalLoc, 0.0);
            }
            m_NodeCode = null;

            m_HOffsetBitmap = null;
            m_HOffset = null;
            m_VOffsetBitmap = null;
            m_RightSlope = null;
            m_AddNormalNodeButton = null;

            m_CutSlopeBitmap = null;
            m_LeftSlope = null;
            m_FillSlopeBitmap = null;
            m_FillCutSlope = null;
        }

        /// <summary>
        /// AddToTop inserts each entry above the previous ones, so the final order is the reverse
        /// of these calls: horizontal offset, vertical offset, add node, cut slope, fill slope,
        /// then the base entries. It needs the second and third rows to be built already.
        /// </summary>
        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            EntryItemList<NLSmartBitmap> baseList = base.GetHelpIconList();
            baseList.AddToTop(m_FillSlopeBitmap.SmartBitmap, SCS900Strings.Lbl_CreateFillTieSlope, new object[] { default(UIBitmapButton) });
            baseList.AddToTop(m_CutSlopeBitmap.SmartBitmap, SCS900Strings.Lbl_CreateCutTieSlope, new object[] { default(UIBitmapButton) });
            baseList.AddToTop(m_AddNormalNodeButton.Image, SCS900Strings.Lbl_CreateNode, new object[] { default(UIBitmapButton) });
            baseList.AddToTop(m_VOffsetBitmap.SmartBitmap, SCS900Strings.Lbl_CreateNodeVerticalOffset, new object[] { default(UIBitmapButton) });
            baseList.AddToTop(m_HOffsetBitmap.SmartBitmap, SCS900Strings.Lbl_CreateNodeHorizontalOffset, new object[] { default(UIBitmapButton) });

            return baseList; 
        }

        /// <summary>
        /// The fill slope is copied as is. The cut slope is negated unless it is MissingValue,
        /// which passes through unchanged so an empty field stays empty.
        /// </summary>
        void OnUpdateFillCutSlopeControlForCutFill()
        {
            double fillSlope, cutSlope;
            bool bOK = m_DataModel.GetCurrentTieSlopes(out fillSlope, out cutSlope);
            
            m_RightSlope.Slope = fillSlope;
            m_FillCutSlope.Slope = cutSlope != NLConstants.MissingValue ? -cutSlope : NLConstants.MissingValue;
        }

        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_NodeCode == null)
            {
                m_NodeCode = UIFactory.CreateEditableTextControl();
                m_NodeCode.LabelText = SCS900Strings.Lbl_NodeCode;
            }
            topControl.AddLeftControl(m_NodeCode);

            AddHelpButton(topControl, UIFactory);
            AddUndoButton(topControl, UIFactory);
        }

        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_HOffsetBitmap == null)
            {
                m_HOffsetBitmap = UIFactory.CreateBitmapControl();
                m_HOffsetBitmap.SetBitmap(SCS900Bitmaps.RoadTemplateHoriOffset, true, SCS900Strings.Lbl_CreateNodeHorizontalOffset);
            }
            topControl.AddLeftControl(m_HOffsetBitmap);

            if (m_HOffset == null)
            {
                m_HOffset = UIFactory.CreateEditableTextControl(true);
                m_HOffset.AutoWidth = 40;
                // Starts at zero, written with the signed display formatter.
                m_HOffset.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISPLAY_WITH_SIGN).ToString(0.0, true);
                m_HOffset.ValueWidthType = UIControlWidthType.MEDIUM;
                m_HOffset.LabeledBy = m_HOffsetBitmap;
            }
            topControl.AddLeftControl(m_HOffset);

            if (m_VOffsetBitmap == null)
            {
                m_VOffsetBitmap = UIFactory.CreateBitmapControl();
                m_VOffsetBitmap.SetBitmap(SCS900Bitmaps.RoadTemplateVertOffset, true, SCS900Strings.Lbl_CreateNodeVerticalOffset);
            }
            topControl.AddLeftControl(m_VOffsetBitmap);

            // Defaults to a VDist of 0 with slope 1 under SlopeAndVDist, so the vertical offset is
            // zero until the user enters one.
            if (m_LeftSlope == null)
            {
                m_LeftSlope = UIFactory.CreateEnterSlopeControl(true, true);
                m_LeftSlope.AutoWidth = 40;
                m_LeftSlope.VDist = 0.0;
                m_LeftSlope.Slope = 1.0;
                m_LeftSlope.SlopeMethodValue = SlopeMethod.SlopeAndVDist;
                m_LeftSlope.LabeledBy = m_VOffsetBitmap;
            }
            topControl.AddLeftControl(m_LeftSlope);

            if (m_AddNormalNodeButton == null)
            {
                m_AddNormalNodeButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.kAddNormalNode);
                m_AddNormalNodeButton.Click += new EventHandler(OnAddCreateNormalNodeButtonClick);
            }
            topControl.AddRightControl(m_AddNormalNodeButton);
        }

        /// <summary>
        /// Returns true when the node inputs can be used, and stores them in m_dHOffset, m_dVOffset
        /// and m_sNodeCode. The horizontal offset is parsed with a MinValidator of 0.0.
        /// </summary>
        bool InvalidInput(out NLSmartString errorMsg)
        {
            errorMsg = null;

            m_dHOffset = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISPLAY_WITH_SIGN, new MinValidator<double>(0.0)).FromString(m_HOffset.ValueText.ToString());
            if (!m_LeftSlope.RecalculateSlope())
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }

            // A direct VDist wins. Otherwise the offset comes from the slope: with a horizontal
            // offset of 2.0 and a slope of 0.02, the vertical offset is 0.04. The absolute value
            // means a negative horizontal offset gives the same result.
            if(m_LeftSlope.VDist != NLConstants.MissingValue)
            {
                m_dVOffset = m_LeftSlope.VDist;
            }
            else
            {
                m_dVOffset = Math.Abs(m_dHOffset) * m_LeftSlope.Slope;
            }

            //check the offset and vertical offset
            if (NLMath.IsZeroDistance(m_dHOffset) && NLMath.IsZeroDistance(m_dVOffset))
            {
                errorMsg = SCS900Strings.Err_NeedNonZeroDistance;
                return false;
            }

            // The node code is read only once both offsets pass.
            m_sNodeCode = m_NodeCode.ValueText.ToString();

            return true;
        }

        /// <summary>
        /// The flag is set before PerformDataValidation so that OnValidateData runs InvalidInput
        /// and not the tie slope path, and it is reset afterwards.
        /// </summary>
        void OnAddCreateNormalNodeButtonClick(object sender, EventArgs e)
        {
            m_bSkipRedisplayMessage = true;
            if (this.PerformDataValidation())
            {
                bool bCreateToRightSide = true;
                // Only a centre-line node has two possible sides. Answering No inserts the node to
                // the left, and any other answer inserts it to the right.
                if (m_DataModel.IsCenterLineNodeSelected())
                {
                    if (ShowYesNoMessage(SCS900Strings.Query_InsertNodeToRight) == MessageBoxResultType.NO)
                    {
                        bCreateToRightSide = false;
                    }
                }
                if (m_DataModel.InsertNodeToSelectedNode(m_dHOffset, m_dVOffset, m_sNodeCode, bCreateToRightSide))
                {
                    // Focus returns to the node code field so the next node can be typed straight
                    // away.
                    m_NodeCode.Focus();
                }
            }
            m_bSkipRedisplayMessage = false;
        }

        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_CutSlopeBitmap == null)
            {
                m_CutSlopeBitmap = UIFactory.CreateBitmapControl();
                m_CutSlopeBitmap.SetBitmap(SCS900Bitmaps.RoadTemplateCutSlope, true, SCS900Strings.Lbl_CreateNodeCutSlope);
            }
            topControl.AddLeftControl(m_CutSlopeBitmap);

            if (m_RightSlope == null)
            {
                m_RightSlope = UIFactory.CreateEnterSlopeControl(true);
                m_RightSlope.AutoWidth = 40;
                m_RightSlope.Slope = NLConstants.MissingValue;
                m_RightSlope.LabeledBy = m_CutSlopeBitmap;
            }
            topControl.AddLeftControl(m_RightSlope);

            if (m_FillSlopeBitmap == null)
            {
                m_FillSlopeBitmap = UIFactory.CreateBitmapControl();
                m_FillSlopeBitmap.SetBitmap(SCS900Bitmaps.RoadTemplateFillSlope, true, SCS900Strings.Lbl_CreateNodeFillSlope);
            }
            topControl.AddLeftControl(m_FillSlopeBitmap);

            if (m_FillCutSlope == null)
            {
                m_FillCutSlope = UIFactory.CreateEnterSlopeControl(true);
                m_FillCutSlope.AutoWidth = 40;
                m_FillCutSlope.Slope = NLConstants.MissingValue;
                m_FillCutSlope.LabeledBy = m_FillSlopeBitmap;
            }
            topControl.AddLeftControl(m_FillCutSlope);

            // Each tie slope field is linked to the other's slope method, in both directions.
            if (m_RightSlope != null && m_FillCutSlope != null)
            {
                m_RightSlope.LinkSlopeMethod(m_FillCutSlope);
                m_FillCutSlope.LinkSlopeMethod(m_RightSlope);
            }
        }

        /// <summary>
        /// Locks the editing fields while the save workflow runs. They are re-enabled only when the
        /// workflow is cancelled; after a successful save they stay disabled.
        /// </summary>
        private void EnableOtherVariables(bool bEnable)
        {
            m_FillCutSlope.Enabled = bEnable;
            m_LeftSlope.Enabled = bEnable;
            m_RightSlope.Enabled = bEnable;
            m_NodeCode.Enabled = bEnable;
            m_HOffset.Enabled = bEnable;
        }

        /// <summary>
        /// An unmodified template finishes at once with true. Otherwise the save workflow gets the
        /// template editor and the current name, returns the chosen name and the answer to its
        /// save-with-model question, and both go to SaveTemplate.
        /// </summary>
        protected override bool OnAction()
        {
            if (!m_DataModel.IsTemplateModified())
            {
                return true;  // not dirty, no save needed.
            }

            EnableOtherVariables(false);

            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.COGO_WORKFLOW_SAVE_ROAD_TEMPLATE_WITH_MODEL);
            wf.Args.SetData(CGCDataStringUtility.GeneralDataStrings.kNameSaveXSectionAsCheck, GetData(CGCDataStringUtility.GeneralDataStrings.kNameKeyInRoadTemplateEditor));
            wf.Args.SetData(CGCDataStringUtility.GeneralDataStrings.kNameXSectionTemplateName, m_DataModel.CurrentTemplateName);

            if (!ExecuteWorkflow(wf))
            {
                EnableOtherVariables(true);
                return false; // cancel workflow
            }

            string tempName = wf.Args.GetData(CGCDataStringUtility.GeneralDataStrings.kNameXSectionTemplateName) as string;
            bool saveQuestion = (bool)wf.Args.GetData(CGCDataStringUtility.GeneralDataStrings.kNameSaveWithModelQuestion);

            //save the template names
            m_DataModel.SaveTemplate(tempName, saveQuestion);

            // Tells the caller through the shared workflow data that the template was saved.
            base.SetData(CGCDataStringUtility.GeneralDataStrings.kNameIsRoadTemplateMofied, true);

            return true;
        }

        /// <summary>
        /// The normal path checks both tie slope fields and turns negative entries positive. For
        /// example, a fill entry of -2 and a cut entry of -3 become 2 and 3, and the model then
        /// receives a fill slope of 2 and a cut slope of -3. MissingValue passes through unchanged.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            if (m_bSkipRedisplayMessage)
            {
                return InvalidInput(out errorMsg);
            }

            if (!m_RightSlope.RecalculateSlopeForTies() || !m_FillCutSlope.RecalculateSlopeForTies())
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }

            if (m_RightSlope.Slope != NLConstants.MissingValue && m_RightSlope.Slope < 0.0)
            {
                // The field is recalculated after its Slope is rewritten, so its other derived
                // values match the new sign.
                m_RightSlope.Slope = -m_RightSlope.Slope;
                m_RightSlope.RecalculateSlopeForTies();
            }

            if (m_FillCutSlope.Slope != NLConstants.MissingValue && m_FillCutSlope.Slope < 0.0)
            {
                m_FillCutSlope.Slope = -m_FillCutSlope.Slope;
                m_FillCutSlope.RecalculateSlopeForTies();
            }

            double fillSlope = m_RightSlope.Slope;
            double cutSlope = m_FillCutSlope.Slope != NLConstants.MissingValue ? -m_FillCutSlope.Slope : NLConstants.MissingValue;

            m_DataModel.SetCurrentTieSlopes(fillSlope, cutSlope);
            // Refreshes the display with the new tie slopes.
            OnUpdateData();

            return true;
        }

        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            base.OnNewMapPosition(loc, ref handled);
            
            // The tie slopes depend on the current position, so the fields are reloaded after
            // every move.
            OnUpdateFillCutSlopeControlForCutFill();
            
            // Marks the move as fully handled here.
            handled = true;
        }

        /// <summary>
        /// A null point is ignored. Otherwise the point is projected onto the cross-section plane
        /// and goes through the same path as a map move, and the view is then zoomed to full
        /// extent.
        /// </summary>
        void OnNewSelectedNodeHandler(NLLocation point)
        {
            if (point == null)
            {
                return;
            }

            NLLocation loc;
            m_RoadSelectionModel.GetXSection().XSectionPlane.MapPointOntoXSection(point, out loc);

            bool handled = false;

            OnNewMapPosition(loc, ref handled);

            CurrentMap.ZoomFull();
        }

        public bool DeleteNode()
        {
            return m_DataModel.DeleteSelectedNode();
        }

        public void CopyLeftToRight()
        {
            m_DataModel.CopyLeftSideToRightSide();
        }

        public void CopyRightToLeft()
        {
            m_DataModel.CopyRightSideToLeftSide();
        }
      
        /// <summary>
        /// The list of existing names is captured before the workflow runs. If the chosen name
        /// matches one of them by exact string comparison, the editor imports that template first.
        /// The model then loads the name's cross-section in every case that was not cancelled.
        /// </summary>
        public void ImportTemplate()
        {

            IKeyInRoadTemplateEditor templatesList = GetData(CGCDataStringUtility.GeneralDataStrings.kNameKeyInRoadTemplateEditor) as IKeyInRoadTemplateEditor;

            List<string> templsts = new List<string>();
            templatesList.GetTemplateList(templsts);

            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.COGO_WORKFLOW_IMPORT_XSECTION);

            wf.Args.SetData(CGCDataStringUtility.GeneralDataStrings.kNameSaveXSectionAsCheck, GetData(CGCDataStringUtility.GeneralDataStrings.kNameKeyInRoadTemplateEditor));


            if (!ExecuteWorkflow(wf))
            {
                return;//users hit 'cancel'.
            }

            string tempName = wf.Args.GetData(CGCDataStringUtility.GeneralDataStrings.kNameXSectionTemplateName) as string;

            foreach (string templ in templsts)
            {
                if (templ.Equals(tempName))
                {
                    templatesList.ImportTemplate(templ);
                    break;
                }
            }

            m_DataModel.ImportTemplateXSection(tempName);
        }

        /// <summary>
        /// A template with only the centre-line node has nothing to export, so an error is shown
        /// instead.
        /// </summary>
        public void ExportTemplate()
        {
            if (m_DataModel.IsCenterLineNodeOnly())
            {
                this.ShowErrorMessage(SCS900Strings.Err_DefineTemplate);
                return;
            }

            
            IKeyInRoadTemplateEditor templatesList = GetData(CGCDataStringUtility.GeneralDataStrings.kNameKeyInRoadTemplateEditor) as IKeyInRoadTemplateEditor;
            
            IWorkflow wf;
            wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.COGO_WORKFLOW_SAVE_ROAD_TEMPLATE);
            wf.Args.SetData(CGCDataStringUtility.GeneralDataStrings.kNameSaveXSectionAsCheck, templatesList);

            wf.Args.SetData(CGCDataStringUtility.GeneralDataStrings.kNameXSectionTemplateName, m_DataModel.CurrentTemplateName);
            if (!ExecuteWorkflow(wf))
            {
                return; // cancel workflow
            }

            string tempName = wf.Args.GetData(CGCDataStringUtility.GeneralDataStrings.kNameXSectionTemplateName) as string;

            m_DataModel.ExportTemplate(tempName);
        }

        /// <summary>
        /// With RoadStationOrientation 0 the left key selects the previous node, and any other
        /// value selects the next node, the mirror of OnRightButton. Setting Handled stops further
        /// processing of the key.
        /// </summary>
        protected override void OnLeftButton(System.Windows.Forms.KeyEventArgs e)
        {
            switch (StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue)
            {
                case 0:
                    m_DataModel.SelectPreviousNode();
                    break;
                default:
                    m_DataModel.SelectNextNode();
                    break;
            }
           
            OnUpdateData();
            e.Handled = true;
        }

        protected override void OnRightButton(System.Windows.Forms.KeyEventArgs e)
        {
            switch (StakeoutRoadSettingWorkflowArgs.RoadStationOrientation.IntValue)
            {
                case 0:
                    m_DataModel.SelectNextNode();
                    break;
                default:
                    m_DataModel.SelectPreviousNode();
                    break;
            }
            OnUpdateData();
            e.Handled = true;
        }
    }
}
