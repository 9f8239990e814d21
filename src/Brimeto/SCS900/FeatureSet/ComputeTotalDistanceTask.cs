/*
 * A COGO task for computing a total distance: OnInit enables line selection and creates a
 * ComputeTotalDistanceModel, which is exposed through DataModel. After each data update, line
 * selection is switched on or off according to whether that model reports IsIntialState.
 */
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class ComputeTotalDistanceTask : BaseCogoTask
    {
        /// <summary>
        /// Created fresh in each OnInit and dropped in OnDestroy, so it holds no state between runs
        /// of the task.
        /// </summary>
        private ComputeTotalDistanceModel m_Model;

        // We don't want to show a keyboard on WVGA screen.
        protected override bool ShouldShowKeyboard
        {
            get
            {
                return !GetUIFactory().Application.IsWVGAUIMode;
            }
        }

        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Lbl_ComputeTotalDistance; }
        }

        protected override NLSmartString InitSecondRowText
        {
            get { return SCS900Strings.Lbl_TapPointOrLine; }
        }

        protected override ICogoModel DataModel
        {
            get { return m_Model; }
        }

        #region Constructor

        public ComputeTotalDistanceTask(IWorkflowArgs args)
            : base(args)
        {
        }

        #endregion

        #region Overrides

        protected override void OnInit()
        {
            base.OnInit();
            // Selection is enabled before the model exists; from then on OnUpdateData re-decides
            // it on every update.
            EnableLineSelection(uint.MaxValue);

            m_Model = new ComputeTotalDistanceModel();
        }

        protected override void OnDestroy()
        {
            // The model is released before the base teardown runs.
            m_Model = null;

            base.OnDestroy();
        }

        // Overriden to make sure that we can pick line/point only when the model is in default state.
        protected override void OnUpdateData()
        {
            base.OnUpdateData();

            // DataModel returns m_Model, so this checks the same instance created in OnInit.
            if (DataModel.IsIntialState)
            {
                EnableLineSelection(uint.MaxValue);
            }
            else
            {
                DisableLineSelection();
            }
        }

        #endregion
    }
}
