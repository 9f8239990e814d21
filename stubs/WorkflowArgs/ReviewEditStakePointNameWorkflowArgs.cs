// Stand-in for the host application: the ReviewEditStakePointNameWorkflowArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class ReviewEditStakePointNameWorkflowArgs
    {
        public const string DesignNameAndECut = "ReviewEditStakePointNameWorkflowArgs.DesignNameAndECut";
        public const string FxlCodeValues = "ReviewEditStakePointNameWorkflowArgs.FxlCodeValues";
        public const string GroupItems = "ReviewEditStakePointNameWorkflowArgs.GroupItems";
        public const string Location = "ReviewEditStakePointNameWorkflowArgs.Location";
        public const string ReportItems = "ReviewEditStakePointNameWorkflowArgs.ReportItems";
        public const string StakeData = "ReviewEditStakePointNameWorkflowArgs.StakeData";
        public const string StakePtCode = "ReviewEditStakePointNameWorkflowArgs.StakePtCode";
        public const string StakePtCodePrompt = "ReviewEditStakePointNameWorkflowArgs.StakePtCodePrompt";
        public const string StakedPtNameOut = "ReviewEditStakePointNameWorkflowArgs.StakedPtNameOut";
    }
}
