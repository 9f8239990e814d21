using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
namespace Brimeto.SCS900.FeatureSet
{
    class StationIntervalPanel : WorkflowPanelTask
    {
        #region Variables

        IGCEditableTextControl m_editControl;

        #endregion

        #region TaskName property
        /// <summary>
        /// Gets the name of the Task (title)
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Lbl_StationInterval; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="e"></param>
        public StationIntervalPanel(IWorkflowArgs e) : base(e) { }

        #endregion

        #region OnCreatePanel

        /// <summary>
        /// Called when the control panel has to be created
        /// </summary>
        /// <returns>True for success</returns>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_editControl = UIFactory.CreateEditableTextControl(true);
            m_editControl.LabelText = SCS900Strings.Lbl_StationInterval;

            m_editControl.ValueText = StakeoutSettingArgs.StationInterval.ValueWithUnit;

            panel.AddControl(m_editControl);

            return true;
        }

        #endregion

        #region OnValidateData

        /// <summary>
        /// Called when the edit data needs validation
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            try
            {
                double dOldParam = StakeoutSettingArgs.StationInterval.DoubleValue;
                SetParamValue(StakeoutSettingArgs.StationInterval, m_editControl.ValueText);

                if (NLMath.IsZeroDistance(StakeoutSettingArgs.StationInterval.DoubleValue) || StakeoutSettingArgs.StationInterval.DoubleValue <= 0)
                {
                    SetParamValue(StakeoutSettingArgs.StationInterval, NLSmartString.FromFixedText(dOldParam.ToString()));
                    errorMsg = SCS900Strings.Err_NotAValidValue;
                    return false;
                }
            }
            catch (System.FormatException)
            {
                errorMsg = SCS900Strings.Err_NotAValidValue;
                return false;
            }

            return true;
        }

        #endregion

        #region OnAction

        /// <summary>
        /// Called on Okay button click if the validation was successful
        /// </summary>
        /// <returns></returns>
        protected override bool OnAction()
        {
            return true;
        }

        #endregion
    }
}
