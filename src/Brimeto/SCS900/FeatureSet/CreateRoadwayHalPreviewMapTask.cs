using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Feature;
using Brimeto.SCS900.Framework.Feature.Tasks;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class CreateRoadwayHalPreviewMapTask : BaseCogoTask
    {
        #region Member Variables

        /// <summary>
        /// If set to true, the items in the incoming map will be hidden and restored when exiting
        /// </summary>
        private bool m_bHideExistingItems;

        /// <summary>
        /// The model used to create the alignment
        /// </summary>
        private CreateRoadwayHalMapModel m_dataModel;

        /// <summary>
        /// Shows whether the vertical line elements should be used for the vertical alignment
        /// </summary>
        private bool m_bCheckedForVerticalSegments;

        #endregion Member Variables

        #region Properties

        /// <summary>
        /// Overrides the base class implementation i.e. returns false
        /// </summary>
        protected override bool ShouldShowKeyboard
        {
            get { return false; }
        }

        public override bool ShouldEnableTapAndHold
        {
            get { return false; }
        }

        protected override int NumberOfTopControls
        {
            get { return 1; }
        }

        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Task_CreatedHorizontalAlignment; }
        }

        protected override NLSmartString InitSecondRowText
        {
            get { return null; }
        }

        protected override ICogoModel DataModel
        {
            get { return m_dataModel; }
        }

        #endregion Properties

        #region Constructor

        public CreateRoadwayHalPreviewMapTask(IWorkflowArgs args)
            : base(args)
        {
            ShouldShowListButton = false;

            SetPostCommands(new WorkflowCommand[] { new PreviewElementsCommand(this) });
            ShouldShowHelpButton = false;
        }

        #endregion Constructor

        #region WorkflowTask Overrides

        /// <summary>
        /// Overrides the base class implementation to perform init operations
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();

            m_bHideExistingItems = MapOptionArgs.ShowRoadway.BoolValue;

            if (m_bHideExistingItems)
            {
                WorkflowArgsQuickModifier argsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs));
                argsQuickModifier.SetBoolValue(MapOptionArgs.ShowRoadway, false);
            }

            EnableLineSelection(uint.MaxValue);
            DisablePointSelection();
            SetCancelButtonText(SCS900Strings.Btn_Close);

            IKeyInRoadBuilder templateRoadBuilder = GetData(WorkflowData.Roadway_Template_Builder) as IKeyInRoadBuilder;
            NLLocation location = GetData(WorkflowData.Location) as NLLocation;
            m_dataModel = new CreateRoadwayHalMapModel(templateRoadBuilder, location);
        }

        /// <summary>
        /// Overrides the base class implementation to initialize the map
        /// </summary>
        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);

            UpdateMapAlignment();

            SCS900Polyline polyline = m_dataModel.Polyline;
            if (polyline != null)
            {
                NLExtents extents = m_dataModel.Polyline.GetExtents();
                extents.AdjustBorder(0.125);
                CurrentMap.ZoomRect(extents);
            }
        }

        /// <summary>
        /// Overrides the base class implementation to check whether the user wants to use the
        /// vertical line elements instead
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            //  Check whether the alignemnt contains vertical line segments
            if (m_dataModel.Contains3DLine())
            {
                if (ShowYesNoMessage(SCS900Strings.Msg_UseVertElementsForVAL) == MessageBoxResultType.YES)
                {
                    m_bCheckedForVerticalSegments = true;
                }
            }

            return base.OnValidateData(out errorMsg);
        }

        /// <summary>
        /// Overrides the base class implementation to perform cleanup operations
        /// </summary>
        protected override void OnDestroy()
        {
            if (m_bHideExistingItems)
            {
                WorkflowArgsQuickModifier argsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs));
                argsQuickModifier.SetBoolValue(MapOptionArgs.ShowRoadway, true);
            }

            m_dataModel = null;

            base.OnDestroy();
        }

        #endregion WorkflowTask Overrides

        #region Event Handlers

        protected virtual void UpdateMapAlignment()
        {
            if (m_dataModel.Polyline != null)
            {
                SetMapAlignment(GeneralSettings.RoadTemplateAlignmentName, m_dataModel.Polyline, m_dataModel.TangentPoints, null);
            }
            else
            {
                SetMapAlignment(GeneralSettings.RoadTemplateAlignmentName, null, null, null);
            }
        }

        protected override void OnUpdateData()
        {
            base.OnUpdateData();
            UpdateMapAlignment();
        }

        protected override bool OnAction()
        {
            return true;
        }

        #endregion Event Handlers

        #region PreviewElementsCommand class definition

        class PreviewElementsCommand : SynchronousCommand
        {
            /// <summary>
            /// Reference to the task
            /// </summary>
            private CreateRoadwayHalPreviewMapTask m_task;

            /// <summary>
            /// Overrides the base class implementation to return true so that the Cancel button, if visible, will be hidden
            /// </summary>
            public override bool HideCancelButton
            {
                get { return true; }
            }

            /// <summary>
            /// Overrides the base class implementation to return false so that the Cancel button will be disabled regardless of the status
            /// of the post-command
            /// </summary>
            public override bool IsCancelEnabled
            {
                get { return false; }
            }

            /// <summary>
            /// Constructor
            /// </summary>
            public PreviewElementsCommand(CreateRoadwayHalPreviewMapTask caller)
                : base(caller)
            {
                m_task = caller;
            }

            protected override bool OnExecute()
            {
                UpdateWaitMessageBox(SCS900Strings.Wait_PleaseWait);

                HalElementTable halElementTable = m_task.GetData(WorkflowData.HalElementTable) as HalElementTable;
                ValElementTable valElementTable = m_task.GetData(WorkflowData.ValElementTable) as ValElementTable;

                HalSegmentEntryMethods entryMethod = (HalSegmentEntryMethods)KeyInRoadArgs.HalSegmentEntryMethod.IntValue;

                List<IHalElement> halElements;
                List<IValElement> valElements;

                bool result = m_task.m_dataModel.ConvertNewLinesToElements(entryMethod, m_task.m_bCheckedForVerticalSegments, out halElements, out valElements);
                if (result)
                {
                    if (halElements != null && halElements.Count > 0)
                    {
                        halElementTable.InsertElements(halElements);
                    }

                    if (valElements != null && valElements.Count > 0)
                    {
                        valElementTable.InsertElements(valElements);
                    }
                }

                List<StationPoint> stationPoints = new List<StationPoint>(m_task.m_dataModel.TangentPoints.Keys);

                //  Use the first tangent point as the alignment location
                if (stationPoints.Count > 0)
                {
                    m_task.SetData(WorkflowData.Location, stationPoints[0].Point);
                }
                else
                {
                    m_task.SetData(WorkflowData.Location, null);
                }

                return true;
            }

            protected override bool OnFinish()
            {
                return true;
            }
        }

        #endregion PreviewElementsCommand class definition
    }
}
