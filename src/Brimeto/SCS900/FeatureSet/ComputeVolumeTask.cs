/*
 * Runs a COGO task in which the user picks boundary lines, then computes a volume through a
 * ComputeVolumeModel. Once the model reports IsReadyToSave, the three top rows switch from the
 * base prompts to a volume-type menu, an elevation or design-offset input, and an expand/shrink
 * scale factor. OnInit creates the model and subscribes to its close-line and volume-type events;
 * OnDestroy unsubscribes, disposes it and drops the cached controls. OnUpdateData rebuilds the
 * rows only when readiness changes. OnValidateData parses the text fields back into the model, and
 * OnSaveData resets it.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Template;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;
using System;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class ComputeVolumeTask : BaseCogoTask
    {
        /// <summary>
        /// Holds the IsReadyToSave value last seen by OnUpdateData, so the top rows are rebuilt
        /// only on a change of readiness and not on every update.
        /// </summary>
        private bool m_forceReset = false;
        /// <summary>
        /// Set only from the shrinkage menu; OnValidateData negates the scale factor when this is
        /// Shrink.
        /// </summary>
        private LineOption m_scaleMode = LineOption.Expand;
        /// <summary>
        /// The control fields stay null until their row is first built, are then reused on every
        /// rebuild, and are cleared in OnDestroy.
        /// </summary>
        private IGCDropDownMenuControl m_volumeTypeMenu = null;
        private IGCEditableTextControl m_verticalOffsetText = null;
        private IGCDropDownMenuControl m_verticalOffsetMenu = null;
        private IGCEditableTextControl m_elevationOffsetText = null;
        private IGCBitmapButtonControl m_listButton = null;
        private IGCDropDownMenuControl m_shrinkageMenu = null;
        private IGCEditableTextControl m_scaleFactorText = null;
        /// <summary>
        /// Exists only between the before-close-line and after-close-line events, and only on
        /// alignment-based maps.
        /// </summary>
        private IGCMapBatchedUpdateDrawing mapDrawer = null;
        /// <summary>
        /// Created in OnInit and disposed in OnDestroy, so it is null outside that span.
        /// </summary>
        private ComputeVolumeModel m_ComputeVolumeModel = null;

        protected override int NumberOfTopControls
        {
            get
            {
                // One row for each of the three OnUpdate*TopControl overrides below.
                return 3;
            }
        }

        protected override NLSmartString InitFirstRowText
        {
            get
            {
                return SCS900Strings.Lbl_ComputeVolume;
            }
        }

        protected override NLSmartString InitSecondRowText
        {
            get
            {
                return SCS900Strings.Lbl_SelectBoundary;
            }
        }

        protected override ICogoModel DataModel
        {
            get
            {
                // Gives the base task access to the model; this is null until OnInit runs.
                return m_ComputeVolumeModel;
            }
        }

        public ComputeVolumeTask(IWorkflowArgs args)
            : base(args)
        {
            this.ShouldShowListButton = false;
            this.ShouldGenerateReportWhenReady = false;

            this.mapDrawer = null;
            this.m_forceReset = false;

            // Point picking is turned off; boundaries come from the line selection enabled in
            // OnInit.
            this.DisablePointSelection();
        }

        protected override void OnInit()
        {
            base.OnInit();
            // Resets per-run state so each init starts in expand mode with no readiness recorded.
            this.m_forceReset = false;
            this.m_scaleMode = LineOption.Expand;
            EnableLineSelection(3u, false);
            IGCJobDocument jobDoc = SCS900ShapeObjectDB.Instance.GetJobDoc();
            // The model is bound to the current job file's name.
            m_ComputeVolumeModel = new ComputeVolumeModel(jobDoc.FileName);
            IDesignSurface designSurface = SCS900ShapeObjectDB.Instance.GetDesignSurface();
            // The design surface is passed on only when it is a TTM; the MeasuredToDesign menu
            // item is added under the same check.
            if (designSurface != null && designSurface.IsTTM())
            {
                m_ComputeVolumeModel.DesignSurface = designSurface;
            }
            if (SCS900ShapeObjectDB.Instance.GetRoadDoc() != null)
            {
                m_ComputeVolumeModel.RoadTMContext = SCS900ShapeObjectDB.Instance.GetRoadDoc().ContextId;
            }
            // Each subscription here is matched by a removal in OnDestroy; C# delegate removal
            // compares the target and the method, so the new delegate instances there still match.
            m_ComputeVolumeModel.OnAfterCloseLine += new System.Action(this.m_modelingManager_OnAfterCloseLine);
            m_ComputeVolumeModel.OnBeforeCloseLine += new System.Action(this.m_modelingManager_OnBeforeCloseLine);
            m_ComputeVolumeModel.OnCloseLineRequest += new ComputeVolumeModel.CloseLineRequestHandler(this.m_modelingManager_OnCloseLineRequest);
            m_ComputeVolumeModel.OnUpdateVolumeType += new System.Action(this.m_ComputeVolumeModel_OnUpdateVolumeType);
        }

        private bool m_modelingManager_OnCloseLineRequest(NLSmartString msg)
        {
            MessageBoxResultType messageBoxResultType = this.ShowYesNoMessage(msg);
            // Only a Yes answer allows the close; any other result refuses it.
            return messageBoxResultType == MessageBoxResultType.Yes;
        }

        private void m_modelingManager_OnBeforeCloseLine()
        {
            IGCAlignmentBasedMap alignmentMap = CurrentMap as IGCAlignmentBasedMap;
            // Other map types get no drawer, so OnAfterCloseLine sees null and does nothing.
            if (alignmentMap != null)
            {
                mapDrawer = alignmentMap.CreateJobUpdator();

                if (mapDrawer != null)
                {
                    // Batched drawing starts before the line is closed and is finished in
                    // OnAfterCloseLine.
                    mapDrawer.StartUpdateDrawing(null);
                }
            }
        }

        private void m_modelingManager_OnAfterCloseLine()
        {
            if (mapDrawer != null)
            {
                mapDrawer.FinishUpdateDrawing();

                ((IDisposable)mapDrawer).Dispose();
                // Cleared so the next close creates a fresh drawer.
                mapDrawer = null;
            }
        }

        private void m_ComputeVolumeModel_OnUpdateVolumeType()
        {
            // The cast maps the menu position straight to the enum value, so the item order in
            // OnUpdateFirstTopControl must follow the enum order. If the menu shows
            // MeasuredToDesign while the model holds Stockpile, the menu is moved back to
            // Stockpile.
            VOLCOMP_TYPE volumeType = (VOLCOMP_TYPE)m_volumeTypeMenu.SelectedIndex;
            switch (volumeType)
            {
                case VOLCOMP_TYPE.MeasuredToDesign:
                    if (m_ComputeVolumeModel.CurrentVolumeType == VOLCOMP_TYPE.Stockpile)
                    {
                        m_volumeTypeMenu.SelectedIndex = (int)VOLCOMP_TYPE.Stockpile;
                    }
                    break;
            }
            // The second and third rows are rebuilt because the second row's content depends on
            // the volume type.
            this.UpdateTopControls(TopControlType.SecondTopControl, TopControlType.ThirdTopControl);
        }


        protected override void OnDestroy()
        {
            // Handlers are detached before Dispose so the disposed model keeps no reference to
            // this task.
            m_ComputeVolumeModel.OnAfterCloseLine -= new System.Action(this.m_modelingManager_OnAfterCloseLine);
            m_ComputeVolumeModel.OnBeforeCloseLine -= new System.Action(this.m_modelingManager_OnBeforeCloseLine);
            m_ComputeVolumeModel.OnCloseLineRequest -= new ComputeVolumeModel.CloseLineRequestHandler(this.m_modelingManager_OnCloseLineRequest);
            m_ComputeVolumeModel.OnUpdateVolumeType -= new System.Action(this.m_ComputeVolumeModel_OnUpdateVolumeType);
            m_ComputeVolumeModel.Dispose();
            m_ComputeVolumeModel = null;
            // Dropping the references means any later rebuild creates fresh controls.
            m_volumeTypeMenu = null;
            m_verticalOffsetText = null;
            m_elevationOffsetText = null;
            m_listButton = null;
            m_shrinkageMenu = null;
            m_scaleFactorText = null;
            m_verticalOffsetMenu = null;
            base.OnDestroy();
        }

        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // While the model is not ready, the base row is shown instead.
            if (this.m_ComputeVolumeModel.IsReadyToSave)
            {
                if (this.m_volumeTypeMenu == null)
                {
                    m_volumeTypeMenu = UIFactory.CreateDropDownMenuControl();
                    m_volumeTypeMenu.AddItem(SCS900Strings.Item_VolumeType_Stockpile);
                    m_volumeTypeMenu.AddItem(SCS900Strings.Item_VolumeType_MeasuredToElevation);
                    // The menu has two items, or three when a TTM design surface is loaded.
                    if (SCS900ShapeObjectDB.Instance.GetDesignSurface() != null && SCS900ShapeObjectDB.Instance.GetDesignSurface().IsTTM())
                    {
                        m_volumeTypeMenu.AddItem(SCS900Strings.Item_VolumeType_MeasuredToDesign);
                    }
                    m_volumeTypeMenu.TextDisplayPositionType = TextDisplayPositionType.WestOfText;
                    // The handler is attached only once, because the control is cached after
                    // creation.
                    m_volumeTypeMenu.OnSelectedItemChanged += this.VolumeTypeMenu_OnSelectionChanged;
                }
                topControl.AddLeftControl(this.m_volumeTypeMenu);
                AddResetButton(topControl, UIFactory);
                AddUndoButton(topControl, UIFactory);
            }
            else
            {
                base.OnUpdateFirstTopControl(topControl, UIFactory);
            }
        }

        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (this.m_ComputeVolumeModel.IsReadyToSave)
            {
                // The row content follows the model's type, not the menu index.
                VOLCOMP_TYPE volumeType = m_ComputeVolumeModel.CurrentVolumeType;

                switch (volumeType)
                {
                    case VOLCOMP_TYPE.MeasuredToDesign:
                        if (m_verticalOffsetText == null)
                        {
                            m_verticalOffsetText = UIFactory.CreateEditableTextControl(true);
                            // The text is seeded from the model only when the control is created;
                            // later edits stay in the control until OnValidateData parses them.
                            m_verticalOffsetText.ValueText = Formatters.Instance.GetDoubleFormatter(
                                DoubleFormatTypes.Unit_Elevation |
                                DoubleFormatTypes.Part_Data |
                                DoubleFormatTypes.Part_Unit
                            ).ToString(m_ComputeVolumeModel.VerticalDesignOffset, true, true);
                            m_verticalOffsetText.ValueWidthType = UIControlWidthType.SmallWidth;
                        }
                        // Index 1 of this menu (Below) negates the offset in OnValidateData.
                        if (m_verticalOffsetMenu == null)
                        {
                            m_verticalOffsetMenu = UIFactory.CreateDropDownMenuControl();
                            m_verticalOffsetMenu.AddItem(SCS900Strings.Item_VerticalDesignOffsetAbove);
                            m_verticalOffsetMenu.AddItem(SCS900Strings.Item_VerticalDesignOffsetBelow);
                            m_verticalOffsetMenu.WidthType = UIControlWidthType.Default;
                            m_verticalOffsetMenu.TextDisplayPositionType = TextDisplayPositionType.WestOfText;
                        }
                        topControl.AddLeftControl(m_verticalOffsetMenu);
                        topControl.AddRightControl(m_verticalOffsetText);
                        break;
                    case VOLCOMP_TYPE.MeasuredToElevation:
                        if (m_elevationOffsetText == null)
                        {
                            m_elevationOffsetText = UIFactory.CreateEditableTextControl(true);
                            m_elevationOffsetText.LabelText = SCS900Strings.Lbl_EnterElevation;
                            m_elevationOffsetText.ValueWidthType = UIControlWidthType.SmallWidth;
                            m_elevationOffsetText.ValueText = Formatters.Instance.GetDoubleFormatter(
                                DoubleFormatTypes.Unit_Elevation |
                                DoubleFormatTypes.Part_Data |
                                DoubleFormatTypes.Part_Unit
                            ).ToString(m_ComputeVolumeModel.Elevation, true, true);
                            // The list button is created once and attached to the elevation field;
                            // clicking it picks a point's elevation through OnUseList.
                            if (this.m_listButton == null)
                            {
                                this.m_listButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.List_List, false);
                                this.m_listButton.Click += OnButtonList;
                            }
                            m_elevationOffsetText.AddBitmapButton(this.m_listButton);
                        }
                        
                        topControl.AddLeftControl(m_elevationOffsetText);
                        break;
                    // Stockpile adds nothing to the second row.
                    default:
                        break;
                }
            }
            else
            {
                base.OnUpdateSecondTopControl(topControl, UIFactory);
            }
        }

        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Unlike the first two rows, this row adds nothing when the model is not ready.
            if (this.m_ComputeVolumeModel.IsReadyToSave)
            {
                if (this.m_shrinkageMenu == null)
                {
                    m_shrinkageMenu = UIFactory.CreateDropDownMenuControl();
                    m_shrinkageMenu.AddItem(SCS900Strings.Item_Expansion);
                    m_shrinkageMenu.AddItem(SCS900Strings.Item_Shrinkage);
                    m_shrinkageMenu.TextDisplayPositionType = TextDisplayPositionType.WestOfText;
                    m_shrinkageMenu.OnSelectedItemChanged += this.ShrinkageMenu_OnSelectionChanged;
                }
                topControl.AddLeftControl(m_shrinkageMenu);
                if (m_scaleFactorText == null)
                {
                    m_scaleFactorText = UIFactory.CreateEditableTextControl(true);
                    m_scaleFactorText.ValueWidthType = UIControlWidthType.SmallWidth;
                    m_scaleFactorText.ValueText = Formatters.Instance.GetDoubleFormatter(
                        DoubleFormatTypes.Unit_ScaleFactor |
                        DoubleFormatTypes.Part_Data |
                        DoubleFormatTypes.Part_Unit
                    ).ToString(m_ComputeVolumeModel.ScaleFactor, true, true);
                    // The scale-factor field is labelled by the shrinkage menu.
                    m_scaleFactorText.LabeledBy = m_shrinkageMenu;
                }
                topControl.AddRightControl(m_scaleFactorText);
            }
        }

        private void OnButtonList(object sender, EventArgs e)
        {
            OnUseList();
        }

        protected override void OnUpdateData()
        {            
            // Trace: ready while m_forceReset is false sets it true and rebuilds all three rows.
            // Staying ready rebuilds nothing. Becoming not ready clears it and rebuilds again,
            // which restores the base rows.
            bool modified = false;
            if (m_ComputeVolumeModel.IsReadyToSave)
            {
                if (!m_forceReset)
                {
                    m_forceReset = true;
                    modified = true;
                }
            }
            else if (m_forceReset)
            {
                m_forceReset = false;
                modified = true;
            }
            if (modified)
            {
                this.UpdateTopControls(TopControlType.FirstTopControl, TopControlType.SecondTopControl, TopControlType.ThirdTopControl);
            }
            // The base update runs on every call, whether or not the rows were rebuilt.
            base.OnUpdateData();
        }

        private void VolumeTypeMenu_OnSelectionChanged(object sender, EventArgs e)
        {
            // Any index outside the three types leaves the model unchanged, but the rows are still
            // rebuilt.
            VOLCOMP_TYPE volumeType = (VOLCOMP_TYPE)this.m_volumeTypeMenu.SelectedIndex;
            switch (volumeType)
            {
                case VOLCOMP_TYPE.Stockpile:
                case VOLCOMP_TYPE.MeasuredToElevation:
                case VOLCOMP_TYPE.MeasuredToDesign:
                    m_ComputeVolumeModel.CurrentVolumeType = volumeType;
                    break;
            }
            this.UpdateTopControls(TopControlType.SecondTopControl, TopControlType.ThirdTopControl);
        }

        private void ShrinkageMenu_OnSelectionChanged(object sender, EventArgs e)
        {
            // Only Expand and Shrink are stored; any other cast value is ignored.
            LineOption scaleMode = (LineOption)this.m_shrinkageMenu.SelectedIndex;
            switch (scaleMode)
            {
                case LineOption.Expand:
                case LineOption.Shrink:
                    m_scaleMode = scaleMode;
                    break;
            }
        }
        
        protected override void OnUseList()
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.Workflow_SelectPoint);

            workflow.Args.SetData(WorkflowsArgsConstants.ThematicData, uint.MaxValue);

            // CheckValidPoint filters the candidates, so points without an elevation cannot be
            // chosen.
            workflow.Args.SetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.Tool, CheckValidPoint);

            workflow.Args.SetData(WorkflowsArgsConstants.SelectedEntity, null);

            ((SelectObjectsWorkflowArgs)workflow.Args).AllowPointMeasuring = false;

            if (ExecuteWorkflow(workflow))
            {
                IGCPoint point = workflow.Args.GetData(WorkflowsArgsConstants.SelectedEntity) as IGCPoint;

                // Only the z value is used. The field text is also updated, because OnValidateData
                // re-reads Elevation from that text.
                m_ComputeVolumeModel.Elevation = point.Location.z;
                m_elevationOffsetText.ValueText = Formatters.Instance.GetDoubleFormatter(
                                DoubleFormatTypes.Unit_Elevation |
                                DoubleFormatTypes.Part_Data |
                                DoubleFormatTypes.Part_Unit
                            ).ToString(m_ComputeVolumeModel.Elevation, true, true);

                // Redraws the plan view so the new elevation is shown.
                this.UpdatePlanObjects();
            }
        }

        protected bool CheckValidPoint(object selectedObject)
        {
            IGCPoint point = selectedObject as IGCPoint;

            if (point != null)
            {
                // A z equal to NLConstants.MissingValue means the point has no elevation and is
                // rejected.
                if (point.Location.z == NLConstants.MissingValue)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            bool isDataValid = true;
            double elevation;
            double scaleFactor;
            VOLCOMP_TYPE volumeType;
            errorMsg = null;            

            // The scale factor is parsed from the field text on every validation.
            scaleFactor = Formatters.Instance.GetDoubleFormatter(
                DoubleFormatTypes.Unit_ScaleFactor |
                DoubleFormatTypes.Part_Data |
                DoubleFormatTypes.Part_Unit
            ).FromString(m_scaleFactorText.ValueText.ToString());

            // Honour expand/shrink option
            m_ComputeVolumeModel.ScaleFactor = (m_scaleMode == LineOption.Shrink) ? -scaleFactor : scaleFactor;

            // Only the input for the active volume type is parsed; the other fields are ignored.
            volumeType = m_ComputeVolumeModel.CurrentVolumeType;
            switch (volumeType)
            {
                case VOLCOMP_TYPE.MeasuredToElevation:
                    m_ComputeVolumeModel.Elevation = Formatters.Instance.GetDoubleFormatter(
                        DoubleFormatTypes.Unit_Elevation |
                        DoubleFormatTypes.Part_Data |
                        DoubleFormatTypes.Part_Unit
                    ).FromString(m_elevationOffsetText.ValueText.ToString());
                    break;
                case VOLCOMP_TYPE.MeasuredToDesign:
                    elevation = Formatters.Instance.GetDoubleFormatter(
                        DoubleFormatTypes.Unit_Elevation |
                        DoubleFormatTypes.Part_Data |
                        DoubleFormatTypes.Part_Unit
                    ).FromString(m_verticalOffsetText.ValueText.ToString());
                    // Example: an offset of 0.5 with Below selected (index 1) stores -0.5.
                    m_ComputeVolumeModel.VerticalDesignOffset = (m_verticalOffsetMenu.SelectedIndex == 1) ? -elevation : elevation;
                    // The design file name comes from the current design surface at validation
                    // time.
                    m_ComputeVolumeModel.DesignTTMFile = SCS900ShapeObjectDB.Instance.GetDesignSurface().GetDesignFilename();
                    break;
                default:
                    break;
            }
            // Every path returns true with a null message.
            return isDataValid;
        }

        protected override void OnSaveData()
        {
            // If Reset leaves the model not ready, the following OnUpdateData sees the readiness
            // change and restores the base rows.
            m_ComputeVolumeModel.Reset();
            OnUpdateData();
        }

        protected override void OnTapAndHoldFinished(int id, object tappedObject)
        {
            // Only the delete-line tap-and-hold action is handled.
            if (id == TapHoldHelper.constDeleteLine)
            {
                bool isSelectLineDeleted = false;
                isSelectLineDeleted = this.m_ComputeVolumeModel.RemoveBoundaryLine(tappedObject as IGCPolyline);
                if (isSelectLineDeleted)
                {
                    // Refreshes only when a line was actually removed, since that can change
                    // readiness.
                    OnUpdateData();
                }
            }
        }
    }
}
