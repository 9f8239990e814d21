using System;
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Geometry;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Framework;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework.UI.Controls;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Framework.prefs;
using Brimeto.SCS900.Data.DataManagement.Workflows;

namespace Brimeto.SCS900.FeatureSet
{
	internal partial class CheckLineFeature2 : CheckPointFeature, IStakeHelperFeatureClient
	{
		/// <summary>
		/// Update the design elevation and cut/fill items for the given location.
		/// </summary>
		/// <param name="newLoc"></param>
		protected override void SetCutFillItems(NLLocation newLoc)
		{
			double designElevation = NLConstants.MissingValue;
			double cutFill = NLConstants.MissingValue;

			if (HasJobOpen())
			{
				designElevation = GetElevationAtDesign(newLoc);

				if (!NLConstants.IsMissingValue(designElevation))
				{
					if (newLoc.Is3d() && (!NLConstants.IsMissingValue(designElevation)))
					{
						cutFill = newLoc.z - designElevation;
					}
				}
			}

			m_designElevation1Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(
							   SCS900Strings.Lbl_DesignElevation1_Abbr,
							   FormatHorizontalDistance(designElevation, false, false));

			m_designElevation2Ctrl.Text = SCS900Strings.ValueLabelWithValueFormat(
							   SCS900Strings.Lbl_DesignElevation2_Abbr,
							   FormatHorizontalDistance(NLConstants.MissingValue, false, false));

			m_designDeltaCtrl.CutFillValueWithParam(NLConstants.MissingValue, 3);
			m_cutFill1Ctrl.CutFillValueWithParam(cutFill, 1);

			m_cutFill2Ctrl.CutFillValueWithParam(NLConstants.MissingValue, 2);

			m_thicknessCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(
							   SCS900Strings.Lbl_Thickness,
							   FormatHorizontalDistance(NLConstants.MissingValue, false, false));
		}

