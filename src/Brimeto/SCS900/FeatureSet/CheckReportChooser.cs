using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Lets the user pick the inspection collection (check report type) of a line from a choice dialog.
    /// </summary>
    internal class CheckReportChooser
    {
        public IGCSimpleChoiceDialog ChoiceDialog { get; set; }

        /// <summary>
        /// Whether the collection is the one the user chose (compared by its name).
        /// </summary>
        public bool MatchesChoice(KeyValuePair<Guid, NLSmartString> collection)
        {
            if (ChoiceDialog == null || ChoiceDialog.Choice == null || collection.Value == null)
            {
                return false;
            }
            return string.Equals(collection.Value.ToString(), ChoiceDialog.Choice.ToString(), StringComparison.Ordinal);
        }
    }
}
