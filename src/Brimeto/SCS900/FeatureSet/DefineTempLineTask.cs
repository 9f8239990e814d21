using System;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Workflow.Event;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This task allows the user to create polylines on the Map and merge them afterwards
    /// to generate more sophisticated lines.
    /// </summary>
    public class DefineTempLineTask : BaseCogoTask
    {
        #region Instance Variables
        private IGCBitmapButtonControl m_cCloseLineButton;

        private DefineTempLineModel m_cModel;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DefineTempLineTask"/> class.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public DefineTempLineTask(IWorkflowArgs args)
            : base(args)
        {
            ShouldGenerateReportWhenReady = false;
            ShouldShowHelpButton = false;
        }
        #endregion

        #region BaseCogoTask Implementation

        #region Overrides of BaseCogoTask
        /// <summary>
        /// ShouldShowKeyboard property.
        /// </summary>
        /// <value><c>true</c> if [should show keyboard]; otherwise, <c>false</c>.</value>
        protected override bool ShouldShowKeyboard
        {
            get { return false; }
        }

        /// <summary>
        /// NumberOfTopControls property - one that contains the Close Line button.
        /// </summary>
        /// <value></value>
        protected override int NumberOfTopControls
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the init first row text.
        /// </summary>
        /// <value>The init first row text.</value>
        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Lbl_DefineNewLine; }
        }

        /// <summary>
        /// Gets the init second row text.
        /// </summary>
        /// <value>The init second row text.</value>
        protected override NLSmartString InitSecondRowText
        {
            get { return NLSmartString.Empty; }
        }

        /// <summary>
        /// Gets the data model.
        /// </summary>
        /// <value>The data model.</value>
        protected override ICogoModel DataModel
        {
            get { return m_cModel; }
        }

        /// <summary>
        /// OnInit override.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();

            m_cModel = new DefineTempLineModel();
            m_cModel.OnCloseLineRequest += new DefineTempLineModel.CloseLineRequestHandler(HandleCloseLineHandler);
            this.EnablePointSelection(UInt32.MaxValue, false);
        }

        /// <summary>
        /// Handles the close line handler. Asks the user to confirm the request.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        /// <returns>true if confirmation case true; false otherwise.</returns>
        private bool HandleCloseLineHandler(NLSmartString msg)
        {
            return (MessageBoxResultType.Yes == ShowYesNoMessage(msg));
        }

        /// <summary>
        /// OnDestroy override.
        /// </summary>
        protected override void OnDestroy()
        {
            m_cModel = null;
            m_cCloseLineButton = null;

            base.OnDestroy();
        }

        /// <summary>
        /// OnUpdateFirstTopControl override.
        /// It inserts button on top control, replacing it if already exists.
        /// </summary>
        /// <param name="topControl">The top control.</param>
        /// <param name="UIFactory">The UI factory.</param>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (null == m_cCloseLineButton)
            {
                m_cCloseLineButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.CloseLine);
                m_cCloseLineButton.Click += new EventHandler(m_cCloseLineButton_Click);
                m_cCloseLineButton.Visible = false;
            }

            topControl.AddRightControl(m_cCloseLineButton);

            base.OnUpdateFirstTopControl(topControl, UIFactory);
        }

        /// <summary>
        /// Handles the Click event of the m_cCloseLineButton button.
        /// Ask user to add last point to the line and close the polyline.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void m_cCloseLineButton_Click(object sender, EventArgs e)
        {
            NLSmartString errorMsg;
            if (m_cModel.CloseLine(out errorMsg) == false)
            {
                ShowErrorMessage(errorMsg);
            }
            OnUpdateData();
        }

        /// <summary>
        /// OnUpdateData override.
        /// Update control states, show close line button only when conditions were met.
        /// </summary>
        protected override void OnUpdateData()
        {
            if (m_cModel.IsLineClose())
            {
                this.SendOKEvent(); // closed line = task done, return to main task
                return;
            }

            bool canCloseLine = m_cModel.IsReadyToClose;

            // check if button state or visibility changed
            if (canCloseLine != m_cCloseLineButton.Visible)
            {
                m_cCloseLineButton.Visible = canCloseLine;
                this.RefreshTopControls(new TopControlType[1]);
            }
            base.OnUpdateData();
        }
        #endregion

        /// <summary>
        /// Validates the data.
        /// </summary>
        /// <param name="errorMsg">The error MSG.</param>
        /// <returns></returns>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }

        #region Cogo Calculations
        /// <summary>
        /// OnAction override.
        /// When line ready to be save generate a temporary line by calling CreateTempLine in the model.
        /// </summary>
        /// <returns>true if line was saved; false otherwise.</returns>
        protected override bool OnAction()
        {
            // Create temporary line.
            if (m_cModel.IsReadyToSave == false)
            {
                return false;
            }

            IGCPolyline line = m_cModel.CreateTempLine();

            // store result temp line within workflow arguments.
            SetData(FSetConstants.DefineTempLineTask_KEY_LINEOBJECT_TEMP, line);

            return true;
        }
        #endregion

        #endregion

        #region Help-related Methods
        /// <summary>
        /// Gets the help icon list.
        /// </summary>
        /// <returns></returns>
        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            EntryItemList<NLSmartBitmap> tReturnList = base.GetHelpIconList();

            if (!m_cCloseLineButton.Visible)
            {
                return tReturnList;
            }

            tReturnList.AddToTop(m_cCloseLineButton.Image,
                        SCS900Strings.Label_CloseLine,
                        UIBitmapButton.CloseLine);

            return tReturnList;
        }
        #endregion
    }
}
