using System;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Diagnostic;
using Brimeto.SCS900.Survey.Tasks;
using Brimeto.SCS900.Driver.GPS;


namespace Brimeto.SCS900.FeatureSet
{
	/// @addtogroup COGO
	/// @{
	/// @addtogroup COGO_Tasks Tasks
	/// @{
    /// \brief 
    /// \c SubdivideLineTask class provides facilities for subdividing an existing line
	public class SubdivideLineTask : BaseLineCogoTask
	{
        /// \brief 
        /// Number of top controls
		protected override int NumberOfTopControls { get { return 3; }}
        /// \brief 
        /// Initial first row text
        protected override NLSmartString InitFirstRowText { get { return SCS900Strings.Lbl_SubdivideLineArc; } }

        /// \brief 
        /// Initializes a new instance of the 
        /// \c SubdivideLineTask class
        public SubdivideLineTask(IWorkflowArgs args)
            :base(args)
        {
        }

        /// \brief 
        /// Clears task control and model members, releasing resources.
        protected override void OnDestroy()
        {
            // The control and model references are dropped before the base class tears down.
            m_mnuSubDivideBy = null;
            m_txtSubdivision = null;
            m_model = null;

            base.OnDestroy();
        }

        /// \brief 
        /// This overridable function allows to create line cogo model - it depends on type of the task
        protected override BaseLineCogoModel CreateLineCogoModel()
        {
            m_model = new SubdivideLineModel();
            return m_model;
        }

        /// \brief 
        /// This overridable function allows to update third top controls - it depends on type of the task
        protected override void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Controls are created once and re-added on each refresh, so the entered text and the
            // event subscription survive RefreshTopControls.
            if (m_mnuSubDivideBy == null)
            {
                m_mnuSubDivideBy = UIFactory.CreateDropDownMenuControl();
                m_mnuSubDivideBy.AddItem(SCS900Strings.Item_NoOfSegments);
                m_mnuSubDivideBy.AddItem(SCS900Strings.Item_SegmentLength);
                // Item order must match the SubdivideMode values, because the selected index is
                // cast to and from the model's method.
                m_mnuSubDivideBy.SelectedIndex = (int)m_model.SubdivideMethod;
                m_mnuSubDivideBy.OnSelectedItemChanged += OnSubdivideMethodSelected;
                m_mnuSubDivideBy.TextDisplayPositionType = UI.TextDisplayPositionType.Above;
            }
            topControl.AddLeftControl(m_mnuSubDivideBy);

            if (m_txtSubdivision == null)
            {
                m_txtSubdivision = UIFactory.CreateEditableTextControl(true);
                m_txtSubdivision.ValueText = Formatters.Instance.GetIntFormatter(IntFormatTypes.NoDecimals).ToString(m_model.NoOfSegments);
                m_txtSubdivision.ValueWidthType = UIControlWidthType.FitToText;
            }
            topControl.AddRightControl(m_txtSubdivision);
        }

        /// \brief 
        /// Handles subdivide method selected event
		private void OnSubdivideMethodSelected(object sender, EventArgs e)
		{
			// Ignores a selection that matches the model's current method, so re-selecting the
			// same item does not reset the value text or regenerate points.
			if (m_mnuSubDivideBy.SelectedIndex == (Int32) m_model.SubdivideMethod)
				return;
			if (m_mnuSubDivideBy.SelectedIndex == 0)
			{
				m_mnuSubDivideBy.ValueText = SCS900Strings.Item_NoOfSegments;
				m_txtSubdivision.ValueText = Formatters.Instance.GetIntFormatter(IntFormatTypes.NoDecimals).ToString(m_model.NoOfSegments);
			}
			else
			{
				m_mnuSubDivideBy.ValueText = SCS900Strings.Item_SegmentLength;
				m_txtSubdivision.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FullPlanarDistance).ToString(m_model.SegmentLength);
            }
			// The model's method is set after the value field is refilled, so the field shows the
			// stored value for the new method. The menu index maps straight to SubdivideMode: 0 is
			// number of segments, 1 is segment length, matching the order the items were added.
			m_model.SubdivideMethod = (SubdivideLineModel.SubdivideMode) m_mnuSubDivideBy.SelectedIndex;
			m_model.RegeneratePoints();
			this.RefreshTopControls(TopControlType.Third);
			OnUpdateData();
		}

        /// \brief 
        /// Validates controls' data
		protected override bool OnValidateData(out NLSmartString errorMsg)
		{
			errorMsg = null;
			// Only the value for the active method is parsed from the field, and the other stored
			// value is left unchanged. Parsed text is written back before points are regenerated.
			if (m_model.SubdivideMethod == 0)
				m_model.NoOfSegments = Formatters.Instance.GetIntFormatter(IntFormatTypes.NoDecimals).FromString(m_txtSubdivision.ValueText.ToString());
			else
				m_model.SegmentLength = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FullPlanarDistance).FromString(m_txtSubdivision.ValueText.ToString());
			m_model.RegeneratePoints();
			OnUpdateData();
			// Always reports success, so errorMsg stays null.
			return true;
		    }

                IGCDropDownMenuControl m_mnuSubDivideBy;
        
                SubdivideLineModel m_model;
        
                IGCEditableTextControl m_txtSubdivision;
    }
}
/// @}
/// @}
