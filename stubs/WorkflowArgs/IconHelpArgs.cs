// Stand-in for the host application: the IconHelpArgs workflow arguments (parameter keys and their types).
using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public static class IconHelpArgs
    {
        public static UIBitmapButton iconType;
    }
}
