/*
 * Runs a map workflow in which the user taps points to build a line, picks its type from a
 * drop-down and names it before saving it to the shape database. A CreateLineModel holds the
 * picked points, the type, the name and the closing state, and the task reflects that state in
 * three rows of top controls. The first row gets a close-line button, shown only when the model
 * says the line can be closed, and the third row gets the type drop-down and the editable name. On
 * each action the line is closed if required, its elevations are optionally adjusted, and it is
 * saved inside a batched map drawing update. The model is then reset, and the next free line name,
 * and optionally the next free line point name, are suggested for the next line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Utilities;
using System.Linq;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This file manages the use cases associated with creating a line.
    /// </summary>
    public class CreateCogoLineTask : PointCreationBaseTask 
    {
        #region member variables

        IGCDropDownMenuControl m_LineType;
        IGCEditableTextControl m_LineName;
        IGCBitmapButtonControl m_CloseButton;
        CreateLineModel m_CreateLineModel;
        bool m_AlwaysCreateLinePoints = false;
        #endregion

        #region properties

        /// <summary>
        /// Read in OnInit when the model is created, so it must be set before then; the constructor
        /// sets it to true and a derived constructor can set it back to false.
        /// </summary>
        protected bool ShouldAlwaysCreateLinePoints
        {
            get { return m_AlwaysCreateLinePoints; }
            set { m_AlwaysCreateLinePoints = value; }
        }

        /// <summary>
        /// Three rows: the first holds the close button, the second gets only the base content, and
        /// the third holds the type drop-down and the line name.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get { return 3; }
        }

        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Lbl_CreateLineBoundary; }
        }

        protected override NLSmartString InitSecondRowText
        {
            get { return SCS900Strings.Lbl_TapPoints; }
        }        

        protected override ICogoModel DataModel
        {
            get { return m_CreateLineModel; }
        }
        #endregion

        public CreateCogoLineTask(IWorkflowArgs args)
            : base(args)
        {
            ShouldGenerateReportWhenReady = false;
            ShouldAlwaysCreateLinePoints = true;
        }

        protected override void OnInit()
        {
            base.OnInit();

            m_CreateLineModel = new CreateLineModel(ShouldAlwaysCreateLinePoints);

            //Section used for Graph View
            m_CreateLineModel.ShapeObjectDB = SCS900ShapeObjectDB.Instance;

            if (ShouldAlwaysCreateLinePoints)
            {
                // With automatic line points, the first point name is seeded from the last line
                // point name in the workflow args, and returning here skips enabling point
                // selection and hiding the elevation option.
                m_CreateLineModel.FirstLinePointName = SaveObjectWorkflowArgs.LastLinePointName.StringValue;
                return;
            }

            EnablePointSelection(7288u, false, false);

            ShouldShowElevationOption = false;
        }

        protected override void OnDestroy()
        {
            m_CreateLineModel = null;
            m_LineName = null;
            m_LineType = null;
            m_CloseButton = null;

            // Pairs with the live help handler registered when the close button is first created.
            BaseCogoTask.ClearTaskEventHandlerTable();

            base.OnDestroy();
        }

        /// <summary>
        /// This version updates the first row of controls to include the control for closing a line.
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateFirstTopControl(topControl, UIFactory);

            // The row can be rebuilt many times through RefreshTopControls, so the button, its
            // click handler and its help entry are created only once and then re-added.
            if (m_CloseButton == null)
            {
                m_CloseButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.CloseLine);
                // Hidden until OnUpdateData finds that the model is ready to close.
                m_CloseButton.Visible = false;
                m_CloseButton.Click += Button1click;
                BaseCogoTask.AddLiveHelpIconEventForTask(UIBitmapButton.CloseLine, this.Button1click);
            }

            topControl.AddRightControl(m_CloseButton);
        }

        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            //we don't need to do anything, but we keep this here to remind us that its blank
            base.OnUpdateSecondTopControl(topControl, UIFactory);
        }

        /// <summary>
        /// This version updates the third row of top controls
        /// </summary>
        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_LineType == null)
            {
                m_LineType = UIFactory.CreateDropDownMenuControl();
                m_LineType.AddItem(SCS900Strings.Value_LineType_Breakline_Open);
                m_LineType.AddItem(SCS900Strings.Value_LineType_VolumeBndry);
                // The outer boundary type is offered only while the job has no breaklines; later
                // code selects index 0, so the breakline type must stay the first item.
                if (!HasBreaklines())
                    m_LineType.AddItem(SCS900Strings.Value_LineType_OuterBndry);
                m_LineType.AddItem(SCS900Strings.Value_LineType_Featureline);

                m_LineType.TextDisplayPositionType = TextDisplayPositionType.Above;
                m_LineType.OnSelectedItemChanged += _LineTypeChanged;
            }

            topControl.AddLeftControl(m_LineType);

            if (m_LineName == null)
            {
                m_LineName = UIFactory.CreateEditableTextControl();
                m_LineName.ValueWidthType = UIControlWidthType.Wide;
 
                // The starting name is the next free name after the last line name kept in the
                // workflow args.
                m_LineName.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(SaveObjectWorkflowArgs.LastLineName.StringValue));
            }

            topControl.AddRightControl(m_LineName);
        }

        /// <summary>
        /// Read the current data in the model and update the UI.
        /// </summary>
        protected override void OnUpdateData()
        {
            bool isReadyToClose = m_CreateLineModel.IsReadyToClose;
                        
            // The first row is rebuilt only when visibility actually flips, for example from false
            // to true when enough points make the line closable, not on every update.
            if (isReadyToClose != m_CloseButton.Visible)
            {
                m_CloseButton.Visible = isReadyToClose;
                RefreshTopControls(TopControlType.FirstRow);
            }

            base.OnUpdateData();
        }

        /// <summary>
        /// This version checks the line name if one has been given.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            string lineName = m_LineName.ValueText.ToString();
            // When the name is taken, the field is replaced with the next free name and validation
            // fails, so the user sees the suggestion and must confirm again.
            if (SCS900ShapeObjectDB.Instance.GetLineByName(lineName) != null)
            {
                String goodLineName = SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(lineName);
                m_LineName.ValueText = NLSmartString.FromFixedText(goodLineName);
                errorMsg = SCS900Strings.Err_LineNameExistNextNameFormat(m_LineName.ValueText);
                return false;
            }
            // The line name is checked with the same rule used for point names.
            if(!SCS900ShapeObjectDB.Instance.IsValidPointName(lineName, true))
            {
                errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_line);
                return false;
            }
            
            // The model gets the name only after both checks pass.
            m_CreateLineModel.LineName = lineName;

            return true;
        }

        /// <summary>
        /// Run and validate the closing of a polyline in the UI, it's similar to processData in that it
        /// tries to move the workflow up or down but it's not exactly that.
        /// </summary>
        protected override bool OnAction()
        {

            // Closing happens only when the model requires it and the line is not yet closed; a
            // failed close shows the error and stops before anything is saved.
            if (m_CreateLineModel.ShouldLineBeClose())
            {
                if (!m_CreateLineModel.IsLineClose())
                {
                    NLSmartString errorMessage;

                    if (!m_CreateLineModel.CloseLine(out errorMessage))
                    {
                        ShowErrorMessage(errorMessage);
                        return false;
                    }
                }
            }

            if (ShouldShowElevationOption)
            {
                // Elevations are adjusted on a copy of the points, which is written back to the
                // model only if the adjustment succeeds; otherwise nothing is saved.
                List<IGCPoint> points = m_CreateLineModel.Points.ToList();
                if (!AdjustPointsElev(ref points, false, false))
                    return false;

                m_CreateLineModel.UpdatePoints(points);
            }

            //Batched SC Graph GraphicDrawing Updator
            IGCAlignmentBasedMap tempMap = CurrentMap as IGCAlignmentBasedMap;
            // Saving between StartUpdateDrawing and FinishUpdateDrawing lets the map redraw once
            // for the whole save.
            using (IGCMapBatchedUpdateDrawing jobUpdator = tempMap.CreateJobUpdator())
            {
                jobUpdator.StartUpdateDrawing(null);

                m_CreateLineModel.SaveLine();

                jobUpdator.FinishUpdateDrawing();
            }

            // Clears the saved line from the model before the next line's names are prepared.
            m_CreateLineModel.Reset();

            if (ShouldAlwaysCreateLinePoints)
            {
                WorkflowArgsQuickModifier q = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));

                // Moves the last line point name in the workflow args on to the next free name,
                // then copies the stored value into the model so the next line starts from it.
                String nextAvailableName = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SaveObjectWorkflowArgs.LastLinePointName.StringValue);
                q.SetValue(SaveObjectWorkflowArgs.LastLinePointName, NLSmartString.FromFixedText(nextAvailableName));
                m_CreateLineModel.FirstLinePointName = SaveObjectWorkflowArgs.LastLinePointName.StringValue;
            }

            //Suggest the next free line name
            string lineName = m_LineName.ValueText.ToString();
            // The next line name is derived from the name just used, not from the workflow args.
            String nextName = SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(lineName);
            m_LineName.ValueText = NLSmartString.FromFixedText(nextName);
            // Once breaklines exist, the outer boundary type is removed. The model type is set
            // first, so if changing the selected index raises the change handler, that handler
            // finds the same type and returns without resetting.
            if (HasBreaklines())
            {
                m_CreateLineModel.LineType = CreateLineType.Breakline_Open;
                //Set Drop-down with Breakline Open type
                m_LineType.SelectedIndex = 0;//Breakline
                //remove boundary line
                m_LineType.RemoveItem(SCS900Strings.Value_LineType_OuterBndry);
            }


            // Refreshes the UI after the reset, so the close button is hidden again.
            OnUpdateData();

            // Every path returns false; after a save, the task stays open and ready for the next
            // line.
            return false;
        }

        //when a user hits the X to close a line
        void Button1click(object sender, EventArgs e)
        {
            // Closes the line directly from the close button; any failure is shown, and the UI is
            // refreshed either way.
            NLSmartString errorMsg;
            if (!m_CreateLineModel.CloseLine(out errorMsg))
            {
                ShowErrorMessage(errorMsg);
            }
            OnUpdateData();
        }

        /// <summary>
        /// Detect and run the use case associated with a change in line type.
        /// </summary>
        private void _LineTypeChanged(object sender, EventArgs e)
        {
            NLSmartString newValue = m_LineType.SelectedItem as NLSmartString;
            // A selection that is not an NLSmartString is ignored.
            if (newValue == null)
                return;
            // Falls back to the breakline type if the text matches none of the known items.
            CreateLineType newLineType = CreateLineType.Breakline_Open;
            if (newValue == SCS900Strings.Value_LineType_Breakline_Open)
                newLineType = CreateLineType.Breakline_Open;
            else if (newValue == SCS900Strings.Value_LineType_VolumeBndry)
                newLineType = CreateLineType.VolumeBndry;
            else if (newValue == SCS900Strings.Value_LineType_OuterBndry)
                newLineType = CreateLineType.OuterBndry;
            else if (newValue == SCS900Strings.Value_LineType_Featureline)
                newLineType = CreateLineType.Featureline;

            // Picking the current type again keeps the picked points.
            if (newLineType == m_CreateLineModel.LineType)
                return;

            m_CreateLineModel.LineType = newLineType;

            // A real change of type discards the points picked so far.
            m_CreateLineModel.Reset();

            // Rebuilds the third row so the drop-down and the name reflect the new state.
            RefreshTopControls(TopControlType.ThirdRow);

            OnUpdateData();
        }

        /// <summary>
        /// A simple helper method that tells whether the job holds any breaklines, this is used to hide
        /// some information about breaklines from users who do not need to see it.
        /// </summary>
        /// <returns>whether any breaklines exist in this job</returns>
        bool HasBreaklines()
        {
            // Breaklines exist when the shape database returns at least one polyline for this
            // query; this is checked when the drop-down is built and after each save.
            IEnumerable<IGCPolyline> lines = SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), 1u);
            return Enumerable.Count(lines) > 0;
        }

        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        { 
            EntryItemList<NLSmartBitmap> il = base.GetHelpIconList();
            
            // The close-line icon is listed in help only while the button is visible.
            if (m_CloseButton.Visible)
                il.AddToTop(m_CloseButton.Image, SCS900Strings.Label_CloseLine, m_CloseButton.ButtonType);
            
            return il;
        }
    }
}
