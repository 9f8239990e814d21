namespace Brimeto.SCS900.FeatureSet
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using Brimeto.Notelib;
  using Brimeto.SCS900.AppBase;
  using Brimeto.SCS900.Driver.Instrument;
  using Brimeto.SCS900.Framework.Data;
  using Brimeto.SCS900.Framework.Map;
  using Brimeto.SCS900.Framework.Position;
  using Brimeto.SCS900.MeasurementCodeDataManager;
  using Brimeto.SCS900.Resources;
  using Brimeto.SCS900.Resources.Icons;
  using Brimeto.SCS900.Resources.Strings;
  using Brimeto.SCS900.UI;

  public partial class MeasureFXLMapFeature : MeasurePointFeature
  {
    /// <summary>
    /// Handles Fxl Settings button execution.
    /// </summary>
    protected override void OnFxlSettings()
    {
      FEATURE_TYPE featureType = m_bMeasurePoint ? FEATURE_TYPE.FT_MEASURE_POINT : FEATURE_TYPE.FT_MEASURE_LINE;
      if (!CanChangeMeasureMode(featureType))
      {
        return;
      }

      if (m_SetFxlSettingButtonPressed != null)
      {
        m_SetFxlSettingButtonPressed.Invoke();
      }

      bool offsetLineButtonPressed = this.GetOffsetLineButtonPressStatus();
      bool offsetButtonPressed = this.GetOffsetButtonPressStatus();
      bool curvePointButtonPressed = this.GetCurvePointButtonPressStatus();
      // The button states are read before SwitchMode, because the hand-over below reapplies them
      // to the new feature.
      IFeature newFeature = this.SwitchMode(featureType);
      MeasureFXLNoMapFeature noMapFeature = newFeature as MeasureFXLNoMapFeature;

      // Point mode only needs the reference point, the dialog flag and the offset buttons; the
      // line state is copied only in line mode.
      if (noMapFeature.m_bMeasurePoint)
      {
        noMapFeature.m_referencePoint = this.m_referencePoint;
        noMapFeature.m_parameterDialogWasShown = m_parameterDialogWasShown;
        noMapFeature.SetOffsetButtons(offsetButtonPressed);
        return;
      }

      // The list is appended to, not replaced, so any points the new feature already holds are
      // kept ahead of these.
      noMapFeature.m_measuredPoints.AddRange(m_measuredPoints);
      noMapFeature.m_line = m_line;
      noMapFeature.m_parameterDialogWasShown = m_parameterDialogWasShown;
      noMapFeature.m_closeOnCompletion = this.m_closeOnCompletion;
      noMapFeature.m_bMeasureCurvePoint = this.m_bMeasureCurvePoint;
      noMapFeature.SetOffsetLineButton(offsetLineButtonPressed);
      // The icon must be refreshed after m_bMeasureCurvePoint is copied, since it is chosen from
      // that flag.
      noMapFeature.SetCurvePointButton();
      noMapFeature.m_savedOffsetRefLine = m_savedOffsetRefLine;
      noMapFeature.m_offsetReferenceLine = this.m_offsetReferenceLine;
      noMapFeature.m_returnLineOffsetSuffix = this.m_returnLineOffsetSuffix;
      noMapFeature.m_offsetLineHelper = this.m_offsetLineHelper;
      noMapFeature.m_1stPointOfOffsetReferenceLine = this.m_1stPointOfOffsetReferenceLine;
      noMapFeature.m_bChooseExistingLine = this.m_bChooseExistingLine;
      noMapFeature.m_isInOffsetMode = this.m_isInOffsetMode;
      noMapFeature.m_previousRawData = this.m_previousRawData;
      // This runs after the offset fields are copied, so the buttons reflect the state handed
      // over.
      noMapFeature.RangeOffSetButtons();
      noMapFeature.SetCurvePointButtonPress(curvePointButtonPressed);
      noMapFeature.m_iOffsetLinePointCount = this.m_iOffsetLinePointCount;
      noMapFeature.ActivateAlignment();
    }

    /// <summary>
    /// Returns the status of the offset line button.
    /// </summary>
    /// <returns>Pressed status of the offset line button.</returns>
    public bool GetOffsetLineButtonPressStatus()
    {
      return this.m_toggleOffsetLineButton.Pressed;
    }

    /// <summary>
    /// Sets the offset button pressed status.
    /// </summary>
    /// <param name="bOffsetLinePressedStatus">The offset line button pressed status.</param>
    public void SetOffsetLineButton(bool bOffsetLinePressedStatus)
    {
      this.m_toggleOffsetLineButton.Pressed = bOffsetLinePressedStatus;
    }

    /// <summary>
    /// Returns the curve point button pressed status.
    /// </summary>
    /// <returns>Returns curvePointButton pressed status.</returns>
    public bool GetCurvePointButtonPressStatus()
    {
      return this.m_toggleCurvePointButton.Pressed;
    }

    /// <summary>
    /// Sets the curve point button press status.
    /// </summary>
    /// <param name="bCurvePointButtonPressedStatus">A boolean type value representing the pressed status of the button.</param>
    public void SetCurvePointButtonPress(bool bCurvePointButtonPressedStatus)
    {
      this.m_toggleCurvePointButton.Pressed = bCurvePointButtonPressedStatus;
    }

    /// <summary>
    /// Set toggle curve point button bitmap according to pressed status.
    /// </summary>
    public void SetCurvePointButton()
    {
      int icon = GetNewCurvePointIconId();
      // Icon 0 is used whenever curve-point measuring is off, whatever the current curve icon id
      // is.
      icon = m_bMeasureCurvePoint ? icon : 0;
      m_changeToggleCurvePointBitmapAction.Invoke(GetCurveIcon(icon));
    }

    /// <summary>
    /// Gets a value indicating whether offset reenabled
    /// </summary>
    protected bool OffsetReEnabled
    {
      get
      {
        // True when the offset reference line has no segments and at least one point has been
        // measured.
        return m_offsetReferenceLine.SegmentCount == 0 && m_measuredPoints.Count >= 1;
      }
    }

    /// <summary>
    /// Gets a value indicating whether save offset line selected.
    /// </summary>
    protected bool SaveOffsetLineSelected
    {
      get
      {
        // True only when no offset reference line is saved yet and points are to be recorded.
        return m_savedOffsetRefLine == null && OffsetLineWorkflowArgs.RecordPoint.BoolValue;
      }
    }

    /// <summary>
    /// Checks whether the segment from the last measured point to the given location crosses a line.
    /// </summary>
    /// <param name="newLoc">The new location.</param>
    /// <returns>True if the segment crosses a line.</returns>
    private bool CrossesPreviousSegment(NLLocation newLoc)
    {
      if (m_referencePoint == null)
      {
        return false;
      }

      NLLocation rPointOffsetted = null;

      // Get reference point first shot or second shot
      if (!m_bIsDualMeasurement)
      {
        rPointOffsetted = GetOffsetLocation(newLoc);
      }
      else if (m_bIsFirstShot)
      {
        rPointOffsetted = newLoc;
      }
      else
      {
        // If point2 is already known, use that instead
        NLLocation rPoint2 = PredicateLocationFromHAVA(InstrumentsInterface.TheInstruments.LastTakenHAngle, InstrumentsInterface.TheInstruments.LastTakenVAngle, m_ShotData1);
        // If the prediction is invalid, rPointOffsetted stays null and LineCrossed receives null.
        if (rPoint2.IsValid())
        {
          rPointOffsetted = rPoint2;
        }
      }

      // This needs at least one measured point; with an empty list the index is -1.
      return LineCrossed(m_measuredPoints[m_measuredPoints.Count - 1].Location, rPointOffsetted);
    }

    /// <summary>
    /// Update the display for a temp polyline
    /// </summary>
    /// <param name="newLoc">The NLLocation at which the tempLine should be rebuilt.</param>
    protected void UpdateTempLine(NLLocation newLoc)
    {
      // Nothing is drawn until a first point exists, since every preview is anchored on measured
      // points.
      if (m_measuredPoints.Count <= 0)
      {
        return;
      }

      MapPolyline measuredLine = new MapPolyline();
      NLLocation rPoint2 = newLoc;
      NLLocation referenceLine1 = null;
      NLLocation lastPointPreview = null;

      if (m_referencePoint != null)
      {
        // Get reference point first shot or second shot
        if (!m_bIsDualMeasurement)
        {
          rPoint2 = GetOffsetLocation(newLoc);
        }
        else if (!m_bIsFirstShot)
        {
          // If point2 is already known, use that instead
          NLLocation predictedPoint = PredicateLocationFromHAVA(InstrumentsInterface.TheInstruments.LastTakenHAngle, InstrumentsInterface.TheInstruments.LastTakenVAngle, m_ShotData1);
          if (predictedPoint.IsValid())
          {
            rPoint2 = predictedPoint;
          }
        }
      }
      else if (m_offsetReferenceLine != null && m_measuredPoints.Count >= 1)
      {
        SCS900Polyline offsetReferenceLineTemp = new SCS900Polyline();
        offsetReferenceLineTemp.Copy(m_offsetReferenceLine);

        NLLocation point1;
        bool addsePart = true;
        if (offsetReferenceLineTemp.SegmentCount == 0)
        {
          if (m_1stPointOfOffsetReferenceLine != null)
          {
            point1 = m_1stPointOfOffsetReferenceLine.Location;
          }
          else
          {
            point1 = m_measuredPoints[m_measuredPoints.Count - 1].Location;
          }

          // With no first reference point recorded, the new segment starts at the last measured
          // point and the offset start is taken from that point rather than from the calculation.
          addsePart = m_1stPointOfOffsetReferenceLine != null;
        }
        else
        {
          point1 = offsetReferenceLineTemp.GetSegment(offsetReferenceLineTemp.SegmentCount - 1).Point2.Location;
        }

        offsetReferenceLineTemp.AddSegment(new NLLineSegment(point1, newLoc, true, 0, 0));
        offsetReferenceLineTemp.ReStation();

        // The offset is computed on a copy, so the preview never changes the real offset reference
        // line; referenceLine2 becomes the live end of the preview.
        m_offsetLineHelper.OffsetLineLocation(offsetReferenceLineTemp, out referenceLine1, out NLLocation referenceLine2, false);

        if (addsePart && referenceLine1.IsValid())
        {
          if (m_line != null && m_line.SegmentCount > 0)
          {
            double sOffset = referenceLine1.Inverse(m_measuredPoints[m_measuredPoints.Count - 1].Location);

            CurrentMapFrame().ViewToDeviceDistance(sOffset);

            _currentMapFrame.Map.GetTransformer().WorldToDevice(referenceLine1, out Point p1);
            _currentMapFrame.Map.GetTransformer().WorldToDevice(m_measuredPoints[m_measuredPoints.Count - 1].Location, out Point p2);

            // The preview draws the last measured point at the offset start, without changing the
            // stored location.
            lastPointPreview = referenceLine1;
          }
        }

        if (addsePart == false && m_measuredPoints.Count > 0)
        {
          referenceLine1 = m_measuredPoints[m_measuredPoints.Count - 1].Location;
        }

        // If the offset end is invalid, the preview ends at the last measured point.
        rPoint2 = referenceLine2.IsValid() ? referenceLine2 : m_measuredPoints[m_measuredPoints.Count - 1].Location;

        // Create measured line as and add to temporary database
        MapPolyline measuredLine1 = new MapPolyline();
        // The blue reference polyline is drawn once it has a first point or already has segments;
        // the copy always holds at least the segment just added, so the last-segment lookup cannot
        // underflow.
        if (OffsetReEnabled == false || m_1stPointOfOffsetReferenceLine != null)
        {
          for (int i = 0; i < offsetReferenceLineTemp.SegmentCount; i++)
          {
            measuredLine1.AddPoint(offsetReferenceLineTemp.GetSegment(i).Point1.Location);
          }

          measuredLine1.AddPoint(offsetReferenceLineTemp.GetSegment(offsetReferenceLineTemp.SegmentCount - 1).Point2.Location);
          measuredLine1.Color = Color.Blue;
          measuredLine1.SelectFlag = true;
          _currentMapFrame.Map.GetTemporaryDB().AddTempObject(measuredLine1);
        }

        MapPolyline measuredLine2 = new MapPolyline();
        measuredLine2.AddPoint(rPoint2);
        measuredLine2.AddPoint(offsetReferenceLineTemp.GetSegment(offsetReferenceLineTemp.SegmentCount - 1).Point2.Location);
        measuredLine2.Color = Color.Red;
        measuredLine2.SelectFlag = false;
        _currentMapFrame.Map.GetTemporaryDB().AddTempObject(measuredLine2);
      }

      // With one measured point and an offset start, the red preview begins at the offset start
      // instead of the raw point.
      if (referenceLine1 != null && m_measuredPoints.Count == 1)
      {
        measuredLine.AddPoint(referenceLine1);
      }
      else
      {
        foreach (IGCPoint measuredPoint in m_measuredPoints)
        {
          measuredLine.AddPoint(lastPointPreview != null && measuredPoint == m_measuredPoints[m_measuredPoints.Count - 1] ? lastPointPreview : measuredPoint.Location);
        }
      }

      if (rPoint2 != null)
      {
        measuredLine.AddPoint(rPoint2);
      }

      // Create measured line as and add to temporary database
      measuredLine.Color = Color.Red;
      measuredLine.SelectFlag = true;
      _currentMapFrame.Map.GetTemporaryDB().AddTempObject(measuredLine);
    }

    /// <summary>
    /// Checks whether the offset line through the given location crosses an existing line.
    /// </summary>
    /// <param name="e">The new location.</param>
    /// <returns>True if a crossing was found.</returns>
    private bool IsCrossingOffsetReference(NLLocation e)
    {
      lock (this.abs)
      {
        NLLocation rPoint1 = null, rPoint2 = null;
        if (m_offsetReferenceLine == null)
        {
          return false;
        }

        // Compare offset crossing for previous vertex.
        if (OffsetLineWorkflowArgs.RecordPoint.BoolValue)
        {
          NLLocation sLoc1 = null;
          if (m_savedOffsetRefLine != null && m_savedOffsetRefLine.SegmentCount >= 1)
          {
            sLoc1 = m_savedOffsetRefLine.GetSegment(m_savedOffsetRefLine.SegmentCount - 1).Point2.Location;
          }

          if (sLoc1 == null && m_1stPointOfOffsetReferenceLine != null)
          {
            sLoc1 = m_1stPointOfOffsetReferenceLine.Location;
          }

          if (sLoc1 != null && LineCrossed(sLoc1, e))
          {
            return true;
          }
        }

        // With no reference segments yet, the offset segment starts at the last measured point,
        // which assumes at least one point has been measured.
        IGCPoint referencePoint = m_offsetReferenceLine.SegmentCount >= 1
                                  ? m_offsetReferenceLine.GetSegment(m_offsetReferenceLine.SegmentCount - 1).Point2
                                  : m_measuredPoints[m_measuredPoints.Count - 1];

        // The segment is appended only for the duration of the offset calculation and removed
        // right after, so m_offsetReferenceLine leaves this method with the same segment count it
        // entered with; the lock keeps other callers from seeing the temporary segment.
        m_offsetReferenceLine.AddSegment(new NLLineSegment(referencePoint.Location, e, true, 0, 0));
        m_offsetLineHelper.OffsetLineLocation(m_offsetReferenceLine, out rPoint1, out rPoint2, true);
        m_offsetReferenceLine.RemoveSegmentAt(m_offsetReferenceLine.SegmentCount - 1);

        // When the reference comes from an earlier segment end and not from the last measured
        // point, the crossing test starts at the last measured point so the gap between them is
        // covered.
        if (referencePoint != m_measuredPoints[m_measuredPoints.Count - 1])
        {
          rPoint1 = m_measuredPoints[m_measuredPoints.Count - 1].Location.Copy;
        }

        if (LineCrossed(rPoint1, rPoint2))
        {
          return true;
        }

        // The last measured segment is checked too, because it can meet an existing line even when
        // the offset segment does not.
        if (m_measuredPoints.Count >= 2)
        {
          if (LineCrossed(m_measuredPoints[m_measuredPoints.Count - 2].Location,
              m_measuredPoints[m_measuredPoints.Count - 1].Location))
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Gets a value indicating whether a line is being measured.
    /// </summary>
    /// <returns>True if a line is being measured.</returns>
    protected override bool IsMeasuringLine()
    {
      return !m_bMeasurePoint;
    }
  }
}
