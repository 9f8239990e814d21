/*
 * Adds line measurement on top of point measurement by building the left toolbar's line buttons,
 * creating job polylines, and snapping measured points onto an offset reference line. AddLeftBars
 * creates the buttons on first use and keeps them in fields, and RemoveLeftBars disposes them and
 * sets the fields to null, so the next AddLeftBars builds them again. Measured points that get
 * moved are taken out of the changing-point set, saved to the shape database and redrawn inside
 * one batched map update. The current line or the measured points are also passed on to the COGO
 * and point manager workflows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.GIS.Constants;
using Brimeto.Notelib;
using Brimeto.SCS900.Construction;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Sounds;
using Brimeto.SCS900.Framework.Sounds.Service;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.FXLCodesLib;
using Brimeto.SCS900.Gim;
using Brimeto.SCS900.Gim.Base;
using Brimeto.SCS900.InstrumentProcessor;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Bitmaps;
using Brimeto.SCS900.Resources.Bitmaps.Enums;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Utility;
using ImageType=Brimeto.Notelib.ImageType;
using DataManagement = Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class MeasureFXLMapFeature : MeasurePointFeature
    {
        /// <summary>
        /// Moves a measured point onto the offset reference line, then saves and redraws it;
        /// nothing happens without a reference line that has at least one segment.
        /// </summary>
        private void UpdateMeasuredPointsFromOffsetLine()
        {
            if (!HasOffsetReferenceLine || m_offsetReferenceLine.SegmentCount <= 0) return;
            using (IGCMapBatchedUpdateDrawing cmapUpdator = MapManager.GetPlanMap().CreateJobUpdator())
            {
                // All point moves are drawn between StartUpdateDrawing and FinishUpdateDrawing,
                // and the using block disposes the updater even if a save throws.
                cmapUpdator.StartUpdateDrawing(CurrentMapFrame());

                // With one segment and one measured point, the point goes to the segment's first
                // endpoint and no offset is computed.
                if (m_offsetReferenceLine.SegmentCount == 1 && m_measuredPoints.Count == 1)
                {
                    (m_measuredPoints[0]).Location = (m_offsetReferenceLine.GetSegment(0).Point1).Location;

                    // The point is taken out of the changing-point set before SavePoint stores its
                    // new location, and it is drawn only after that.
                    DataManagement.SCS900ShapeObjectDB.Instance.RemoveChangingPoint(m_measuredPoints[0]);
                    DataManagement.SCS900ShapeObjectDB.Instance.SavePoint(m_measuredPoints[0]);
                    DrawNewPoint(m_measuredPoints[0]);
                }
                else
                {
                    NLLocation pt1, pt2;
                    // In the general case only the second returned location is used, and it moves
                    // the last measured point.
                    m_offsetLineHelper.OffsetLineLocation(m_offsetReferenceLine, out pt1, out pt2, false);
                    // If the offset location is null or invalid, no point is moved, but the
                    // batched drawing is still finished.
                    if (pt2 != null && pt2.IsValid())
                    {
                        (m_measuredPoints[m_measuredPoints.Count - 1]).Location = pt2;
                        DataManagement.SCS900ShapeObjectDB.Instance.RemoveChangingPoint(m_measuredPoints[m_measuredPoints.Count - 1]);
                        DataManagement.SCS900ShapeObjectDB.Instance.SavePoint(m_measuredPoints[m_measuredPoints.Count - 1]);
                        DrawNewPoint(m_measuredPoints[m_measuredPoints.Count - 1]);
                    }
                }

                cmapUpdator.FinishUpdateDrawing();
            }
        }

        protected override void m_toggleOffsetPointButton_Click(object sender, EventArgs e)
        {
            // An offset reference line and an offset point can't be active together, so the user
            // sees an error and the base toggle never runs.
            if (m_offsetReferenceLine != null)
            {
                m_UIFactory.ShowErrorMessage(SCS900Strings.Msg_LineAndPointUsedAtSameTime);
                return;
            }
            base.m_toggleOffsetPointButton_Click(sender, e);
        }

        protected override void AddLeftBars()
        {
            base.AddLeftBars();

            // Without either the AdvancedMeasurement or the Measure module license, the toolbar
            // keeps only the base class buttons.
            if (!GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.AdvancedMeasurement)
                && !GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure)) return;
            
            if (m_toggleSelectExistingLineButton == null)
            {
                m_toggleSelectExistingLineButton = m_UIFactory.CreateSelectExistingLineButton();
                // Pressed is set only when the button is created, so a later change to
                // m_bChooseExistingLine does not reach an existing button.
                m_toggleSelectExistingLineButton.Pressed = m_bChooseExistingLine;
                m_toggleSelectExistingLineButton.Click += m_toggleSelectExistingLineButton_Click;
            }
            m_leftToolBar.AddControl(m_toggleSelectExistingLineButton);

            if (m_toggleCurvePointButton == null)
            {
                // The factory hands back an action through the out parameter, and that action is
                // the only way to change this button's bitmap later.
                m_toggleCurvePointButton = m_UIFactory.CreateCurvePointButton(out m_changeToggleCurvePointBitmapAction);
                m_toggleCurvePointButton.Click += m_toggleCurvePointButton_Click;
                int newIconId = GetNewCurvePointIconId();
                // Icon id 0 is used when curve measuring is off, so the button shows a different
                // icon from the one GetNewCurvePointIconId gives while curve measuring is on.
                if (!m_bMeasureCurvePoint)
                {
                    newIconId = 0;
                }
                m_changeToggleCurvePointBitmapAction(GetCurveIcon(newIconId));

                m_toggleCurvePointButton.Pressed = m_bMeasureCurvePoint;
            }

            if (m_closeLineButton == null)
            {
                m_closeLineButton = m_UIFactory.CreateCloseLineButton();
                m_closeLineButton.Click += m_closeLineButton_Click;
            }

            if (m_toggleOffsetLineButton == null)
            {
                m_toggleOffsetLineButton = m_UIFactory.CreateOffsetLineButton();
                m_toggleOffsetLineButton.Click += m_offsetLineButton_Click;
                // A sticky button stays pressed after a click, so it shows whether an offset line
                // is active.
                m_toggleOffsetLineButton.IsStickyButton = true;
            }

            if (m_offsetLineEditButton == null)
            {
                m_offsetLineEditButton = m_UIFactory.CreateOffetPointEditButton();
                m_offsetLineEditButton.Click += OnOffsetLineWorkflowRequested;
            }

            // An existing reference line makes the offset button show as pressed and adds the edit
            // button, which opens the offset line workflow.
            if (m_offsetReferenceLine != null)
            {
                m_toggleOffsetLineButton.Pressed = true;
                m_leftToolBar.AddControl(m_offsetLineEditButton);
            }

            // Point mode hides the three line-only buttons; line mode adds close, offset and
            // curve, in that order.
            if (m_bMeasurePoint)
            {
                m_leftToolBar.RemoveControl(m_toggleCurvePointButton);
                m_leftToolBar.RemoveControl(m_closeLineButton);
                m_leftToolBar.RemoveControl(m_toggleOffsetLineButton);
            }
            else
            {
                m_leftToolBar.AddControl(m_closeLineButton);
                m_leftToolBar.AddControl(m_toggleOffsetLineButton);
                m_leftToolBar.AddControl(m_toggleCurvePointButton);
            }

            // The offset buttons are arranged before the display refresh, so the refresh shows the
            // final layout.
            RangeOffSetButtons();
            m_leftToolBar.RefreshDisplay();
        }

        /// <summary>
        /// Each button is disposed and its field set to null so AddLeftBars creates it again. The
        /// curve bitmap action is cleared along with its button because it only works on that
        /// button.
        /// </summary>
        protected override void RemoveLeftBars()
        {
            base.RemoveLeftBars();
            IGCBitmapButtonControl b = m_closeLineButton;
            if (b != null)
            {
                b.Dispose();
                m_closeLineButton = null;
            }
            if (m_toggleOffsetLineButton != null)
            {
                m_toggleOffsetLineButton.Dispose();
                m_toggleOffsetLineButton = null;
            }
            if (m_offsetLineEditButton != null)
            {
                m_offsetLineEditButton.Dispose();
                m_offsetLineEditButton = null;
            }
            if (m_toggleSelectExistingLineButton != null)
            {
                m_toggleSelectExistingLineButton.Dispose();
                m_toggleSelectExistingLineButton = null;
            }
            if (m_toggleCurvePointButton != null)
            {
                m_toggleCurvePointButton.Dispose();
                m_toggleCurvePointButton = null;
                m_changeToggleCurvePointBitmapAction = null;
            }
        }

        /// <summary>
        /// Returns true, plays a click sound and shows an error when the segment from pt1 to pt2
        /// crosses an existing line; false means the point can be recorded.
        /// </summary>
        protected bool LineCrossed(NLLocation pt1, NLLocation pt2)
        {
            if (DataManagement.SCS900ShapeObjectDB.Instance.SegmentLinesCrossed(pt1, pt2))
            {
                m_application.SoundManager.PlayAsyncSound(SoundType.e_KeyClickSound);
                m_UIFactory.ShowErrorMessage(SCS900Strings.Err_CannotRecPt_LnSegCrossSurfLn);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a job polyline, writes its attributes, adds it to the job, and then tags it with
        /// the current FXL code.
        /// </summary>
        protected virtual void CreateNewLine(out IGCPolyline polyLine, jobDataGroup dataGroup, string firstPointName)
        {
            polyLine = DataManagement.SCS900ShapeObjectDB.Instance.CreateJobPolyline();
            IShapeAttributeMap attrMap = DataManagement.SCS900ShapeObjectDB.Instance.CreateAttributeMap(polyLine);
            // Set the first point number.
            attrMap[PolylineAttributes.FirstPointName] = firstPointName;
            // Set the description. 
            String description = SaveObjectWorkflowArgs.LastLineName.StringValue;
            // The current FXL code name, when there is one, replaces the last line name as the
            // base for the description.
            if (DataManagement.SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null)
                description = DataManagement.SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute.GetCodeName();

            // GetNextAvailableLineName turns the base description into the name that is actually
            // stored.
            attrMap[PolylineAttributes.Description] = DataManagement.SCS900ShapeObjectDB.Instance.GetNextAvailableLineName(description);

            // Set dataGroup.
            attrMap[PolylineAttributes.DataGroup] = dataGroup;

            // Other required attributes. 
            attrMap[PolylineAttributes.StartStation] = 0.0;
            // The creation time is recorded in local time.
            attrMap[PolylineAttributes.CreatedTime] = DateTime.Now;

            // Write out the values to the database. 
            DataManagement.SCS900ShapeObjectDB.Instance.SetAttributeValues(polyLine, attrMap); 
            // Attributes are written before the polyline is added to the job, and the FXL code is
            // written only after it has been added.
            DataManagement.SCS900ShapeObjectDB.Instance.AddJobPolyline(polyLine); 

            // add fxlCode 
            FxlCodeAttribute fxlCode = DataManagement.SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute;
            // The code goes into the polyline header only when it is valid and the job handler is
            // an FxlJobFileHandler; otherwise the line is kept without a code.
            if (fxlCode != null && fxlCode.IsDataValid())
            {
                var jobFxlHandler = DataManagement.SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
                if (jobFxlHandler != null)
                    jobFxlHandler.AddFxlCodeToPolyHeaderRecord((GCJobPolyline)polyLine, fxlCode.GetCodeName());
            }
        }

        protected override CogoSettingsArgs.SelectedObjType GetSelectedObjForCogo(out object selectedObj)
        {
            // Only line mode with a current line passes that line to COGO; every other case uses
            // the base class choice.
            if (!m_bMeasurePoint)
            {
                if (m_line != null)
                {
                    selectedObj = m_line;
                    return CogoSettingsArgs.SelectedObjType.Line;
                }
            }
            return base.GetSelectedObjForCogo(out selectedObj);
        }

        protected override void pointManagerClicked(object sender, EventArgs e)
        {
            IWorkflow workflow;
            WorkflowArgsQuickModifier wfArgsModifier =
                                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(
                                    typeof(PointManagerWorkflowArgs));
            // The point manager lists all points, not only control points.
            wfArgsModifier.SetBoolValue(PointManagerWorkflowArgs.ControlPointsOnly, false);
            workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_POINTMANAGER_OP);

            //Load the setting for the Point Manager recall settings.
            if (m_measuredPoints.Count > 0)
            {
                // The measured points are passed in as the recall filter, and an offset reference
                // line that was saved earlier is passed in as the line being edited.
                workflow.Args.SetData(PointManagerWorkflowArgs.pointFilterForRecallPtMgr, m_measuredPoints);
            }
            if (m_savedOffsetRefLine != null)
            {
                workflow.Args.SetData(PointManagerWorkflowArgs.EditingLine, m_savedOffsetRefLine);
            }
            // Map drawing is stopped while the point manager runs, and the map is redrawn
            // afterwards to show any edits.
            CurrentMapFrame().Map.CancelDrawing();
            ExecuteWorkflow(workflow);
            CurrentMapFrame().Map.Redraw();
            // LayoutEquipment may be missing, so it is checked for null before the bool cast; the
            // coverage map is updated only when it is true.
            if (workflow.Args.GetData(PointManagerWorkflowArgs.LayoutEquipment) != null
                && (bool) workflow.Args.GetData(PointManagerWorkflowArgs.LayoutEquipment))
            {
                UpdateCoverageMap();
            }
        }
    }
}
