/*
 * Collects a name, code, category, feature type and surface flag for a new FXL code through panel
 * controls, then checks them and writes the new code into the FXL file obtained from
 * SCS900ShapeObjectDB.Instance. OnCreatePanel must run before OnValidateData, because validation
 * reads the controls it creates. Validation both checks and commits. On success it inserts the
 * code, adds it to its category group, syncs feature source data, saves the file and records the
 * code as the last created code. OnAction adds nothing further.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet.Workflows
{
    /// <summary>
    /// Add a new FXL code
    /// </summary>
    public class FxlNewCodeEditTask : WorkflowPanelTask
    {
        protected IGCEditableTextControl m_nameControl;

        protected IGCEditableTextControl m_codeControl;

        /// <summary>
        /// Category Group
        /// </summary>
        protected IGCComboBoxControl m_categoryCombobox;

        protected IGCComboBoxControl m_featureTypeControl;

        protected IGCComboBoxControl m_inSurfaceControl;
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Task_New_Feature_Definition;
            }
        }

        /// <summary>
        /// Construct FxlNewCodeEditTask
        /// </summary>
        public FxlNewCodeEditTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>
        /// Create controls
        /// </summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // Set when the FXL file already has a category group named with the 'else' category
            // string. It decides whether that entry must be added to the combo box ahead of the
            // real groups.
            Boolean bOthersGroupFound = false;
            m_nameControl = UIFactory.CreateEditableTextControl();
            m_nameControl.LabelText = SCS900Strings.Label_Name_FXL;
            m_nameControl.ValueWidthType = UIControlWidthType.HomonymousForLabel;
            panel.AddControl(m_nameControl);

            m_codeControl = UIFactory.CreateEditableTextControl();
            m_codeControl.LabelText = SCS900Strings.Label_Code_FXL;
            m_codeControl.ValueWidthType = UIControlWidthType.HomonymousForLabel;
            panel.AddControl(m_codeControl);

            m_categoryCombobox = UIFactory.CreateComboBoxControl();
            m_categoryCombobox.LabelText = SCS900Strings.Item_Category_FXL;
            m_categoryCombobox.WidthType = UIControlWidthType.HomonymousForLabel;

            //create category col
            foreach (FxlGroup group in SCS900ShapeObjectDB.Instance.GetFxlFile().m_CategoryGroupList)
            {
                if (!String.IsNullOrEmpty(group.GetGroupName()))
                {
                    if (group.GetGroupName() == SCS900Strings.Item_Category_else)
                    {
                        bOthersGroupFound = true;
                        break;
                    }
                }
            }

            // nItemIndex tracks the next combo box position, and nItemIndexOfOtherGroup records
            // where the 'else' category lands, staying -1 until it is placed.
            int nItemIndex = 0;
            int nItemIndexOfOtherGroup = -1;
            // If no group carries the 'else' name, it is inserted at index 0. For example, groups
            // A and B give the items [else, A, B] with index 0 preselected.
            if (bOthersGroupFound == false)
            {
                m_categoryCombobox.AddItem(NLSmartString.FromFixedText(SCS900Strings.Item_Category_else));
                nItemIndexOfOtherGroup = nItemIndex++;
            }

            // Groups with null or empty names are skipped and do not advance nItemIndex, which
            // keeps it in step with the combo box items. For example, groups A and else give [A,
            // else] and selection 1.
            foreach (FxlGroup group in SCS900ShapeObjectDB.Instance.GetFxlFile().m_CategoryGroupList)
            {
                if (!String.IsNullOrEmpty(group.GetGroupName()))
                {
                    m_categoryCombobox.AddItem(NLSmartString.FromFixedText(group.GetGroupName()));

                    // Only the first group matching the 'else' name is recorded, so a second group
                    // with the same name does not move the selection.
                    if (nItemIndexOfOtherGroup < 0)
                    {
                        if (group.GetGroupName() == SCS900Strings.Item_Category_else)
                        {
                            nItemIndexOfOtherGroup = nItemIndex;
                        }
                    }

                    ++nItemIndex;
                }                
            }          

            // Preselects the 'else' category entry located by the two loops above.
            m_categoryCombobox.SelectedIndex = nItemIndexOfOtherGroup;
            panel.AddControl(m_categoryCombobox);

            m_featureTypeControl = UIFactory.CreateComboBoxControl();
            m_featureTypeControl.LabelText = SCS900Strings.Label_FXL_Feature_Type;
            // Point is index 0 and Line is index 1. OnValidateData maps index 0 to a point
            // feature, so reordering these items changes the stored type.
            m_featureTypeControl.AddItem(SCS900Strings.Item_Point);
            m_featureTypeControl.AddItem(SCS900Strings.Item_Line);
            panel.AddControl(m_featureTypeControl);

            m_inSurfaceControl = UIFactory.CreateComboBoxControl();
            m_inSurfaceControl.LabelText = SCS900Strings.Label_FXL_Include_In_Surface;
            // Yes is index 0, which OnValidateData stores as include in surface. Reordering these
            // items would flip the stored flag.
            m_inSurfaceControl.AddItem(SCS900Strings.Value_Yes);
            m_inSurfaceControl.AddItem(SCS900Strings.Value_No);
            panel.AddControl(m_inSurfaceControl);

            return true;
        }

        /// <summary>
        /// Clear the data
        /// </summary>
        protected override void OnDestroyPanel()
        {
            base.OnDestroyPanel();
        }

        /// <summary>
        /// Validate the data
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // Name and code are trimmed before they are checked, so whitespace-only input is
            // rejected as empty and the stored values carry no surrounding spaces.
            string strName = m_nameControl.ValueText.ToString().Trim();
            if (string.IsNullOrEmpty(strName))
            {
                errorMsg = SCS900Strings.Err_Enter_FXL_Name;
                return false;
            }

            string strCode = m_codeControl.ValueText.ToString().Trim();
            if (string.IsNullOrEmpty(strCode))
            {
                errorMsg = SCS900Strings.Err_Enter_FXL_Code;
                return false;
            }
            // The code must not already exist, and the name must not match an existing code
            // description. nCodeIndex is only a discarded out value for both lookups.
            Int32 nCodeIndex;
            if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCodeIndex(strCode, out nCodeIndex))
            {
                errorMsg = SCS900Strings.Err_Duplicate_FXL_Code;
                return false;
            }

            if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCodeDescriptionIndex(strName, out nCodeIndex))
            {
                errorMsg = SCS900Strings.Err_Duplicate_FXL_Name;
                return false;
            }

            // Any index other than 0 yields a line string feature.
            bool bPointFeature = m_featureTypeControl.SelectedIndex == 0;

            FxlCode code = new FxlCode(strCode, bPointFeature ? FXLFILE_FEATURE.FXLFT_POINT : FXLFILE_FEATURE.FXLFT_LINESTRING);

            FxlCodeProperty sourceData = new FxlCodeProperty();
            
            sourceData.sName = strName;

            // The category is the selected combo box text. GetOrAddCategoryGroup below uses this
            // text to find or create the matching group.
            sourceData.sCategory = m_categoryCombobox.SelectedItem.ToSmartString().ToString();

            sourceData.bIncludeInSurface = (m_inSurfaceControl.SelectedIndex == 0);

            code.SetProperty(sourceData);

            Int32 nInsertIndex;
            // nInsertIndex, the position reported by InsertCode, is passed to
            // SyncFeatureSourceData below.
            SCS900ShapeObjectDB.Instance.GetFxlFile().InsertCode(code, out nInsertIndex);

            FxlGroup group = SCS900ShapeObjectDB.Instance.GetFxlFile().GetOrAddCategoryGroup(sourceData.sCategory);

            group.AddGroupFeatureCode(code);

            //Sync feature source data
            SCS900ShapeObjectDB.Instance.GetFxlFile().SyncFeatureSourceData(nInsertIndex);

            // SaveToFile is called before returning success, so a true result comes only after the
            // save was attempted.
            SCS900ShapeObjectDB.Instance.GetFxlFile().SaveToFile();
            
            // Stores the trimmed code under LastCreatedCode in the workflow parameters.
            SetParamValue(WorkflowArgs.FxlFavoriteEditWorkflowArgs.LastCreatedCode, NLSmartString.FromFixedText(strCode));

            errorMsg = null;
            return true;
        }

        /// <summary>
        /// All of the work happens in OnValidateData, so the action step only reports success.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }
    }
}
