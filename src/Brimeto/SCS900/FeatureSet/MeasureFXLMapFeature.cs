/*
 * Drives measurement of FXL design points or lines. The constructor flag picks which one, and that
 * flag also sets the reported feature type and turns line-only behaviour on or off. Picking a
 * favourite FXL code writes it to the workflow args and to the FXL file's code attribute. It then
 * restarts point or new-line measurement, depending on whether the code is a point code. Before
 * the measure mode changes, any pending code reset is applied, a warning may be shown about too
 * few curve points, and the line may be closed. The Curve flag is also cleared on the last
 * measured point. The left toolbar is rebuilt in a fixed order from the pressed state of the
 * offset buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Feature to measure FXL design lines
    /// </summary>
    public partial class MeasureFXLMapFeature : MeasurePointFeature
    {
        /// <summary>
        /// Icon ids for the curve-point toggle. CanChangeMeasureMode only warns when
        /// GetNewCurvePointIconId returns the red one.
        /// </summary>
        protected const int IDI_CURVE_POINT = 0;
        protected const int IDI_CURVE_POINT_RED = 1;

        /// <summary>
        /// Points of the line in progress. If curve mode is left open, the last one has its Curve
        /// attribute cleared when the measure mode changes.
        /// </summary>
        public List<IGCPoint> m_measuredPoints = new List<IGCPoint>();
        public IGCPolyline m_line = null;

        public IGCPolyline m_savedOffsetRefLine = null;                // saved from unfinished measurement: line
        public SCS900Polyline m_offsetReferenceLine = null;                    // current reference line in use.
        public bool m_returnLineOffsetSuffix = false;
        public OffsetLineHelper m_offsetLineHelper = null;
        public IGCPoint m_1stPointOfOffsetReferenceLine = null;

        /// <summary>
        /// When set, CanChangeMeasureMode closes the line with TryCloseMeasuredLine and skips the
        /// curve-attribute cleanup.
        /// </summary>
        public bool m_closeOnCompletion = false;
        public IGCBitmapButtonControl m_closeLineButton = null;
        public IGCBitmapButtonControl m_toggleOffsetLineButton = null;
        public IGCBitmapButtonControl m_offsetLineEditButton = null;
        public IGCStickyBitmapButtonControl m_toggleSelectExistingLineButton = null;
        public List<IGCPolyline> m_existingLines = new List<IGCPolyline>();
        public bool m_bChooseExistingLine = false;

        public IGCStickyBitmapButtonControl m_toggleCurvePointButton = null;
        protected Action<NLSmartBitmap> m_changeToggleCurvePointBitmapAction = null;
        /// <summary>
        /// Set only by the constructor here. True means point measuring; false enables line-only
        /// buttons and the checks in PreHandleActivate and CanChangeMeasureMode.
        /// </summary>
        public bool m_bMeasurePoint = true;
        public bool m_bMeasureCurvePoint = false;

        public bool m_isInOffsetMode = false;
        public IDeviceData m_previousRawData = null;       // for toggle select points

        public jobPointSubType m_pointSubTypeForExistingLine;
        public int m_iOffsetLinePointCount = 0;
        /// <summary>
        /// Cache for GetLinePointSubType, looked up again only when the selected code name differs
        /// from the cached one.
        /// </summary>
        private FxlCode currentFxlCode = null;

        public MeasureFXLMapFeature(bool bMeasurePoint)
        {
            m_bMeasurePoint = bMeasurePoint;
        }

        public override FEATURE_TYPE FeatureID
        {
            get
            {
                return (m_bMeasurePoint ? FEATURE_TYPE.MEASURE_FXL_POINT : FEATURE_TYPE.MEASURE_FXL_LINE);
            }
        }

        /// <summary>
        /// bSuccess is always true. Returning true means activation was handled by switching mode,
        /// which happens only in line mode when the previous feature is a cancelled
        /// OpenWorkOrderFeature.
        /// </summary>
        public override bool PreHandleActivate(IFeature pPreviousMode, out bool bSuccess)
        {
            bSuccess = true;
            if (m_bMeasurePoint)
                return false;

            OpenWorkOrderFeature workOrderFeature = pPreviousMode as OpenWorkOrderFeature;
            if (workOrderFeature == null)
                return false;

            if (workOrderFeature.WasCancelled())
            {
                SwitchMode(FEATURE_TYPE.MEASURE_FXL_POINT);
                return true;
            }
            return false;
        }

        /// <summary>
        /// An empty selected code falls back to the saved line point subtype. A code found in the
        /// FXL file gives EndLineSurface if it is in a surface, otherwise EndLineDesign. A code
        /// that is not found also falls back to the saved setting.
        /// </summary>
        protected virtual jobPointSubType GetLinePointSubType()
        {
            if (FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value.IsEmpty())
                return (jobPointSubType)SaveObjectWorkflowArgs.LinePointSubType.IntValue;
            if (currentFxlCode == null || currentFxlCode.GetCodeName() != FxlFavoriteEditWorkflowArgs.GetSelectedCode().StringValue)
                SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(FxlFavoriteEditWorkflowArgs.GetSelectedCode().StringValue, out currentFxlCode);
            if (currentFxlCode != null)
            {
                if (currentFxlCode.IsCodeInSurface())
                    return jobPointSubType.EndLineSurface;
                return jobPointSubType.EndLineDesign;
            }
            return (jobPointSubType)SaveObjectWorkflowArgs.LinePointSubType.IntValue;
        }

        protected override IGCBitmapButtonControl CreateFxlSettingsBitmapControl()
        {
            // The settings flag is passed by ref, so the factory works with the field itself
            // rather than a copy.
            return m_UIFactory.CreateFxlSettingsBitmapControl(ref m_SetFxlSettingButtonPressed);
        }

        protected override void ResetSelectedFxlCode()
        {
            base.ResetSelectedFxlCode();
        }

        /// <summary>
        /// Handle favorite code button clicking event on sub footer toolbar.
        /// </summary>
        protected override void ClickFxlFavoriteCode(IGCBitmapButtonControl button)
        {
            // A pressed button selects its text as the code; a released button clears the
            // selection.
            NLSmartString selectedCode = NLSmartString.Empty;
            if (button.Pressed)
            {
                //tell the controller what the fxl code sght be
                selectedCode = button.Text;
            }
            else
            {
                //tell the controller we don't have a fxl code
                selectedCode = NLSmartString.Empty;
            }
            SetSelectedFxlCode(selectedCode);
            // This runs even when SetSelectedFxlCode returned early for an unchanged code, so the
            // code attribute is applied again on every click.
            SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute(selectedCode.ToString());
        }

        /// <summary>
        /// Set the selected FXL Code and save in context
        /// </summary>
        protected override void SetSelectedFxlCode(NLSmartString selectedCode)
        {
            // Returning on an unchanged code avoids rewriting the args and restarting the
            // measurement.
            if (FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value == selectedCode)
            {
                return;
            }
            WorkflowArgsQuickModifier argsModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
            argsModifier.SetValue(FxlFavoriteEditWorkflowArgs.GetSelectedCode(), selectedCode);
            FxlCode fxlCode = null;
            if (!selectedCode.IsEmpty())
            {
                SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(selectedCode.ToString(), out fxlCode);
            }
            // An empty or unknown code clears the attribute and restarts the current kind of
            // measurement: a point when m_bMeasurePoint is set, otherwise a new line.
            if (fxlCode == null)
            {
                SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute("");
                if (m_bMeasurePoint)
                    ChangeToPoint(true);
                else
                    ChangeToNewLine(true);
                return;
            }
            SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute(fxlCode.GetCodeName());
            UpdateFxlCodeTypeInSettings(fxlCode);
            // For a known code, the code type rather than m_bMeasurePoint picks the mode, so a
            // line code switches even a point feature to a new line.
            if (fxlCode.IsPointFeatureCode())
            {
                ChangeToPoint(true);
            }
            else
            {
                ChangeToNewLine(true);
            }
        }

        protected override bool CanChangeMeasureMode(FEATURE_TYPE newFeatureType)
        {
            // A reset requested after saving is applied once here, then the request is cleared.
            if (m_bResetFxlCodeAfterSaving)
            {
                this.ResetSelectedFxlCode();
                this.m_bResetFxlCodeAfterSaving = false;
            }

            // Point mode, or a switch to line measuring or FXL settings, is allowed straight away
            // with no curve handling.
            if (m_bMeasurePoint ||
                newFeatureType == FEATURE_TYPE.MEASURE_FXL_LINE ||
                newFeatureType == FEATURE_TYPE.FXL_SETTINGS)
            {
                return true;
            }

            bool bIndicateOffsetLine = true;
            // The warning is only considered when curve measuring has at least one point. If the
            // user answers Ok, the flag is cleared, so the curve attribute on the last point is
            // kept.
            if (m_bMeasureCurvePoint && m_measuredPoints.Count > 0)
            {
                if (GetNewCurvePointIconId() == IDI_CURVE_POINT_RED &&
                    UIFactory.ShowMessageBox(SCS900Strings.Warning_NotEnoughCurvePoint, MessageBoxType.Warning) == MessageBoxResultType.Ok)
                {
                    bIndicateOffsetLine = false;
                }
            }

            // The line is closed before the checks below, whatever else happens.
            if (m_closeOnCompletion)
                TryCloseMeasuredLine();

            // Every path returns true. The cleanup below runs only when curve measuring is on, the
            // warning was not accepted, no close was requested, and points exist.
            if (!bIndicateOffsetLine ||
                !m_bMeasureCurvePoint ||
                m_closeOnCompletion ||
                m_measuredPoints.Count <= 0)
            {
                return true;
            }

            // Clears Curve on the last measured point and on the last point of the saved offset
            // reference line. The changes are wrapped in a drawing update so the map redraws once.
            if ((bool)((IGCShapeObject)m_measuredPoints.Last())[PointAttributes.Curve])
            {
                var job = MapManager.GetPlanMap().CreateJobUpdator();
                try
                {
                    job.StartUpdateDrawing(CurrentMapFrame());
                    SCS900ShapeObjectDB.Instance.SetAttributeValue(
                        m_measuredPoints.Last(), PointAttributes.Curve, false);
                    if (m_savedOffsetRefLine != null && m_savedOffsetRefLine.PointCount > 0)
                        SCS900ShapeObjectDB.Instance.SetAttributeValue(
                            m_savedOffsetRefLine.GetPoint(m_savedOffsetRefLine.PointCount - 1),
                            PointAttributes.Curve,
                            false);
                    job.FinishUpdateDrawing();
                }
                finally
                {
                    // Disposal sits in finally, so the updater is released even if setting an
                    // attribute throws.
                    if (job != null) job.Dispose();
                }
            }
            return true;
        }

        /// <summary>
        /// handle button states
        /// </summary>
        public override void RangeOffSetButtons()
        {
            // Both offset toggles must exist; otherwise the toolbar is left unchanged.
            if ((m_toggleOffsetPointButton == null) || (m_toggleOffsetLineButton == null))
                return;

            bool bIsPressed = m_toggleOffsetPointButton.Pressed;
            if (bIsPressed)
            {
                // Every managed button is removed first, so re-adding them sets their order
                // whatever was shown before.
                m_leftToolBar.RemoveControl(m_closeLineButton);
                m_leftToolBar.RemoveControl(m_toggleOffsetPointButton);
                m_leftToolBar.RemoveControl(m_offsetPointEditButton);
                m_leftToolBar.RemoveControl(m_offsetLineEditButton);
                m_leftToolBar.RemoveControl(m_toggleSelectExistingLineButton);
                m_leftToolBar.RemoveControl(m_toggleCurvePointButton);
                m_leftToolBar.RemoveControl(m_toggleOffsetLineButton);
                m_leftToolBar.AddControl(m_offsetPointEditButton);
                m_leftToolBar.AddControl(m_toggleOffsetPointButton);
                m_leftToolBar.AddControl(m_toggleSelectExistingLineButton);
                // The close, offset-line and curve buttons are line-only, so point mode leaves
                // them out.
                if (!m_bMeasurePoint)
                {
                    m_leftToolBar.AddControl(m_closeLineButton);
                    m_leftToolBar.AddControl(m_toggleOffsetLineButton);
                    m_leftToolBar.AddControl(m_toggleCurvePointButton);
                }
            }
            else
            {
                if (m_toggleOffsetLineButton.Pressed)
                {
                    // With offset line pressed, the same reset is done, and the offset-line edit
                    // button is shown instead of the offset-point edit button.
                    m_leftToolBar.RemoveControl(m_closeLineButton);
                    m_leftToolBar.RemoveControl(m_toggleOffsetPointButton);
                    m_leftToolBar.RemoveControl(m_offsetPointEditButton);
                    m_leftToolBar.RemoveControl(m_offsetLineEditButton);
                    m_leftToolBar.RemoveControl(m_toggleSelectExistingLineButton);
                    m_leftToolBar.RemoveControl(m_toggleCurvePointButton);
                    m_leftToolBar.RemoveControl(m_toggleOffsetLineButton);
                    m_leftToolBar.AddControl(m_toggleOffsetPointButton);
                    m_leftToolBar.AddControl(m_toggleSelectExistingLineButton);
                    m_leftToolBar.AddControl(m_closeLineButton);
                    m_leftToolBar.AddControl(m_offsetLineEditButton);
                    m_leftToolBar.AddControl(m_toggleOffsetLineButton);
                    m_leftToolBar.AddControl(m_toggleCurvePointButton);
                }
                else
                {
                    // With neither offset toggle pressed, only the edit buttons are removed and
                    // the reference point is dropped.
                    m_leftToolBar.RemoveControl(m_offsetLineEditButton);
                    m_leftToolBar.RemoveControl(m_offsetPointEditButton);

                    m_referencePoint = null;
                }
            }
            // A single refresh after all removals and additions redraws the toolbar in its final
            // layout.
            m_leftToolBar.RefreshDisplay();
        }
    }
}
