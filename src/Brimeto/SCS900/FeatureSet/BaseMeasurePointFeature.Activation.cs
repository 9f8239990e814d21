/*
 * Draws temporary map guides and manages activation for a point-measurement feature. Activation
 * turns the plan map on, enables view switching and attaches four total-station handlers when a
 * station is supported and initialised. Deactivation undoes this in reverse: it saves top-bar
 * positions, stops dual measurement, removes draw operations and, once the base succeeds, turns
 * the plan map off and detaches the handlers. Map guides are drawn around the reference point in
 * plan view, or against the current reference cross section in cross-section view. The reference
 * alignment on activation comes either from the previous polyline-selecting feature or from the
 * global reference line.
 */
using System;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Points;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Exceptions;
using Brimeto.SCS900.Framework.LocalSurveyStyle;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement.Workflows;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class BaseMeasurePointFeature : BaseMeasureFeature
    {
        protected void AddReferencePointTempObjects(NLLocation loc)
        {
            MapPoint mapPoint = null;
            NLLocation nLLocation = loc;
            // The offset location is worked out before the guard checks. Below, the blue line runs
            // from the reference point to the measured location, and the red line runs from the
            // measured location to this offset location.
            NLLocation nLLocation2 = GetOffsetLocation(nLLocation);
            // Nothing is drawn unless both a reference point and a location exist.
            if (m_referencePoint == null)
            {
                return;
            }
            if (loc == null)
            {
                return;
            }
            // In dual measurement, after the first shot, the location is predicted from the last
            // taken horizontal and vertical angles plus the first shot's data, and replaces loc
            // only when valid. The offset location then equals the measured one, so the red line
            // has zero length and the marker sits on the measured point.
            if (m_bIsDualMeasurement)
            {
                if (!m_bIsFirstShot)
                {
                    TSShotData sd = m_ShotData1;
                    NLLocation nLLocation3 = PredicateLocationFromHAVA(InstrumentsInterface.TheInstruments.LastTakenHAngle, InstrumentsInterface.TheInstruments.LastTakenVAngle, sd);
                    if (nLLocation3.IsValid())
                    {
                        nLLocation = nLLocation3;
                    }
                }
                nLLocation2 = nLLocation;
            }
            MapPolyline mapPolyline = new MapPolyline();
            mapPolyline.AddPoint(((INLPointLocation)m_referencePoint).Location);
            mapPolyline.AddPoint(nLLocation);
            mapPolyline.Color = Color.Blue;
            mapPolyline.SelectFlag = false;
            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(mapPolyline);
            mapPolyline = new MapPolyline();
            mapPolyline.AddPoint(nLLocation);
            mapPolyline.AddPoint(nLLocation2);
            mapPolyline.Color = Color.Red;
            mapPolyline.SelectFlag = false;
            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(mapPolyline);
            // The red marker at the offset position is always drawn and is the only object here
            // left selectable.
            mapPoint = new MapPoint();
            mapPoint.Location = nLLocation2;
            mapPoint.SelectFlag = true;
            mapPoint.PointWidth = UIFactory.GetMapPenWidth(UIMapPenWidth.Width3);
            mapPoint.Color = Color.Red;
            mapPoint.AlwaysDrawFlag = true;
            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(mapPoint);
        }

        /// <summary>
        /// Plan view hands off to the reference-point drawing. Cross-section view needs a valid
        /// location, a reference road and a current cross section, and the location must map onto
        /// the section plane; otherwise nothing is drawn.
        /// </summary>
        protected override void AddTempObjects(NLLocation loc)
        {
            if (!base.IsInXSView)
            {
                AddReferencePointTempObjects(loc);
                return;
            }
            if (loc == null || !loc.IsValid())
            {
                return;
            }
            if (!GlobalData.HasReferenceRoad || m_currentRefXSection == null)
            {
                return;
            }
            if (!m_currentRefXSection.XSectionPlane.MapPointOntoXSection(loc, out var mappedLoc))
            {
                return;
            }
            // mappedLoc2 from this mapping is replaced by the intersection below whenever a
            // segment is found.
            NLLocation targetLoc = m_currentRefXSection.GetOffsetLoc(mappedLoc.x);
            m_currentRefXSection.XSectionPlane.MapPointOntoXSection(targetLoc, out var mappedLoc2);
            // When the section has a segment under the mapped x, that segment is drawn in red. A
            // line through the mapped location at angle π/2 is intersected with the segment's
            // line, and the green line joins the mapped location to that intersection.
            if (m_currentRefXSection.GetXSectionSegmentLoc(mappedLoc.x, out var startLoc, out var endLoc))
            {
                MapLine mapLine = new MapLine();
                mapLine.Location1 = startLoc;
                mapLine.Location2 = endLoc;
                mapLine.LineWidth = UIFactory.GetMapPenWidth(UIMapPenWidth.Width2);
                mapLine.Color = Color.Red;
                mapLine.AlwaysDrawFlag = true;
                mapLine.SelectFlag = false;
                _currentMapFrame.Map.GetTemporaryDB().AddTempObject(mapLine);
                startLoc.Inverse(endLoc, out var angle);
                NLMath.LineXLine(mappedLoc, Math.PI / 2.0, startLoc, angle, out mappedLoc2);
                mapLine = new MapLine();
                mapLine.Location1 = mappedLoc;
                mapLine.Location2 = mappedLoc2;
                mapLine.LineWidth = UIFactory.GetMapPenWidth(UIMapPenWidth.Width2);
                mapLine.Color = Color.LightGreen;
                mapLine.AlwaysDrawFlag = true;
                mapLine.SelectFlag = false;
                _currentMapFrame.Map.GetTemporaryDB().AddTempObject(mapLine);
            }
            ((IGCMapBaseForm)m_mainForm).SetViewText(SCS900Strings.Lbl_Current_X_Section);
        }

        /// <summary>
        /// Always returns true. The top bars are first refreshed with an invalid location, so they
        /// start without a position.
        /// </summary>
        protected bool DoActivationTasks()
        {
            IGCAlignmentBasedMap planMap = MapManager.GetPlanMap();
            bool active = true;
            planMap.Active = active;
            ((IGCMapBaseForm)m_mainForm).SetSwitchViewButton(bSwitch: true);
            UpdateTargetAndAntennaHeightDisplay();
            BaseMeasurePointFeature baseMeasurePointFeature = this;
            NLLocation invalidLoc = NLLocation.GetInvalidLoc();
            baseMeasurePointFeature.UpdateOffsetTopBars(invalidLoc);
            // Handlers are attached only when total stations are supported and initialisation
            // succeeded; the angle refresh is requested after they are attached.
            if (m_application.SupportsTS && InstrumentsInterface.TheInstruments.TsInitializationSuccessful())
            {
                InstrumentsInterface.TheInstruments.NewHA += OnInstrumentDoubleValue;
                InstrumentsInterface.TheInstruments.NewVA += OnInstrumentDoubleValueUpdate;
                InstrumentsInterface.TheInstruments.NewSD += OnInstrumentDoubleValueRefresh;
                InstrumentsInterface.TheInstruments.NewShotData += OnInstrumentNewShotData;
                InstrumentsInterface.TheInstruments.RefreshHAVA();
            }
            return true;
        }

        /// <summary>
        /// A failed base reactivation stops here. Otherwise the draw operations and activation
        /// tasks are redone, and dual measurement is restarted if that mode was set.
        /// </summary>
        public override bool Reactivate()
        {
            if (!base.Reactivate())
            {
                return false;
            }
            AddLocationDrawOperations();
            DoActivationTasks();
            bool bIsDualMeasurement = m_bIsDualMeasurement;
            if (bIsDualMeasurement)
            {
                StartDualMeasurementMode();
            }
            return true;
        }

        public virtual void AddLocationDrawOperations()
        {
            AddLocationDrawOperations(_currentMapFrame);
        }

        public virtual void RemoveLocationDrawOperations()
        {
            RemoveLocationDrawOperations(_currentMapFrame);
        }

        public override bool Deactivate(bool bFromWorkflow)
        {
            // The first visible item of each top bar is kept in m_topBar1Pos and m_topBar2Pos.
            if (m_topBar1 != null)
            {
                m_topBar1Pos = m_topBar1.GetBeginningItem();
            }
            if (m_topBar2 != null)
            {
                m_topBar2Pos = m_topBar2.GetBeginningItem();
            }
            bool bIsDualMeasurement = m_bIsDualMeasurement;
            if (bIsDualMeasurement)
            {
                StopDualMeasurementMode();
            }
            RemoveLocationDrawOperations(_currentMapFrame);
            // If the base refuses, this returns false with the plan map still active and the
            // instrument handlers still attached.
            if (!base.Deactivate(bFromWorkflow))
            {
                return false;
            }
            IGCAlignmentBasedMap planMap = MapManager.GetPlanMap();
            bool active = false;
            planMap.Active = active;
            // These are the same four handlers attached in DoActivationTasks, removed whether or
            // not they were attached.
            InstrumentsInterface.TheInstruments.NewShotData -= OnInstrumentNewShotData;
            InstrumentsInterface.TheInstruments.NewSD -= OnInstrumentDoubleValueRefresh;
            InstrumentsInterface.TheInstruments.NewVA -= OnInstrumentDoubleValueUpdate;
            InstrumentsInterface.TheInstruments.NewHA -= OnInstrumentDoubleValue;
            return true;
        }

        protected override bool HandleClearReferenceLine()
        {
            bool bResult = base.HandleClearReferenceLine();
            return bResult;
        }

        /// <summary>
        /// Returns false only when a new polyline alignment cannot be offset, after showing an
        /// error; every other path returns true.
        /// </summary>
        protected virtual bool SetReferenceAlignmentOnActivate(IFeature pPreviousMode)
        {
            IGCPolyline referencePolyLine = null;
            IGCAlignment workingAlignment = null;
            // A previous FeatureVariantEleven decides the reference. No active polyline clears the
            // reference line; a cancelled feature leaves it unchanged. Otherwise an existing
            // working alignment for the polyline is reused, or a new one is built from the
            // configured horizontal offset and start station.
            if (pPreviousMode is FeatureVariantEleven)
            {
                if (((FeatureVariantEleven)pPreviousMode).ActivePolyline == null)
                {
                    HandleClearReferenceLine();
                    return true;
                }
                if (pPreviousMode.IsCancelled)
                {
                    return true;
                }

                referencePolyLine = ((FeatureVariantEleven)pPreviousMode).ActivePolyline;
                workingAlignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(referencePolyLine);
                if (workingAlignment == null)
                {
                    SCS900PolyAlignment polyAlignment = new SCS900PolyAlignment(referencePolyLine);
                    if (!polyAlignment.SetParameters(ReferenceLineSettingArgs.LineHOffset.DoubleValue, 0.0, ReferenceLineSettingArgs.LineStartStation.DoubleValue, true))
                    {
                        UIFactory.ShowErrorMessage(SCS900Strings.Msg_UnableToOffsetSegments);
                        return false;
                    }
                    workingAlignment = polyAlignment;
                }

                GlobalData.SetReferenceLine(referencePolyLine, workingAlignment);
                return true;
            }

            // With a global reference polyline of type Line, nothing changes if there is no
            // working alignment. The coverage map is cancelled when the working alignment belongs
            // to a different polyline, and then the reference polyline's alignment is selected and
            // stored.
            if (GlobalData.ReferencePolyLine != null && GlobalData.ReferencePolyLine.Type == PolylineType.Line)
            {
                IGCAlignment currentAlignment = SCS900ShapeObjectDB.Instance.GetWorkingAlignment();
                if (currentAlignment == null)
                {
                    return true;
                }

                if (currentAlignment.PolyLine != GlobalData.ReferencePolyLine)
                {
                    MapManager.GetPlanMap().CancelCoverageMap();
                }

                currentAlignment = SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(GlobalData.ReferencePolyLine);
                GlobalData.SetReferenceLine(GlobalData.ReferencePolyLine, currentAlignment);
            }
            else if (!GlobalData.HasReferenceAlignment)
            {
                SCS900ShapeObjectDB.Instance.SelectWorkingAlignment(null);
            }

            return true;
        }

        /// <summary>
        /// The view can switch only when both a reference alignment and a reference road exist.
        /// </summary>
        protected override bool SupportsSwitchView
        {
            get
            {
                if (!GlobalData.HasReferenceAlignment)
                {
                    return false;
                }

                if (!GlobalData.HasReferenceRoad)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Two sound types are suspended before the measure-point result workflow is created and
        /// run.
        /// </summary>
        protected override void onCheckReport(object sender, EventArgs e)
        {
            m_application.SoundManager.SuspendSound(SoundType.DmeasrVerifyDmeasrVerifyShotDmeasrVerifyShot, SoundType.DmeasrVerifyDmeasrVerifyShotDmeasrVerifyShotSouthDmeasrVerifyShotSouthEastDmeasrVerifyShotSouthWestDmeasrVerifyShotWest);
            IWorkflow iBaseWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.MEASURE_POINT_RESULT);
            ExecuteWorkflow(iBaseWorkflow);
        }

        /// <summary>
        /// The base version never asks for north/east directions; derived features may override it.
        /// </summary>
        protected virtual bool ShowGoNorthEast(NLLocation newLoc, NLLocation targetLoc)
        {
            return false;
        }

        /// <summary>
        /// The installed machine-guidance stake-out option forces north/east directions off. A
        /// connected GPS takes precedence over a connected instrument, and the instrument text is
        /// built without the north/east flag. With neither connected, a no-target label is shown.
        /// </summary>
        protected virtual void UpdateGoInfo(NLLocation targetLoc, NLLocation sourceLoc)
        {
            bool showNorthEastDirection = ShowGoNorthEast(sourceLoc, targetLoc);
            bool bOptionInstalled = UIFactory.Application.IsOptionInstalled(SCS900Option.SCS900StakeOutMachineGuidance);
            if (bOptionInstalled)
            {
                showNorthEastDirection = false;
            }

            if (BaseFieldWorkFeature.IsGPSConnected())
            {
                m_goText.Text = GPSInterface.TheReceivers.GetGpsDirectionText(sourceLoc, targetLoc, showNorthEastDirection);
            }
            else if (BaseFieldWorkFeature.IsInstrumentConnected())
            {
                m_goText.Text = InstrumentsInterface.TheInstruments.GetTSDirectionText(sourceLoc, targetLoc);
            }
            else
            {
                m_goText.Text = SCS900Strings.Lbl_Go_NoTarget;
            }
        }
    }
}
