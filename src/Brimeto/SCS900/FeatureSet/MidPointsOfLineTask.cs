using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Task used to create mid points of an arc/line.
    /// This class derives from BaseLineCogoTask, which derives from PointCreationBaseTask.
    /// Most functionality is implemented in the parent class, BaseLineCogoTask; this class
    /// supplies the first row text and the cogo model.
    /// </summary>
    public class MidPointsOfLineTask : BaseLineCogoTask
    {
        /// <summary>
        /// Text shown in the first row of the top control.
        /// </summary>
        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Lbl_MidPointsOfLineArc; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">WorkflowArgs.</param> 
        public MidPointsOfLineTask(IWorkflowArgs args)
            : base(args)
        {
        }

        protected override BaseLineCogoModel CreateLineCogoModel()
        {
            return new MidPointOfLineModel();
        }
    }
}
