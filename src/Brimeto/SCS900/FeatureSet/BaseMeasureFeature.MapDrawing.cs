/*
 * Builds the measure-mode menu for whichever device is connected and supplies the map-drawing
 * helpers a measuring feature uses. DisplayMeasureModeMenu chooses a total-station or a GNSS menu,
 * and it filters the total-station modes through the instrument's supported-mode check. The
 * Add*ToMap helpers build map points and lines and put them in the temporary object store of the
 * cross-section map when IsInXSView is true, otherwise in the plan map's store. SetAlignmentOnMap
 * pushes the reference alignment, or one rebuilt from the last reference line, onto the plan map
 * through SetMapAlignment.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;

namespace Brimeto.SCS900.FeatureSet
{
	public abstract partial class BaseMeasureFeature : BaseFieldWorkFeature, IMeasureFeature
	{
		#region Protected Methods
		protected void DisplayMeasureModeMenu()
		{
			// If EnsureDeviceConnected fails, no menu is shown at all.
			if (!EnsureDeviceConnected()) return;

			// A connected total station takes precedence: the return after its menu means the GNSS
			// branch is never reached.
			if (InstrumentsInterface.TheInstruments.ConnectedToInstrument)
			{
				List<IGCMenuItem> menuItems = new List<IGCMenuItem>();
				AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_STANDING, BaseFeature.MenuItems.MI_STANDING_TS);

				// Vertical curves get a shorter list with standing, averaging and the DR modes
				// only. Every entry is added only if the instrument reports support, so the list
				// can be empty.
				if (FeatureID == FEATURE_TYPE.VERT_CURVE)
				{
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_AVERAGING, BaseFeature.MenuItems.MI_AVERAGING);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_DRSTANDING, BaseFeature.MenuItems.MI_DRSTANDING);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_DRTARGET, BaseFeature.MenuItems.MI_DR_TARGET);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_DRAVERAGING, BaseFeature.MenuItems.MI_DR_AVERAGING);
				}
				else
				{
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_WALKING, BaseFeature.MenuItems.MI_WALKING_TS);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_CAR, BaseFeature.MenuItems.MI_CAR_TS);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_AVERAGING, BaseFeature.MenuItems.MI_AVERAGING);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_DRSTANDING, BaseFeature.MenuItems.MI_DRSTANDING);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_DRTARGET, BaseFeature.MenuItems.MI_DR_TARGET);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_DRAVERAGING, BaseFeature.MenuItems.MI_DR_AVERAGING);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_SCANNING, BaseFeature.MenuItems.MI_SCANNING);
					AddMenuItemIfModeSupported(menuItems, MEASUREMODE.MM_EZLEVEL, BaseFeature.MenuItems.MI_EZ_LEVEL_TS);
				}

				m_mainForm.DisplayMenu(menuItems.ToArray(), SCS900Strings.Menu_TotalStation, true);
				return;
			}

			// Check if not connected to GNSS receiver
			if (!GPSInterface.TheReceivers.IsReceiverConnected()) return;

			// It's connected to GPS receiver
			if (FeatureID == FEATURE_TYPE.VERT_CURVE)
			{
				// For a vertical curve on GNSS, static is the only mode offered.
				IGCMenuItem[] items = new IGCMenuItem[1];
				items[0] = GetMenuItem(BaseFeature.MenuItems.MI_STATIC);

				m_mainForm.DisplayMenu(items, SCS900Strings.Menu_Gps, false);
			}
			else
			{
				// These five GNSS modes are offered without any per-mode support check, unlike the
				// total-station entries.
				IGCMenuItem[] items = new IGCMenuItem[5];
				items[0] = GetMenuItem(BaseFeature.MenuItems.MI_STANDING_GPS);
				items[1] = GetMenuItem(BaseFeature.MenuItems.MI_WALKING_GPS);
				items[2] = GetMenuItem(BaseFeature.MenuItems.MI_CAR_GPS);
				items[3] = GetMenuItem(BaseFeature.MenuItems.MI_STATIC);
				items[4] = GetMenuItem(BaseFeature.MenuItems.MI_EZ_LEVEL_GNSS);

				if (GPSInterface.TheReceivers.HasDynamicTiltOption())
				{
					// The fixed array cannot grow, so it is copied into a list and dynamic tilt is
					// appended as a sixth item, only when the receiver reports that option.
					List<IGCMenuItem> items2 = new List<IGCMenuItem>(items);
					items2.Add(GetMenuItem(BaseFeature.MenuItems.MI_VEHICLE_DYNAMIC_TILT));
					m_mainForm.DisplayMenu(items2.ToArray(), SCS900Strings.Menu_Gps, false);
					return;
				}

				m_mainForm.DisplayMenu(items, SCS900Strings.Menu_Gps, false);
			}
		}
		#endregion

		/// <summary>
		/// The caller pairs each mode with its menu entry; the entry is added only when the
		/// connected instrument supports that mode.
		/// </summary>
		private void AddMenuItemIfModeSupported(List<IGCMenuItem> listMenuItems, MEASUREMODE mm, BaseFeature.MenuItems menuItems)
		{
			if (InstrumentsInterface.TheInstruments.IsSupportedMeasureMode(mm)) listMenuItems.Add(GetMenuItem(menuItems));
		}

		#region Protected Methods
		/// <summary>
		/// Draws on the plan map straight away, whatever IsInXSView is, instead of going through
		/// the temporary object store.
		/// </summary>
		protected override void DrawNewPoint(IGCPoint point)
		{
			MapManager.GetPlanMap().DrawPointImmediately(point);
		}

		protected override void DrawNewLine(IGCPolyline line)
		{
			MapManager.GetPlanMap().DrawLineImmediately(line);
		}

		protected virtual void AddSelectedPointToMap(IGCPoint point, Color color)
		{
			// A null point is ignored; otherwise its location goes to the overload below.
			if (point == null) return;
			AddSelectedPointToMap(point.Location, color);
		}

		protected virtual void AddSelectedPointToMap(NLLocation loc, Color color)
		{
			// In cross-section view, the plan coordinates are converted to the current section
			// before drawing; in plan view loc is used as is.
			NLLocation nLLocation = (IsInXSView ? ConvertPlanCoordsToCurrentXS(loc) : loc);

			MapPoint mapPoint = new MapPoint();
			mapPoint.Location = nLLocation;
			// Selected points are flagged and drawn 3 wide, where AddPointToMap draws plain points
			// 2 wide.
			mapPoint.SelectFlag = true;
			mapPoint.SelectedWidth = 3;
			mapPoint.Color = color;
			mapPoint.PointWidth = 3;

			if (IsInXSView) MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(mapPoint);
			else MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(mapPoint);
		}

		protected void AddPointToMap(NLLocation loc, Color color)
		{
			// A null location is ignored and nothing is added.
			if (loc == null) return;

			MapPoint mapPoint = new MapPoint();
			mapPoint.Color = color;
			mapPoint.PointWidth = 2;
			mapPoint.Location = loc;

			if (IsInXSView) MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(mapPoint);
			else MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(mapPoint);
		}

		protected void AddLineToMap(NLLocation loc1, NLLocation loc2, Color color)
		{
			MapLine line = new MapLine();
			line.Location1 = loc1;
			line.Location2 = loc2;
			line.Color = color;

			if (IsInXSView) MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(line);
			else MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(line);
		}

		protected void AddDottedLineToMap(NLLocation loc1, NLLocation loc2, Color color)
		{
			MapLine line = new MapLine();
			line.Location1 = loc1;
			line.Location2 = loc2;
			// Same as AddLineToMap except for the dashed style.
			line.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			line.Color = color;

			if (IsInXSView) MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(line);
			else MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(line);
		}

		protected void AddLineToMap(NLLocation loc1, Double dAzimuth, Color color)
		{
			// Unlike the two-location overload, this draws an infinite line starting at loc1 along
			// the given azimuth.
			MapInfiniteLine line = new MapInfiniteLine();
			line.StartLocation = loc1;
			line.Azimuth = dAzimuth;
			line.Color = color;

			if (IsInXSView) MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(line);
			else MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(line);
		}

		protected virtual void SetAlignmentOnMap()
		{
			if (GlobalData.HasReferenceAlignment)
			{
				// When the alignment has an offset polyline, that polyline is drawn in place of
				// the alignment itself.
				IGCAlignment referenceAlignment = (GlobalData.ReferenceAlignment.OffsetPolyline != null)
													? GlobalData.ReferenceAlignment.OffsetPolyline
													: GlobalData.ReferenceAlignment;

				// Returns without drawing, and without reaching the ClearReferenceLine step below,
				// when the polyline's load time point is older than the shape database's current
				// one or the reference polyline is a utility run.
				if ((referenceAlignment.PolyLine != null && referenceAlignment.LoadTimePoint < SCS900ShapeObjectDB.Instance.GetLoadTimePoint())
					|| GlobalData.ReferencePolyLine is IGCUtilityRunPolyline)
				{
					return;
				}

				if (referenceAlignment.PolyLine != null)
				{
					List<SCS900Polyline> listOfXSectionLines = referenceAlignment.GetXSectionLines();
					SetMapAlignment("SCS900MapView", referenceAlignment.PolyLine.ConvertToPolySeg(),
									referenceAlignment.GetTangentStations(), listOfXSectionLines);
				}
			}
			else if (GlobalData.LastReferenceLine != null && !IsInspectionCheckFeature(FeatureID))
			{
				// With no reference alignment, one is rebuilt from the last reference line using
				// the horizontal offset and start station in the settings. It is then registered
				// through SetReferenceLine, so ReferenceAlignment is set for the lines that
				// follow.
				SCS900PolyAlignment rline = new SCS900PolyAlignment(GlobalData.LastReferenceLine);

				rline.SetParameters(ReferenceLineSettingArgs.LineHOffset.DoubleValue, 0.0,
									ReferenceLineSettingArgs.LineStartStation.DoubleValue, true);

				GlobalData.SetReferenceLine(GlobalData.LastReferenceLine, rline);

				IGCAlignment referenceAlignment = (GlobalData.ReferenceAlignment.OffsetPolyline != null)
													? GlobalData.ReferenceAlignment.OffsetPolyline
													: GlobalData.ReferenceAlignment;

				SetMapAlignment("SCS900MapView", referenceAlignment.PolyLine.ConvertToPolySeg(),
								referenceAlignment.GetTangentStations(), referenceAlignment.GetXSectionLines());
			}
			// Runs after either branch, and also when neither applies; inspection check features
			// keep their reference line.
			if (!IsInspectionCheckFeature(FeatureID))
			{
				GlobalData.ClearReferenceLine(false);
			}
		}

		/// <summary>
		/// Passes null for the cross-section lines, so only the shape and the tangent points are
		/// set.
		/// </summary>
		protected void SetMapAlignment(string id, SCS900Polyline line, Dictionary<StationPoint, AlignmentPointType> listOfTangentStationPoints)
		{
			SetMapAlignment(id, line, listOfTangentStationPoints, null);
		}

		protected virtual void SetMapAlignment(string id, SCS900Polyline line, Dictionary<StationPoint, AlignmentPointType> listOfTangentStationPoints,
												List<SCS900Polyline> listOfXSectionLines)
		{
			IGCAlignmentBasedMap planMap = MapManager.GetPlanMap();
			// The shape is always set; the tangent points and cross-section lines are each passed
			// on only when they are non-null.
			planMap.SetAlignmentShape(id, line);

			if (listOfTangentStationPoints != null)
			{
				MapManager.GetPlanMap().SetAlignmentTangentPoints(id, listOfTangentStationPoints);
			}

			if (listOfXSectionLines != null)
			{
				MapManager.GetPlanMap().SetAlignmentCrossSectionLines(id, listOfXSectionLines);
			}
		}

		protected virtual void RemoveMapAlignment(string id)
		{
			// Clears the alignment by setting a null shape for the id; the tangent-point and
			// cross-section calls are not made here.
			MapManager.GetPlanMap().SetAlignmentShape(id, null);
		}
		#endregion
	}
}
