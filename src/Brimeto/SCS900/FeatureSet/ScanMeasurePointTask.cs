/*
 * Builds a settings panel where the user enters the name and code for the next measured point,
 * with both fields seeded from the last values stored in the workflow args. When at least one code
 * list exists and a measurement module is licensed, a button runs a coding picker workflow whose
 * result replaces the code text. Validation rejects badly formed names and names already in the
 * database. On success it writes the name and code back to the args, so the next point starts from
 * them.
 */
using System;
using System.Linq;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Application;

namespace Brimeto.SCS900.FeatureSet
{
    public class ScanMeasurePointTask : WorkflowPanelTask
    {
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Task_Measure_Point_Settings;
            }
        }

        public ScanMeasurePointTask(IWorkflowArgs args)
            : base(args)
        {
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            //Name Control.
            this.m_NameControl = UIFactory.CreateEditableTextControl();
            this.m_NameControl.LabelText = SCS900Strings.Lbl_PointName;
            this.m_NameControl.ValueWidthType = UIControlWidthType.Large;
            // Point names are limited to 15 characters at entry.
            this.m_NameControl.MaxLength = 15;
            // The last saved name is passed to GetNextAvailablePointName, and its result is shown
            // as fixed text.
            this.m_NameControl.ValueText = (NLSmartString)NLSmartString.FromFixedText(SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SaveObjectWorkflowArgs.LastPointName.StringValue));
            panel.AddControl(m_NameControl);

            IGCStaticSpacerControl spacer;

            //Code Control.
            this.m_CodeControl = UIFactory.CreateEditableTextControl();
            this.m_CodeControl.LabelText = SCS900Strings.Lbl_PointCode;
            this.m_CodeControl.ValueWidthType = UIControlWidthType.Large;
            this.m_CodeControl.ValueText = SaveObjectWorkflowArgs.LastPointCode.Value;
            panel.AddControl(m_CodeControl);

            // The picker button is added only when the Fxl file has one or more code lists and
            // either AdvancedMeasurement or Measure is licensed. Otherwise the panel holds just
            // the two text fields.
            if (!(SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.Count() <= 0)
                && (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement)
                || GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure)))
            {
                // On the platform named "Win32Riva", the spacer gets zero auto width and the
                // button group a fixed width of 1000. On other platforms, spacer and button share
                // the row at auto width 50 each.
                if (UIFactory.Application.PlatformInternalName == "Win32Riva")
                {
                    spacer = UIFactory.CreateStaticSpacerControl();
                    spacer.AutoWidth = 0;
                    panel.AddControl(spacer);
                    m_changePointCodeButtonGroup = UIFactory.CreateButtonGroupControl();
                    m_changePointCodeButtonGroup.Width = 1000;
                    m_changePointCodeButtonGroup.AddButton(SCS900Strings.Btn_SelectFXLCode,
                        delegate(object sender, EventArgs e) { OnChangeCode(); });
                    panel.AddControl(m_changePointCodeButtonGroup);
                }
                else
                {
                    //FXL Codes.
                    if (!(SCS900ShapeObjectDB.Instance.GetFxlFile().m_CodeLists.Count() <= 0)
                        && (GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement)
                        || GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure)))
                    {
                        //Spacer control.
                        spacer = UIFactory.CreateStaticSpacerControl();
                        spacer.AutoWidth = 50;
                        panel.AddControl(spacer);

                        m_changePointCodeButtonGroup = UIFactory.CreateButtonGroupControl();
                        m_changePointCodeButtonGroup.AutoWidth = 50;
                        m_changePointCodeButtonGroup.AddButton(SCS900Strings.Btn_SelectFXLCode,
                            delegate(object sender, EventArgs e) { OnChangeCode(); });
                        panel.AddControl(m_changePointCodeButtonGroup);
                    }
                }
            }

            return true;
        }

        protected void OnChangeCode()
        {
            // The picker runs as a child workflow. Both flags are set before execution to inhibit
            // required-field checks and hide the controller.
            IWorkflow flowLocation = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.PROFILE_FAVORITES_CODING_PICKER);
            flowLocation.Args.SetData(WorkflowManager.INHIBIT_REQUIRED_FIELD, true);
            flowLocation.Args.SetData(WorkflowManager.HIDE_CONTROLLER, true);
            bool result = this.ExecuteWorkflow(flowLocation);

            if (result)
            {
                // The code field changes only when the picker returns true and PROFILE_RESULT is
                // non-null. That result is cast to string, so another type would throw here. A
                // cancelled picker leaves the code as it was.
                object data = flowLocation.Args.GetData("PROFILE_RESULT");
                if (data != null)
                {
                    string value = (string)data;
                    m_CodeControl.ValueText = (NLSmartString)NLSmartString.FromFixedText(value);
                }
            }
            // The flags are cleared to null after the run, whatever the result.
            flowLocation.Args.SetData(WorkflowManager.INHIBIT_REQUIRED_FIELD, null);
            flowLocation.Args.SetData(WorkflowManager.HIDE_CONTROLLER, null);
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            if (!SCS900ShapeObjectDB.Instance.IsValidPointName(this.m_NameControl.ValueText.ToString(), true))
            {
                this.ShowErrorMessage(SCS900ShapeObjectDB.Instance.InvalidNameMsg(SCS900Strings.Substring_Point));
                return false;
            }
            // A name already in use is replaced in the field by the next available name, and the
            // error message quotes that new name. Validating again then accepts it, unless it is
            // also taken.
            IGCPoint point = SCS900ShapeObjectDB.Instance.GetPointByName(this.m_NameControl.ValueText.ToString());
            if (point != null)
            {
                string nextname = SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(this.m_NameControl.ValueText.ToString());
                m_NameControl.ValueText = (NLSmartString)NLSmartString.FromFixedText(nextname);
                errorMsg = SCS900Strings.Err_PtNameExistsNextIsFormat(this.m_NameControl.ValueText);
                return false;
            }
            else
            {
                // LastPointName is stored only for a name that passed both checks.
                base.SetParamValue(SaveObjectWorkflowArgs.LastPointName, m_NameControl.ValueText);
            }
            // This is reached only on the success path, because both failure branches return
            // earlier. The code is therefore never saved without the name.
            base.SetParamValue(SaveObjectWorkflowArgs.LastPointCode, m_CodeControl.ValueText);
            return true;
        }

        /// <summary>
        /// There is nothing to do here, because OnValidateData has already written the values to
        /// the args.
        /// </summary>
        protected override bool OnAction()
        {
            return true;
        }

        /// <summary>
        /// These controls are created in OnCreatePanel, and OnChangeCode and OnValidateData
        /// dereference them, so the panel must be built first.
        /// </summary>
        protected IGCEditableTextControl m_NameControl;
        protected IGCEditableTextControl m_CodeControl;
        /// <summary>
        /// The button group stays null when the code-list or licence condition fails.
        /// </summary>
        protected IGCButtonGroupControl m_changePointCodeButtonGroup;
    }
}
