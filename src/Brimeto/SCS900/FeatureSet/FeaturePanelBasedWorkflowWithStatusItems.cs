/*
 * Builds the status-bar items for a feature-panel workflow from whichever positioning device is
 * connected when CreateStatusItems runs. A GPS receiver is checked first and a total station only
 * if none is found, so at most one device branch contributes items, while a battery item is added
 * every time. When ShowMeasureModeItem is set, a measure-mode item comes before the device item.
 * Its click handler shows a menu, applies the chosen mode to the feature stored in the workflow
 * args, and then writes the feature's resulting mode back into the item.
 */
using System;
using System.Collections.Generic;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Features;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.GPS;
using System.Windows.Forms;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract class FeaturePanelBasedWorkflowWithStatusItems : FeaturePanelBasedWorkflow
    {
        /// <summary>
        /// Assigned only on the GPS branch; otherwise it keeps its earlier value.
        /// </summary>
        public GpsStatusHelper gpsItem;
        public TSStatusHelper tsItem;
        public BatteryStatusHelper batteryItem;

        public TSMeasureModeStatusHelper tsModeItem;
        public GpsMeasureModeStatusHelper gpsModeItem;
        /// <summary>
        /// Read inside CreateStatusItems, so it must be set before that call for a measure-mode
        /// item to appear.
        /// </summary>
        protected bool ShowMeasureModeItem;

        public FeaturePanelBasedWorkflowWithStatusItems(IWorkflowArgs args)
            : base(args)
        {
        }

        protected override List<IWorkflowStatusItem> CreateStatusItems()
        {
            List<IWorkflowStatusItem> items = new List<IWorkflowStatusItem>();

            // GPS wins: if a receiver and a total station are both connected, only the GPS items
            // are created.
            if (GPSInterface.TheReceivers.IsReceiverConnected())
            {
                if (ShowMeasureModeItem)
                {
                    gpsModeItem = new GpsMeasureModeStatusHelper(this);
                    // The status argument is ignored. The modal menu blocks, and the feature is
                    // read from the args only after the menu closes.
                    gpsModeItem.ClickItem = new Action<int>((status) =>
                    {
                        IGCSimpleMenuDialog dialog = GetUIFactory().CreateSimpleMenuDialog();
                        dialog.SetTitle(SCS900Strings.Menu_Gps);
                        dialog.AddChoice(GetUIFactory().CreateMenuItem(SCS900Strings.Menu_Standing, Images.Gps_Static, 9, null));
                        dialog.AddChoice(GetUIFactory().CreateMenuItem(SCS900Strings.Menu_Static, Images.Gps_Dynamic, 9, null));
                        dialog.ShowDialog(GetUIFactory().GetActiveForm().WinForm);

                        BaseMeasureFeature feature = (BaseMeasureFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);
                        // Choice 0 sets STANDING and choice 1 sets STATIC; any other index, such
                        // as a dismissed menu, leaves the feature's mode unchanged.
                        if (dialog.ChoiceIndex == 0)
                        {
                            feature.ChangeMeasureModeUI(MEASUREMODE.STANDING);
                        }
                        else if (dialog.ChoiceIndex == 1)
                        {
                            feature.ChangeMeasureModeUI(MEASUREMODE.STATIC);
                        }
                        // Refreshes the item from the feature's MeasureMode rather than from the
                        // menu choice, so the display follows what ChangeMeasureModeUI actually
                        // applied.
                        this.gpsModeItem.m_ModeItem.SetMeasureMode(feature.MeasureMode ,true );
                    });
                    items.Add(gpsModeItem);
                }
                gpsItem = new GpsStatusHelper(this);
                items.Add(gpsItem);
            }
            else if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
            {
                if (ShowMeasureModeItem)
                {
                    tsModeItem = new TSMeasureModeStatusHelper(this);
                    tsModeItem.ClickItem = new Action<int>((status) =>
                    {
                        IGCSimpleMenuDialog dialog = GetUIFactory().CreateSimpleMenuDialog();
                        dialog.SetTitle(SCS900Strings.Menu_TotalStation);
                        dialog.AddChoice(GetUIFactory().CreateMenuItem(SCS900Strings.Menu_Standing, Images.TS_StandingTracking, 9, null));
                        dialog.AddChoice(GetUIFactory().CreateMenuItem(SCS900Strings.Menu_Averaging, Images.TS_TrkAverage, 9, null));
                        dialog.AddChoice(GetUIFactory().CreateMenuItem(SCS900Strings.Menu_Standing_DR, Images.TS_StandingTracking, 9, null));
                        dialog.ShowDialog(GetUIFactory().GetActiveForm().WinForm);

                        BaseMeasureFeature feature = (BaseMeasureFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);

                        // Entries map by position (0 to STANDING, 1 to PLSMAV, 2 to PLS), so the
                        // order of the AddChoice calls above must match.
                        if (dialog.ChoiceIndex == 0)
                        {
                            feature.ChangeMeasureModeUI(MEASUREMODE.STANDING);
                        }
                        else if (dialog.ChoiceIndex == 1)
                        {
                            feature.ChangeMeasureModeUI(MEASUREMODE.PLSMAV);
                        }
                        else if (dialog.ChoiceIndex == 2)
                        {
                            feature.ChangeMeasureModeUI(MEASUREMODE.PLS);
                        }
                        tsModeItem.m_ModeItem.SetMeasureMode(feature.MeasureMode, false);
                    });
                    items.Add(tsModeItem);
                }
                tsItem = new TSStatusHelper(this);
                // Starts the ADJUST_TOTALSTATION workflow on the current feature, which needs only
                // IFeature here.
                tsItem.ClickItem = new Action<int>((status) =>
                {
                    IWorkflow wkf =
                    WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.ADJUST_TOTALSTATION);
                    IFeature feature = (IFeature)Args.GetData(BaseWorkflowArgs.Feature_Data);
                    feature.ExecuteWorkflow(wkf);
                });
                items.Add(tsItem);
            }

            // Added last, so it ends the list and is the only item when no device is connected.
            batteryItem = new BatteryStatusHelper(this, false);
            items.Add(batteryItem);

            return items;
        }

    }
}
