/*
 * Calibrates the site coordinate system from one control point by pairing typed-in grid
 * coordinates with a static GPS measurement. OnCreatePanel builds the input panel and fills it
 * from stored calibration settings, or from the receiver's last map position once a calibration
 * exists. OnValidateData parses the inputs into the calibration args. OnAction reads those args,
 * so the stored values match the panel only after validation has run. OnAction runs the control
 * point setup and GPS connect workflows, checks the static fix, and fits the projection engine to
 * the single point. It then writes the calibration files, logs the result and locks the
 * calibration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Settings;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

/// <summary>
/// The controls created in OnCreatePanel are the only state the task keeps. OnAction reads the
/// geoid combo box selection directly, while every other input reaches it through the calibration
/// args.
/// </summary>
internal class ControlPointGpsCalibrationTask : WorkflowPanelTask
{
	public override NLSmartString TaskName
	{
		get
		{
			return SCS900Strings.Task_NoCtrlPointGpsCalib;
		}
	}

	public ControlPointGpsCalibrationTask(IWorkflowArgs _args) : base(_args)
	{
	}

	public override WorkflowPanelTask.StatusItemVisible GetStatusItemVisibility()
	{
		// No status bar items are shown while this task's panel is open.
		return WorkflowPanelTask.StatusItemVisible.None;
	}

	protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
	{
		// Runs before the geoid file listing below, which goes through the same projection engine.
		SCS900ShapeObjectDB.Instance.GetProjectionEngine().SetGeoDataDirectory();
		this.ctlRichTextBoxGpsInstructions = UIFactory.CreateStaticTextControl();
		this.ctlRichTextBoxGpsInstructions.StaticText = SCS900Strings.Instructions_TakeStaticMeasurementsFormat(SCS900Strings.Btn_Measure);
		this.ctlRichTextBoxGpsInstructions.HasBorder = false;
		this.ctlRichTextBoxGpsInstructions.IsMultiLine = true;
		this.ctlRichTextBoxGpsInstructions.TextColor = Color.Black;
		panel.AddControl(this.ctlRichTextBoxGpsInstructions);
		this.ctlComboBoxGeoidFilename = UIFactory.CreateComboBoxControl();
		this.ctlComboBoxGeoidFilename.LabelText = SCS900Strings.Lbl_GeoidFilename;
		// The first item has an empty path and means no geoid. OnAction skips any item whose
		// FileName is empty, so the list positions of real files are shifted by one.
		this.ctlComboBoxGeoidFilename.AddItem(new ControlPointGpsCalibrationTask.GeoidFileItem("", SCS900Strings.Item_DoNotUseGeoidFile));
		List<string> geoidFilePaths = new List<string>();
		List<string> geoidFilenames = new List<string>();
		// Fills two parallel lists in which position i of the paths list belongs to position i of
		// the names list.
		SCS900ShapeObjectDB.Instance.GetProjectionEngine().GetAllGgfFiles(geoidFilePaths, geoidFilenames);
		int selectedIndex = 0;
		for (int i = 0; i < geoidFilenames.Count; i++)
		{
			this.ctlComboBoxGeoidFilename.AddItem(new ControlPointGpsCalibrationTask.GeoidFileItem(geoidFilePaths[i], NLSmartString.FromFixedText(geoidFilenames[i])));
			// With a calibration in place, the stored last geoid name from the coordinate system
			// args is preselected; otherwise the geoid name saved in the calibration args is.
			// Names are compared case-insensitively in the current culture. Example: with files
			// A.ggf and B.ggf and a stored name of b.GGF, the match at i=1 gives selectedIndex 2.
			// If nothing matches, index 0 stays selected (no geoid), and if several names match,
			// the last one wins.
			if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
			{
				if (StringComparer.CurrentCultureIgnoreCase.Compare(geoidFilenames[i], WorkflowArgs.CoordinateSystemArgs.LastGeoidFileName.Value.ToString()) == 0)
				{
					selectedIndex = i + 1;
				}
			}
			else if (StringComparer.CurrentCultureIgnoreCase.Compare(geoidFilenames[i], WorkflowArgs.CalibrationArgs.GeoidFileName.Value.ToString()) == 0)
			{
				selectedIndex = i + 1;
			}
		}
		panel.AddControl(this.ctlComboBoxGeoidFilename);
		this.ctlComboBoxGeoidFilename.SelectedIndex = selectedIndex;
		this.ctlTbPointName = UIFactory.CreateEditableTextControl();
		this.ctlTbPointName.LabelText = SCS900Strings.Lbl_PointName;
		this.ctlTbPointName.ValueWidthType = UIControlWidthType.Recommended;
		this.ctlTbPointName.ValueText = WorkflowArgs.CalibrationArgs.ControlPtName.Value;
		panel.AddControl(this.ctlTbPointName);
		this.ctlTbNorthing = UIFactory.CreateEditableTextControl(true);
		this.ctlTbNorthing.LabelText = SCS900Strings.Lbl_Northing;
		this.ctlTbNorthing.ValueWidthType = UIControlWidthType.Recommended;
		this.ctlTbNorthing.ValueText = WorkflowArgs.CalibrationArgs.ControlPtNorthing.ValueWithUnit;
		this.ctlTbEasting = UIFactory.CreateEditableTextControl(true);
		this.ctlTbEasting.LabelText = SCS900Strings.Lbl_Easting;
		this.ctlTbEasting.ValueWidthType = UIControlWidthType.Recommended;
		this.ctlTbEasting.ValueText = WorkflowArgs.CalibrationArgs.ControlPtEasting.ValueWithUnit;
		// A coordinate order of 1 puts the northing box above the easting box; any other value
		// puts easting first.
		int coordinateOrderIndex = WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue;
		if (coordinateOrderIndex == 1)
		{
			panel.AddControl(this.ctlTbNorthing);
			panel.AddControl(this.ctlTbEasting);
		}
		else
		{
			panel.AddControl(this.ctlTbEasting);
			panel.AddControl(this.ctlTbNorthing);
		}
		this.ctlTbElevation = UIFactory.CreateEditableTextControl(true);
		this.ctlTbElevation.LabelText = SCS900Strings.Lbl_Elevation;
		this.ctlTbElevation.ValueWidthType = UIControlWidthType.Recommended;
		this.ctlTbElevation.ValueText = WorkflowArgs.CalibrationArgs.ControlPtElevation.ValueWithUnit;
		panel.AddControl(this.ctlTbElevation);
		// Once calibrated, the stored control point values are overwritten with the receiver's
		// last map location, where y is northing, x is easting and z is elevation, each formatted
		// with its own formatter.
		if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
		{
			NLLocation lastMapLocation = new NLLocation();
			GPSInterface.TheReceivers.GetLastMapLocation(ref lastMapLocation);
			if (lastMapLocation != null)
			{
				this.ctlTbNorthing.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing).ToString(lastMapLocation.y);
				this.ctlTbEasting.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting).ToString(lastMapLocation.x);
				this.ctlTbElevation.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(lastMapLocation.z);
			}
		}
		// Applies the last static antenna height to the rover in static mode before any measuring
		// starts.
		GPSInterface.TheReceivers.SetRoverAntennaHeight(WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.DoubleValue, MEASUREMODE.MODE_STATIC);
		return true;
	}

	protected override bool OnValidateData(out NLSmartString errorMsg)
	{
		errorMsg = null;
		// Each parsed value is written into the args first, and the checks below read it back from
		// the args rather than from the text boxes.
		this.SetParamValue(WorkflowArgs.CalibrationArgs.ControlPtName, this.ctlTbPointName.ValueText);
		this.SetDoubleParamValue(WorkflowArgs.CalibrationArgs.ControlPtNorthing, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing).FromString(this.ctlTbNorthing.ValueText.ToString()));
		this.SetDoubleParamValue(WorkflowArgs.CalibrationArgs.ControlPtEasting, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting).FromString(this.ctlTbEasting.ValueText.ToString()));
		this.SetDoubleParamValue(WorkflowArgs.CalibrationArgs.ControlPtElevation, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).FromString(this.ctlTbElevation.ValueText.ToString()));
		// Every failed check sets the same message, so if any one of the four fails, the method
		// returns false below without saying which field was wrong.
		if (WorkflowArgs.CalibrationArgs.ControlPtName.StringValue.Length <= 0)
		{
			errorMsg = SCS900Strings.Err_NotAValidValue;
		}
		if (WorkflowArgs.CalibrationArgs.ControlPtEasting.DoubleValue == NLConstants.MissingValue)
		{
			errorMsg = SCS900Strings.Err_NotAValidValue;
		}
		if (WorkflowArgs.CalibrationArgs.ControlPtNorthing.DoubleValue == NLConstants.MissingValue)
		{
			errorMsg = SCS900Strings.Err_NotAValidValue;
		}
		if (WorkflowArgs.CalibrationArgs.ControlPtElevation.DoubleValue == NLConstants.MissingValue)
		{
			errorMsg = SCS900Strings.Err_NotAValidValue;
		}
		if (errorMsg != null)
		{
			return false;
		}
		// With an existing calibration, entered coordinates must lie near the receiver's current
		// mapped position. Example: an Inverse result of 1000.5 is rejected, while exactly 1000.0
		// passes.
		if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
		{
			NLLocation nllocation2 = new NLLocation();
			GPSInterface.TheReceivers.GetLastMapLocation(ref nllocation2);
			// NLLocation takes easting, northing, elevation in that order, matching the x, y, z
			// use in OnCreatePanel.
			NLLocation nllocation = new NLLocation(WorkflowArgs.CalibrationArgs.ControlPtEasting.DoubleValue, WorkflowArgs.CalibrationArgs.ControlPtNorthing.DoubleValue, WorkflowArgs.CalibrationArgs.ControlPtElevation.DoubleValue);
			if (nllocation2 != null && nllocation.Inverse(nllocation2) > 1000.0)
			{
				errorMsg = SCS900Strings.Err_EnteredCoordinatesNotValid;
				return false;
			}
		}
		return true;
	}

	protected override bool OnAction()
	{
		IDeviceData deviceData;
		// Early check on the live position: fewer than 4 satellites in the solution blocks the
		// task. If there is no position data, or it is not a GPS position, the check is skipped.
		GPSInterface.TheReceivers.GetLastRawPosition(out deviceData);
		if (deviceData != null && deviceData.GetDataType() == DeviceDataType.GPS_POSITION && ((GpsDeviceData)deviceData).GPSData.m_iNumSatsUsedInPos < 4)
		{
			base.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
			return false;
		}
		// Runs the control point setup workflow with a flag and the control point name. Any
		// failure or cancel there ends the action with false.
		IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SITESETUP_CTRLPT);
		workflow.Args.SetData(XorStringDecoder.Decode("", 59542), true);
		workflow.Args.SetData(XorStringDecoder.Decode("", 57515), WorkflowArgs.CalibrationArgs.ControlPtName.StringValue);
		if (!base.ExecuteWorkflow(workflow))
		{
			return false;
		}
		// The GPS connect workflow gets the data logging point name under the same key that
		// carried the control point name above.
		workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CONNECT_GPS);
		workflow.Args.SetData(XorStringDecoder.Decode("", 57515), WorkflowArgs.ConnectGPSArgs.DataLoggingPointName.StringValue);
		if (!base.ExecuteWorkflow(workflow))
		{
			return false;
		}
		// Logs the static mode settings. The antenna row is a slope height or a vertical height
		// depending on LastStaticIsSlopeHt, and the quick release row is added only when
		// IsCurrentReceiverRocky is true.
		IGCTaskSection igctaskSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_StaticModeSettings, LoggerFlags.HasSettings | LoggerFlags.HasData);
		ReportGroupItem reportGroupItem = new ReportGroupItem(0U, (NLSmartString)null, (NLSmartString)null);
		reportGroupItem.AddItem(SCS900Strings.Lbl_MinMeasuringTime, WorkflowArgs.ConnectGPSArgs.StaticModeTime.Value);
		reportGroupItem.AddItem(SCS900Strings.Lbl_HorizontalTolerance, WorkflowArgs.ConnectGPSArgs.LastGpsHorzPrecision.ValueWithUnit);
		reportGroupItem.AddItem(SCS900Strings.Lbl_VerticalTolerance, WorkflowArgs.ConnectGPSArgs.LastGpsVertPrecision.ValueWithUnit);
		reportGroupItem.AddItem(SCS900Strings.Lbl_Measuring, GPSInterface.TheReceivers.GetMeasureMethodName(WorkflowArgs.ConnectGPSArgs.LastStaticAntMethod.IntValue));
		if (WorkflowArgs.ConnectGPSArgs.LastStaticIsSlopeHt.BoolValue)
		{
			reportGroupItem.AddItem(SCS900Strings.Lbl_AntennaSlopeHeight, WorkflowArgs.ConnectGPSArgs.LastStaticSlopeHeight.ValueWithUnit);
		}
		else
		{
			reportGroupItem.AddItem(SCS900Strings.Lbl_AntennaVerticalHeight, WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.ValueWithUnit);
		}
		if (GPSInterface.TheReceivers.IsCurrentReceiverRocky())
		{
			reportGroupItem.AddItem(SCS900Strings.Lbl_UsingQuickRelease, WorkflowArgs.ConnectGPSArgs.LastUseQuickRelease.BoolValue ? SCS900Strings.Value_Yes : SCS900Strings.Value_No);
		}
		igctaskSection.AddReportGroupItem(reportGroupItem);
		// This section is saved before the measurement checks below, so it stays in the log even
		// when the measurement is rejected.
		igctaskSection.Save();
		jobPrecisionType jobPrecisionType = jobPrecisionType.Unknown;
		// deviceData is reused for the last static position. If that is missing or not a GPS
		// position, the whole calibration is skipped and Err_FailedToTakeMeasurement is shown.
		GPSInterface.TheReceivers.GetLastStaticRawPosition(out deviceData);
		if (deviceData != null && deviceData.GetDataType() == DeviceDataType.GPS_POSITION)
		{
			GpsDeviceData gpsDeviceData = (GpsDeviceData)deviceData;
			// The precision type is read before the satellite check. It is used only for the GPS
			// type text in the calibration log.
			jobPrecisionType = GPSInterface.TheReceivers.GetPrecisionType(gpsDeviceData.GPSData.SolutionType);
			if (gpsDeviceData.GPSData.m_iNumSatsUsedInPos < 4)
			{
				base.ShowErrorMessage(SCS900Strings.Msg_NotEnoughSVs);
				return false;
			}
			// An accuracy or tilt out of tolerance does not stop the task on its own. The user is
			// asked, Yes continues, and No returns false.
			if (WorkflowArgs.ConnectGPSArgs.IsGpsPositionOutOfAccuracy(GPSInterface.TheReceivers.IsUsingNmea(), gpsDeviceData.GPSData.m_dHRms, gpsDeviceData.GPSData.m_dVRms))
			{
				NLSmartString smartString = SCS900Strings.Err_GpsPrecisionOutOfToleranceFormat(Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CoordinateNoUnitStrippedAffix).ToString(gpsDeviceData.GPSData.m_dHRms), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.ElevationNoUnitStrippedAffix).ToString(gpsDeviceData.GPSData.m_dVRms));
				MessageBoxResultType messageBoxResultType = base.ShowYesNoMessage(smartString, SCS900Strings.Value_Yes, SCS900Strings.Value_No);
				if (messageBoxResultType == MessageBoxResultType.No)
				{
					return false;
				}
			}
			if (!GPSInterface.TheReceivers.IsTiltValueInTolerance() && base.ShowMessageBox(SCS900Strings.Err_TiltValueOutOfTolerance, MessageBoxType.YesNo) == MessageBoxResultType.No)
			{
				return false;
			}
			// Without a calibration, the engine is initialized and localization is seeded from the
			// measured latitude, longitude and height together with the entered northing and
			// easting. When no geoid is selected, text and value stay empty and GeoidFileName in
			// the args keeps its old value.
			if (!SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated())
			{
				SCS900ShapeObjectDB.Instance.GetProjectionEngine().Initialize();
				string text = "";
				string value = "";
				ControlPointGpsCalibrationTask.GeoidFileItem geoidFileItem = (ControlPointGpsCalibrationTask.GeoidFileItem)this.ctlComboBoxGeoidFilename.SelectedItem;
				if (geoidFileItem != null && !string.IsNullOrEmpty(geoidFileItem.FileName))
				{
					text = geoidFileItem.FileName;
					value = geoidFileItem.DisplayText.ToString();
					this.SetParamValue(WorkflowArgs.CalibrationArgs.GeoidFileName, NLSmartString.FromFixedText(value));
				}
				// dRatio is true only for azimuth format index 0. A grid coordinate setting of 2
				// makes both north and east increase negatively; any other value leaves both
				// positive.
				bool dRatio = WorkflowArgs.OpenWOWorkflowArgs.AzimuthFormat.IntValue == 0;
				bool increaseNorthNegative = false;
				bool increaseEastNegative = false;
				if (WorkflowArgs.OpenWOWorkflowArgs.GridCoord.IntValue == 2)
				{
					increaseNorthNegative = true;
					increaseEastNegative = true;
				}
				if (!SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationInitialization(gpsDeviceData.GPSData.m_dLat, gpsDeviceData.GPSData.m_dLng, gpsDeviceData.GPSData.m_dHt, WorkflowArgs.CalibrationArgs.ControlPtNorthing.DoubleValue, WorkflowArgs.CalibrationArgs.ControlPtEasting.DoubleValue, dRatio, increaseEastNegative, increaseNorthNegative, WorkflowArgs.CalibrationArgs.ControlPtName.StringValue, 0U, text, value))
				{
					return false;
				}
			}
			// The list is cleared before the single point is added, so the adjustment always rests
			// on this one pair of grid and measured coordinates. The point is treated as two
			// dimensions plus elevation.
			SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationClearControlPointList();
			SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationAddPointToControlPointList(WorkflowArgs.CalibrationArgs.ControlPtName.StringValue, WorkflowArgs.CalibrationArgs.ControlPtNorthing.DoubleValue, WorkflowArgs.CalibrationArgs.ControlPtEasting.DoubleValue, WorkflowArgs.CalibrationArgs.ControlPtElevation.DoubleValue, gpsDeviceData.GPSData.m_dLat, gpsDeviceData.GPSData.m_dLng, gpsDeviceData.GPSData.m_dHt, ProjectionLocalizationDimension.TwoDimensionsPlusElevation);
			TdsProjectionError projectionError;
			// If the adjustment fails, the user sees only Err_UnableToCalibrate; projectionError
			// is not inspected.
			if (!SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationAdjustHorizontalAndVertical(out projectionError))
			{
				base.ShowErrorMessage(SCS900Strings.Err_UnableToCalibrate);
				return false;
			}
			// The adjustment is applied to the selected site's coord.prj. Both output paths are
			// then built as the site name plus a suffix under SiteSettings.Instance.FilePath.
			// Example: a site named North gives North\coord.dat combined with that folder for the
			// points file.
			SCS900ShapeObjectDB.Instance.GetProjectionEngine().LocalizationApplyAdjustmentToCoordinateSystem(WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.StringValue, "\\coord.prj", 0U);
			string calibrationFileName = WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.Value.ToString() + XorStringDecoder.Decode("", 62211);
			string fileName = WorkflowArgs.OpenWOWorkflowArgs.SelectedSite.Value.ToString() + "\\coord.dat";
			string calibrationFilePath = Path.Combine(SiteSettings.Instance.FilePath, calibrationFileName);
			string calibrationPointsFilePath = Path.Combine(SiteSettings.Instance.FilePath, fileName);
			SCS900ShapeObjectDB.Instance.GetProjectionEngine().WriteCalibrationToDC(calibrationFilePath);
			SCS900ShapeObjectDB.Instance.GetProjectionEngine().WriteCalibrationPointsToDC(calibrationPointsFilePath);
			SCS900ShapeObjectDB.Instance.GetProjectionEngine().LogDcFileInfo();
			// The calibration log records the point name, the measured LLH, the entered NEZ and
			// the antenna height. RMS, precision, slope and stored file name are logged as missing
			// placeholders, and the scale factor is always 1.000 (coefficient 1.0 with format
			// F03).
			igctaskSection = GCDocumentManager.Instance.TaskLogger.StartSection(SCS900Strings.Task_SiteCalibration, LoggerFlags.HasSettings | LoggerFlags.HasData);
			igctaskSection.AddText(SCS900Strings.Lbl_PointName, WorkflowArgs.CalibrationArgs.ControlPtName.Value);
			NLGeodeticLocation nlgeodeticLocation = new NLGeodeticLocation();
			nlgeodeticLocation.m_dLatitude = gpsDeviceData.GPSData.m_dLat;
			nlgeodeticLocation.m_dLongitude = gpsDeviceData.GPSData.m_dLng;
			nlgeodeticLocation.m_dHeight = gpsDeviceData.GPSData.m_dHt;
			igctaskSection.AddText(SCS900Strings.Log_CtrlPtRmsH, NLConstants.NL_MISSING_SMARTSTRING);
			igctaskSection.AddText(SCS900Strings.Log_CtrlPtRmsV, NLConstants.NL_MISSING_SMARTSTRING);
			igctaskSection.AddLLH(nlgeodeticLocation);
			igctaskSection.AddNEZ(new NLLocation(WorkflowArgs.CalibrationArgs.ControlPtEasting.DoubleValue, WorkflowArgs.CalibrationArgs.ControlPtNorthing.DoubleValue, WorkflowArgs.CalibrationArgs.ControlPtElevation.DoubleValue));
			igctaskSection.AddText(SCS900Strings.Lbl_AntennaHeight, WorkflowArgs.ConnectGPSArgs.LastStaticAntennaHeight.ValueWithUnit);
			double coefficient = 1.0;
			igctaskSection.AddText(SCS900Strings.Log_PrecisionHorz, NLConstants.NL_MISSING_SMARTSTRING);
			igctaskSection.AddText(SCS900Strings.Log_PrecisionVert, NLConstants.NL_MISSING_SMARTSTRING);
			igctaskSection.AddText(SCS900Strings.Log_H_ScaleFactor, NLSmartString.From(coefficient, "F03"));
			igctaskSection.AddText(SCS900Strings.Log_SlopeNorth, NLConstants.NL_MISSING_SMARTSTRING);
			igctaskSection.AddText(SCS900Strings.Log_SlopeEast, NLConstants.NL_MISSING_SMARTSTRING);
			igctaskSection.AddText(SCS900Strings.Log_StoredFileName, NLConstants.NL_MISSING_SMARTSTRING);
			string precisionTypeName = GPSInterface.TheReceivers.GetPrecisionTypeName(jobPrecisionType);
			// The GPS type text gets an extra prefix whenever the INS state is anything other than
			// INS_UNKNOWN, followed by the precision type name.
			string gpsTypeUsedText = ((GPSInterface.TheReceivers.INSenabled() != GPSInterface.INSstate.INS_UNKNOWN) ? XorStringDecoder.Decode("", 57893) : "") + precisionTypeName;
			igctaskSection.AddText(SCS900Strings.Log_GpsTypeUsed, NLSmartString.FromFixedText(gpsTypeUsedText));
			igctaskSection.Save();
			NLLocation p = new NLLocation(WorkflowArgs.CalibrationArgs.ControlPtEasting.DoubleValue, WorkflowArgs.CalibrationArgs.ControlPtNorthing.DoubleValue, WorkflowArgs.CalibrationArgs.ControlPtElevation.DoubleValue);
			// The control point is stored at the entered coordinates. Only after every step above
			// has succeeded is CalibrationLocked set to true.
			SCS900ShapeObjectDB.Instance.AppendControlPoint(p, WorkflowArgs.CalibrationArgs.ControlPtName.StringValue, XorStringDecoder.Decode("", 60679));
			this.SetBoolParamValue(WorkflowArgs.CalibrationArgs.CalibrationLocked, true);
			return true;
		}
		base.ShowErrorMessage(SCS900Strings.Err_FailedToTakeMeasurement);
		return false;
	}

	/// <summary>
	/// These controls are created in OnCreatePanel and read by OnValidateData and OnAction, so both
	/// of those methods rely on the panel having been built first.
	/// </summary>
	private IGCComboBoxControl ctlComboBoxGeoidFilename;

	private IGCEditableTextControl ctlTbPointName;

	private IGCEditableTextControl ctlTbNorthing;

	private IGCEditableTextControl ctlTbEasting;

	private IGCEditableTextControl ctlTbElevation;

	private IGCStaticTextControl ctlRichTextBoxGpsInstructions;

	/// <summary>
	/// A combo box entry that pairs a geoid file path with its shown name. Both the smart string
	/// and the plain string forms return DisplayText, and an empty FileName marks the no-geoid
	/// entry.
	/// </summary>
	internal class GeoidFileItem : INLFormattableSmartString
	{
		public readonly string FileName;

		public readonly NLSmartString DisplayText;

		public GeoidFileItem(string fileName, NLSmartString displayText)
		{
			FileName = fileName;
			DisplayText = displayText;
		}

		NLSmartString INLFormattableSmartString.ToSmartString()
		{
			return DisplayText;
		}

		public override string ToString()
		{
			return DisplayText.ToString();
		}
	}
}
