using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Task to choose the template to import
    /// </summary>
    public class ImportRoadTemplateTask : WorkflowPanelTask
    {
        /// <summary>
        /// The listbox control to show the road template list
        /// </summary>
        protected IGCListBoxControl m_listBoxControl = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Workflow arguments</param>
        public ImportRoadTemplateTask(IWorkflowArgs args)
            : base(args)
        {
            SetActionButtonText(SCS900Strings.Btn_Select);
        }

        /// <summary>
        /// Get the task name
        /// </summary>
        public override NLSmartString TaskName { get { return SCS900Strings.Task_ImportTemplate; } }

        /// <summary>
        /// Creates the listbox control panel
        /// </summary>
        /// <param name="panel">The panel control to add new controls into</param>
        /// <param name="UIFactory">The UI factory for creating UI controls</param>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_listBoxControl = UIFactory.CreateListBoxControl();
            m_listBoxControl.ColumnHeaders = new System.Collections.Generic.List<INLFormattableSmartString>(
                new NLSmartString[] { SCS900Strings.Column_RoadName });

            IKeyInRoadTemplateEditor editor = GetData(BaseWorkflowArgs.Editor_Data) as IKeyInRoadTemplateEditor;

            System.Collections.Generic.List<string> templateNameList = new System.Collections.Generic.List<string>();
            editor.GetTemplateList(templateNameList);

            for (int i = 0; i < templateNameList.Count; ++i)
            {
                m_listBoxControl.AddRow(NLSmartString.FromFixedText(templateNameList[i]));
            }

            m_listBoxControl.ViewableRowCount = 10;
            panel.AddControl(m_listBoxControl);

            if (0 == templateNameList.Count)
            {
                ShowOkButton(false);
            }

            return true;
        }

        /// <summary>
        /// Executes when the OK button is pressed
        /// </summary>
        protected override bool OnAction()
        {
            SetData(BaseWorkflowArgs.RoadTemplateName_Data, m_listBoxControl.SelectedItem.ToString());
            return true;
        }
    }

    /// <summary>
    /// This workflow leads the user to select a road template to import
    /// </summary>
    public class ImportRoadTemplateWorkflow : FeatureSingleTaskWorkflow
    {
        /// <summary>
        /// Constructor of the workflow
        /// </summary>
        /// <param name="args">Workflow arguments</param>
        public ImportRoadTemplateWorkflow(IWorkflowArgs args)
            : base(args, new ImportRoadTemplateTask(args))
        {
        }
    }
}