		/// <summary>
		/// Calculate and show the delta N/E/Z information.
		/// </summary>
		/// <param name="targetLoc"></param>
		/// <param name="measuredLoc"></param>
		protected override void UpdateDeltaNEZInfo(NLLocation targetLoc, NLLocation measuredLoc)
		{
			double de = NLConstants.MissingValue;
			double dn = NLConstants.MissingValue;
			double dz = NLConstants.MissingValue;
			if (!NLLocation.IsNullOrInvalid(targetLoc) && !NLLocation.IsNullOrInvalid(measuredLoc))
			{
				if (targetLoc.IsValid() && measuredLoc.IsValid())
				{
					de = targetLoc.x - measuredLoc.x;
					dn = targetLoc.y - measuredLoc.y;
				}

				double designElevation = GetElevationAtDesign(measuredLoc);
				if (!NLConstants.IsMissingValue(designElevation))
				{
					if (targetLoc.Is3d())
					{
						dz = designElevation - measuredLoc.z;
					}
				}
			}

			base.m_dxCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DeltaEasting_Abbr,
							Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaLinear).ToString(de, false, false));
			base.m_dyCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DeltaNorthing_Abbr,
							Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaLinear).ToString(dn, false, false));
			base.m_dzCtrl.Text = SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DeltaElev_Abbr,
							Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DeltaVertical).ToString(dz, false, false));
		}

		protected override BaseCheckModel CreateCheckModel()
		{
			return new CheckPointOrLineDataModel(this.m_checkPoint.DesignPoint, null, true);
		}

		/// <summary>
		/// Initialize the data model for this check line feature.
		/// </summary>
		/// <param name="dataModel"></param>
		/// <param name="shotLocation"></param>
		protected override void InitDataModel(BaseCheckModel dataModel, NLLocation shotLocation)
		{
			// Init default data model.
			base.InitDataModel(dataModel, shotLocation);

			// Initialize additional fields.
			CheckPointOrLineDataModel checkLineDataModel = dataModel as CheckPointOrLineDataModel;

			// Calculate station-offset of the shot location on alignment
			double measuredStation = NLConstants.MissingValue, measuredOffset = NLConstants.MissingValue;
			StationPoint measuredStationPoint = null;
			bool bOnAlignment = Alignment2.GetStationOffsetOfPoint(shotLocation, out measuredStationPoint, out measuredOffset, true);
			measuredStation = bOnAlignment ? measuredStationPoint.Station : NLConstants.MissingValue;

			// With a fixed check interval use the design station, else the measured station.
			checkLineDataModel.DesignStation = (CheckSettingArgs.CheckLineIsFixedInterval.BoolValue ? DesignStationPoint.Station : measuredStation);
			checkLineDataModel.MeasuredStation = measuredStation;
			checkLineDataModel.MeasuredOffset = measuredOffset;
		}

		private bool AllSegmentsHaveGrade
		{
			get
			{
				if (Alignment2 == null)
				{
					return false;
				}

				if (!SCS900ShapeObjectDB.Instance.GetDesignSurface().HasDesignSurface())
				{
					return false;
				}

				// Verify the alignment has valid surface elevations.
				IGCAlignment alignment = Alignment2;
				if (alignment.OffsetPolyline != null)
				{
					if (CheckSettingArgs.CheckLineElevation.IntValue == (int)CheckLineElevationDefType.FromDesignSurface)
					{
						alignment = alignment.OffsetPolyline;
					}
				}

				double surfaceZ = NLConstants.MissingValue;
				for (int i = 0; i < alignment.PolyLine.SegmentCount; ++i)
				{
					if (!SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(alignment.PolyLine.GetSegment(i).Point1.Location,
						(SurfaceOffsetType)CheckSettingArgs.SurfaceOffsetType.IntValue, 0.0, ref surfaceZ))
					{
						return false;
					}
				}

				// Verify the alignment has valid surface elevation at the last point.
				if (!SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(alignment.PolyLine.GetSegment(alignment.PolyLine.SegmentCount - 1).Point2.Location,
					(SurfaceOffsetType)CheckSettingArgs.SurfaceOffsetType.IntValue, 0.0, ref surfaceZ))
				{
					return false;
				}

				return true;
			}
		}

		#region Measure

		protected override bool DoMeasure(bool bManualClick, bool bAdvanceToNext)
		{
			if (!EnsureGPSConnectionForCheckFeature())
			{
				return false;
			}

			if (!EnsureReadyToMeasure(bManualClick))
			{
				return false;
			}

			m_bIsInternalGps = IsInternalGps();

			IDeviceData gpsData;
			NLLocation measured = GetMeasurement(bManualClick, out gpsData, false);
			if (!EnsureDataValid(measured, gpsData, bManualClick))
			{
				return false;
			}

			if (measured == null)
			{
				return false;
			}

			IGCPoint newPoint = null;

			// With a reference point, measure only when points are to be recorded.
			if (m_referencePoint == null || OffsetPointWorkflowArgs.RecordPoint.BoolValue)
			{
				// if current point type is not the same as stored point type, update old point type with current point type
				if (m_referencePoint != null)
				{
					jobPointRecType lastRecordPtType = (jobPointRecType)SaveObjectWorkflowArgs.LastPointType.IntValue;
					if (lastRecordPtType != (jobPointRecType)SaveObjectWorkflowArgs.LastPointType.IntValue)
					{
						WorkflowArgsQuickModifier timeWaq = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(Brimeto.SCS900.Framework.WorkflowArgs.SaveObjectWorkflowArgs));
						timeWaq.SetIntValue(SaveObjectWorkflowArgs.LastPointType, (int)lastRecordPtType);
					}
				}

				newPoint = MeasurePoint(true /* bAddPointToUI */, measured, gpsData, null, bAdvanceToNext);
			}

			if (newPoint != null)
			{
				RecordMeasuredPoint(newPoint, gpsData);
			}
			m_mainForm.RefreshDisplay();
			return newPoint != null;
		}

		private void RecordMeasuredPoint(IGCPoint newPoint, IDeviceData data)
		{
			// Store current shot position (to use in cut/fill updates)
			DeviceData = data;

			// Store new point
			CollectedPoints.Add(newPoint);

			DeviceData = null;
		}

		/// <summary>
		/// Add polyline with custom description generated from the given base.
		/// </summary>
		/// <param name="polyLine"></param>
		/// <param name="dataGroup"></param>
		/// <param name="firstPointName"></param>
		protected virtual void CreateNewLine(out IGCPolyline polyLine, jobDataGroup dataGroup, string firstPointName)
		{
			polyLine = SCS900ShapeObjectDB.Instance.CreateJobPolyline();

			IShapeAttributeMap polyAttribs = SCS900ShapeObjectDB.Instance.CreateAttributeMap(polyLine);

			polyAttribs[PolylineAttributes.FirstPointName] = firstPointName;

			// Get base description for polyline. Try to reuse the last used base if we can.
			string sBase = Brimeto.SCS900.Framework.WorkflowArgs.SaveObjectWorkflowArgs.LastLineName.StringValue;

			// Use the name of the current code as base, if there is one.
			if (SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null)
			{
				sBase = SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute.GetCodeName();
			}
			polyAttribs[PolylineAttributes.Description] = SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(sBase);

			// Set current data group on the polyline
			polyAttribs[PolylineAttributes.DataGroup] = dataGroup;

			polyAttribs[PolylineAttributes.StartStation] = 0.0;

			polyAttribs[PolylineAttributes.CreatedTime] = DateTime.Now;

			// update new line attributes with common properties
			SCS900ShapeObjectDB.Instance.SetAttributeValues(polyLine, polyAttribs);

			// Add the polyline to the job.
			SCS900ShapeObjectDB.Instance.AddJobPolyline(polyLine);

			FxlCodeAttribute codeAttrib = SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute;

			// Apply the current fxl code to the new polyline.
			if (codeAttrib != null && codeAttrib.IsDataValid())
			{
				if (SCS900ShapeObjectDB.Instance.GetJobFxlHandler() is FxlJobFileHandler)
				{
					FxlJobFileHandler rtk5Fxl = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
					rtk5Fxl.AddFxlCodeToPolyHeaderRecord((Brimeto.SCS900.Data.JobData.GCJobPolyline)polyLine, codeAttrib.GetCodeName());
				}
			}
		}
		#endregion  // Measure

		#region SV methods

		/// <summary>
		/// Get the result id for the check report data model.
		/// </summary>
		/// <param name="checkReportDataModel"></param>
		/// <returns></returns>
		protected override Guid GetResultID(CheckReportDataModel checkReportDataModel)
		{
			return Guid.NewGuid();
		}

		protected override bool PreviousInspectionPointFailed()
		{
			if (((JOB_INSPECTION_RESULT_GROUP)currentPoint[PointAttributes.InspectionResultGroup]).eInspectionResult == default(jobInspectionResultType))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Store the previous inspection point.
		/// </summary>
		/// <param name="previousPoint"></param>
		protected override void StorePreviousInspectionPoint(IGCPoint previousPoint)
		{
			// Keep track of the last inspection point measured through this feature.
			this.currentPoint = previousPoint;
		}

		/// <summary>
		/// Station for inspection line
		/// </summary>
		/// <param name="extraDataPairs"></param>
		/// <param name="location"></param>
		protected override void UpdateAdditionalData(Dictionary<string, string> extraDataPairs, NLLocation location)
		{
			IGCUtilityLinePolyline inspectionObject = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveObject as IGCUtilityLinePolyline;
			if (inspectionObject == null)
			{
				return;
			}

			// Determine the inspection run station relative to the station of the inspection object POB.
			double iStation = SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.Station(location) - SCS900ShapeObjectDB.Instance.InspectionDataManager.ActiveRunPolyline.Station(inspectionObject.POB);
			extraDataPairs.Add(XorStringDecoder.Decode("", 58347), Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Station).ToString(iStation, false, false).ToString());
		}

		#endregion  // SV methods
	}
}
