/*
 * Shows a read-only panel with one borderless, multi-line static text for each loaded feature name
 * found in the workflow data under DT_ROADWAY_LOADED_FEATURE. Validation and action always
 * succeed, so the panel only displays information.
 */
using System.Collections.Generic;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI.Drawing;


    /// <summary>
    /// This task shows the list of loaded features.
    /// </summary>
    class StatusPanelTask : WorkflowPanelTask
    {
        /// <summary>
        /// the name of the task.
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_Status; }
        }

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="args"></param>
        public StatusPanelTask(IWorkflowArgs args) : base(args)
        {
        }

        /// <see cref="WorkflowPanelTask.OnCreatePanel"/>
		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // The as-cast requires the data to be a List of NLSmartString; an empty list leaves
            // the panel with no text controls.
            List<NLSmartString> loadedDLL = Args.GetData(EnumData.DT_ROADWAY_LOADED_FEATURE) as List<NLSmartString>;
            
            IGCStaticTextControl stcStatus;
            foreach (NLSmartString s in loadedDLL)
            {
                // A new control is created for each name, so each feature appears on its own row.
                stcStatus = UIFactory.CreateDialogStaticTextControl();
                stcStatus.StaticText = s;
                stcStatus.HasBorder = false;
                stcStatus.IsMultiLine = true;
                stcStatus.AutoWidth = 100; // use full panel width
                panel.AddControl(stcStatus);
            }
            
        	return true;
        }

        /// <see cref="WorkflowPanelTask.OnValidateData"/>
		protected override bool OnValidateData(out NLSmartString errorMsg)
		{
            errorMsg = null;
            // The panel has no inputs, so validation always passes and leaves no message.
            return true;
        }


        /// <see cref="WorkflowPanelTask.OnAction"/>
		protected override bool OnAction()
		{
            // do nothing.
            return true;
        }

    }
