/*
 * Collects arc points into a CreateArcModel, lets the user edit the radius, flip the center or the
 * arc segment, and name the arc, then writes the arc into the selected design's default DXF file.
 * The three top rows are built by the OnUpdate…TopControl hooks, which create their controls once
 * and re-add them on each rebuild. After every model change, OnUpdateData reads the model state to
 * decide which buttons, prompt and name field are shown. OnValidateData resolves name clashes and
 * reapplies the radius. OnAction then adjusts elevations, makes sure a design exists, closes the
 * DXF in the map, saves the arc, reopens the file and resets the model for the next arc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data.DxfData;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Creating an arc with three points
    /// </summary>
    public class CreateArcTask : PointCreationBaseTask
    {
        /// <summary>
        /// Three top rows are used, filled by OnUpdateFirstTopControl, OnUpdateSecondTopControl and
        /// OnUpdateThirdTopControl in turn.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get { return 3; }
        }

        public override bool ShouldHideSurfaceOption
        {
            get { return true; }
        }

        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Lbl_CreateArc; }
        }

        protected override NLSmartString InitSecondRowText
        {
            get { return SCS900Strings.Lbl_TabThreePoints; }
        }


        /// <summary>
        /// Hands the arc model to the base class; it is null before OnInit and after OnDestroy.
        /// </summary>
        protected override ICogoModel DataModel
        {
            get { return mDataModel; }
        }

        /// <summary>
        /// Controls for input
        /// </summary>
        IGCStaticTextControl mLblToCreateArc;
        /// <summary>
        /// Radius entry; its ValueEdited event is the only path that first reveals the
        /// change-center button.
        /// </summary>
        IGCEditableTextControl mEleRadius;
        /// <summary>
        /// Hidden until a radius edit. Its Visible flag is also the guard that RecalcArc and the
        /// edit handler test before recalculating.
        /// </summary>
        IGCBitmapButtonControl mChangeCenterBtn;
        /// <summary>
        /// Shown only while the model has a center point, as decided in OnUpdateData.
        /// </summary>
        IGCBitmapButtonControl mChangeArcBtn;
        /// <summary>
        /// Arc name entry, shown only while the model reports IsReadyToSave.
        /// </summary>
        IGCEditableTextControl mTxtArcName;


        /// <summary>
        /// data model
        /// </summary>
        CreateArcModel mDataModel = null;



        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateArcTask(IWorkflowArgs args)
            : base(args)
        {
        }


        protected override void OnInit()
        {
            
            base.OnInit();
            // DataModel returns null until this line has run.
            mDataModel = new CreateArcModel();
        }


        protected override void OnDestroy()
        {
            // Releases the controls and the model; the null checks in the Show methods would
            // create fresh controls if the rows were built again.
            mTxtArcName = null;
            mDataModel = null;
            mLblToCreateArc = null;
            mEleRadius = null;
            mChangeCenterBtn = null;
            mChangeArcBtn = null;
            base.OnDestroy();
        }


        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            // Adds help entries only for the buttons that are currently visible, so the list
            // matches what is on screen.
            EntryItemList<NLSmartBitmap> helpIconList = base.GetHelpIconList();

            if (IsTopControlVisible((IGCUIControl)mChangeCenterBtn))
            { helpIconList.AddToTop(mChangeCenterBtn.Image, SCS900Strings.Lbl_ChangeCenterPointLocation, UIBitmapButton.kBtnNone); }

            if (IsTopControlVisible((IGCUIControl)mChangeArcBtn))
            { helpIconList.AddToTop(mChangeArcBtn.Image, SCS900Strings.Lbl_ChangeSelectedArcSegment, UIBitmapButton.kBtnNone); }

            return helpIconList;
        }


        private void ShowSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Created once; later rebuilds only re-add the existing field.
            if (null == mTxtArcName)
            {
                mTxtArcName = UIFactory.CreateEditableTextControl();
                mTxtArcName.ValueWidthType = UIControlWidthType.kWidthOther;

                // add name here and check duplication in validate()
                DxfDocument arcDoc = SCS900ShapeObjectDB.Instance.GetDxfArcDoc() as DxfDocument;

                string arcName = null;

                if (null != arcDoc)
                {
                    // get the last shape id
                    if (0 < arcDoc.GetArcNames().Count())
                        arcName = arcDoc.GetArcNames().Last<string>();
                }

                mTxtArcName.ValueText = NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailableDxfArcName(arcName));
            }

            // The field is hidden on each rebuild of this row; OnUpdateData switches it according
            // to IsReadyToSave.
            mTxtArcName.Visible = false;

            // add right control
            topControl.AddRightControl(mTxtArcName);
        }


        private void ShowThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (null == mLblToCreateArc)
            {
                mLblToCreateArc = UIFactory.CreateStaticTextControl();
                mLblToCreateArc.StaticText = SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_EnterRadius);
            }
            topControl.AddLeftControl(mLblToCreateArc);


            // The handler is attached only at creation, so rebuilding the row never subscribes it
            // twice.
            if (null == mEleRadius)
            {
                mEleRadius = UIFactory.CreateEditableTextControl(true);

                mEleRadius.ValueWidthType = UIControlWidthType.kWidthOther;
                mEleRadius.ValueEdited += new EventHandler(mEditableTextControl_ValueEdited);
            }
            // On every rebuild, the text is reset from the model's radius using the 7-digit
            // elevation format.
            mEleRadius.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ELEVATION_FORMAT_7digits).ToString(mDataModel.Radius, true, true);
            topControl.AddRightControl(mEleRadius);


            #region Add change center button
            if (null == mChangeCenterBtn)
            {
                mChangeCenterBtn = UIFactory.CreateBitmapButtonControl(UIBitmapButton.kBtnChangeArcCenter);
                mChangeCenterBtn.Click += new EventHandler(mChangeCenterBtn_Click);
                // Starts hidden; the first radius edit shows it.
                mChangeCenterBtn.Visible = false;
            }
            #endregion


            topControl.AddRightControl(mChangeCenterBtn);
        }


        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateFirstTopControl(topControl, UIFactory);

            #region Add change Arc  button
            // Created and subscribed once, like the other lazy controls.
            if (null == mChangeArcBtn)
            {
                mChangeArcBtn = UIFactory.CreateBitmapButtonControl(UIBitmapButton.kBtnChangeSelectedArcSegment);
                mChangeArcBtn.Click += new EventHandler(mChangeArcBtn_Click);
                mChangeArcBtn.Visible = false;
            }
            #endregion

            topControl.AddRightControl(mChangeArcBtn);
        }


        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateSecondTopControl(topControl, UIFactory);
            ShowSecondTopControl(topControl, UIFactory);
        }


        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            ShowThirdTopControl(topControl, UIFactory);
        }


        /// <summary>
        /// Recalculate the arc
        /// </summary>
        private void RecalcArc()
        {
            // Recalculates only after a radius edit has made the change-center button visible;
            // otherwise the model keeps its current radius.
            if (!mChangeCenterBtn.Visible)
            {
                return;
            }

            // validate value
            double fRadius = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ELEVATION_FORMAT_7digits).FromString(mEleRadius.ValueText.ToString());

            // Parsing above throws on unreadable text, and that exception reaches the caller. When
            // a top-of-arc point is present, the model's Undo runs before the new radius is
            // applied.
            if (null != mDataModel.TopOfArcPoint)
            {
                mDataModel.Undo();
            }

            mDataModel.SetRadius(fRadius);

            // Refreshes the controls from the model state that the new radius produced.
            OnUpdateData();
        }


        void mEditableTextControl_ValueEdited(object sender, EventArgs e)
        {
            // Only the edit that reveals the center button recalculates here. While the button is
            // already visible the handler returns, and later edits are applied by RecalcArc from
            // OnValidateData.
            if (mChangeCenterBtn != null)
            {
                if (mChangeCenterBtn.Visible)
                    return;
                else
                    mChangeCenterBtn.Visible = true;
            }
            else
            {
                return;
            }

            // Any exception other than NullReferenceException is swallowed. The button then stays
            // visible, but the third row is not refreshed.
            try
            {
                // Populate the radius value based on user entry.
                RecalcArc();
            }
            catch (NullReferenceException)
            {
                // Rethrown so that missing controls or model are not mistaken for bad user input.
                throw;
            }
            catch 
            {
                return;     // user didn't input or out of scope.
            }

            // Refresh third for change radius case as a button is added.
            RefreshTopControls(TopControlType.THIRD_TOP_CONTROL);
        }


        /// <summary>
        /// changing the arc location
        /// </summary>
        void mChangeCenterBtn_Click(object sender, EventArgs e)
        {
            // The model returns false when nothing changed, and no refresh follows in that case.
            bool fValue = this.mDataModel.InverseCenterPoint();
            if (fValue == false)
            {
                return;
            }

            OnUpdateData();
        }


        void mChangeArcBtn_Click(object sender, EventArgs e)
        {
            // Same pattern as the center flip: the controls are refreshed only when the model
            // reports a change.
            bool fValue = this.mDataModel.InverseArcSelection();
            if (fValue == false)
            {
                return;
            }
            OnUpdateData();
        }


        /// <summary>
        /// Update data
        /// </summary>
        protected override void OnUpdateData()
        {
            // Once the model is ready to save, the radius box is overwritten with the model's
            // radius.
            if (DataModel.IsReadyToSave)
            {         // in this step all three points have been selected
                mEleRadius.ValueText = Formatters.Instance
                                        .GetDoubleFormatter(DoubleFormatTypes.ELEVATION_FORMAT_7digits)
                                        .ToString(mDataModel.Radius, true, true);
            }

            // The center button is hidden whenever either endpoint is missing or a top-of-arc
            // point exists. The third row is rebuilt only if the button was actually visible.
            if (mDataModel.ArcStartPoint == null ||
                    mDataModel.ArcEndPoint == null ||
                    mDataModel.TopOfArcPoint != null)
            {
                if (mChangeCenterBtn.Visible)
                {
                    mChangeCenterBtn.Visible = false;
                    RefreshTopControls(TopControlType.THIRD_TOP_CONTROL);
                }
            }

            bool fExistCenterPoint = (null != mDataModel.CenterPoint) ? true : false;    // check to see if center point exists
            // The change-arc button follows the presence of a center point, and the first row is
            // rebuilt only when that visibility flips.
            if (fExistCenterPoint != mChangeArcBtn.Visible)
            {
                mChangeArcBtn.Visible = fExistCenterPoint;
                RefreshTopControls(TopControlType.FIRST_TOP_CONTROL);
            }

            bool fSaveReady = this.mDataModel.IsReadyToSave;
            // The prompt, name field and list button switch together. When ready, the arc-name
            // prompt shows, the field is visible and the list button is hidden; otherwise the
            // three-points prompt returns.
            if (fSaveReady != mTxtArcName.Visible)
            {
                if (fSaveReady == false)
                {
                    SetPromptText(InitSecondRowText);
                }
                else
                {
                    SetPromptText(SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_ArcName));
                }

                this.mTxtArcName.Visible = fSaveReady;
                this.ShouldShowListButton = !fSaveReady;

                RefreshTopControls(TopControlType.SECOND_TOP_CONTROL);
            }

            // The base update runs after the local controls have been settled.
            base.OnUpdateData();
        }


        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            #region Validate Arc ID
            string inputText = mTxtArcName.ValueText.ToString();
            // True here means the name is already taken. The field is then replaced with the next
            // free name, an error is shown and validation fails, so the user must confirm again.
            bool fIsArcValid = SCS900ShapeObjectDB.Instance.DoesDxfArcNameExist(inputText);

            if (fIsArcValid)
            {
                inputText = SCS900ShapeObjectDB.Instance.GetNextAvailableDxfArcName(inputText);

                mTxtArcName.ValueText = NLSmartString.FromFixedText(inputText);
                base.ShowErrorMessage(SCS900Strings.Err_ArcNameExistNextNameFormat(mTxtArcName.ValueText));
                return false;
            }
            #endregion

            // Applies any pending radius edit before the action. A parse exception from RecalcArc
            // is not caught in this method.
            RecalcArc();        

            return true;
        }


        protected override bool OnAction()
        {
            #region Adjust the arc point elevations
            // The order start, end, center matters, because UpdateArcElevations reads the adjusted
            // points back by index 0, 1 and 2.
            List<IGCPoint> arcPoints = new List<IGCPoint>();
            arcPoints.Add(mDataModel.ArcStartPoint);
            arcPoints.Add(mDataModel.ArcEndPoint);
            arcPoints.Add(mDataModel.CenterPoint);

            // A false result from the elevation adjustment stops the save before any file is
            // touched.
            if (AdjustPointsElev(ref arcPoints, true, false) == false)
                return false;

            mDataModel.UpdateArcElevations(arcPoints[0], arcPoints[1], arcPoints[2]);
            #endregion

            #region Create a new design to host the arc if none is selected
            // An empty selected-design name means there is no design, so a NEW_DESIGN workflow
            // runs first, with a prompt label passed in its arguments. If that workflow fails, the
            // save is abandoned.
            if (0 == Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedDesign.StringValue.Length)
            {
                IWorkflow newDesignWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.NEW_DESIGN);
                newDesignWorkflow.Args.SetData(XorStringDecoder.Decode("", 60983), SCS900Strings.Lbl_CreateNewDesignForArc);
                if (!ExecuteWorkflow(newDesignWorkflow))
                    return false;
            }
            #endregion

            #region Unmanage dxf file

            string designPath;

            // The target is the default DXF file inside the selected site and design folder.
            SCS900Project project = SCS900Project.GetProject(AllSiteSettings.ProjectPath);
            designPath = project.GetDesignPath(Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue,
                                               Framework.WorkflowArgs.OpenWOWorkflowArgs.SelectedDesign.StringValue);


            string dxfFilePath = Path.Combine(designPath, PathTemplate.DOT_DEFAULT_DXF);
            // An alignment-based map is required; without one the method returns before closing or
            // writing any file.
            IGCAlignmentBasedMap alignmentMap = CurrentMap as IGCAlignmentBasedMap;
            if (null == alignmentMap)
                return false;

            // The file is closed in the map before writing, and it is reopened after a successful
            // save or after a failed save of an existing document.
            alignmentMap.CloseDesignFile(dxfFilePath);
            #endregion

            #region Manage dxf file if need to create the file
            bool fDefaultArcs = false;
            SCS900DxfUnmanaged.NativeDxfFile nativeDxfFile;

            DxfDocument arcDoc = SCS900ShapeObjectDB.Instance.GetDxfArcDoc() as DxfDocument;
            // With no arc document, a new DXF document and an empty native file are created. The
            // flag marks that they must be loaded and registered after saving.
            if (null == arcDoc)
            {
                // need to create a dxf arc document
                arcDoc = GCDocumentManager.Instance.CreateDocument(GCDocumentType.kDocDesignDXF) as DxfDocument;
                nativeDxfFile = new SCS900DxfUnmanaged.NativeDxfFile();
                fDefaultArcs = true;
            }
            else
            {
                nativeDxfFile = arcDoc.GetInternalObject() as SCS900DxfUnmanaged.NativeDxfFile;
            }
            #endregion

            string arcName = mTxtArcName.ValueText.ToString();
            NLSmartString errorMsg;

            // On failure, only an existing document is reopened in the map before the error is
            // shown.
            if (mDataModel.SaveArc(arcName, dxfFilePath, nativeDxfFile, out errorMsg) == false)
            {
                if (fDefaultArcs == false)
                {
                    alignmentMap.OpenDesignFile(dxfFilePath, arcDoc.GetInternalObject(), true);
                }

                ShowErrorMessage(errorMsg);
                return false;
            }

            // must reload the default file
            if (fDefaultArcs)
            {
                // The new document loads points and arcs from the saved file, and it is added to
                // the shape database only if opening succeeds.
                arcDoc.ShouldLoadStakeoutPoints = true;
                arcDoc.ShouldLoadArc = true;
                if (arcDoc.OpenDocument(dxfFilePath, false))
                {
                    SCS900ShapeObjectDB.Instance.AddDocument((IGCShapeObjectDocument)arcDoc, this.CurrentUIFactory);
                }
            }

            // Records the saved name on the document.
            arcDoc.AddArcName(arcName);

            // reopen the design file and get ready for the next arc
            alignmentMap.OpenDesignFile(dxfFilePath, arcDoc.GetInternalObject(), true);
            // The next default name is derived from the one just saved, and the model is reset so
            // that the refresh returns the task to point entry.
            arcName = SCS900ShapeObjectDB.Instance.GetNextAvailableDxfArcName(arcName);
            mTxtArcName.ValueText = NLSmartString.FromFixedText(arcName);
            mDataModel.Reset();
            OnUpdateData();

            // Returns false after a successful save as well as on failure; the reset above has
            // already prepared the task for another arc.
            return false;
        }
    }
}
