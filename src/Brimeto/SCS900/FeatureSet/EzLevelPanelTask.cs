/*
 * Shows a live elevation check against a configured target elevation, drawn as a bitmap that reads
 * above, within or below tolerance. The constructor caches the target and tolerances from the
 * EZ-level settings and subscribes to GPS and instrument position and lock events; each reading is
 * turned into a current height and passed to UpdateLevelDisplay, which picks the bitmap and fills
 * in formatted values. Lock events go through LockStateChanged to OnTargetLocked, which blanks the
 * display and shows, updates or removes a floating message box. UpdateLevelDisplay relies on
 * m_pgUIFactory and m_pgBmp, which only OnCreatePanel assigns, and OnDestroyPanel undoes the
 * subscriptions and callbacks before it destroys the bitmap.
 */
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Apps;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Resources;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Logging;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.UICode;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet
{
	internal class EzLevelPanelTask : WorkflowPanelTask
	{
		#region Data members

		private double m_BmElevation;
		/// <summary>
		/// Target elevation that every computed height is compared with in UpdateLevelDisplay;
		/// refreshed by UpdateTolerance after the settings workflow.
		/// </summary>
		private double m_EZElevation;
		/// <summary>
		/// Largest allowed rise above the target before the Above bitmap is shown. It comes from
		/// EZLevelSettingsArgs.ToleranceHigh, or from the general measurement setting when that
		/// value is exactly 0.
		/// </summary>
		private double m_HighTolerance;
		/// <summary>
		/// Largest allowed drop below the target before the Below bitmap is shown, with the same
		/// zero fallback as m_HighTolerance.
		/// </summary>
		private double m_LowTolerance;
		private double m_OffsetElevation;

		/// <summary>
		/// Set in OnCreatePanel from the shot-type argument, GPS when that argument is absent.
		/// </summary>
		private MEASUREMODE m_eMeasureMode;
		private IGCExpandablePanel m_pgExpPanel;
		private IGCUIFactory m_pgUIFactory;
		private IGCStaticTextControl m_pgTxtEZLevel;
		private IGCBitmapButtonControl m_pgBmpBtn;
		private IGCCompoundControl m_pgCompundFrame;
		private IGCBitmapControl m_pgBmp;
		/// <summary>
		/// Lost-lock message currently or last shown; null when none has been created or after it
		/// was disposed. A box that is still on screen is reused rather than stacked.
		/// </summary>
		private IFloatingMessageBox m_pgMessageBox;
		/// <summary>
		/// Raised by both instrument lock events; the constructor assigns OnTargetLocked with plain
		/// assignment, so it replaces any handler set before.
		/// </summary>
		public event Action<bool> LockStateChanged;

		#endregion

		/// <summary>
		/// Window title built by inserting the EZ level menu text into the task window format.
		/// </summary>
		public override NLSmartString TaskName
		{
			get
			{
				return SCS900Strings.Task_EZ_Level_WindowFormat(SCS900Strings.Menu_EZ_Level);
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="args">the workflow that contains the rules/datas for this panel.</param>
		public EzLevelPanelTask(IWorkflowArgs args)
			: base( args )
		{
			// Marks EZ level as active for as long as this panel exists; OnDestroyPanel sets the
			// same flag back to false.
			this.SetBoolParamValue(Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.EZLevelActive, true);

			m_BmElevation = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.BenchmarkElevation.DoubleValue;

			m_EZElevation = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.EZLevelElevation.DoubleValue;

			m_OffsetElevation = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.OffsetElevation.DoubleValue;

			// A stored high tolerance of exactly 0 is treated as not set, so the
			// measurement-setting HighTolerance is used instead.
			if (Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.ToleranceHigh.DoubleValue != 0)
			{
				m_HighTolerance = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.ToleranceHigh.DoubleValue;
			}
			else
			{
				m_HighTolerance = Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.HighTolerance.DoubleValue;
			}

			// Same zero-means-unset rule for the low tolerance, falling back to
			// MeasurementSettingWorkflowArgs.LowTolerance.
			if (Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.ToleranceLow.DoubleValue != 0)
			{

				m_LowTolerance = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.ToleranceLow.DoubleValue;
			}
			else
			{
				m_LowTolerance = Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.LowTolerance.DoubleValue;
			}
			// Removing each handler before adding it keeps every handler attached at most once on
			// these shared singletons; removing a delegate that is not subscribed has no effect.
			GPSInterface.TheReceivers.NewPositionData -= OnGPSReceiversNewPositionData;
			InstrumentsInterface.TheInstruments.NewPositionData -= new InstrumentsInterface.NewPositionDataDelegate(OnTsData);
			InstrumentsInterface.TheInstruments.NewPrismLockedState -= new InstrumentConnection.NewOnOffEventHandler(ConnectionStatus_PleaseLockPrism);
			InstrumentsInterface.TheInstruments.NewAutoLockState -= new InstrumentsInterface.NewAutoLockStateDelegate(ConnectionState_AutoLock);

			GPSInterface.TheReceivers.NewPositionData += OnGPSReceiversNewPositionData;
			InstrumentsInterface.TheInstruments.NewPositionData += new InstrumentsInterface.NewPositionDataDelegate(OnTsData);
			InstrumentsInterface.TheInstruments.NewPrismLockedState += new InstrumentConnection.NewOnOffEventHandler(ConnectionStatus_PleaseLockPrism);
			InstrumentsInterface.TheInstruments.NewAutoLockState += new InstrumentsInterface.NewAutoLockStateDelegate(ConnectionState_AutoLock);

			// Both lock events funnel into OnTargetLocked through this delegate.
			this.LockStateChanged = new Action<bool>(this.OnTargetLocked);

			// The feature data must be a BaseMeasureFeature; any other type makes the cast throw
			// InvalidCastException.
			IFeature feature = (IFeature)base.Args.GetData(BaseWorkflowArgs.Feature_Data);
			BaseMeasureFeature bmFeature = (BaseMeasureFeature)feature;
			// The feature calls these when a connection drops, which blanks the display;
			// OnDestroyPanel sets both back to null.
			bmFeature.TsConnectionLostAction = new Action(OnTsConnectionLost);
			bmFeature.GPSConnectionLostAction = new Action(OnGpsConnectionLost);
		}
		/// <summary>
		/// override method to create the panel and the controls of the panel
		/// </summary>
		/// <param name="panel">the panel to create</param>
		/// <param name="UIFactory">the UI factory to create the controls of the panel.</param>
		/// <returns>true if successfully created the panel; false otherwise</returns>
		protected override bool OnCreatePanel( IGCExpandablePanel panel, IGCUIFactory UIFactory )
		{
			NLSmartString sElevation, sDifferenceAbove, sDifferenceBelow;

			// Defaults to GPS; a stored shot type is unboxed to MEASUREMODE and throws if it holds
			// a different type.
			m_eMeasureMode = MEASUREMODE.GPS;
			object shotType = base.Args.GetData(WorkflowArgKeywords.ArgKeyword_SHOT_TYPE);
			if (shotType != null)
			{
				m_eMeasureMode = (MEASUREMODE)shotType;
			}
			panel.ShouldHideTitle = true;
			m_pgExpPanel = panel;
			// All three values start as the missing placeholder, giving the same empty image that
			// UpdateLevelDisplay draws for a null location.
			sElevation = NLConstants.NL_MISSING_SMARTSTRING;
			sDifferenceAbove = NLConstants.NL_MISSING_SMARTSTRING;
			sDifferenceBelow = NLConstants.NL_MISSING_SMARTSTRING;
			m_pgUIFactory = UIFactory;

			m_pgTxtEZLevel = UIFactory.CreateStaticTextControl();
			// Label shows the target elevation; UpdateElevationValue rebuilds it the same way
			// after the settings workflow runs.
			m_pgTxtEZLevel.StaticText = SCS900Strings.ValueLabelWithValueFormat(
				SCS900Strings.Lbl_EZ_Level_ElevationFormat(SCS900Strings.Menu_EZ_Level),
				Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.EZLevelElevation.DoubleValue, false, true));
			
			// Settings button that opens the EZ level setup workflow from this screen.
			m_pgBmpBtn = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Settings);
			m_pgBmpBtn.Click += new EventHandler(this.BtnGettingAround_Click);
			m_pgBmpBtn.Visible = true;
			m_pgCompundFrame = UIFactory.CreateCompoundControl();
			m_pgCompundFrame.AddLeftControl(m_pgTxtEZLevel);
			m_pgCompundFrame.ShouldShowDivider = true;
			m_pgCompundFrame.AddRightControl(m_pgBmpBtn);

			panel.AddControl((IGCUIControl)m_pgCompundFrame);

			m_pgBmp = UIFactory.CreateBitmapControl();

			// The FC250 and both TSCE platform names select the tablet bitmap variants;
			// string.Compare with no options is case-sensitive. The same three-way check repeats
			// for every bitmap in UpdateLevelDisplay.
			if ((string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_FC250) == 0) ||
				(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE) == 0) ||
				(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE_SURVEY) == 0))
			{
				m_pgBmp.SetBitmap(UIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelWithin_Tablet(sElevation, sDifferenceAbove, sDifferenceBelow)), true);
			}
			else
			{
				m_pgBmp.SetBitmap(UIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelWithin(sElevation, sDifferenceAbove, sDifferenceBelow)), true);
			}
			m_pgBmp.DisablePaintBackground = true;
			m_pgBmp.Alignment = StringAlignment.Center;
			panel.AddControl((IGCUIControl)m_pgBmp);

			return true;
		}

		/// <summary>
		/// The status item is hidden while this panel is shown.
		/// </summary>
		public override StatusItemVisible GetStatusItemVisibility()
		{
			return StatusItemVisible.Hide;
		}

		/// <summary>
		/// Runs the EZ level setup workflow, then rereads the target label, cached elevations and
		/// tolerances and refreshes the panel, so edits take effect once ExecuteWorkflow returns.
		/// </summary>
		private void BtnGettingAround_Click(Object sender, EventArgs e)
		{
			IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_SETUP_EZLEVEL_FROM_EZLEVEL_SCREEN);
			this.ExecuteWorkflow(wf);
			UpdateElevationValue();
			UpdateTolerance();
			this.RefreshPanelDisplay();
		}

		private void UpdateElevationValue()
		{
			NLSmartString sElevation = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.EZLevelElevation.DoubleValue, false, true);
			m_pgTxtEZLevel.StaticText = SCS900Strings.ValueLabelWithValueFormat(
				SCS900Strings.Lbl_EZ_Level_ElevationFormat(SCS900Strings.Menu_EZ_Level),
				sElevation);
			m_pgTxtEZLevel.RefreshDisplay();

			m_pgCompundFrame.RefreshDisplay(); // Expanding panel needs update.
		}
	    	
		/// <summary>
		/// Reloads every cached elevation and both tolerances, with the same zero fallback as the
		/// constructor; the two copies of this logic must stay in step.
		/// </summary>
		private void UpdateTolerance()
		{
			m_BmElevation = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.BenchmarkElevation.DoubleValue;
			m_EZElevation = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.EZLevelElevation.DoubleValue;
			m_OffsetElevation = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.OffsetElevation.DoubleValue;
			if (Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.ToleranceHigh.DoubleValue != 0)
			{
				m_HighTolerance = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.ToleranceHigh.DoubleValue;
			}
			else
			{
				m_HighTolerance = Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.HighTolerance.DoubleValue;
			}

			if (Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.ToleranceLow.DoubleValue != 0)
			{

				m_LowTolerance = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.ToleranceLow.DoubleValue;
			}
			else
			{
				m_LowTolerance = Brimeto.SCS900.Framework.WorkflowArgs.MeasurementSettingWorkflowArgs.LowTolerance.DoubleValue;
			}
		}
		
		/// <summary>
		/// GPS height is benchmark + receiver height − target height − offset elevation. Example:
		/// benchmark 100.00, m_dHt 1.50, target height 2.00, offset 0.10 gives 99.40.
		/// </summary>
		private void OnGPSReceiversNewPositionData(object sender, PositionUpdateEventArg e)
		{
			// An argument that does not implement IPositionUpdateArgs becomes null here and blanks
			// the display.
			IPositionUpdateArgs args = e as IPositionUpdateArgs;
			if (args == null || args.LastData == null)
			{
				UpdateLevelDisplay(null);
				return;
			}

			GpsDeviceData gpsData = null;

			if ( args.LastData != null)
			{
				if (args.LastData.GetDeviceData(DeviceDataType.GPS) != null)
				{
					gpsData = (GpsDeviceData)args.LastData.GetDeviceData(DeviceDataType.GPS);
				}
				else
				{
					UpdateLevelDisplay(null);
					return;
				}
			}
			else
			{
				UpdateLevelDisplay(null);
			}

			double dCurrHeight = 0.0d;

			// With a fake receiver and a missing height, the absolute z of the reported location
			// stands in for the receiver height, and the offset elevation is not subtracted.
			if (GPSInterface.TheReceivers.IsFakeGPS && gpsData.GPSData.m_dHt == NLConstants.MissingValue)
			{
				dCurrHeight = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.BenchmarkElevation.DoubleValue + Math.Abs(args.LastData.Location.z) - Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.TargetHeight.DoubleValue;
			}
			else
			{
				dCurrHeight = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.BenchmarkElevation.DoubleValue + gpsData.GPSData.m_dHt - Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.TargetHeight.DoubleValue
					- Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.OffsetElevation.DoubleValue;
			}
			// Only z is read by UpdateLevelDisplay, so x and y are left at 0.
			NLLocation loc = new NLLocation(0, 0, dCurrHeight);
			UpdateLevelDisplay(loc);
		}
        
		/// <summary>
		/// Total-station readings feed the same display as GPS but use the shot's vertical distance
		/// as the height term.
		/// </summary>
		private void OnTsData(object sender, PositionUpdateEventArg e)
		{
			// While the lost-lock message is on screen the display is blanked first; processing
			// continues, so a valid reading below still redraws it.
			if (m_pgMessageBox != null && !m_pgMessageBox.IsMessageBoxRemoved())
				UpdateLevelDisplay(null);

			if (e == null || e.LastData == null)
			{
				UpdateLevelDisplay(null);
				return;
			}
            
			if ( e.LastData != null)
			{
				if (e.LastData.GetDeviceData(DeviceDataType.TS) == null)
				{
					UpdateLevelDisplay(null);
					return;
				}
			}

			TsDeviceData tsData = null;
			
			if ( e.LastData != null)
			{
				tsData = (TsDeviceData)e.LastData.GetDeviceData(DeviceDataType.TS);
			}
			else
			{
				UpdateLevelDisplay(null);
			}
            
			// Example: benchmark 100.00, vertical distance −0.80, target height 1.20, offset 0.00
			// gives 98.00.
			double dCurrHeight = Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.BenchmarkElevation.DoubleValue + tsData.ShotData.m_dVerticalDistance - Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.TargetHeight.DoubleValue
                - Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.OffsetElevation.DoubleValue;
            
			NLLocation loc = new NLLocation(0, 0, dCurrHeight);
			UpdateLevelDisplay(loc);
		}

		/// <summary>
		/// Chooses one of four images: placeholders for a null location, otherwise Above, Within or
		/// Below. When NLMath.IsCut is true for the cut/fill value, Hd − target is tested against
		/// the high tolerance; otherwise target − Hd is tested against the low tolerance. Both
		/// tests are strict, so a difference exactly equal to a tolerance still shows Within.
		/// </summary>
		protected void UpdateLevelDisplay(NLLocation location)
		{
			if (location == null)
			{  
				// Null means no usable reading, so every text slot shows the missing placeholder.
				NLFixedTextSmartString sElevation = NLConstants.NL_MISSING_SMARTSTRING, sDifferenceAbove = NLConstants.NL_MISSING_SMARTSTRING, sDifferenceBelow = NLConstants.NL_MISSING_SMARTSTRING;

				NLSmartBitmap sBitmap;
				if ((string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_FC250) == 0) ||
					(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE) == 0) ||
					(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE_SURVEY) == 0))
				{
				    sBitmap = m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelWithin_Tablet(sElevation, sDifferenceAbove, sDifferenceBelow));
				}
				else
				{
				    sBitmap = m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelWithin(sElevation, sDifferenceAbove, sDifferenceBelow));
				}
				m_pgBmp.SetBitmap(sBitmap, true);
		        m_pgBmp.RefreshDisplay();
		        return;
		    }
		    double Hd = location.z;
		    // The cut/fill value is used only to pick which side of the target to test.
		    double dH = NLMath.ComputeCutFill(m_EZElevation, Hd);
		    if (NLMath.IsCut(dH))
		    {
		        // Example with IsCut true: target 50.00, high tolerance 0.05, Hd 50.08 gives 0.08
		        // > 0.05, so the Above image shows 0.08 and 50.08; with Hd 50.03 it falls through
		        // to Within.
		        if (Hd - m_EZElevation > m_HighTolerance)
		        {
                    NLSmartString sDifferenceAboveString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(Hd - m_EZElevation, false, false);
		            NLSmartString sElevationString2 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(Hd, false, true);

					if ((string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_FC250) == 0) ||
						(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE) == 0) ||
						(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE_SURVEY) == 0))
					{
					    m_pgBmp.SetBitmap(m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelAbove_Tablet(sDifferenceAboveString, sElevationString2)), true);
					}
					else
					{
					    m_pgBmp.SetBitmap(m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelAbove(sDifferenceAboveString, sElevationString2)), true);
					}
			        m_pgBmp.RefreshDisplay();
			        return;
		        }
                // Within on the high side: the difference goes in the above slot and the below
                // slot is left empty.
                NLSmartString sAboveDifferenceAboveString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(Hd - m_EZElevation, false, false);
		        NLSmartString sElevationString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(Hd, false, true);
		        NLSmartString sBelowDifferenceBelowString = NLSmartString.Empty;

				if ((string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_FC250) == 0) ||
					(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE) == 0) ||
					(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE_SURVEY) == 0))
				{
				    m_pgBmp.SetBitmap(m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelWithin_Tablet(sAboveDifferenceAboveString, sElevationString, sBelowDifferenceBelowString)), true);
				}
				else
				{
			    		m_pgBmp.SetBitmap(m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelWithin(sAboveDifferenceAboveString, sElevationString, sBelowDifferenceBelowString)), true);
				}
		        m_pgBmp.RefreshDisplay();
		        return;
		    }
		    // Example: target 50.00, low tolerance 0.05, Hd 49.90 gives 0.10 > 0.05, so the Below
		    // image shows 49.90 and 0.10.
		    if (m_EZElevation - Hd > m_LowTolerance)
		    {
                NLSmartString sElevationString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(Hd, false, true);
                NLSmartString sDifferenceBelowString = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(m_EZElevation - Hd, false, false);

				if ((string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_FC250) == 0) ||
					(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE) == 0) ||
					(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE_SURVEY) == 0))
				{
				    m_pgBmp.SetBitmap(m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelBelow_Tablet(sElevationString, sDifferenceBelowString)), true);
				}
				else
				{
				m_pgBmp.SetBitmap(m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelBelow(sElevationString, sDifferenceBelowString)), true);
			}
		        m_pgBmp.RefreshDisplay();
		        return;
		    }
		    // Within on the low side: the above slot is empty and the below slot holds target −
		    // Hd.
		    NLSmartString sDifferenceAbove1 = NLSmartString.Empty;
            NLSmartString sElevationString1 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(Hd, false, true);
            NLSmartString sDifferenceBelowString1 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DISTANCE_ELEVATION_DIFFERENCE_UNITS).ToString(m_EZElevation - Hd, false, false);

			if ((string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_FC250) == 0) ||
				(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE) == 0) ||
				(string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, FILE_VALUES.PLATFORM_TSCE_SURVEY) == 0))
			{
				m_pgBmp.SetBitmap(m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelWithin_Tablet(sDifferenceAbove1, sElevationString1, sDifferenceBelowString1)), true);
			}
			else
			{
				m_pgBmp.SetBitmap(m_pgUIFactory.ScaleBitmap(SCS900Bitmaps.EZLevelWithin(sDifferenceAbove1, sElevationString1, sDifferenceBelowString1)), true);
			}
		    	m_pgBmp.RefreshDisplay();

        }
        
		/// <summary>
		/// Forwards the prism lock state from the instrument to LockStateChanged.
		/// </summary>
		void ConnectionStatus_PleaseLockPrism(object sender, Brimeto.SCS900.Driver.Instrument.InstrumentConnection.OnOffEventsArg e)
	{
		if (this.LockStateChanged != null)
		{
			this.LockStateChanged(e.On);
		}
	}

	/// <summary>
	/// Any auto-lock change is forwarded as false.
	/// </summary>
	void ConnectionState_AutoLock(object sender, Brimeto.SCS900.Driver.Instrument.InstrumentConnection.OnOffEventsArg e)
	{
		if (this.LockStateChanged != null)
		{
			this.LockStateChanged(false);
		}
	}

		/// <summary>
		/// Always blanks the display first, then decides from IsAutolockOn and IsLockedOnTarget
		/// queried at call time. If auto-lock is on without a lock, a message still on screen gets
		/// its text updated, or else a new one is shown. Otherwise any visible message is closed.
		/// </summary>
		void OnTargetLocked(bool Locked)
		{
			NLLocation loc = null;
			UpdateLevelDisplay(loc);

			if (InstrumentsInterface.TheInstruments.IsAutolockOn() && !InstrumentsInterface.TheInstruments.IsLockedOnTarget())
			{
				if (m_pgMessageBox != null)
				{
		        	if (!m_pgMessageBox.IsMessageBoxRemoved())
					{
						m_pgMessageBox.UpdateText(SCS900Strings.Err_TargetLockLost);
					
						return;
					}
				}
				// Each new box gets OnErrorMessageClosed as its click action, so closing it starts
				// recovery.
				m_pgMessageBox = ((IGCUIFactory)base.GetUIFactory()).ShowFloatingMessageBox(SCS900Strings.Err_TargetLockLost, true);
				m_pgMessageBox.messageBoxClickedAction += OnErrorMessageClosed;
				return;
			}

			if (m_pgMessageBox != null)
			{
				if (!m_pgMessageBox.IsMessageBoxRemoved())
				{
					m_pgMessageBox.EndAndDispose();
				}
				// The reference is cleared even when the box had already been removed, so the next
				// lock loss creates a fresh one.
				m_pgMessageBox = null;
			}
		}

		/// <summary>
		/// Called by the feature through TsConnectionLostAction set in the constructor.
		/// </summary>
		protected void OnTsConnectionLost()
		{
			 UpdateLevelDisplay(null);
		}

		/// <summary>
		/// Called by the feature through GPSConnectionLostAction set in the constructor.
		/// </summary>
		protected void OnGpsConnectionLost()
		{
			UpdateLevelDisplay(null);
		}

		/// <summary>
		/// After the lost-lock message is dismissed, a valid station setup leads to the target-lock
		/// workflow; without one, the manual station setup workflow runs with SaveSettingsOnly set
		/// to false.
		/// </summary>
		protected void OnErrorMessageClosed()
		{
		        if (InstrumentsInterface.TheInstruments.StationSetupValid)
				{
						IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_TARGET_LOCK_WITHOUT_STATE_MACHINES);
						this.ExecuteWorkflow(wf);
						return;
				}

					IWorkflow wfStationSetup = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_TS_MANUAL_STATION_SETUP);
					wfStationSetup.Args.SetData(SearchTargetArgs.SaveSettingsOnly, false);
					this.ExecuteWorkflow(wfStationSetup);
		}
		
		#region IWorkflowPanelTaskData Members

		/// <summary>
		/// override method to validate panel data.
		/// </summary>
		/// <param name="errorMsg">if the data is invalid, return the appropriate error msg.</param>
		/// <returns>true if the data in the panel is valid; false otherwise.</returns>
		protected override bool OnValidateData(out NLSmartString errorMsg)
		{
			// The panel holds no editable input, so validation always succeeds with no message.
			errorMsg = null;
			return true;
		}

		/// <summary>
		/// override method to take action upon the panel data.
		/// </summary>
		/// <returns>true if successfully executed the action; false otherwise</returns>
		protected override bool OnAction()
		{
			// Nothing to apply; the panel only displays readings.
			return true;
		}

		/// <summary>
		/// Mirrors the constructor: clears the active flag, unsubscribes every handler and clears
		/// the feature callbacks.
		/// </summary>
		protected override void OnDestroyPanel()
		{
			SetBoolParamValue(Brimeto.SCS900.Framework.WorkflowArgs.EZLevelSettingsArgs.EZLevelActive, false);

			GPSInterface.TheReceivers.NewPositionData -= OnGPSReceiversNewPositionData;

		    InstrumentsInterface.TheInstruments.NewPositionData -= new InstrumentsInterface.NewPositionDataDelegate(OnTsData);
			InstrumentsInterface.TheInstruments.NewPrismLockedState -= new InstrumentConnection.NewOnOffEventHandler(ConnectionStatus_PleaseLockPrism);
			InstrumentsInterface.TheInstruments.NewAutoLockState -= new InstrumentsInterface.NewAutoLockStateDelegate(ConnectionState_AutoLock);

			IFeature feature = (IFeature)base.Args.GetData(BaseWorkflowArgs.Feature_Data);
			BaseMeasureFeature bmFeature = (BaseMeasureFeature)feature;
			bmFeature.TsConnectionLostAction = null;
			bmFeature.GPSConnectionLostAction = null;

			// Any message box is ended here whether or not it is still on screen.
			if (m_pgMessageBox != null)
			{
		        m_pgMessageBox.EndAndDispose();
		        m_pgMessageBox = null;
		    }
		    // Done last because UpdateLevelDisplay draws into this bitmap; the handlers that call
		    // it were removed above.
		    m_pgBmp.DestroyBitmap();
		}
		#endregion
	}
}
