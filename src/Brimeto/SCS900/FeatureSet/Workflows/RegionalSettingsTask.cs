/*
 * Builds a settings tab where the user picks the application's display language from a combo box,
 * and applies that choice when the panel is validated. OnCreatePanel fills the combo from the
 * static ApplicationLanguages controller in sorted order and preselects the active language by
 * culture name, falling back to the first entry. OnValidateData switches the language through the
 * same controller, then stores the culture name in the system settings before passing to base
 * validation. ApplicationLanguages must be assigned before the panel is created, because both
 * methods use it without a null check.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Testing.API;
using System;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;


#region SCS900 FeatureSet

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    public class RegionalSettingsTask : WorkflowPanelTask
    {
        /// <summary>
        /// List of languages which are supported in SCS900 application
        /// </summary>
        /// 
        static ILanguageController m_applicationLanguages;

        /// <summary>
        /// Static, so one controller is shared by every RegionalSettingsTask instance.
        /// </summary>
        public static ILanguageController ApplicationLanguages
        {
            get { return m_applicationLanguages; }
            set { m_applicationLanguages = value; }
        }

        /// <summary>
        /// Combo box listing the languages which are supported in SCS900 application
        /// </summary>
        /// 
        private IGCComboBoxControl m_LanguagesCombo;
        protected IGCComboBoxControl LanguagesCombo
        {
            get { return m_LanguagesCombo; }
            set { m_LanguagesCombo = value; }
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_Regional; }
        }

        public RegionalSettingsTask(IWorkflowArgs args)
            : base(args)
        {

        }
        /// <summary>
        /// Creates the panel for Regional settings.
        /// </summary>
        /// <param name="panel">IGCExpandablePanel</param>
        /// <param name="UIFactory">IGCUIFactory</param>
        /// <returns>true on success</returns>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            LanguagesCombo = UIFactory.CreateComboBoxControl();
            LanguagesCombo.LabelText = SCS900Strings.Lbl_SelectApplicationLanguage;
            // The languages are copied into an array so Array.Sort can order them; with no
            // comparer given, the elements must implement IComparable or the sort throws
            // InvalidOperationException.
            IApplicationLanguage[] cultureNames = ApplicationLanguages.DisplayLanguages.ToArray();

            Array.Sort(cultureNames);

            for (int index = 0; index < cultureNames.Length; index++)
            {
                IApplicationLanguage AppLanguage = cultureNames[index];
                LanguagesCombo.AddItem(AppLanguage);
            }
            // Matches the active language by culture name; each language object must implement
            // ITestLanguage or the cast throws. When no entry matches, the first sorted entry is
            // selected instead.
            if (!SelectLanguageByCulture(((ITestLanguage)ApplicationLanguages.ActiveDisplayLanguage).CultureName))
            {
                LanguagesCombo.SelectedIndex = 0;
            }

            panel.AddControl(LanguagesCombo);

            return true;
        }
        /// <summary>
        /// Selects the language of the given culture in the combo box.
        /// </summary>
        /// <param name="selectedLanguage">string</param>
        internal bool SelectLanguageByCulture(string selectedLanguage)
        {
            // Linear search with ordinal string equality; the first match wins, so if two entries
            // share a culture name, the earlier one in sorted order is selected. On no match, the
            // current selection is left unchanged.
            foreach (IApplicationLanguage languageItem in LanguagesCombo.Items)
            {
                if (((ITestLanguage)languageItem).CultureName == selectedLanguage)
                {
                    LanguagesCombo.SelectedItem = languageItem;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Validates the selected language.
        /// </summary>
        /// <param name="errorMsg">NLSmartString</param>
        /// <returns>true if the language was switched</returns>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            IApplicationLanguage language = (IApplicationLanguage)LanguagesCombo.SelectedItem;

            // If the switch fails, validation fails with a null error message, and the system
            // setting below is not written.
            if (!ApplicationLanguages.SwitchLanguage(language, true))
            {
                errorMsg = null;
                return false;
            }

            // Written only after a successful switch, so the stored setting always names a
            // language that was actually activated.
            SetParamFixedTextValue(WorkflowArgs.SystemSettingsArgs.ActiveDisplayLanguage, ((ITestLanguage)language).CultureName);


            return base.OnValidateData(out errorMsg);
        }


        /// <summary>
        /// No further work is needed here, since the language change already happened during
        /// validation.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
    }
}

#endregion SCS900 FeatureSet
