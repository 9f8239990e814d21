/*
 * Sets up a COGO task that works on a ComputeAngleModel. It supplies the first and second row
 * label texts and exposes the model to the base class through DataModel. It hides the on-screen
 * keyboard whenever the application is in WVGA UI mode. The model exists only between OnInit and
 * OnDestroy.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.FeatureSet.Resources.Keys;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Framework;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources.Bitmaps;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.PointFilter;
using Brimeto.SCS900.DataModel.SurveyPointDataModel;
using Brimeto.SCS900.Framework.Device.Configuration;
using Brimeto.SCS900.Framework.Device.MapElements;
using Brimeto.SCS900.Framework.Device;

namespace Brimeto.SCS900.FeatureSet
{
	public class ComputeAngleTask : BaseCogoTask
	{
        private ComputeAngleModel m_model;

        protected override bool ShouldShowKeyboard
        {
            get
            {
                return !GetUIFactory().Application.IsWVGAUIMode;
            }
        }

        protected override NLSmartString InitFirstRowText
        {
            get
            {
                return SCS900Strings.Lbl_ComputeAngle;
            }
        }

        protected override NLSmartString InitSecondRowText
        {
            get
            {
                return SCS900Strings.Lbl_TabThreePoints;
            }
        }

		protected override ICogoModel DataModel
		{
			get
			{
                // Returns null before OnInit has run and after OnDestroy, so the base class sees
                // no model outside that span.
                return m_model;
			}
		}

		public ComputeAngleTask(IWorkflowArgs args)
			: base(args)
		{
		}

		protected override void OnInit()
		{
			base.OnInit();
			// Created only after base.OnInit returns, so anything the base reads through DataModel
			// during its own init gets null.
			m_model = new ComputeAngleModel();
		}

		protected override void OnDestroy()
		{
            m_model = null;
			base.OnDestroy();
		}
	}
}
