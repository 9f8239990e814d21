/*
 * SaveInstrumentPtWorkflow is a panel-based workflow with a single step, SaveInstrumentPointTask,
 * which is both its first and its last task. The task collects the point name, code and instrument
 * height, then saves the instrument station as a control point. Init, cancel and accept add
 * nothing to the base class.
 */
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Filter;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Result;
using Brimeto.SCS900.Framework.Setting;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.ScsLibrary;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.FeatureSet.Feature.State;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.FeatureSet
{
    public class SaveInstrumentPtWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName { get { return SCS900Strings.Workflow_SaveInstrumentPt; } }
        public SaveInstrumentPtWorkflow(IWorkflowArgs args) : base(args)
        {
            //Task 1 : Input point name, code and instrument height
            SaveInstrumentPointTask saveInstrumentPtTask = new SaveInstrumentPointTask(Args);
            // Because one task is both initial and final, its validation and action make up the
            // whole workflow.
            AddInitialTask(saveInstrumentPtTask);

            //The same task saves the point and is the final task of the workflow
            SetFinalTask(saveInstrumentPtTask);
        }

        /// <summary>
        /// These three overrides only forward to the base class and return its result, so the base
        /// class alone decides the init, cancel and accept behaviour.
        /// </summary>
        protected override bool OnInit()
        {
            return base.OnInit();
        }
        protected override bool OnWorkflowCancel()
        {
            return base.OnWorkflowCancel();
        }
        protected override bool OnWorkflowAccept()
        {
            return base.OnWorkflowAccept();
        }
    }
}
