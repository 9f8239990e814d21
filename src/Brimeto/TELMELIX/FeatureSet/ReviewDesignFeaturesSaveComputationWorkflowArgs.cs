/*
 * Declares workflow args for saving a review computation, with one data slot under the REPORT key
 * that is typed to hold a Report.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Text;
using global::Brimeto.SCS900.Framework.Data;
using global::Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.TELMELIX.FeatureSet
{
    public class ReviewDesignFeaturesSaveComputationWorkflowArgs : BaseWorkflowArgs
    {
        public const string REPORT = "Report";

        public ReviewDesignFeaturesSaveComputationWorkflowArgs()
        {
            AddDataType(REPORT, typeof(Report));
        }
    }
}
