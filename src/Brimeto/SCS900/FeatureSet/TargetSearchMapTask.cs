/*
 * Runs a map-driven target search. Instrument angle events (NewHA, NewVA) feed OnNewHaVa, which
 * stores the angles, refreshes the HA/VA readout and re-aims a red infinite line drawn from the
 * station. A map tap instead computes the azimuth to the tapped point, turns it into a horizontal
 * angle and runs TsTurnToCommand with it. The angle handlers are attached in OnInit and detached
 * in OnDestroy. Whichever of the two paths runs first creates the line, which then reaches the map
 * through OnUpdatePlanObjects.
 */
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class TargetSearchMapTask : MapBasedWorkflowTaskWithTopControls
    {
        protected uint m_SelectedPointTypes = 0;

        private IGCStaticTextControl m_captionControl;
        private IGCStaticTextControl m_HAVANumberControl;

        /// <summary>
        /// Last horizontal angle, read from the instrument or computed from a map tap; holds the
        /// missing-value marker until the first update, and TsTurnToCommand aims at it.
        /// </summary>
        protected double m_dHA = NLConstants.MissingValue;
        /// <summary>
        /// Last vertical angle from the instrument; a map tap leaves it unchanged, so a tap turn
        /// keeps the current VA.
        /// </summary>
        protected double m_dVA = NLConstants.MissingValue;

        /// <summary>
        /// Created in OnInit, added to the map in OnInitMap and removed in OnDestroy.
        /// </summary>
        private TsIconDrawOperations m_TsDrawOperation;

        // to show dynamics on map
        protected MapInfiniteLine m_tempMapLine;

        /// <summary>
        /// Registered as the post command in the constructor; OnAction reads its cancel and success
        /// state.
        /// </summary>
        protected SearchWindowCommand m_searchCommand;

        #region Properties
        /// <summary>
        /// Two bars: the first holds the caption and buttons, the second the HA/VA readout.
        /// </summary>
        protected override int NumberOfTopControls
        {
            get { return 2; }
        }

        protected TsIconDrawOperations TsDrawOperation
        {
            get { return m_TsDrawOperation; }
        }
        #endregion

        #region Constructor and Initialization
        public TargetSearchMapTask(IWorkflowArgs args)
            : base(args)
        {
            m_searchCommand = new SearchWindowCommand(this);
            SetPostCommand(m_searchCommand);
        }

        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_SearchForTsTarget; }
        }

        // show the "zoom to here" button on the map context menu.
        protected override bool HasZoomToHereButton()
        {
            return true;
        }

        protected override bool HasXSectionButton()
        { return false; }
        protected override bool HasVProfileButton()
        { return false; }
        #endregion

        #region system override
        protected override void  OnInit()
        {
            // Anchored at the station location as it stands when the task initialises.
            m_TsDrawOperation = new TsIconDrawOperations(InstrumentsInterface.TheInstruments.CurrentStation.Location, GetUIFactory());

            // Both events go to one handler, which ignores its arguments and rereads both angles;
            // these subscriptions are suspended while a map-tap turn runs.
            InstrumentsInterface.TheInstruments.NewHA += new InstrumentsInterface.NewHADelegate(OnNewHaVa);
            InstrumentsInterface.TheInstruments.NewVA += new InstrumentsInterface.NewVADelegate(OnNewHaVa);
        }

        protected override void  OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);

            this.CurrentMapControl.AddDrawingOperations(m_TsDrawOperation);

            // Queued on the map control so the readout and line are filled from the last taken
            // angles without waiting for a first angle event; the null arguments are fine because
            // the handler never reads them.
            this.CurrentMapControl.BeginInvoke(new Action(() =>
                {
                    OnNewHaVa(null, null);
                }));
        }

        protected override void OnDestroy()
        {
            m_captionControl = null;

            // Removal works with new delegate instances because delegate equality compares target
            // and method.
            InstrumentsInterface.TheInstruments.NewHA -= new InstrumentsInterface.NewHADelegate(OnNewHaVa);
            InstrumentsInterface.TheInstruments.NewVA -= new InstrumentsInterface.NewVADelegate(OnNewHaVa);

            this.CurrentMapControl.RemoveDrawingOperations(m_TsDrawOperation);

            m_HAVANumberControl = null;
        }

        protected override void  OnCancel()
        {
        }
        #endregion

        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // Created once and reused each time the bar is rebuilt; only its text is reset.
            if (m_captionControl == null)
            {
                m_captionControl = UIFactory.CreateStaticTextControl();
            }

            m_captionControl.StaticText = SCS900Strings.Info_TapMapToSetHA;
            topControl.AddLeftControl(m_captionControl);

            // right
            IGCBitmapButtonControl settingsButton = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Settings);
            settingsButton.Click += new EventHandler(settings_Click);
            topControl.AddRightControl(settingsButton);

            IGCButtonGroupControl btnGroup = UIFactory.CreateButtonGroupControl();

            // Turn To opens the separate TURN_TO workflow rather than turning the instrument here.
            btnGroup.AddButton(SCS900Strings.Btn_TurnTo, (send, e) =>
            {
                turnto_Click();
            });

            topControl.AddRightControl(btnGroup);
        }

        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            // The same formatter pair is used in OnNewHaVa, so both paths show the same text.
            NLSmartString haString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ANGLE_3).ToString(m_dHA);
            NLSmartString vaString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ANGLE_4).ToString(m_dVA);

            // Text is set only on creation; afterwards OnNewHaVa keeps it current and this method
            // just re-adds the same control.
            if (m_HAVANumberControl == null)
            {
                m_HAVANumberControl = UIFactory.CreateStaticTextControl();
                m_HAVANumberControl.StaticText = SCS900Strings.Info_HAVAFormat(haString, vaString);
            }

            topControl.AddLeftControl(m_HAVANumberControl);
        }

        private void OnNewHaVa(Object sender, InstrumentsInterface.DoubleValueEventArg e)
        {
            // An HA event also refreshes VA and vice versa, since both values are reread here.
            m_dHA = InstrumentsInterface.TheInstruments.LastTakenHAngle;
            m_dVA = InstrumentsInterface.TheInstruments.LastTakenVAngle;

            NLSmartString haString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ANGLE_3).ToString(m_dHA);
            NLSmartString vaString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ANGLE_4).ToString(m_dVA);

            if (m_HAVANumberControl != null)
            {
                m_HAVANumberControl.StaticText = SCS900Strings.Info_HAVAFormat(haString, vaString);
            }

            RefreshTopControls(TopControlType.SecondTopControl);

            // add the line to the map
            if (m_tempMapLine == null)
            {
                // First call only: the line starts at the station location captured now, and
                // UpdatePlanObjects lets OnUpdatePlanObjects add it; later calls only move its
                // azimuth.
                m_tempMapLine = new MapInfiniteLine();
                m_tempMapLine.Color = Color.Red;

                m_tempMapLine.StartLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;

                m_tempMapLine.SelectFlag = false;

                UpdatePlanObjects();
            }

            // The HA is converted to an azimuth so the drawn line follows the instrument's
            // pointing.
            m_tempMapLine.Azimuth = InstrumentsInterface.TheInstruments.ConvertHAToAzimuth(m_dHA);
        }

        protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
            // Before the first angle update or map tap there is no line, so nothing is added.
            if (m_tempMapLine != null)
                mapTempDB.AddTempObject(m_tempMapLine);
        }

        protected bool TapHoldProcess(int id, Object tappedObject, NLLocation locTap)
        {
            // Hands the chosen tap-and-hold action to the shared helper with this task's UI
            // factory, map manager, cancel and workflow callbacks, and no environment.
            return TapHoldHelper.WorkflowProcessTapAndHold(id, tappedObject, locTap, CurrentUIFactory, m_mapManager, SendCancelEvent, ExecuteWorkflow, Enviroment: null);
        }

        /// <summary>
        /// Hides eight stake, check, continue-measuring and roadway actions from the tap-and-hold
        /// menu; every other id is allowed.
        /// </summary>
        protected virtual bool EnableTapHoldOperation(int id, Object tappedObject)
        {
            if (id == TapHoldHelper.constStakeLine)
                return false;
            if (id == TapHoldHelper.constStakePoint)
                return false;

            if (id == TapHoldHelper.constCheckLine)
                return false;
            if (id == TapHoldHelper.constCheckPoint)
                return false;

            if (id == TapHoldHelper.constContinueMeasuring)
                return false;

            if (id == TapHoldHelper.constStakeoutRoadway)
                return false;

            if (id == TapHoldHelper.constStakeRoadSurface)
                return false;
            if (id == TapHoldHelper.constStakeNonRoadSurface)
                return false;

            return true;

        }

        protected override void OnTapAndHold(NLLocation tapLoc)
        {
            // Passes null for the tapped object; TapHoldProcess runs a chosen item and
            // EnableTapHoldOperation filters the list.
            TapHoldHelper.onTapAndHold(tapLoc
                                        , null
                                        , CurrentMapControl.MapFrame
                                        , CurrentUIFactory
                                        , TapHoldProcess
                                        , EnableTapHoldOperation);
        }

        protected override void  OnNewMapPosition(NLLocation loc, ref bool handled)
        {
            // Angle events are detached while the turn runs so OnNewHaVa cannot overwrite m_dHA
            // before TsTurnToCommand reads it; they are attached again at the end.
            InstrumentsInterface.TheInstruments.NewHA -= new InstrumentsInterface.NewHADelegate(OnNewHaVa);
            InstrumentsInterface.TheInstruments.NewVA -= new InstrumentsInterface.NewVADelegate(OnNewHaVa);

            NLLocation from = InstrumentsInterface.TheInstruments.CurrentStation.Location;
            double azimuth;
            // Gives the azimuth from the station to the tapped point.
            from.Inverse(loc, out azimuth);

            // The adjusted azimuth feeds both the HA conversion and the drawn line.
            azimuth = Formatters.Instance.AdjustForGridDirection(azimuth);
            m_dHA = InstrumentsInterface.TheInstruments.ConvertAzimuthToHA(azimuth);

            // add the line to the map
            if (m_tempMapLine == null)
            {
                m_tempMapLine = new MapInfiniteLine();
                m_tempMapLine.Color = Color.Red;

                m_tempMapLine.StartLocation = InstrumentsInterface.TheInstruments.CurrentStation.Location;

                m_tempMapLine.SelectFlag = false;

                UpdatePlanObjects();
            }

            m_tempMapLine.Azimuth = azimuth;

            // Marks the tap as consumed.
            handled = true;

            // Runs the turn to completion with the HA just computed and the last VA.
            RunCommandUntilFinish(new TsTurnToCommand(this));

            InstrumentsInterface.TheInstruments.NewHA += new InstrumentsInterface.NewHADelegate(OnNewHaVa);
            InstrumentsInterface.TheInstruments.NewVA += new InstrumentsInterface.NewVADelegate(OnNewHaVa);
        }


        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }
        protected override bool OnAction()
        {
            // Example: a cancelled search returns false, an uncancelled but failed one also
            // returns false, and only a successful search lets the action proceed.
            if (m_searchCommand.IsCancelled)
                return false;

            if (m_searchCommand.IsSuccess == false)
                return false;

            return true;
        }

        #region Button Event Process Functions
        protected void turnto_Click()
        {
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TURN_TO);
            ExecuteWorkflow(wf);
        }

        protected void settings_Click(object sender, EventArgs e)
        {
            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.TS_TARGET_SEARCH_SETTING);
            // The flag is set only around this call and cleared to null afterwards, so later users
            // of the shared Args do not see it.
            Args.SetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly, true);
            ExecuteWorkflow(wf);

            Args.SetData(WorkflowArgs.SearchTargetArgs.SaveSettingsOnly, null);
        }
        #endregion

        #region sub class
        /// <summary>
        /// Turns the instrument to the owning task's m_dHA and m_dVA behind a wait message; cancel
        /// is allowed and every step reports success.
        /// </summary>
        public class TsTurnToCommand : AsynchronousCommand
        {
            private double m_dHA;
            private double m_dVA;

            protected TargetSearchMapTask m_task;

            public override bool IsCancelEnabled
            {
                get { return true; }
            }

            public TsTurnToCommand(TargetSearchMapTask task)
                : base(task)
            {
                m_task = task;
            }

            protected override bool OnStart()
            {
                UpdateWaitMessageBox(SCS900Strings.Msg_TurningInstrument);

                return true;
            }

            protected override bool OnExecute()
            {
                // Reads the task's angles at execution time, not when the command is built.
                InstrumentsInterface.TheInstruments.TurnTo(m_task.m_dHA, m_task.m_dVA, false);

                return true;
            }

            protected override bool OnFinish()
            {
                return true;
            }

            protected override bool OnCancel()
            {
                return true;
            }
        }
        #endregion
    }

}
