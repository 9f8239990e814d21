/*
 * Shows a one-field text entry panel in a workflow and passes the entered text back through the
 * workflow args. Data moves through shared keys on Args: OnCreatePanel reads any preset value and
 * prompt and clears the preset value. OnValidateData runs an optional external callback, then
 * writes the accepted text back under the same value key. OnCreatePanel must run before
 * OnValidateData, because validation reads the control that panel creation makes.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Workflow;


namespace Brimeto.SCS900.FeatureSet
{
    public class InputTask : WorkflowPanelTask
    {
        #region Fields

        /// <summary>
        /// Created in OnCreatePanel and read in OnValidateData; it stays null until the panel has
        /// been built.
        /// </summary>
        protected IGCEditableTextControl m_InputControl;

        #endregion Fields

        #region Overridden Properties

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_Input; }
        }

        #endregion Overridden Properties

        #region Constructor

        public InputTask(IWorkflowArgs args)
            : base(args)
        {          
        }

        #endregion Constructor

        #region Overridden Methods

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            //=============================================================
            {
                NLSmartString value = NLSmartString.Empty;

                Object oValue = Args.GetData(InputValueKey);

                if (oValue != null)
                    value = oValue as NLSmartString;

                // The preset is cleared right after it is read, so the value key holds nothing
                // until OnValidateData stores the accepted text there.
                Args.SetData(InputValueKey, null);

                NLSmartString prompt = NLSmartString.Empty;
        
                Object oPrompt = Args.GetData(PromptKey);

                if (oPrompt != null)
                    prompt = oPrompt as NLSmartString;

                //text
                if (prompt != null && !(prompt as NLSmartString).IsEmpty())
                {
                    // The prompt label is added only when the args carry a non-empty prompt;
                    // otherwise the panel holds just the edit field.
                    IGCStaticTextControl txt = UIFactory.CreateStaticTextControl();
                    txt.HasBorder = false;
                    txt.StaticText = prompt;
                    txt.IsMultiLine = true;
                    panel.AddControl(txt);
                }

                m_InputControl = UIFactory.CreateEditableTextControl();
        
                panel.AddControl(m_InputControl);

                m_InputControl.ValueText = value;

                m_InputControl.ValueWidthType = UIControlWidthType.USE_AVAILABLE_SPACE;
                m_InputControl.AutoWidth = 100;
            
            }

            return true;
        }

        protected override void OnDestroyPanel()
        {
            base.OnDestroyPanel();
        }

        #endregion Overridden Methods

        #region Overridden Virtual Methods

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;

            //=============================================================
            {
                //add an optional validation callback in the args
                Func<Object, bool> validateCB = Args.GetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.WORKFLOW_VALIDATE_DATA);

                // The callback is optional; without one, any text passes.
                if (validateCB != null)
                {
                    // The task puts itself in the args before the call, so the callback can reach
                    // this task.
                    Args.SetData(ValidatingTaskKey, this);

                    if (!validateCB(m_InputControl.ValueText)) //returns false if input error
                    {
                        // On rejection the message is whatever the args hold under
                        // ErrorMessageKey, so a rejecting callback should store its text there
                        // before returning false.
                        errorMsg = Args.GetData(ErrorMessageKey) as NLSmartString;
                        return false;
                    }
                }

                //save the Input To the choice list for external use
                Args.SetData(InputValueKey, m_InputControl.ValueText);  
            }

            return true;
        }     

        protected override bool OnAction()
        {
            return true;
        }

        #endregion Overridden Virtual Methods


        #region Non-public Fields

        /// <summary>
        /// Each key property returns a freshly decoded string on every read; outside code must use
        /// the same keys to exchange data with this task.
        /// </summary>
        private static string InputValueKey
        {
            get { return XorStringDecoder.Decode("", 57851); }
        }

        private static string PromptKey
        {
            get { return XorStringDecoder.Decode("", 59560); }
        }

        private static string ValidatingTaskKey
        {
            get { return XorStringDecoder.Decode("", 57428); }
        }

        private static string ErrorMessageKey
        {
            get { return XorStringDecoder.Decode("", 59071); }
        }

        #endregion Non-public Fields
    }
}
