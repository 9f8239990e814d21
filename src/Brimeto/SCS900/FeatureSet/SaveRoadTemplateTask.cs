using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class SaveRoadTemplateTask : ExportRoadTemplateTask
    {
        #region Member Variables

        /// <summary>
        /// The list of checknboxes
        /// </summary>
        private IGCCheckBoxGroupControl m_optionList;

        /// <summary>
        /// The "Export/Save Template" check box index
        /// </summary>
        private int m_exportTemplateIndex;

        #endregion Member Variables

        #region Properties

        /// <summary> 
        /// Gets the task name
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_SaveTemplate; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the SaveRoadTemplateTask class
        /// </summary>
        public SaveRoadTemplateTask(IWorkflowArgs args)
            : base(args)
        {
        }

        #endregion Constructor

        #region Workflow Task Overrides

        /// <summary>
        /// Overrides the base class implementation to create the UI
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            base.OnCreatePanel(panel, UIFactory);

            //  Create and add a checkbox for the "Export template" option
            m_optionList = UIFactory.CreateCheckBoxGroupControl();
            m_exportTemplateIndex = m_optionList.AddCheckBox(SCS900Strings.Lbl_ExportTemplate);
            m_optionList.SetChecked(m_exportTemplateIndex, false);
            panel.AddControl(m_optionList);

            return true;
        }

        /// <summary>
        /// Overrides the base class implementation to validate the data
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            m_bShouldCheckExistingTemplates = m_optionList.IsChecked(m_exportTemplateIndex);

            return base.OnValidateData(out errorMsg);
        }

        #endregion Workflow Task Overrides

        #region ExportRoadTemplateTask Overrides

        /// <summary>
        /// Overrides the base class implementation to perform the task action
        /// </summary>
        protected override bool OnAction()
        {
            SetData(WorkflowData.Roadway_Template_Name, m_templateNameTextControl.ValueText.ToString());
            SetData(WorkflowData.Save_And_Not_Export, m_optionList.IsChecked(m_exportTemplateIndex));

            return true;
        }

        #endregion ExportRoadTemplateTask Overrides
    }
}
