/*
 * Turns a dual measurement into one recorded point: a first shot gives distance and angles, and a
 * later angle-only sighting gives the direction. HandleDualMeasurement alternates between the two
 * steps through m_bIsFirstShot. It stores the first shot in m_ShotData1 and its target height in
 * m_dFirstShotHR, which PredicateLocationFromHAVA reuses. Between the shots, OnNewHAVA sends
 * predicted points to the map, and UpdateDualMeasurementBarText shows which shot is next.
 * lastTickCount is also written by PositionUpdated's 100 ms throttle, so both throttles share one
 * timestamp.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using ES = Brimeto.SCS900.Resources.SCS900Strings;
using Brimeto.SCS900.Driver.Instrument;

namespace Brimeto.SCS900.FeatureSet
{
  public partial class BaseMeasurePointFeature : BaseMeasureFeature
  {
    /// <summary>
    /// Compared with SaveObjectWorkflowArgs.LastPointType to choose the surface status item.
    /// </summary>
    private const int SurfacePointTypeValue = 4;

    #region Protected Member Functions

    /// <summary>
    /// Keeps the first shot's horizontal distance and uses the new angles, so the predicted point
    /// lies in the new direction at the same horizontal range from the station.
    /// </summary>
    protected NLLocation PredicateLocationFromHAVA(
        double dHA,
        double dVA,
        TSShotData lastShot)
    {
      // lastShot contains the shot data from the pervious
      // valid measurement (angles and distances).
      // Build the new shot data from dVA, dHA and this shot data
      NLLocation nextLoc = new NLLocation();

      // An invalid first shot gives an empty NLLocation, not null.
      if (!lastShot.m_bValidData)
        return nextLoc;

      InstrumentsInterface instruments = InstrumentsInterface.TheInstruments;
      instruments.ComputeHdVd(ref lastShot);

      TSShotData newShotData = lastShot;
      double dHD = lastShot.m_dHorizontalDistance;

      // VA from the image/measure object
      double dZ = dVA;

      // Without UseElevation the sighted vertical angle is ignored and the elevation comes from
      // the first shot, which matches the bar text asking for distance and elevation.
      if (!OffsetPointWorkflowArgs.UseElevation.BoolValue)
      {
        // Without elevation keep the zenith angle of the previous shot
        dZ = lastShot.m_dRawZenithAngle;
      }

      // Sort out some mod2PIs
      if (dZ > Math.PI)
      {
        // A zenith above pi is mirrored back; for example, 4.0 becomes 2π - 4.0, about 2.283.
        dZ = NLMath.Mod2PI(2 * Math.PI - dZ);
      }

      double dVZ = NLMath.VerticalAngleFromZenith(dZ);

      // Dividing by the cosine keeps the horizontal distance unchanged: with dHD 10.0 and dVZ 0.1,
      // the slope distance is about 10.05.
      newShotData.m_dRawSlopeDistance = dHD / Math.Cos(dVZ);
      newShotData.m_dRawAngleRight = dHA;
      newShotData.m_dRawZenithAngle = dZ;
      instruments.ComputeHdVd(ref newShotData);

      double dHR = m_dFirstShotHR;

      // With UseElevation the elevation follows the sighted angle, so zero is passed instead of
      // the first shot's target height.
      if (OffsetPointWorkflowArgs.UseElevation.BoolValue)
      {
        dHR = 0.0;
      }

      // Now Predicate Location
      nextLoc = InstrumentsInterface.TheInstruments.CalculateNextPtFromShot(
            InstrumentsInterface.TheInstruments.CurrentStation.Location,
            newShotData,
            dHR,
            InstrumentsInterface.TheInstruments.HI);

      return nextLoc;
    }

    /// <summary>
    /// When a step fails it returns false without toggling the step, so the same shot is taken
    /// again on the next call.
    /// </summary>
    protected bool HandleDualMeasurement(bool bAdvanceToNext)
    {
      InstrumentsInterface instruments = InstrumentsInterface.TheInstruments;

      if (m_bIsFirstShot)
      {
        // Shot a location.
        NLLocation sitePoint = null;

        IDeviceData sourceData = null;

        sitePoint = EnsureConnectionThenGetMeasurement(true, out sourceData, false);

        if (sitePoint == null)
          return false;

        m_ShotData1.Invalidate();
        m_ShotData1 = ((TsDeviceData)sourceData).ShotData;
        m_dFirstShotHR = instruments.HR;
        // Target-lost warnings stay suppressed until the second sighting is recorded.
        IgnoreTargetLost(true);
      }
      else
      {
        // Get the other angle measurement
        double dAngleRight, dZenithAngle;

        // On failure the feature keeps waiting for the second sighting.
        if (!instruments.MeasureAngles(out dAngleRight, out dZenithAngle, false))
        {
          m_UIFactory.ShowErrorMessage(ES.Err_FailedToTakeMeasurement);
          return false;
        }

        DateTime dtNow = DateTime.UtcNow;

        m_ShotData2.m_bIsInDRMode = instruments.IsInDRMode;
        m_ShotData2.m_bAngleOnly = true;
        m_ShotData2.m_dRawAngleRight = dAngleRight;
        m_ShotData2.m_dRawZenithAngle = dZenithAngle;
        m_ShotData2.m_dAngleRight = dAngleRight;
        m_ShotData2.m_dZenithAngle = dZenithAngle;
        m_ShotData2.m_shotTimeInUTC = dtNow;
        TSShotData lastShot = m_ShotData1;

        // Predicate location from the HA/VA.
        NLLocation loc = PredicateLocationFromHAVA(
            m_ShotData2.m_dRawAngleRight,
            m_ShotData2.m_dRawZenithAngle,
            lastShot);

        // The raw data recorded is the first shot; the angle-only readings in m_ShotData2 only
        // drive the prediction.
        IDeviceData rawData = new TsDeviceData(lastShot);

        RecordDualMeasurementPoint(loc,
            rawData,
            bAdvanceToNext);

        IgnoreTargetLost(false);
      }

      // Toggled only after a successful step, so a completed pair goes back to waiting for a first
      // shot.
      m_bIsFirstShot = !m_bIsFirstShot;

      UpdateDualMeasurementBarText();

      return true;
    }

    protected virtual void RecordDualMeasurementPoint(NLLocation loc,
        IDeviceData rawData, bool bAdvanceToNext)
    {
      MeasurePoint(true, loc, rawData, null, bAdvanceToNext);
    }

    protected override void OnNewHAVA(double ha, double va)
    {
      if (!m_bIsDualMeasurement || m_bIsFirstShot)
      {
        // Only follow the crosshairs while waiting for the
        // second shot of a dual measurement.
        return;
      }

      // Only send over a new position if 500ms have passed
      // since the last one was sent.
      uint now = NLHelpers.SafeGetTickCount();

      // Sends at most once per 500 ms window: with lastTickCount 1000, a tick of 1400 is skipped
      // and 1600 is sent. A tick below lastTickCount, as after wraparound, is always sent.
      if ((now >= lastTickCount) && now <= lastTickCount + 500)
      {
        // skip sending this one
        return;
      }
      else
      {
        // Either 500ms has passed, or the tick count wrapped around.
        lastTickCount = now;
      }

      // Let the map update its temporary objects.
      UpdateTempObjects(PredicateLocationFromHAVA(ha, va, m_ShotData1));
    }

    protected void UpdateDualMeasurementBarText()
    {
      if (m_bIsDualMeasurement)
      {
        if (!m_bIsFirstShot)
        {
          m_dualMeasurementInfoText.StaticText = SCS900Strings
              .Info_MeasureAngleToPoint;
          // The cancel button is shown only between the two shots.
          AddCancelButton();
        }
        else
        {
          // Before the first shot, check 'UseElevation' to decide which distance to ask for
          if (OffsetPointWorkflowArgs.UseElevation.BoolValue)
          {
            m_dualMeasurementInfoText.StaticText = SCS900Strings
                .Info_MeasureDistanceToPoint;
          }
          else
          {
            m_dualMeasurementInfoText.StaticText = SCS900Strings
                .Info_MeasureDistanceAndElevation;
          }

          RemoveCancelButton();
        }

        m_dualMeasurementInfoText.RefreshDisplay();
      }
    }

    protected override IGCStatusBarItem GetFeatureStatusItem()
    {
      // Gives the surface item only when a stored last point type exists and equals
      // SurfacePointTypeValue; in every other case, including no stored value, it gives the
      // non-surface item.
      if (SaveObjectWorkflowArgs.LastPointType.IsValid &&
          SaveObjectWorkflowArgs.LastPointType.IntValue == SurfacePointTypeValue)
      {
        return m_UIFactory.CreateSurfaceMeasurePointStatusItem();
      }
      return m_UIFactory.CreateNonSurfaceMeasurePointStatusItem();
    }

    protected override void RemoveMapFrames()
    {
      // The null check makes repeated calls harmless, and the handlers are detached before the
      // frame is dropped.
      if (_currentMapFrame != null)
      {
        _currentMapFrame.mousePositionUpdateHandler -=
            HandleNewMousePosition;
        _currentMapFrame.tapAndHoldActionHandler = null;
        _currentMapFrame = null;
      }
    }

    public void UpdateTargetAndAntennaHeightDisplay()
    {
      NLSmartBitmap tmpImg = null;

      // Without a connected instrument an antenna height image is used, the quick-release one for
      // a Rocky receiver when quick release was last used; otherwise the target height image is
      // used.
      if (!BaseFieldWorkFeature.IsInstrumentConnected())
      {
        // Instrument null. Update with image according to type of receiver.
        if (Brimeto.SCS900.Driver.GPS.GPSInterface.TheReceivers.IsCurrentReceiverRocky()
            && ConnectGPSArgs.LastUseQuickRelease.BoolValue)
        {
          tmpImg = m_UIFactory.GetAntennaQRHeightImage();

          if (m_antennaHeightCtrl.Image != tmpImg)
          {
            m_antennaHeightCtrl.SetImage(tmpImg,
              "QR_ANTHI_UPDATE_NULL");
          }
        }
        else
        {
          tmpImg = m_UIFactory.GetAntennaHeightImage();

          if (m_antennaHeightCtrl.Image != tmpImg)
          {
            m_antennaHeightCtrl.SetImage(tmpImg,
              "ANTHI_UPDATE_NULL");
          }
        }
      }
      else
      {
        // Instrument not null. Update with target height image.
        tmpImg = m_UIFactory.GetTargetHeightImage();

        if (m_antennaHeightCtrl.Image != tmpImg)
        {
          m_antennaHeightCtrl.SetImage(tmpImg,
            "TARHT_UPDATE");
        }
      }

      // The height text is refreshed on every call, even when the image is not replaced.
      m_antennaHeightCtrl.Text =
          FormatVerticalDistance(GetCurrentPoleHeight(), false, false);
    }

    #endregion // Protected Member Functions

    /// <summary>
    /// Built once with the missing-value station and cached in PointNameText. PositionUpdated
    /// compares the station control's text with it to find a box that shows no station yet.
    /// </summary>
    private NLSmartString RefLineStationLabel
    {
      get
      {
        if (PointNameText == null)
        {
          PointNameText = SCS900Strings.ValueLabelWithValueFormat(
              SCS900Strings.Lbl_RefLineStation_Abbr,
              FormatStation(NLConstants.MissingValue, null, false));
        }

        return PointNameText;
      }
    }

    /// <summary>
    /// Same lazy pattern for the offset, cached in PointCodeText and shown whenever the offset is
    /// missing.
    /// </summary>
    private NLSmartString RefLineOffsetLabel
    {
      get
      {
        if (PointCodeText == null)
        {
          PointCodeText = SCS900Strings.ValueLabelWithValueFormat(
              SCS900Strings.Lbl_RefLineOffset_Abbr,
              FormatHorizontalDistance(NLConstants.MissingValue, false, true));
        }

        return PointCodeText;
      }
    }
  }
}
