/*
 * Runs a COGO task that works on a ComputeAreaModel and shows two extra top controls. The first is
 * a close-line button, hidden at start and shown only while the model reports IsReadyToCloseArea.
 * The second is a thickness edit box, built the first time the model is ready to save.
 * OnUpdateData is the central refresh: it sets button visibility, turns line selection on only in
 * the initial state, and refreshes the commit row when ready-to-save flips. OnValidateData copies
 * the edited thickness back into the model before saving.
 */
using System;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Services;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet.Resources.Keys;
using Brimeto.SCS900.DataModel;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Framework;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources.Bitmaps;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.DataModel.SurveyPointDataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.PointFilter;
using Brimeto.SCS900.Framework.Device.Configuration;
using Brimeto.SCS900.Framework.Device;
using Brimeto.SCS900.Framework.Device.MapElements;

namespace Brimeto.SCS900.FeatureSet
{
	public class ComputeAreaTask : BaseCogoTask, ISearchRadius
	{
		private IGCBitmapButtonControl m_buttonCloseLine = null;
		private IGCEditableTextControl m_editText;

        /// <summary>
        /// Mirrors the last IsReadyToSave value seen by OnUpdateData, so the commit controls are
        /// rebuilt only when that state flips, not on every update.
        /// </summary>
        private bool m_bThicknessChanged = false;

		private ComputeAreaModel m_model;

        protected override int NumberOfTopControls
		{
			get
			{
				return 3;
			}
		}

		protected override NLSmartString InitFirstRowText
		{
			get
			{
                return SCS900Strings.Lbl_VolumeOfAreaAndThickness;
			}
		}

		protected override NLSmartString InitSecondRowText
		{
			get
			{
                return SCS900Strings.Lbl_TapPointsOrArea;
			}
		}

		protected override Brimeto.SCS900.Framework.Model.ICogoModel DataModel
		{
			get
			{
				return m_model;
			}
		}

		public ComputeAreaTask(IWorkflowArgs args)
			: base(args)
		{
            m_bThicknessChanged = false;
		}

		protected override void OnInit()
		{
			base.OnInit();
            // Line selection starts enabled, matching the initial state in which OnUpdateData also
            // re-enables it.
            EnableLineSelection(uint.MaxValue, false);
            m_bThicknessChanged = false;
            // The model is given this task, which also implements ISearchRadius.
            m_model = new ComputeAreaModel(this);
		}

		protected override void OnDestroy()
		{
            m_model = null;

            m_buttonCloseLine = null;
			m_editText = null;

            base.OnDestroy();
        }

        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateFirstTopControl(topControl, UIFactory);
            // The button is built once. Later calls only add the same instance to the new top
            // control, so its click handler is not attached twice.
            if (m_buttonCloseLine == null)
            {
                // Drops entries left in the shared static table before the close-line live-help
                // handler is registered.
                BaseCogoTask.ClearSpTaskEventHandlerTable();

                // Close Line button should not be visible when Compute Area started
                m_buttonCloseLine = UIFactory.CreateBitmapButtonControl(UIBitmapButton.IconCloseLine);
                m_buttonCloseLine.Visible = false;
                m_buttonCloseLine.Click += new EventHandler(OnCloseLine_Clicked);

                BaseCogoTask.AddSpTaskLiveHelpIconEvent(UIBitmapButton.IconCloseLine, 
                    new EventHandler(OnCloseLine_Clicked));
            }
           
            topControl.AddRightControl(m_buttonCloseLine);
        }

		protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
		{
            // Until the model is ready to save, no edit box is created or added, so the third top
            // row stays empty.
            bool bShouldUpdate = DataModel.IsReadyToSave; 
            if (!bShouldUpdate)
            {
                return;
            }

			if (m_editText == null)
			{
				m_editText = UIFactory.CreateEditableTextControl(true);
                m_editText.LabelText = SCS900Strings.Lbl_Thickness;
                m_editText.ValueWidthType = UIControlWidthType.FullLength;
                // The text is set from the model's thickness only when the box is created.
                // Afterwards only OnReset rewrites it from the model.
                m_editText.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.IntegerWithNoLeadingZero).ToString(m_model.Thickness);
			}

			topControl.AddLeftControl(m_editText);
		}

        void OnCloseLine_Clicked(object sender, EventArgs e)
        {
            NLSmartString nsReason = null;
            // On failure, an error is shown only if the model supplied a reason; otherwise the
            // click does nothing. On success, OnUpdateData refreshes visibility and controls.
            if (!m_model.CloseArea(out nsReason))
            {
                if (nsReason != null)
                {
                    ShowErrorMessage(nsReason);
                }
                return;
            }
            OnUpdateData();
        }

		protected override void OnUpdateData()
		{
            base.OnUpdateData();

            // The close-line button tracks IsReadyToCloseArea on every data update.
            OnReCompute(m_model.IsReadyToCloseArea);

            if (DataModel.IsIntialState)
            {
                EnableLineSelection(uint.MaxValue, false);
            }
            else
            {
                DisableLineSelection();
            }

            this.RefreshTopControls(TopControlType.TopRow);

            bool bShouldRefresh = false; 
            // For example, on the first update where IsReadyToSave is true, the flag is still
            // false, so it is set and the commit row is rebuilt. Later updates that stay ready
            // skip the rebuild until IsReadyToSave turns false again.
            if (DataModel.IsReadyToSave && !m_bThicknessChanged)
            {
                m_bThicknessChanged = true;
                bShouldRefresh = true;
            }
            else if (!DataModel.IsReadyToSave && m_bThicknessChanged)
            {
                m_bThicknessChanged = false;
                bShouldRefresh = true;
            }

			if (bShouldRefresh)
			{
				this.UpdateTopControls(TopControlType.Commit);
			}
		}

        void OnReCompute(bool bShow)
        {
            // Skips the update when the button has not been created yet or already has the
            // requested visibility.
            if (m_buttonCloseLine == null || m_buttonCloseLine.Visible == bShow)
            {
                return;
            }
            m_buttonCloseLine.Visible = bShow;
        }

		protected override void OnReset()
		{
			if (m_editText != null)
			{
				m_editText.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.IntegerWithNoLeadingZero).ToString(m_model.Thickness);
			}
		}

		protected override bool OnValidateData(out NLSmartString errorMsg)
		{
			errorMsg = null;
            // Reads m_editText, which exists only after OnUpdateThirdTopControl has run in the
            // ready-to-save state. The text is parsed with the same formatter used to display it.
            m_model.Thickness = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.IntegerWithNoLeadingZero).FromString(m_editText.ValueText.ToString());
			return true;
		}

        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            EntryItemList<NLSmartBitmap> listSoftKeys = base.GetHelpIconList();
            // Dereferences m_buttonCloseLine, so it relies on the first top control having been
            // built. The close-line entry goes to the top of the help list only while the button
            // is visible.
            if (m_buttonCloseLine.Visible)
            {
                listSoftKeys.AddToTop(m_buttonCloseLine.Image,
                               SCS900Strings.Label_CloseLine,
                               m_buttonCloseLine.ButtonType);
            }
            return listSoftKeys;
        }
    }
}
