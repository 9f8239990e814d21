/*
 * Turns a measurement into stored points and builds the topbar items that the measure-point
 * screens show. Init creates the topbar items and wires their click handlers, and AddMapFrames
 * attaches a plan-map frame to the main form. DoMeasure is the entry point for a shot: it checks
 * the device, takes a location, and records the measured point, an offset point derived from it,
 * or both. While the offset point is recorded, m_isOffsetPoint is true, so GetPointNameSuffix adds
 * the formatted horizontal offset to that point's name. A static flag keeps a second measurement
 * from starting while one is already running.
 */
using System;
using System.Windows.Forms;

using Brimeto.Notelib;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class BaseMeasurePointFeature : BaseMeasureFeature
    {
        #region Controls

        protected System.DateTime m_lastToolBarRefresh = DateTime.MinValue;

        protected System.DateTime m_lastRefreshHA = DateTime.MinValue;

        protected System.DateTime m_lastRefreshVA = DateTime.MinValue;

        /// <summary>
        /// Set by AddMapFrames and returned by CurrentMapFrame. It stays null until AddMapFrames
        /// has run.
        /// </summary>
        protected IGCMapFrame _currentMapFrame;

        protected IGCStickyBitmapButtonControl m_toggleOffsetPointButton;
        protected IGCBitmapButtonControl m_stakeoutPlaneButton;
        protected IGCBitmapButtonControl m_stakeoutLineSettingsButton;

        protected IGCBitmapButtonControl m_stakeoutRoadSettingsButton;

        protected IGCBitmapButtonControl m_offsetPointEditButton;

        protected IToolbar m_leftToolBar;
        protected ILightbar m_lightBar;
        protected IUtilityDashboard m_stopLightBar;

        protected IScrollingTopbarControl m_topBar1;
        protected IScrollingTopbarControl m_topBar2;
        protected int m_topBar1Pos;
        protected int m_topBar2Pos;

        /// <summary>
        /// True only while DoMeasure records the offset point. GetPointNameSuffix reads it to
        /// decide whether to add the offset to the point name.
        /// </summary>
        protected bool m_isOffsetPoint;
        protected IFixedTopbarControl m_dualMeasurementBar;
        protected IGCStaticTextControl m_dualMeasurementInfoText;

        protected IGCBitmapButtonControl CancelButton;
        private uint lastTickCount;
        private NLSmartString PointNameText;
        private NLSmartString PointCodeText;

        private IScrollingTopbarItem SurfaceStationCtrl;
        private IScrollingTopbarItem SurfaceElevationCtrl;
        private IScrollingTopbarItem SurfaceDeltaCtrl;
        private IScrollingTopbarItem LineStationCtrl;
        private IScrollingTopbarItem LineElevationCtrl;
        private IScrollingTopbarItem LineDeltaCtrl;
        protected ICutFillScrollingTopbarItem m_cutFill1Ctrl;
        protected ICutFillScrollingTopbarItem m_cutFill2Ctrl;
        private IScrollingTopbarItem latitudeItem;
        private IScrollingTopbarItem longitudeItem;
        private IScrollingTopbarItem heightItem;
        private IScrollingTopbarItem ElevationCtrl;
        private IScrollingTopbarItem HeightCtrl;
        protected IScrollingTopbarItem m_thicknessCtrl;
        protected ICutFillScrollingTopbarItem m_designDeltaCtrl;
        protected IScrollingTopbarItem m_designElevation1Ctrl;
        protected IScrollingTopbarItem m_designElevation2Ctrl;
        protected IScrollingTopbarItem m_refLineStaCtrl;
        protected IScrollingTopbarItem m_refLineOffsetCtrl;
        protected IScrollingTopbarItem m_dxCtrl;
        protected IScrollingTopbarItem m_dyCtrl;
        protected IScrollingTopbarItem m_dzCtrl;
        protected IScrollingTopbarItem m_measuredStaCtrl;
        protected IScrollingTopbarItem m_measuredOffsetCtrl;
        protected IScrollingTopbarItem m_goText;
        protected IScrollingTopbarItem m_aheadText;
        protected IScrollingTopbarItem m_inwardText;
        protected IScrollingTopbarItem m_designStaCtrl;
        protected IScrollingTopbarItem m_roadDualSegmentCutCtrl;
        protected IScrollingTopbarItem m_roadDualSegmentdesignElevationCtrl;
        protected IScrollingTopbarItem m_antennaHeightCtrl;
        protected IScrollingTopbarItem m_staticTextInfoCtrl;
        protected IScrollingTopbarItem m_lineHOffsetCtrl;
        protected IScrollingTopbarItem m_lineVOffsetCtrl;
        protected IScrollingTopbarItem m_surfaceOffsetCtrl;
        protected IScrollingTopbarItem m_secondSurfaceOffsetCtrl;
        protected IScrollingTopbarItem m_fxlTextCtrl;

        #endregion

        /// <summary>
        /// Created when the field is declared, so both shot records exist before any measurement
        /// fills them.
        /// </summary>
        protected TSShotData m_ShotData1 = new TSShotData();
        protected TSShotData m_ShotData2 = new TSShotData();

        protected double m_dFirstShotHR = 0.0;

        /// <summary>
        /// Eight compass abbreviations in clockwise order, starting at north: N, NE, E, SE, S, SW,
        /// W, NW.
        /// </summary>
        protected NLSmartString[] m_DirectionStrings = {
            SCS900Strings.Lbl_North_Abbr,
            SCS900Strings.Lbl_NorthEast_Abbr,
            SCS900Strings.Lbl_East_Abbr,
            SCS900Strings.Lbl_SouthEast_Abbr,
            SCS900Strings.Lbl_South_Abbr,
            SCS900Strings.Lbl_SouthWest_Abbr,
            SCS900Strings.Lbl_West_Abbr,
            SCS900Strings.Lbl_NorthWest_Abbr
                                                        };
        public BaseMeasurePointFeature()
            : base()
        {
        }

        /// <summary>
        /// Always reports success without doing any work of its own.
        /// </summary>
        protected override bool SaveCurrentPosition()
        {
            return true;
        }

        public override FEATURE_TYPE FeatureID
        {
            get { return FEATURE_TYPE.BASE_MEASURE_POINT; }
        }

        protected override IGCMapFrame CurrentMapFrame()
        {
            return this._currentMapFrame;
        }

        public override void Init(IApplication application, IGCMapManager mapManager, IFeatureController featureController)
        {
            // The base initialisation runs before any control is created here. All controls below
            // are made through m_UIFactory.
            base.Init(application, mapManager, featureController);

            #region Create UI Controls
            SurfaceStationCtrl = m_UIFactory.CreateScrollingTopbarItem();
            SurfaceElevationCtrl = m_UIFactory.CreateScrollingTopbarItem();
            SurfaceDeltaCtrl = m_UIFactory.CreateScrollingTopbarItem();
            LineStationCtrl = m_UIFactory.CreateScrollingTopbarItem();
            LineElevationCtrl = m_UIFactory.CreateScrollingTopbarItem();
            LineDeltaCtrl = m_UIFactory.CreateScrollingTopbarItem();

            m_cutFill1Ctrl = m_UIFactory.CreateCutFillScrollingTopbarItem();
            m_cutFill2Ctrl = m_UIFactory.CreateCutFillScrollingTopbarItem();
            latitudeItem = m_UIFactory.CreateScrollingTopbarItem();
            longitudeItem = m_UIFactory.CreateScrollingTopbarItem();
            heightItem = m_UIFactory.CreateScrollingTopbarItem();
            ElevationCtrl = m_UIFactory.CreateScrollingTopbarItem();

            HeightCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_thicknessCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_designDeltaCtrl = m_UIFactory.CreateCutFillScrollingTopbarItem();

            m_designElevation1Ctrl = m_UIFactory.CreateScrollingTopbarItem();
            // This runs during Init, right after the first design-elevation item is created. The
            // cross-section part only runs if m_currentRefXSection is already set.
            OnDesignElevationChange();
            m_designElevation2Ctrl = m_UIFactory.CreateScrollingTopbarItem();

            m_refLineStaCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_refLineOffsetCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_measuredStaCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_measuredOffsetCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_designStaCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_goText = m_UIFactory.CreateScrollingTopbarItem();

            m_aheadText = m_UIFactory.CreateScrollingTopbarItem();
            m_inwardText = m_UIFactory.CreateScrollingTopbarItem();

            m_dxCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_dyCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_dzCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_fxlTextCtrl = m_UIFactory.CreateScrollingTopbarItem();

            m_roadDualSegmentCutCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_roadDualSegmentdesignElevationCtrl = m_UIFactory.CreateScrollingTopbarItem();

            m_antennaHeightCtrl = m_UIFactory.CreateScrollingTopbarItem();
            // Tapping the antenna-height item raises the measure-mode change handler, not a height
            // editor.
            m_antennaHeightCtrl.Click += new EventHandler(OnMeasureModeChanged);
            m_antennaHeightCtrl.SetImage(m_UIFactory.GetAntennaHeightImage(), "");
            m_staticTextInfoCtrl = m_UIFactory.CreateScrollingTopbarItem();

            m_lineHOffsetCtrl = m_UIFactory.CreateScrollingTopbarItem();
            // Both line-offset items, horizontal and vertical, share one click handler and differ
            // only in their image.
            m_lineHOffsetCtrl.Click += new EventHandler(OnLineOffsetCtrlClicked);
            m_lineHOffsetCtrl.SetImage(m_UIFactory.GetOffsetRightImage(), "");
            m_lineVOffsetCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_lineVOffsetCtrl.Click += new EventHandler(OnLineOffsetCtrlClicked);
            m_lineVOffsetCtrl.SetImage(m_UIFactory.GetOffsetUpImage(), "");

            m_surfaceOffsetCtrl = m_UIFactory.CreateScrollingTopbarItem();
            // The two surface-offset items show the same image but have separate click handlers.
            m_surfaceOffsetCtrl.Click += new EventHandler(DispatchSurfaceOffsetClicked);
            m_surfaceOffsetCtrl.SetImage(m_UIFactory.GetOffsetSurfaceUpImage(), "");
            m_secondSurfaceOffsetCtrl = m_UIFactory.CreateScrollingTopbarItem();
            m_secondSurfaceOffsetCtrl.Click += new EventHandler(HandleSecondSurfaceOffset);
            m_secondSurfaceOffsetCtrl.SetImage(m_UIFactory.GetOffsetSurfaceUpImage(), "");
            #endregion
        }

        protected override void OnDesignElevationChange()
        {
            // Picks the base height: the road subgrade for a road design, otherwise the
            // measurement surface offset.
            double heightForRoad = 0.0;
            if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.IsRoadDesign())
            {
                heightForRoad = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
            }
            else
            {
                heightForRoad = MeasurementSettingWorkflowArgs.SurfaceOffset.DoubleValue;
            }

            // If a reference cross-section is set, the road subgrade height is used whatever the
            // design type. The cross-section is then replaced by a grade-offset copy and pushed to
            // the cross-section map so the view matches. For example, RoadOffsetType 0 offsets
            // from the road surface, and any other value offsets from the subgrade.
            if (null != m_currentRefXSection)
            {
                heightForRoad = StakeoutRoadSettingWorkflowArgs.RoadSubgrade.DoubleValue;
                Brimeto.SCS900.Framework.Data.ShapeOffsetType type =
                    (StakeoutRoadSettingWorkflowArgs.RoadOffsetType.IntValue == 0 ?
                    ShapeOffsetType.RoadSurface : ShapeOffsetType.RoadSubgrade);
                m_currentRefXSection = m_currentRefXSection.CreateGradeOffsetXSection(heightForRoad, type);
                MapManager.GetXSectionMap().SetXSection(m_currentRefXSection);
            }
        }

        /// <summary>
        /// Add the plan mapframe to the map form.
        /// </summary>
        protected override void AddMapFrames()
        {
            this._currentMapFrame = this.CreateMapFrame(this.MapManager.GetPlanMap());
            (this.m_mainForm as IGCMapBaseForm).AddMapFrame(this._currentMapFrame);

            // Hooks coordinate conversion and input to the new frame. The mouse handler is added
            // with +=, while the tap-and-hold action is assigned, replacing any earlier one.
            this._currentMapFrame.SetConverter(Converters.Instance);
            this._currentMapFrame.mousePositionUpdateHandler += new MousePositionUpdateEventHandler(this.HandleNewMousePosition);
            this._currentMapFrame.tapAndHoldActionHandler = new Action<NLLocation>(this.OnTapAndHold);

            if (this._currentMapFrame != null)
            {
                this._currentMapFrame.EnableBorderlessBackgroundBitmap(false);
            }
        }

        protected override NLLocation GetMeasurement(bool bManualClick, out IDeviceData rawPosData, bool bIgnoreStaticMode = false)
        {
            // Passes the base result straight through. Subclasses can override this method to
            // change how the location is taken.
            NLLocation loc = base.GetMeasurement(bManualClick, out rawPosData, bIgnoreStaticMode);

            return loc;
        }

        protected override string GetPointNameSuffix()
        {      
            // DoMeasure sets this flag only around the offset-point MeasurePoint call. For
            // example, an offset point with HOffset 2.5 gets the decimal-formatted 2.5 as its
            // suffix, and every other point gets an empty suffix.
            if(m_isOffsetPoint == true)
            {                
                IDoubleFormatter OffsetHorizontalDistanceFormatter = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.FormatTypeDecimal);
                return OffsetHorizontalDistanceFormatter.ToString(OffsetPointWorkflowArgs.HOffset.DoubleValue, false, false).ToString();
            }

            return "";
        }

        protected override void FeatureStatusItemClicked(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Re-entrancy guard for DoMeasure. Because it is static, it is shared by every instance of
        /// this class and its subclasses, so only one measurement runs at a time across all of
        /// them.
        /// </summary>
        protected static bool m_ignoreData = false;


        /// <summary>
        /// Streams raw data only for automatic shots (not manual clicks), and only when an
        /// instrument is connected and raw output is enabled with mode 0. rawPosData must be
        /// non-null once those checks pass, because its data type is read.
        /// </summary>
        protected void OutputTsRawDataIfNeeded(bool bManualClick, IDeviceData rawPosData, NLLocation shotLocation)
        {
            if (bManualClick == false
            && BaseFieldWorkFeature.IsInstrumentConnected()
            && AtmosphericCorrectionsArgs.RawDataOutputEnabled.BoolValue
            && AtmosphericCorrectionsArgs.RawDataOutputMode.IntValue == 0)
            {
                if (rawPosData.GetDataType() == DeviceDataType.Instrument)
                {
                    TSShotData shotData = ((TsDeviceData)rawPosData).ShotData;
                    // Format 0 sends the raw horizontal angle, zenith angle and slope distance.
                    // Any other format sends the shot's computed x, y and z.
                    if (AtmosphericCorrectionsArgs.RawDataOutputFormat.IntValue == 0)
                    {
                        InstrumentsInterface.TheInstruments.OutputCnCDataStream(shotData.m_dRawAngleRight, shotData.m_dRawZenithAngle, shotData.m_dRawSlopeDistance);
                    }
                    else
                    {
                        InstrumentsInterface.TheInstruments.OutputXYZDataStream(shotLocation.x, shotLocation.y, shotLocation.z);
                    }
                }
            }
        }

        protected NLLocation EnsureConnectionThenGetMeasurement(bool bManualClick, out IDeviceData rawPosData, bool bIgnoreStaticMode)
        {
            IDeviceData tmpRawPosData = null;

            // The || short-circuits, so readiness is checked only after the device is confirmed
            // connected. If either check fails, the result is a null location and null raw data,
            // and the caller treats that as a failed measurement.
            if (!EnsureDeviceConnected() ||
                 !EnsureReadyToMeasure(bManualClick))
            {
                rawPosData = null;
                return null;
            }

            rawPosData = tmpRawPosData;
            return GetMeasurement(bManualClick, out rawPosData, false);
        }

        protected override bool DoMeasure(bool bManualClick, bool bAdvanceToNext)
        {
            // A call that arrives while another measurement is running returns true without
            // measuring, so it reports success and records nothing.
            if (m_ignoreData)
            {
                return true;
            }
            m_ignoreData = true;

            try
            {
                // A dual measurement goes to its own handler and skips the single-shot path below.
                // The finally block still clears the guard.
                if (m_bIsDualMeasurement)
                {
                    return HandleDualMeasurement(bAdvanceToNext);
                }

                IDeviceData rawPosData = null;
                NLLocation shotLocation = EnsureConnectionThenGetMeasurement(bManualClick, out rawPosData, false);

                // A failed connection or readiness check ends here with false, and no point is
                // recorded.
                if (shotLocation == null)
                {
                    return false;
                }

                // Decides which points to record. With no reference point, only the measured point
                // is recorded. With a reference point and RecordPoint on, both the measured point
                // and the offset point are recorded. With RecordPoint off, only the offset point
                // is recorded. Raw output follows only the directly measured point.
                if (m_referencePoint == null || OffsetPointWorkflowArgs.RecordPoint.BoolValue)
                {
                    this.MeasurePoint(true, shotLocation, rawPosData, null, bAdvanceToNext);
                    OutputTsRawDataIfNeeded(bManualClick, rawPosData, shotLocation);
                }
                if (null != m_referencePoint)
                {
                    // The flag is set just for this call so the offset point gets the offset
                    // suffix in its name. It is cleared right after so later points do not get the
                    // suffix.
                    this.m_isOffsetPoint = true;
                    this.MeasurePoint(false, GetOffsetLocation(shotLocation), rawPosData, this.m_referencePoint, bAdvanceToNext);
                    this.m_isOffsetPoint = false;
                }
            }
            finally
            {
                // Runs on every exit, including returns and exceptions, so the guard never stays
                // set and later measurements are not ignored.
                m_ignoreData = false;
            }
            return true;
        }
    }
}
