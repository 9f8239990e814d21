/*
 * Defines two help workflows, each built around a single panel task. ShowDiagramWorkfow wraps one
 * AntennaDiagramTask, hides the OK button and relabels Cancel as Close, so the user can only
 * dismiss it. ScanningHelpWorkflow wraps a ScanningHelpTask, which hides its own OK button and
 * whose panel shows one scanning help bitmap.
 */
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Map.GeomObjs;
using Brimeto.SCS900.Framework.Session;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.ProData;
using Brimeto.Notelib;
using Brimeto.SCS900.Controller;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;


namespace Brimeto.SCS900.FeatureSet
{
    public class ShowDiagramWorkfow : FeaturePanelBasedWorkflow
    {

        public override NLSmartString WorkflowName
        {
            // Args must be a ShowDiagramWorkflowArgs; any other type makes this cast throw
            // InvalidCastException.
            get { return ((ShowDiagramWorkflowArgs)this.Args).WorkflowTitle; }
        }

        public ShowDiagramWorkfow(Framework.Workflow.IWorkflowArgs args)
            : base(args)
        {
            AntennaDiagramTask task = new AntennaDiagramTask(args);

            // The same task instance is registered as both initial and final task, so the workflow
            // has exactly one step.
            this.AddInitialTask(task);

            this.SetFinalTask(task);

            this.ShowOkButton(false);
            this.SetCancelButtonText(SCS900Strings.Btn_Close);
        }

        /// <summary>
        /// Acceptance is never blocked here.
        /// </summary>
        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }



    
    public class ScanningHelpTask : WorkflowPanelTask
    {
        protected IGCBitmapControl m_bitmapControl;

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_IconHelp; }
        }


        public ScanningHelpTask(IWorkflowArgs args)
            : base(args)
        {
            this.ShowOkButton(false);
        }

        
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // The control is kept in a field so derived tasks can reach it after the panel is
            // built.
            m_bitmapControl = UIFactory.CreateBitmapControl();

            m_bitmapControl.SetBitmap(SCS900Bitmaps.scan_help_diagram, true, "id_MapBackground_Text");

            panel.AddControl(m_bitmapControl);

            return true;
        }

        /// <summary>
        /// Acting on the task does no work and always reports success.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
    }



    public class ScanningHelpWorkflow : FeaturePanelBasedWorkflow
    {
        public ScanningHelpTask m_helpTask;

        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_IconHelp; }
        }

        public ScanningHelpWorkflow(Framework.Workflow.IWorkflowArgs args)
            : base(args)
        {
            m_helpTask = new ScanningHelpTask(args);

            this.AddInitialTask(m_helpTask);

            // With one task as both start and end, finishing it ends the workflow.
            SetFinalTask(m_helpTask);
        }
    }
}
