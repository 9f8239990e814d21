/*
 * A close-only panel task that shows live utility-locator readings. OnCreatePanel builds seven
 * static text rows with placeholder values. It then subscribes one handler to radio detection
 * events from two sources, RadioDetection and the GPS receivers, and OnDestroyPanel removes both
 * subscriptions. Each event is queued onto the active form's thread with BeginInvoke. There, an
 * error shows a message box; otherwise the marker, depth, frequency and current rows are rewritten
 * and the panel is redrawn. Validation and action both return true, so the task gathers no input.
 */
using System;
using Brimeto.SCS900.Framework.Workflow;
using static Brimeto.SCS900.FeatureSet.RadioDetectionHelper;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using static Brimeto.SCS900.Framework.Converter.Formatters;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Driver.GPS;

namespace Brimeto.SCS900.FeatureSet
{
    public class UtilityLocatorTestTask : WorkflowPanelTask
    {
        private IGCStaticTextControl statusMsg;
        private IGCStaticTextControl locatectrl;
        private IGCStaticTextControl MarkerInputCtrl;
        private IGCStaticTextControl connectionCtrl;
        private IGCStaticTextControl depthctrl;
        private IGCStaticTextControl freqCtrl;
        private IGCStaticTextControl locateCurrCtrl;

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Workflow_UtilityLocatorTest; }
        }

        public UtilityLocatorTestTask(IWorkflowArgs args) : base(args)
        {
            // With OK hidden and Cancel relabelled Close, closing is the only way out of the
            // panel.
            ShowOkButton(false);
            SetCancelButtonText(SCS900Strings.Btn_Close);
        }

        #region WorkflowPanelTask overrides

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            statusMsg = UIFactory.CreateStaticTextControl();
            statusMsg.StaticText = SCS900Strings.Txt_UtilityLocatorTestWindowText;
            statusMsg.IsMultiLine = true;
            panel.AddControl(statusMsg);

            locatectrl = UIFactory.CreateStaticTextControl();
            locatectrl.StaticText = NLFixedTextSmartString.ConvertFixedText("Not Connected");
            panel.AddControl(locatectrl);

            MarkerInputCtrl = UIFactory.CreateStaticTextControl();
            MarkerInputCtrl.IsMultiLine = true;
            panel.AddControl(MarkerInputCtrl);

            connectionCtrl = UIFactory.CreateStaticTextControl();
            connectionCtrl.StaticText = NLFixedTextSmartString.ConvertFixedText("Not Connected");
            panel.AddControl(connectionCtrl);

            depthctrl = UIFactory.CreateStaticTextControl();
            // The depth, frequency and current rows show "0" until the first reading arrives.
            depthctrl.StaticText = SCS900Strings.Lbl_DepthFormat(NLSmartString.FromFixedText("0"));
            panel.AddControl(depthctrl);

            freqCtrl = UIFactory.CreateStaticTextControl();
            freqCtrl.StaticText = SCS900Strings.Lbl_FrequencyFormat(NLSmartString.FromFixedText("0"));
            panel.AddControl(freqCtrl);

            locateCurrCtrl = UIFactory.CreateStaticTextControl();
            locateCurrCtrl.StaticText = SCS900Strings.Lbl_CableCurrentFormat(NLSmartString.FromFixedText("0"));
            panel.AddControl(locateCurrCtrl);

            // Register for new radio detection data notification
            RadioDetection.NewRadioDetectionData += new NewRadioDetectionDataDelegate(On_NewRadioData);
            // Both sources call the same handler, so a reading from either one updates the panel.
            GPSInterface.TheReceivers.NewRadioDetectionData += new GPSInterface.NewRadioDetectionDataDelegate(On_NewRadioData);

            return true;
        }

        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            // Null paired with true means there is nothing to report.
            errorMsg = null;
            return true;
        }

        protected override bool OnAction()
        {
            // Returns success without doing anything; the OK button that would trigger it is
            // hidden.
            return true;
        }

        protected override void OnDestroyPanel()
        {
            // A fresh delegate can remove the earlier subscription because delegates compare equal
            // by target and method. Without these removals, both sources would keep calling into
            // this task after its panel is gone.
            RadioDetection.NewRadioDetectionData -= new RadioDetectionHelper.NewRadioDetectionDataDelegate(On_NewRadioData);
            GPSInterface.TheReceivers.NewRadioDetectionData -= new GPSInterface.NewRadioDetectionDataDelegate(On_NewRadioData);
            base.OnDestroyPanel();
        }

        #endregion

        #region private methods  
        private void On_NewRadioData(object sender, RadioDetectionEventArg e)
        {
            // The event may be raised off the UI thread, so the update is queued on the active
            // form without blocking the sender. The captured event argument is read when the
            // queued code runs.
            GetUIFactory().GetActiveForm().BeginInvoke(new Action(
                delegate
                {
                    // On an error the method returns before touching any row, so the previous
                    // readings stay on screen.
                    if (e.ErrorMsg != null)
                    {
                        // There is an error, show the message
                        ShowMessageBox(SCS900Strings.Error_UtilityLocatorParse, MessageBoxType.Error);
                        return;
                    }

                    // Mark input schange
                    string markerData = e.RadioData.Replace("cm", "in");
                    // This is a text substitution on the raw radio string: "120cm" becomes
                    // "120in", and the digits are left as received.
                    MarkerInputCtrl.StaticText = NLFixedTextSmartString.FromFixedText(markerData);

                    // Depth
                    if (OpenWOWorkflowArgs.SurveyUnit.IntValue == 0)
                        depthctrl.StaticText = SCS900Strings.Lbl_DepthFormat(NLSmartString.FromFixedText(e.Depth));
                    else
                    {
                        double depth = Convert.ToDouble(e.Depth);
                        depthctrl.StaticText = SCS900Strings.Lbl_Depth_FeetFormat(NLSmartString.FromFixedText(e.Depth),
                                               FormatX.FormatVerticalDistance(depth, false, true));
                    }
                    // Frequency
                    freqCtrl.StaticText = SCS900Strings.Lbl_FrequencyFormat(NLSmartString.FromFixedText(e.FrequencyInHz));
                    // LocateCurrent
                    locateCurrCtrl.StaticText = SCS900Strings.Lbl_CableCurrentFormat(NLSmartString.FromFixedText(e.LocateCurrent));

                    // The redraw comes after all four rows are updated.
                    RefreshPanelDisplay();
                }
                ));
        }

        #endregion
    }
}
