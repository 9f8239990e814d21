using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Driver.Instrument.Modules;
using static Brimeto.SCS900.Driver.Instrument.InstrumentsInterface;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.DataModel.ObjectDomain;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /**
     * The settings panel presented to the user to select which points the settings applies to
     */
    public class PointManagerSettingsTask : WorkflowPanelTask
    {
        // task name (screen name)
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Workflow_PointManagerSettings; }
        }

        // page controls to display the points
        IGCCheckBoxGroupControl m_PointGroups;
        IGCStaticTextControl m_StaticText;

        // identify control positions
        int m_MeasurePositionIndex, m_StakeoutPositionIndex, m_ControlPositionIndex, m_DesignsPositionIndex;

        // constructor for the page
        public PointManagerSettingsTask(IWorkflowArgs args)
            : base(args) 
        {
        }

        // create the page with the controls
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // create the controls
            m_StaticText = UIFactory.CreateStaticTextControl();
            // Both controls are created before any checkbox is added or checked, and the text goes
            // on the page above the checkbox group.
            m_PointGroups = UIFactory.CreateCheckBoxGroupControl();
            // indicate that the text control is multiline
            m_StaticText.IsMultiLine = true;

            // add the checkboxes with appropriate labels
            m_ControlPositionIndex = m_PointGroups.AddCheckBox((INLFormattableSmartString)SCS900Strings.Item_ControlPoints);
            m_DesignsPositionIndex = m_PointGroups.AddCheckBox((INLFormattableSmartString)SCS900Strings.Item_DesignPoints);
            m_MeasurePositionIndex = m_PointGroups.AddCheckBox((INLFormattableSmartString)SCS900Strings.Item_MeasuredPoints);
            m_StakeoutPositionIndex = m_PointGroups.AddCheckBox((INLFormattableSmartString)SCS900Strings.Item_StakeoutPointsPointMgr);

            // select or deselect the checkboxes depending on the user workflow arguments
            m_PointGroups.SetChecked(m_StakeoutPositionIndex, WorkflowArgs.PointManagerSettingsArgs.ShowStakeoutPoints.BoolValue);
            m_PointGroups.SetChecked(m_ControlPositionIndex, WorkflowArgs.PointManagerSettingsArgs.ShowControlPoints.BoolValue);
            m_PointGroups.SetChecked(m_DesignsPositionIndex, WorkflowArgs.PointManagerSettingsArgs.ShowDesignPoints.BoolValue);
            m_PointGroups.SetChecked(m_MeasurePositionIndex, WorkflowArgs.PointManagerSettingsArgs.ShowMeasurePoints.BoolValue);

            // prompt the user - use up/down/enter
            m_StaticText.StaticText = SCS900Strings.Lbl_PointFilterInstructions;

            // add to page
            panel.AddControl(m_StaticText);
            panel.AddControl(m_PointGroups);

            // continue
            return true;
        }

        // do the workflow action - this launches the next in the workflow
        protected override bool OnAction()
        {
            // save the points to confirm by the user
            SetBoolParamValue(WorkflowArgs.PointManagerSettingsArgs.ShowControlPoints, m_PointGroups.IsChecked(m_ControlPositionIndex));
            // Every group is written on action, including unchanged ones, so the saved settings
            // always match the boxes as the user left them.
            SetBoolParamValue(WorkflowArgs.PointManagerSettingsArgs.ShowMeasurePoints, m_PointGroups.IsChecked(m_MeasurePositionIndex));
            SetBoolParamValue(WorkflowArgs.PointManagerSettingsArgs.ShowStakeoutPoints, m_PointGroups.IsChecked(m_StakeoutPositionIndex));
            SetBoolParamValue(WorkflowArgs.PointManagerSettingsArgs.ShowDesignPoints, m_PointGroups.IsChecked(m_DesignsPositionIndex));
            return true;
        }

        // destroy the page
        protected override void OnDestroyPanel()
        {
            base.OnDestroyPanel();
        }

        // validate the data on the page
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // Validation is left to the base task; this page adds no checks of its own, and every
            // combination of boxes is allowed, including none checked.
            return base.OnValidateData(out errorMsg);
        }
    }
}
