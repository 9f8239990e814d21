#define TRACE


using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    #region Args
    public partial class ComputeDatumShiftArgs : BaseWorkflowArgs
    {
        public const string SELECTED_LOC = "SelectedLoc";       //@"Output; out NLLocation; Used by following tasks; Contains the location of the selected point";
        
        public const string MEASURED_LOC = "MeasuredLoc";       //@"Output; out NLLocation; Used by following tasks; Contains the location of the measured point";
       
        public const string LOG_DELTAS = "LogDeltas";

        public ComputeDatumShiftArgs()
            : base()
        {
            //SelectedLoc
            AddDataType(SELECTED_LOC, typeof(NLLocation));
            //MeasuredLoc
            AddDataType(MEASURED_LOC, typeof(NLLocation));

            //Results
            AddDataType(RESULTS_GROUP, typeof(ReportGroupItem));
        }
    }
    #endregion
}
