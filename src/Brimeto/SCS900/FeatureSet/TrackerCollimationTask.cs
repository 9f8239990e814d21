/*
 * Runs a tracker collimation routine for a total station from a workflow panel. The panel shows a
 * prompt and turns autolock on, and a nested asynchronous command is registered as the task's post
 * command. That command checks target lock, starts collimation, records the current horizontal and
 * vertical errors, measures in face 1, flips, measures in face 2 and flips again. Its finish step
 * then either shows the stored error and cancels the process, or completes collimation and writes
 * the new errors and flags into workflow parameters.
 */
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map.Interface;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using System.Threading;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
	public class TrackerCollimationTask : WorkflowPanelTask
	{
		// controls in ui
		public IGCStaticTextControl staticTextCtrl;

		public override NLSmartString TaskName { get { return SCS900Strings.Menu_TsCalibration; } }

		public TrackerCollimationTask(IWorkflowArgs args)
			: base(args)
		{
			// OnAction only returns true, so all measuring happens in this post command.
			SetPostCommand(new CollimationCommand(this));

			SetActionButtonText(SCS900Strings.Btn_Measure);
		}

		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			// top part
			staticTextCtrl = UIFactory.CreateStaticTextControl();
			staticTextCtrl.IsMultiLine = true;
			staticTextCtrl.HasBorder = false;
			// The prompt is formatted with the same label the constructor gives the action button,
			// so the two must change together.
			staticTextCtrl.StaticText =  SCS900Strings.Msg_StartTrackerCollimationFormat(SCS900Strings.Btn_Measure);
			panel.AddControl(staticTextCtrl);

			// turn autolock on
			InstrumentsInterface.TheInstruments.SetAutolock(true); 

			return true;
		}

		protected override bool OnValidateData(out NLSmartString errorMsg)
		{			
			errorMsg = null;
			return true;
		}

		protected override bool OnAction()
		{
			return true;
		}

		/////////////////////////////////////
		// Internal classes
		///////////////////////////////////
		#region Commands
		class CollimationCommand : AsynchronousCommand
		{
			/// <summary>
			/// This is reset at each start and set by OnCancel.
			/// </summary>
			NLManualResetEvent _cancelEvent;

			public override bool HideCancelButton
			{
				get
				{
					return true; // hide the cancel button
				}
			}

			public override bool IsCancelEnabled
			{
				get
				{
					return false; // disable the cancel button
				}
			}

			/// <summary>
			/// A non-null value means execution failed, and OnFinish uses it to choose between
			/// error handling and completing collimation.
			/// </summary>
			NLSmartString _errorMsg;

			public CollimationCommand(TrackerCollimationTask task)
				: base(task)
			{
				_cancelEvent = new NLManualResetEvent(false);
			}

			protected override bool OnStart()
			{
				// This is cleared on each run so an error from an earlier run cannot make OnFinish
				// abort a later successful one.
				_errorMsg = null;
				_cancelEvent.Reset(); // reset cancel event

				// Everything is ready
				return true;
			}

			protected override bool OnExecute()
			{
				bool oldAutolock = InstrumentsInterface.TheInstruments.IsAutolockOn();
				// A target lock is only required while autolock is on; with autolock off the
				// routine goes ahead without checking.
				if (oldAutolock && !InstrumentsInterface.TheInstruments.IsLockedOnTarget())
				{
					_errorMsg = SCS900Strings.Err_TargetNotLockedTxt;
					return false;
				}

				if (!InstrumentsInterface.TheInstruments.StartCollimation(InstrumentAPIWrapper.COLLIMATIONTYPE.TRACKER))
				{
					_errorMsg = InstrumentsInterface.TheInstruments.GetLastTsErrorMsg();
					// This falls back to a generic message when the instrument reports an empty
					// error text.
					if (_errorMsg.IsEmpty())
						_errorMsg = SCS900Strings.Err_UnableToMeasureCollimation;
					return false; // error
				}
				double oldHError = 0.0;
				double oldVError = 0.0;
				InstrumentsInterface.TheInstruments.GetCurrentCollimationErrorH(ref oldHError);

				// Save away the old V error
				InstrumentsInterface.TheInstruments.GetCurrentCollimationErrorV(ref oldVError);
				// The old errors are stored before any measurement, alongside the new ones that
				// OnFinish writes.
				SetDoubleParamValue(WorkflowArgs.CollimationArgs.OldHError, oldHError);
				SetDoubleParamValue(WorkflowArgs.CollimationArgs.OldVError, oldVError);

				// Instruments in face 1.
				UpdateWaitMessageBox(SCS900Strings.Msg_TakingMeasurementF1);
				if (!InstrumentsInterface.TheInstruments.MeasureCollimationC1()) // first measurement
				{
					_errorMsg = SCS900Strings.Err_UnableToMeasureCollimation;
					return false;
				}

				// turn instruments
				UpdateWaitMessageBox(SCS900Strings.Msg_TurningInstrument);
				// The flip moves the instrument to the other face, and the fixed 2000 ms sleep
				// gives it time to relock before the face 2 measurement.
				InstrumentsInterface.TheInstruments.Flip();
				// need to lock back on
				System.Threading.Thread.Sleep(2000); // wait until instrument lock back on

				UpdateWaitMessageBox(SCS900Strings.Msg_TakingMeasurementF2);

				if (!InstrumentsInterface.TheInstruments.MeasureCollimationC2())
				{
					_errorMsg = SCS900Strings.Err_UnableToMeasureCollimation;
					return false;
				}
				UpdateWaitMessageBox(SCS900Strings.Msg_TurningInstrument);

				// The instrument is turned again after both faces are measured, with the same
				// relock wait.
				InstrumentsInterface.TheInstruments.Flip();

				System.Threading.Thread.Sleep(2000); // wait until instrument lock back on
				return true;
			}

			// this is on main thread after executed
			protected override bool OnFinish()
			{
				if (_errorMsg != null)
				{
					ShowErrorMessage(_errorMsg);
					// Whichever step failed, the collimation process is cancelled and the
					// instrument is set to face 1.
					InstrumentsInterface.TheInstruments.CancelCollimationProcess();
					InstrumentsInterface.TheInstruments.SetInstrumentInFace1();
					return false;
				}

				// complete collimation on F2
				double newHError, newVError, extraError;
				// If this fails, GotError is set true but the out values are still written as new
				// errors. ErrorTooLarge is false in both branches, and OnFinish returns true
				// either way.
				if (!InstrumentsInterface.TheInstruments.FinishCollimation(out newHError, out newVError, out extraError))
				{
					ShowErrorMessage(InstrumentsInterface.TheInstruments.GetLastTsErrorMsg());
					SetBoolParamValue(WorkflowArgs.CollimationArgs.GotError, true);
					SetBoolParamValue(WorkflowArgs.CollimationArgs.ErrorTooLarge, false);
				}
				else
				{
					SetBoolParamValue(WorkflowArgs.CollimationArgs.GotError, false);
					SetBoolParamValue(WorkflowArgs.CollimationArgs.ErrorTooLarge, false);
				}
				    
				SetDoubleParamValue(WorkflowArgs.CollimationArgs.NewHError, newHError);
				SetDoubleParamValue(WorkflowArgs.CollimationArgs.NewVError, newVError);
				return true;
			}

			// called on gui thread when someone choose to cancel
			protected override bool OnCancel()
			{
				_cancelEvent.Set(); // set the event
				UpdateWaitMessageBox(SCS900Strings.Wait_Cancelling);
				return true;
			}

		}
		#endregion
	}
}
