/*
 * Registers a memory-report slot in the workflow args and exposes it as a typed property, which
 * the report command writes and the report task reads.
 */
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Resources;
using Brimeto.SCS900.Framework.UIInfo;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Util;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class GenerateMemoryReportArgs : BaseWorkflowArgs
    {
        public GenerateMemoryReportArgs()
        {
            // The field initializer for reportKey runs before this constructor body, so the key is
            // already set when the slot is registered.
            AddDataType(reportKey, typeof(Brimeto.Notelib.NLMemoryReport));
        }

        private string reportKey = XorStringDecoder.Decode("", 60383);

        public Brimeto.Notelib.NLMemoryReport GeneratedReport
        {
            get { return (Brimeto.Notelib.NLMemoryReport)GetData(reportKey); }
            set { SetData(reportKey, value); }
        }
    }
}
