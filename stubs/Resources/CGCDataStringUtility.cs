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
            public const string kNameSaveWithModelQuestion = "GeneralDataStrings.kNameSaveWithModelQuestion";
            public const string kNameSaveXSectionAsCheck = "GeneralDataStrings.kNameSaveXSectionAsCheck";
            public const string kNameXSectionTemplateName = "GeneralDataStrings.kNameXSectionTemplateName";
        }
    }
}
