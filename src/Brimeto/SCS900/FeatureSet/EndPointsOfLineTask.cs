/*
 * Provides the end-points-of-line-or-arc command on top of BaseLineCogoTask. It supplies only the
 * first-row label and the model.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class EndPointsOfLineTask : BaseLineCogoTask
    {


        #region Properties

        protected override Brimeto.Notelib.NLSmartString InitFirstRowText
        {
            get
            {
                return SCS900Strings.Lbl_EndPointsOfLineArc;
            }

        }
        #endregion

        public EndPointsOfLineTask(IWorkflowArgs args)
            : base(args)
        {

        }

        #region overrides

        /// <summary>
        /// The base task gets its line-cogo model from this factory method, and here that is an
        /// EndPointsOfLineModel.
        /// </summary>
        protected override BaseLineCogoModel CreateLineCogoModel()
        {
            return new EndPointsOfLineModel();
        }

        #endregion

    }
}
