// Stand-in for the host application: Brimeto.SCS900.Framework.Utilities.CGCDataStringUtility, names of data shared between tasks.
namespace Brimeto.SCS900.Framework.Utilities
{
    /// <summary>Names under which tasks keep shared data.</summary>
    public static class CGCDataStringUtility
    {
        /// <summary>Names of the road template editor's data; each is its own name.</summary>
        public static class GeneralDataStrings
        {
            public const string kNameIsRoadTemplateMofied = "GeneralDataStrings.kNameIsRoadTemplateMofied";
            public const string kNameKeyInRoadTemplateEditor = "GeneralDataStrings.kNameKeyInRoadTemplateEditor";
            public const string kNameRoadSelectionModel = "GeneralDataStrings.kNameRoadSelectionModel";
            public const string kNameSaveWithModelQuestion = "Save_And_Not_Export"; // the key the save template task answers under
            public const string kNameSaveXSectionAsCheck = "KeyInRoadTemplateEditInfo"; // the key the template name tasks read the template editor from
            public const string kNameXSectionTemplateName = "Roadway_Template_Name"; // the key the template name tasks hand the name back under
        }
    }
}
