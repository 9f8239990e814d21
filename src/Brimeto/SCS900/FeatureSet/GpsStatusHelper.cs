/*
 * Keeps a GPS item on the workflow's status bar in step with the receivers and opens a settings
 * workflow when that item is clicked. Setup creates the item through the workflow's UI factory and
 * adds it to the status bar. SubscribeEvents attaches the two receiver handlers, which push
 * satellite count, battery, precision and correction state into the item. The handlers check that
 * the item exists, so they only update the status bar between Setup and Cleanup.
 * IsCorrectionStatusError picks which receiver error check to use from the current correction
 * type.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Driver.GPS;

namespace Brimeto.SCS900.FeatureSet
{
    public class GpsStatusHelper : IWorkflowStatusItem
    {
        /// <summary>
        /// Supplies the UI factory, the status bar and the args that hold the feature used to run
        /// workflows on click.
        /// </summary>
        protected PanelBasedWorkflow m_Workflow;
        /// <summary>
        /// Null until Setup and again after Cleanup; events arriving outside that window only
        /// update the battery status.
        /// </summary>
        public IGCStatusBarGPSItem m_GpsItem;

        public GpsStatusHelper(PanelBasedWorkflow workflow)
        {
            m_Workflow = workflow;
        }

        public void Setup()
        {
            // Passing the click handler here means item clicks come back as an item number to
            // GPSStatusItemClicked.
            m_GpsItem = m_Workflow.GetUIFactory().CreateGPSStatusItem(GPSStatusItemClicked);
            m_Workflow.AddStatusItem(m_GpsItem as IGCStatusBarGPSItem);

        }

        public void Cleanup()
        {
            // This guard lets Cleanup run twice or before Setup; clearing the field stops handlers
            // that are still subscribed from touching the disposed item.
            if (m_GpsItem != null)
            {
                m_GpsItem.Dispose();
                m_GpsItem = null;
            }
        }

        /// <summary>
        /// Calls with true and false should come in pairs, since each true adds both handlers again
        /// and each event would then update the item once per subscription.
        /// </summary>
        public void SubscribeEvents(bool subscribe)
        {

            if (subscribe == true)
            {
                GPSInterface.TheReceivers.NewSatInfo += GPSManager_NewSatInfo;
                GPSInterface.TheReceivers.NewStatusData += GPSManager_NewStatusData;
            }
            else
            {
                GPSInterface.TheReceivers.NewSatInfo -= GPSManager_NewSatInfo;
                GPSInterface.TheReceivers.NewStatusData -= GPSManager_NewStatusData;

            }
        }

        protected void GPSStatusItemClicked(int itemNo)
        {
            // Every branch that opens a workflow runs it through this feature.
            IFeature feature = m_Workflow.Args.GetData(BaseWorkflowArgs.Feature_Data) as IFeature;

            // Item numbers that match neither Prompts nor Precision take the same path as
            // CorrectionType.
            switch (itemNo)
            {
                case ((int)eStatusCorrections.Prompts):
                    IWorkflow Prompts = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_GPS_CONNECT_PROMPT);
                    feature.ExecuteWorkflow(Prompts);
                    return;
                case ((int)eStatusCorrections.CorrectionType):
                default:
                    IWorkflow WiFiType;
                    // The workflow opened follows the receiver's current correction type; for
                    // example CT_RTK_VRS or CT_External_NTRIP_InternetVRS opens the VRS workflow,
                    // and types not listed open nothing.
                    GPSCorrectionTypes correctionType = GPSInterface.TheReceivers.CurrentCorrectionType;
                    switch (correctionType)
                    {
                        case GPSCorrectionTypes.CT_NONE:
                        case GPSCorrectionTypes.CT_RTK_UHF:
                        case GPSCorrectionTypes.CT_RTK_Cell:
                        case GPSCorrectionTypes.CT_External_WAAS:
                        case GPSCorrectionTypes.CT_External_OmniStar:
                            WiFiType = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_GPS_CORR_TYPES);
                            feature.ExecuteWorkflow(WiFiType);
                            return;
                        case GPSCorrectionTypes.CT_RTK_VRS:
                        case GPSCorrectionTypes.CT_External_NTRIP_InternetVRS:
                            WiFiType = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_VRS);
                            feature.ExecuteWorkflow(WiFiType);
                            return;
                        case GPSCorrectionTypes.CT_WAAS:
                            WiFiType = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_WAAS_SETTINGS);
                            feature.ExecuteWorkflow(WiFiType);
                            return;
                        case GPSCorrectionTypes.CT_OmniStar:
                            WiFiType = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_OMNISTAR_SETTINGS);
                            feature.ExecuteWorkflow(WiFiType);
                            return;
                        case GPSCorrectionTypes.CT_WiFi_ServerNTRIP :
                            WiFiType = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_WIFI_WEB_LOGIN);
                            feature.ExecuteWorkflow(WiFiType);
                            return;
                        default:
                            return;
                    }
                // Precision opens the same connect-prompt workflow as Prompts.
                case (int)eStatusCorrections.Precision:
                    IWorkflow WiFiSettings = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_GPS_CONNECT_PROMPT);
                    feature.ExecuteWorkflow(WiFiSettings);
                    return;
            }
        }

        /// <summary>
        /// Groups correction types the same way as the click handler, so the link tested matches
        /// the screen a click opens. Types not listed, such as CT_External_TerraStarG2, report no
        /// error here.
        /// </summary>
        public static bool IsCorrectionStatusError()
        {
            GPSCorrectionTypes correctionType = GPSInterface.TheReceivers.CurrentCorrectionType;

            switch (correctionType)
            {
                case GPSCorrectionTypes.CT_NONE:
                case GPSCorrectionTypes.CT_RTK_UHF:
                case GPSCorrectionTypes.CT_RTK_Cell:
                case GPSCorrectionTypes.CT_External_WAAS:
                case GPSCorrectionTypes.CT_External_OmniStar:
                    return GPSInterface.TheReceivers.IsRadioConnectionInError();
                case GPSCorrectionTypes.CT_RTK_VRS:
                case GPSCorrectionTypes.CT_External_NTRIP_InternetVRS:
                    return GPSInterface.TheReceivers.IsVrsConnectionInError();
                case GPSCorrectionTypes.CT_WAAS:
                    return GPSInterface.TheReceivers.IsWAASConnectionInError();
                case GPSCorrectionTypes.CT_OmniStar:
                    return GPSInterface.TheReceivers.IsOmnistarConnectionInError();
                case GPSCorrectionTypes.CT_WiFi_ServerNTRIP:
                    return GPSInterface.TheReceivers.IsWiFiConnectionInError();
                default:
                    return false;
            }
        }
        
        //loads gps number of sats and updates indicator
        public void GPSManager_NewSatInfo(object send, SatInfoUpdateEventArg SatInfoArgs)
        {
            if (m_GpsItem != null)
            {
                // The receiver's m_iNumSatsUsedInPos value is the number shown on the item.
                m_GpsItem.SetGPSNumber(SatInfoArgs.Data.m_iNumSatsUsedInPos);
            }
        }

        //loads gps battery and precision and updates indicator
        //and calls analyse on the gps data statuses
        public void GPSManager_NewStatusData(object sender, StatusUpdateEventArg NewStatusDataArgs)
        {
            if (NewStatusDataArgs.Data != null)
            {
             // Runs before the item check, so the battery is updated even when no status item
             // exists.
             BatteryStatusHelper.SetGPSBatteryStatus(NewStatusDataArgs.Data.m_iBattery);

                if (m_GpsItem != null)
                {
                    if (NewStatusDataArgs.Data != null)
                    {
                        // The error state starts from the per-link check, and the steps below can
                        // only raise it to true.
                        bool isCorrectionError = IsCorrectionStatusError();
                        bool isCorrectionDataValid;
                        double horzPrecision;
                        double vertPrecision;
                        // Stays at the default value when the data is not valid, so SetPrecision
                        // still receives a solution type.
                        rtkSolutionType eSolution = default(rtkSolutionType);
                        NLSmartString horzOutputString, vertOutputString;

                        GPSCorrectionTypes correctionType = GPSInterface.TheReceivers.CurrentCorrectionType;

                        // Valid data shows the formatted RMS values, and invalid data shows N/A
                        // for both.
                        if (NewStatusDataArgs.Data.m_bValidData)
                        {
                            horzPrecision = NewStatusDataArgs.Data.m_dHRms;           // default m
                            vertPrecision = NewStatusDataArgs.Data.m_dVRms;           // default m
                            eSolution = NewStatusDataArgs.Data.SolutionType;

                            // for Add Feature GPS Page
                            horzOutputString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ADD_FEATURE_POSITION).ToString(horzPrecision);
                            // Horizontal and vertical values use separate formatters for position
                            // and elevation, so their formatting can differ.
                            vertOutputString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ADD_FEATURE_ELEVATION).ToString(vertPrecision);
                            horzOutputString = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HorzPrecision_Abbr, horzOutputString);
                            vertOutputString = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VertPrecision_Abbr, vertOutputString);
                            // The flag is false when the receiver data is valid and true when it
                            // is not, so it is negated where it is passed to SetGPSConnection.
                            isCorrectionDataValid = false;

                            // For TerraStarG2, a fixed solution is shown as a correction error,
                            // even though IsCorrectionStatusError returns false for this type.
                            if (correctionType == GPSCorrectionTypes.CT_External_TerraStarG2 && eSolution == rtkSolutionType.rtkFixed)
                            {
                                isCorrectionError = true;
                            }
                        }
                        else
                        {
                            horzOutputString = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_HorzPrecision_Abbr, SCS900Strings.Value_N_A);
                            vertOutputString = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_VertPrecision_Abbr, SCS900Strings.Value_N_A);
                            isCorrectionDataValid = true;
                        }


                        // Without valid data these correction methods are reported as being in error
                        if((correctionType == GPSCorrectionTypes.CT_NONE  ||
                              correctionType == GPSCorrectionTypes.CT_RTK_Cell ||
                              correctionType == GPSCorrectionTypes.CT_RTK_UHF ||
                              correctionType == GPSCorrectionTypes.CT_External_WAAS) &&
                             isCorrectionDataValid == true)
                        {
                            isCorrectionError = true;
                        }
                        // The connection is shown as up exactly when the receiver marked its data
                        // valid.
                        m_GpsItem.SetGPSConnection(!isCorrectionDataValid);
                        m_GpsItem.SetPrecision((INLFormattableSmartString)horzOutputString, (INLFormattableSmartString)vertOutputString, eSolution);
                        m_GpsItem.SetGPSCorrectionMethod(correctionType);

                        // For example, CT_RTK_UHF with invalid data sets the error, so the method
                        // status is shown as not OK even if the radio check passed.
                        m_GpsItem.SetCorrectionMethodStatus(!isCorrectionError);
                    }
                }
            }
        }
    }
}
