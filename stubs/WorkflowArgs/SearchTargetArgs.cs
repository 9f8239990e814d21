// Stand-in for the host application: the SearchTargetArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class SearchTargetArgs
    {
        public const string SaveSettingsOnly = "SearchTargetArgs.SaveSettingsOnly";
        public const string SearchTimeOut = "SearchTargetArgs.SearchTimeOut";

        public static readonly IntParam SearchHorzRange = new IntParam("SearchTargetArgs.SearchHorzRange", null, 0);
        public static readonly IntParam SearchVertRange = new IntParam("SearchTargetArgs.SearchVertRange", null, 0);
    }
}
