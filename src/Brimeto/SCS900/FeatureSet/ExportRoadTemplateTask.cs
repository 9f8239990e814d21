using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Feature.Tasks;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
    public class ExportRoadTemplateTask : WorkflowPanelTask
    {
        protected bool m_bShouldCheckExistingTemplates;

        protected IGCEditableTextControl m_templateNameTextControl;

        /// <summary> 
        /// Gets the task name
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_ExportTemplate; }
        }

        /// <summary>
        /// Initializes a new instance of the ExportRoadTemplateTask class
        /// </summary>
        public ExportRoadTemplateTask(IWorkflowArgs args)
            : base(args)
        {
            m_bShouldCheckExistingTemplates = true;
        }

        /// <summary>
        /// Overrides the base class implementation to create the UI
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            string templateName = GetData(WorkflowData.Roadway_Template_Name) as string;

            m_templateNameTextControl = UIFactory.CreateEditableTextControl();
            m_templateNameTextControl.LabelText = SCS900Strings.Lbl_TemplateName;
            m_templateNameTextControl.ValueWidthType = UIControlWidthType.FullRow;

            if (templateName != null)
            {
                m_templateNameTextControl.ValueText = NLSmartString.FromFixedText(templateName);
            }

            panel.AddControl(m_templateNameTextControl);

            return true;
        }

        /// <summary>
        /// Overrides the base class implementation to validate the data
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            //  Validate the template name
            if (!SCS900ShapeObjectDB.Instance.IsValidRoadAlignmentName(m_templateNameTextControl.ValueText.ToString()))
            {
                errorMsg = SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Template, 17, SCS900ShapeObjectDB.Instance.ValidRoadChars);
                return false;
            }

            if (m_bShouldCheckExistingTemplates)
            {
                //  Check if a template with the specified name already exists
                //  and prompt the user for confirmation before overwriting it
                IKeyInRoadTemplateEditor keyInRoadTemplateEditor = GetData(WorkflowData.KeyInRoadTemplateEditInfo) as IKeyInRoadTemplateEditor;
                if (keyInRoadTemplateEditor != null)
                {
                    //  Get the list of templates
                    List<string> templates = new List<string>();
                    keyInRoadTemplateEditor.GetTemplateList(templates);

                    foreach (string templateName in templates)
                    {
                        if (templateName.Equals(m_templateNameTextControl.ValueText.ToString()))
                        {
                            NLSmartString msg = SCS900Strings.Msg_TemplateExistsFormat(NLSmartString.FromFixedText(templateName));
                            if (ShowYesNoMessage(msg) == MessageBoxResultType.NO)
                            {
                                return false;
                            }
                            break;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Overrides the base class implementation to perform the task action
        /// </summary>
        protected override bool OnAction()
        {
            SetData(WorkflowData.Roadway_Template_Name, m_templateNameTextControl.ValueText.ToString());

            return true;
        }
    }
}
