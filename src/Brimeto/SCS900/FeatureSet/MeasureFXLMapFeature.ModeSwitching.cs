/*
 * Switches the FXL map measuring feature between point mode and line mode, and selects an FXL code
 * from the favourite buttons. Both switch methods follow the same path. When leaving line mode,
 * they first finish the line in progress: merge offset-line points, optionally warn about curve
 * points, try to close the line and clear the curve flag on its last point. They then detach event
 * handlers, reset the shared line and offset state, and rebuild the status bar. Finally they
 * reattach handlers, adjust the left toolbar, reset the FXL default code attributes and redraw the
 * map. The fields m_bMeasurePoint, m_measuredPoints and m_closeOnCompletion carry the mode between
 * these calls.
 */
using System;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Application;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.FWUtils;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Graphics;
using Brimeto.SCS900.Graphics.GraphicsObject;
using Brimeto.SCS900.Graphics.Objects;
using Brimeto.SCS900.GUIImplement;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Settings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Utilities;
using Brimeto.SCS900.Data;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// 点测量Feature；
    /// </summary>
    public partial class MeasureFXLMapFeature : MeasurePointFeature
    {
        #region public method

        #region private
        /// <summary>
        /// 变换到点测量Feature
        /// </summary>
        /// <param name="AlwaysChangeMode"></param>
        /// <returns></returns>
        protected IFeature ChangeToPoint(bool AlwaysChangeMode)
        {
            // The method returns unchanged when the feature is already in point mode and the
            // switch is not forced. With AlwaysChangeMode true, the full reset below runs even in
            // point mode.
            if (!AlwaysChangeMode && m_bMeasurePoint)
            {
                return this;
            }

            // Only line mode has a line in progress, so in point mode everything down to the event
            // unsubscription is skipped.
            if (!m_bMeasurePoint)
            {
                // Offset-line points are merged into m_measuredPoints first, so the Count and
                // Last() checks below see the points that really end the line.
                UpdateMeasuredPointsFromOffsetLine();
                bool bCorrectCurvePoint = true;

                if (m_bMeasureCurvePoint && m_measuredPoints.Count() > 0)
                {
                    // An icon id of 1 brings up the warning. Cancel does not stop the switch; it
                    // only sets bCorrectCurvePoint to false, which leaves the last point's Curve
                    // flag as it is.
                    int iIconId = GetNewCurvePointIconId();
                    if (iIconId == 1)
                    {
                        if (UIFactory.ShowMessageBox(SCS900Strings.Warning_NotEnoughCurvePoint, MessageBoxType.OKCancel) == MessageBoxResultType.Cancel)
                        {
                            bCorrectCurvePoint = false;
                        }
                    }
                }

                // TryCloseMeasuredLine runs only when there are points and no close is already
                // pending, because of short-circuit order. If that close fails, the feature stays
                // in its current mode unless the switch is forced.
                if (!m_closeOnCompletion && m_measuredPoints.Count > 0 && !TryCloseMeasuredLine() && !AlwaysChangeMode)
                {
                    return this;
                }

                if (bCorrectCurvePoint && m_bMeasureCurvePoint && !m_closeOnCompletion && m_measuredPoints.Count > 0)
                {
                    // The Curve attribute of the last point is cast to bool, and the stored
                    // attributes change only when it is true.
                    if ((bool)(m_measuredPoints.Last())[PointAttributes.Curve])
                    {
                        //将最后一个曲线点设置成非曲线点
                        using (IGCMapBatchedUpdateDrawing iMapUpdateDrawing = MapManager.GetPlanMap().CreateJobUpdator())
                        {
                            // Both attribute changes are made between StartUpdateDrawing and
                            // FinishUpdateDrawing on one job updator, and the using block disposes
                            // of the updator afterwards.
                            iMapUpdateDrawing.StartUpdateDrawing(CurrentMapFrame());
                            SCS900ShapeObjectDB.Instance.SetAttributeValue(m_measuredPoints.Last(), PointAttributes.Curve, false);

                            //一定有在编辑扫描或者栅格
                            if (m_savedOffsetRefLine != null && m_savedOffsetRefLine.PointCount > 0)
                            {
                                // The last point of the saved offset reference line has its Curve
                                // flag cleared as well, so it matches the end of the measured
                                // line.
                                SCS900ShapeObjectDB.Instance.SetAttributeValue(m_savedOffsetRefLine.GetPoint(m_savedOffsetRefLine.PointCount - 1), PointAttributes.Curve, false);
                            }
                            iMapUpdateDrawing.FinishUpdateDrawing();
                        }
                    }
                }
            }

            //允许从扫描或者线状地物转到点坐标，所以在函数开头就退出线状模式事件处理
            EventSubscription(false);

            // Line state is cleared while event handlers are detached, and handlers are attached
            // again only after the status bar has been rebuilt for the new mode.
            m_line = null;
            ResetMeasureLine();
            m_measuredPoints.Clear();
            m_closeOnCompletion = false;
            // The mode flag is set before CreateStatusBar and SetMeasureMode run.
            m_bMeasurePoint = true;
            m_parameterDialogWasShown = false;
            m_FXLParameterDialogWasShown = false;
            // SuspendLayout and ResumeLayout bracket the status bar rebuild and the mode item
            // update.
            m_mainForm.SuspendLayout();
            CreateStatusBar();

            if (m_ModeItem != null)
            {
                m_ModeItem.SetMeasureMode(BaseMeasureFeature.m_measureMode, IsGPSConnected());
            }

            EventSubscription(true);
            m_mainForm.ResumeLayout();
            if (m_leftToolBar != null)
            {
                // Each line-only button is removed only when the left toolbar is its current
                // parent, so repeated switches to point mode never remove a control twice.
                if (m_closeLineButton != null && m_closeLineButton.ParentControl == m_leftToolBar)
                {
                    m_leftToolBar.RemoveControl(m_closeLineButton);
                }
                if (m_toggleOffsetLineButton != null && m_toggleOffsetLineButton.ParentControl == m_leftToolBar)
                {
                    m_leftToolBar.RemoveControl(m_toggleOffsetLineButton);
                }
                if (m_toggleCurvePointButton != null && m_toggleCurvePointButton.ParentControl == m_leftToolBar)
                {
                    m_leftToolBar.RemoveControl(m_toggleCurvePointButton);
                }
                if (m_toggleSelectExistingLineButton != null && m_toggleSelectExistingLineButton.ParentControl == m_leftToolBar)
                {
                    m_leftToolBar.RemoveControl(m_toggleSelectExistingLineButton);
                }

                m_leftToolBar.RefreshDisplay();
            }
            
            // Both switch methods reset the default code attributes of the FXL file.
            SCS900ShapeObjectDB.Instance.GetFxlFile().ResetDefaultCodeAttributes();

            // The active measured line is cleared and temporary objects are removed before Redraw,
            // so the map is redrawn without the finished line's working graphics.
            MapManager.GetPlanMap().SetActiveMeasuredLine(null);
            RemoveTempObjects();
            MapManager.GetPlanMap().Redraw();
            return this;
        }

        /// <summary>
        /// 重置线状测量相关控件和变量；
        /// </summary>
        protected void ResetMeasureLine()
        {
            // The method clears only the offset state and releases the offset toggle button. It
            // leaves m_measuredPoints and m_line alone, and each caller clears those itself.
            m_isInOffsetMode = false;
            m_iOffsetLinePointCount = 0;
            m_1stPointOfOffsetReferenceLine = null;

            m_savedOffsetRefLine = null;

            m_offsetReferenceLine = null;
            m_returnLineOffsetSuffix = false;

            if (m_toggleOffsetLineButton != null)
            {
                m_toggleOffsetLineButton.Pressed = false;
            }
        }

        /// <summary>
        /// 变换到新线测量Feature
        /// </summary>
        /// <param name="AlwaysChangeMode"></param>
        /// <returns></returns>
        protected IFeature ChangeToNewLine(bool AlwaysChangeMode) //不同情况,是否释放按键"下"状态
        {
            // This mirrors ChangeToPoint: it returns unchanged when the feature is already in line
            // mode, unless the switch is forced. A forced switch finishes the current line and
            // starts a fresh one.
            if (!AlwaysChangeMode && !m_bMeasurePoint)
            {
                return this;
            }

            // This is the same finishing sequence as in ChangeToPoint, so a change to either
            // branch usually has to be made in both methods.
            if (!m_bMeasurePoint)
            {
                UpdateMeasuredPointsFromOffsetLine();
                bool bCorrectCurvePoint = true;

                if (m_bMeasureCurvePoint && m_measuredPoints.Count() > 0)
                {
                    int iIconId = GetNewCurvePointIconId();
                    if (iIconId == 1)
                    {
                        if (UIFactory.ShowMessageBox(SCS900Strings.Warning_NotEnoughCurvePoint, MessageBoxType.OKCancel) == MessageBoxResultType.Cancel)
                        {
                            bCorrectCurvePoint = false;
                        }
                    }
                }

                if (!m_closeOnCompletion && m_measuredPoints.Count > 0 && !TryCloseMeasuredLine() && !AlwaysChangeMode)
                {
                    return this;
                }

                if (bCorrectCurvePoint && m_bMeasureCurvePoint && !m_closeOnCompletion && m_measuredPoints.Count > 0)
                {
                    if ((bool)(m_measuredPoints.Last())[PointAttributes.Curve])
                    {
                        //将最后一个曲线点设置成非曲线点
                        using (IGCMapBatchedUpdateDrawing iMapUpdateDrawing = MapManager.GetPlanMap().CreateJobUpdator())
                        {
                            iMapUpdateDrawing.StartUpdateDrawing(CurrentMapFrame());
                            SCS900ShapeObjectDB.Instance.SetAttributeValue(m_measuredPoints.Last(), PointAttributes.Curve, false);

                            //一定有在编辑扫描或者栅格
                            if (m_savedOffsetRefLine != null && m_savedOffsetRefLine.PointCount > 0)
                            {
                                SCS900ShapeObjectDB.Instance.SetAttributeValue(m_savedOffsetRefLine.GetPoint(m_savedOffsetRefLine.PointCount - 1), PointAttributes.Curve, false);
                            }
                            iMapUpdateDrawing.FinishUpdateDrawing();
                        }
                    }
                }
            }

            if (m_offsetReferenceLine != null)
            {
                m_offsetReferenceLine = new SCS900Polyline();
            }

            EventSubscription(false);

            MapManager.GetPlanMap().SetActiveMeasuredLine(null);
            m_line = null;
            m_measuredPoints.Clear();
            ResetMeasureLine();

            RangeOffSetButtons(); // offset

            m_closeOnCompletion = false;
            m_bMeasurePoint = false;
            // Each new line starts with curve-point entry off, and the curve toggle button further
            // down is released and reset to match.
            m_bMeasureCurvePoint = false;
            m_parameterDialogWasShown = false;
            m_FXLParameterDialogWasShown = false;  //让框请求重新刷新一个Code的属性
            m_mainForm.SuspendLayout();
            CreateStatusBar();
            if (m_ModeItem != null)
            {
                m_ModeItem.SetMeasureMode(BaseMeasureFeature.m_measureMode, IsGPSConnected());
            }

            EventSubscription(true);
            m_mainForm.ResumeLayout();
            
            if (m_leftToolBar != null)
            {
                // Line-only buttons are added only when they are not already children of the
                // toolbar, so switching again never adds one twice. They are added in this order:
                // select-existing, close, offset, curve.
                if (m_toggleSelectExistingLineButton != null && m_toggleSelectExistingLineButton.ParentControl != m_leftToolBar)
                {
                    m_leftToolBar.AddControl(m_toggleSelectExistingLineButton);
                }

                if (m_closeLineButton != null && m_closeLineButton.ParentControl != m_leftToolBar)
                {
                    m_leftToolBar.AddControl(m_closeLineButton);
                }
                
                if (m_toggleOffsetLineButton != null && m_toggleOffsetLineButton.ParentControl != m_leftToolBar)
                {
                    m_leftToolBar.AddControl(m_toggleOffsetLineButton);
                }
             
                if (m_toggleCurvePointButton != null)
                {
                    if (m_toggleCurvePointButton.ParentControl != m_leftToolBar)
                    {
                        m_leftToolBar.AddControl(m_toggleCurvePointButton);
                    }

                    // The curve toggle is released whether or not it was just added, so a line
                    // begun after a curve-point session starts unpressed.
                    m_toggleCurvePointButton.Pressed = false;

                    //当为曲线点时，默认直线
                    m_changeToggleCurvePointBitmapAction(GetCurveIcon(0));
                }
                // RefreshDisplay runs once, after all buttons have been added, instead of after
                // each AddControl.
                m_leftToolBar.RefreshDisplay();
            }
            SCS900ShapeObjectDB.Instance.GetFxlFile().ResetDefaultCodeAttributes();
            // This method redraws through CurrentMapFrame().Map, while ChangeToPoint redraws the
            // plan map from MapManager.
            CurrentMapFrame().Map.Redraw();

            return this;
        }
        private void SelectFxlCode(NLSmartString fxlCode)
        {
            // The selected code is stored before the buttons are updated.
            SetSelectedFxlCode(fxlCode);
            foreach (var p in m_FXLFavoriteButtons)
            {
                // A favourite button is pressed only when its text equals a non-empty code, and
                // every other button is released. For example, selecting a code matching one
                // button's text presses that button, and passing an empty code releases them all.
                if (p.Text == fxlCode && !fxlCode.IsEmpty())
                {
                    p.Pressed = true;
                }
                else
                {
                    p.Pressed = false;
                }
            }
            if (fxlCode.IsEmpty())
            {
                // With an empty code, the FXL file's code attribute is also set to an empty
                // string, so no code attributes stay active.
                SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute("");
            }
        }
        #endregion

        #endregion
    }
}
