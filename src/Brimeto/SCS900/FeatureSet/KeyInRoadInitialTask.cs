using System;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.FeatureSet.Resources.Keys;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Framework;
using Brimeto.SCS900.Resources.Bitmaps;
using Brimeto.SCS900.Framework.Device.Configuration;
using Brimeto.SCS900.Framework.Device;
#if BRIMETO_MAP
using Brimeto.SCS900.Map.FileType;
#endif

namespace Brimeto.SCS900.FeatureSet
{
    public class KeyInRoadInitialTask : BaseCogoTask
    {
        private IGCStaticTextControl m_staticText = null;

        private IGCBitmapButtonControl m_buttonSettings;
        protected override bool ShouldShowKeyboard
        {
			get
			{
				return false;
			}
        }

        protected override NLSmartString InitFirstRowText
        {
            get
            {
                return SCS900Strings.Menu_KeyInRoads;
            }
        }

        protected override NLSmartString InitSecondRowText
        {
            get
            {
                return SCS900Strings.Lbl_TapAnIcon;
            }
        }

		protected override ICogoModel DataModel
		{
			get
			{
                return null;
			}
		}

		public KeyInRoadInitialTask(IWorkflowArgs args)
            : base(args)
        {
            ShouldShowListButton = false;
        }

        protected override void OnUpdateFirstTopControl(Brimeto.SCS900.UI.IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
			if (m_buttonSettings == null)
			{
				m_buttonSettings = UIFactory.CreateBitmapButtonControl(UIBitmapButton.IconKeyInRoadSettings);
				m_buttonSettings.Click += new EventHandler(OnSettings_Clicked);
                BaseCogoTask.AddLiveHelpIconEventForTask(UIBitmapButton.IconKeyInRoadSettings, 
                    new EventHandler(OnSettings_Clicked));
            }

            if (m_staticText == null)
            {
                m_staticText = UIFactory.CreateStaticTextControl();
                m_staticText.StaticText = this.InitFirstRowText;
            }
            topControl.AddLeftControl(m_staticText);
            AddHelpButton(topControl, UIFactory);
            topControl.AddRightControl(m_buttonSettings);
        }

        protected override void OnDestroy()
        {
            BaseCogoTask.ClearTaskEventHandlerTable();

            m_buttonSettings = null;
            m_staticText = null;
            base.OnDestroy();
        }

        void OnSettings_Clicked(object sender, EventArgs e)
        {
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.KeyInRoadSettings);
            base.ExecuteWorkflow(wf);
        }

        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            EntryItemList<NLSmartBitmap> listSoftKeys = base.GetHelpIconList();
            if (IsTopControlVisible(m_buttonSettings))
            {
                listSoftKeys.AddToTop(m_buttonSettings.Image,
                               SCS900Strings.Task_KeyInRoadSettings,
                               m_buttonSettings.ButtonType);
            }
            return listSoftKeys;
        }
    }
}
