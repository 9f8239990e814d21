/*
 * Shows the object-choice dialog for a measuring feature and then switches the measured object to
 * a point, a new line or an existing line. The choice is made when measurement starts or while it
 * is under way. DisplayObjectChoice runs save-point, save-line and FXL attribute workflows, whose
 * settings live in the static SaveObjectWorkflowArgs and FxlFavoriteEditWorkflowArgs. It then
 * branches on the LastObjectType those workflows leave behind. The flags
 * m_parameterDialogWasShown, m_FXLParameterDialogWasShown and m_bResetFxlCodeAfterSaving carry
 * state between calls and decide whether a dialog is shown again. Activate, ActivateAlignment and
 * Deactivate tie the current line m_line to the plan map.
 */
using System;
using System.Linq;

using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Calculation;
using Brimeto.SCS900.FeatureSet.FeatureGraphic;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.UI;
using System.Windows.Forms;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Navigation;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.MapObject;
using Brimeto.SCS900.Framework.Geometry;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.FeatureSet.FeatureEdit;
using Brimeto.SCS900.Driver.GPS.WorkflowMeasureMethodArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class MeasureFXLMapFeature : MeasurePointFeature
    {
        // guards the offset reference line while it is rebuilt
        private readonly object abs = new object();

        /// <summary>
        /// 测量中弹出参数设置对话框 (the switch-to-stakeout button is the dialog's own)
        /// </summary>
        /// <returns>true: OK; false: Cancel</returns>
        protected bool DisplayObjectChoice(bool bInMeasuring = true, bool showSwitchStakeoutButton = false)
        {
            // Through a delegate: a direct call binds to this overload again and never returns.
            System.Func<bool, bool> choice = DisplayObjectChoice;
            // The single-argument override's result is returned unchanged, so true still means OK
            // and false means Cancel.
            return choice(bInMeasuring);
        }

        /// <summary>
        /// 弹出参数设置对话框
        /// </summary>
        /// <returns>true: OK; false: Cancel</returns>
        protected override bool DisplayObjectChoice(bool bInMeasuring)
        {
            // Point mode is handled entirely inside this block, and every path in it returns, so
            // the line logic below runs only when m_bMeasurePoint is false.
            if (m_bMeasurePoint)
            {
                // While measuring with a current FXL code that has supported attributes, only the
                // FXL save-point workflow runs. The object and code selection is skipped, but the
                // object switch further down still acts on the stored LastObjectType.
                if (bInMeasuring &&
                    (SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null) &&
                    (SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute.GetSupportedAttributeCount() > 0))
                {
                    IWorkflow wfSaveAttributes = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_FXL_SAVE_POINT);
                    // Cancelling returns false before any flag is set or any object switch
                    // happens.
                    if (!ExecuteWorkflow(wfSaveAttributes))
                    {
                        return false;
                    }
                    m_FXLParameterDialogWasShown = true;
                }
                else
                {
                    // 对象选择值需要根据选择的下拉菜单类型进行更改
                    bool showOnlyCurrentType = bInMeasuring ||
                    (!GCDocumentManager.Instance.Application.VerifyLicensedForModule(SCS900AppModules.Measure) &&
                    String.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "GEO 160") == 0);

                    // The quick modifier writes into the shared SaveObjectWorkflowArgs.
                    // showOnlyCurrentType is true while measuring, and also on the platform
                    // matched by the string compare when the Measure module is not licensed.
                    WorkflowArgsQuickModifier workflowArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
                    workflowArgs.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, showOnlyCurrentType);
                    // Records whether no favourite code was selected before the dialog opens; this
                    // flag later decides whether attributes are edited.
                    if (FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value.IsEmpty())
                    {
                        m_bResetFxlCodeAfterSaving = true;
                    }
                    else
                    {
                        m_bResetFxlCodeAfterSaving = false;
                    }

                    IWorkflow wfSavePoint = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_SAVE_POINT);
                    workflowArgs.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, false);
                    // A point-name suffix is passed to the dialog only when a reference point
                    // exists.
                    if (m_referencePoint != null)
                    {
                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Formatter3_Zero);
                        wfSavePoint.Args.SetData(SaveObjectWorkflowArgs.PointNameSuffix, GetPointNameSuffix());
                    }
                    // Cancelling the save-point dialog returns false with no object switch.
                    if (!ExecuteWorkflow(wfSavePoint))
                    {
                        return false;
                    }
                    // The selection is checked again after the dialog. An empty selection is
                    // reset; otherwise the flag from before the dialog applies, so the path below
                    // is taken only when a code was picked where none had been selected.
                    if (FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value.IsEmpty())
                    {
                        ResetSelectedFxlCode();
                    }
                    else
                    {
                        if (m_bResetFxlCodeAfterSaving)
                        {
                            // For a point the flag follows ShowEveryTimePoint; for either line
                            // type it stays true.
                            if (SaveObjectWorkflowArgs.LastObjectType.IntValue == (int)LASTOBJECTTYPE.POINT)
                            {
                                m_bResetFxlCodeAfterSaving = SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue;
                            }
                        }
                        if (m_bResetFxlCodeAfterSaving)
                        {
                            // Attribute editing happens only while measuring. The selected code's
                            // string must resolve to a code in the FXL file; if it does not, the
                            // selection and flag are cleared and false is returned.
                            if (bInMeasuring)
                            {
                                FxlCode code;
                                if (!SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(FxlFavoriteEditWorkflowArgs.GetSelectedCode().StringValue, out code))
                                {
                                    ResetSelectedFxlCode();
                                    m_bResetFxlCodeAfterSaving = false;
                                    return false;
                                }
                                // The editor runs only for codes with supported attributes, and it
                                // is given the FXL file's CurrentCodeAttribute rather than the
                                // code just found.
                                if (code.GetSupportedAttributeCount() > 0)
                                {
                                    workflowArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
                                    workflowArgs.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
                                    FxlCodeAttribute attribute = SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute;
                                    wfSavePoint = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_FXL_EDIT_ATTRIBUTE);
                                    wfSavePoint.Args.SetData(WorkflowArgsDefinition.FxlAttribute, attribute);
                                    // Cancelling the attribute editor undoes the code selection as
                                    // well, so no half-chosen code remains.
                                    if (!ExecuteWorkflow(wfSavePoint))
                                    {
                                        ResetSelectedFxlCode();
                                        m_bResetFxlCodeAfterSaving = false;
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                // The switch acts on whatever type the dialog left in LastObjectType; any other
                // value leaves changedShapeObject null. Each handler receives !bInMeasuring.
                int objType = SaveObjectWorkflowArgs.LastObjectType.IntValue;
                IFeature changedShapeObject = null;
                if (objType == (int)LASTOBJECTTYPE.POINT)
                {
                    changedShapeObject = onChangeToPoint(!bInMeasuring);
                }
                else if (objType == (int)LASTOBJECTTYPE.NEWLINE)
                {
                    changedShapeObject = onChangeToNewLine(!bInMeasuring);
                }
                else if (objType == (int)LASTOBJECTTYPE.EXISTINGLINE)
                {
                    changedShapeObject = onChangeToExistingLine(!bInMeasuring);
                }
                // Outside measuring, when the switch keeps this feature, dismissal is posted with
                // BeginInvoke so it runs after this call returns. This path returns before
                // m_parameterDialogWasShown is set.
                if (!bInMeasuring && changedShapeObject == this)
                {
                    UIFactory.GetActiveForm().BeginInvoke((Action)DismissObjectChoice);
                    return true;
                }
                else
                {
                    // The feature switched to is marked as having shown its dialog, and both FXL
                    // measure feature types copy CloseOnCompletion from the dialog.
                    if (changedShapeObject != null)
                    {
                        if (changedShapeObject is MeasurePointFeature)
                        {
                            ((MeasurePointFeature)changedShapeObject).m_parameterDialogWasShown = true;
                        }
                        if (changedShapeObject is MeasureFXLMapFeature)
                        {
                            ((MeasureFXLMapFeature)changedShapeObject).m_closeOnCompletion = SaveObjectWorkflowArgs.CloseOnCompletion.BoolValue;
                        }
                        if (changedShapeObject is MeasureFXLNoMapFeature)
                        {
                            ((MeasureFXLNoMapFeature)changedShapeObject).m_closeOnCompletion = SaveObjectWorkflowArgs.CloseOnCompletion.BoolValue;
                        }
                    }
                }

                m_parameterDialogWasShown = true;
                return true;
            }

            // True when no point has been measured on the line yet.
            bool noLinesInMeasuringLine = m_measuredPoints.Count() == 0;
            if (bInMeasuring)
            {
                // While measuring with an attributed current code, only the save-line workflow may
                // run, and the method returns without any object switch.
                if ((SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null) &&
                    (SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute.GetSupportedAttributeCount() > 0))
                {
                    IWorkflow wfSaveLine = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_SAVE_LINE);
                    wfSaveLine.Args.SetData(WorkflowArgsDefinition.NowHasNoValidPoltline, noLinesInMeasuringLine);
                    // The dialog is shown when no points exist yet, when ShowEveryTimeLine is set,
                    // or when either shown flag is still false. Otherwise it is skipped and the
                    // call still succeeds.
                    if (noLinesInMeasuringLine || SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue ||
                        !(m_parameterDialogWasShown && m_FXLParameterDialogWasShown))
                    {
                        if (!ExecuteWorkflow(wfSaveLine))
                        {
                            return false;
                        }
                        m_FXLParameterDialogWasShown = true;
                    }
                    return FinishObjectChoice(bInMeasuring);
                }
            }

            // DisableForLine is set only when measuring a line that already has points, which
            // stops the line type from being changed mid-line.
            WorkflowArgsQuickModifier workflowArgsMapFxl = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs));
            workflowArgsMapFxl.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, bInMeasuring);
            workflowArgsMapFxl.SetBoolValue(SaveObjectWorkflowArgs.DisableForLine, bInMeasuring && m_measuredPoints.Count > 0);
            // Same rule as the point path: an empty selection before the dialog means attributes
            // may be edited afterwards.
            if (FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value.IsEmpty())
            {
                m_bResetFxlCodeAfterSaving = true;
            }
            else
            {
                m_bResetFxlCodeAfterSaving = false;
            }

            // These three values keep the existing-line settings so they can be restored after the
            // dialog.
            bool setAlignmemtData = false;
            jobPointSubType lastLineSubType = jobPointSubType.JOB_PT_ROUTELINE;
            NLSmartString saveSmartString = SaveObjectWorkflowArgs.LastLineName.Value;
            if (SaveObjectWorkflowArgs.ShowOnlyCurrentType.BoolValue)
            {
                if (SaveObjectWorkflowArgs.DisableForLine.BoolValue)
                {
                    // While an existing line is being extended, the dialog is shown it as a new
                    // line named after m_line's description. The original settings are put back
                    // after the workflow.
                    if (SaveObjectWorkflowArgs.LastObjectType.IntValue == (int)LASTOBJECTTYPE.EXISTINGLINE)
                    {
                        setAlignmemtData = true;
                        workflowArgsMapFxl.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, (int)LASTOBJECTTYPE.NEWLINE);
                        workflowArgsMapFxl.SetValue(SaveObjectWorkflowArgs.LastLineName,
                                                    NLSmartString.FromFixedText(((IGCShapeObject)m_line)[PolylineAttributes.Description].ToString()));
                        jobPointSubType jobPointType;
                        // m_line must hold at least one point whose RecordType attribute is a
                        // JOB_POINT_RECORD_TYPE; the as cast gives null otherwise and the member
                        // access throws.
                        jobPointType = (((IGCPoint)(m_line.GetPoint(0)))[PointAttributes.RecordType] as JOB_POINT_RECORD_TYPE).ePointRecSubType;
                        if (jobPointType != jobPointSubType.JOB_PT_ROAD_EDGE &&
                            jobPointType != jobPointSubType.JOB_PT_ROAD_ALG &&
                            jobPointType != jobPointSubType.JOB_PT_ROAD_CL &&
                            jobPointType != jobPointSubType.JOB_PT_ROAD_SHOULDER &&
                            jobPointType != jobPointSubType.JOB_PT_ROUTELINE)
                        {
                            // Any subtype outside the four road types and ROUTELINE falls back to
                            // ROUTELINE; a road centreline, for example, keeps JOB_PT_ROAD_CL.
                            jobPointType = jobPointSubType.JOB_PT_ROUTELINE;
                        }

                        // The previous subtype is read before it is overwritten on the next line,
                        // so the restore below has the original value.
                        lastLineSubType = (jobPointSubType)SaveObjectWorkflowArgs.LinePointSubType.IntValue;
                        workflowArgsMapFxl.SetIntValue(SaveObjectWorkflowArgs.LinePointSubType, (int)jobPointType);
                    }
                }
            }


            IWorkflow wfSavePointMapFxl = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_SAVE_POINT);
            workflowArgsMapFxl.SetBoolValue(SaveObjectWorkflowArgs.ShowOnlyCurrentType, false);
            // Starts as true so that skipping the dialog counts as success.
            bool saved = true;

            // Outside measuring the dialog always runs. While measuring it runs only when no
            // points exist yet or ShowEveryTimeLine is set. With a non-null CurrentCodeAttribute
            // it also needs the offset option, because codes with attributes already returned
            // above.
            if (bInMeasuring)
            {
                if (SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute != null)
                {
                    if (StakeoutRoadSettingWorkflowArgs.RoadIsMeasurementOffsetOptionEnabled.BoolValue ||
                        SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute.GetSupportedAttributeCount() > 0)
                    {
                        if (noLinesInMeasuringLine || SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue)
                        {
                            saved = ExecuteWorkflow(wfSavePointMapFxl);
                        }
                    }
                }
                else
                {
                    if (noLinesInMeasuringLine || SaveObjectWorkflowArgs.ShowEveryTimeLine.BoolValue)
                    {
                        saved = ExecuteWorkflow(wfSavePointMapFxl);
                    }
                }
            }
            else
            {
                saved = ExecuteWorkflow(wfSavePointMapFxl);
            }

            // The restore runs before the saved check, so a cancelled dialog does not leave the
            // temporary new-line substitution in the shared arguments.
            workflowArgsMapFxl.SetBoolValue(SaveObjectWorkflowArgs.DisableForLine, false);
            if (setAlignmemtData)
            {
                workflowArgsMapFxl.SetIntValue(SaveObjectWorkflowArgs.LastObjectType, (int)LASTOBJECTTYPE.EXISTINGLINE);
                workflowArgsMapFxl.SetValue(SaveObjectWorkflowArgs.LastLineName, saveSmartString);
                workflowArgsMapFxl.SetIntValue(SaveObjectWorkflowArgs.LinePointSubType, (int)lastLineSubType);
            }
            if (!saved)
            {
                return false;
            }
            // An empty selection is cleared through SelectFxlCode with an empty string here; the
            // point path uses ResetSelectedFxlCode instead.
            if (FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value.IsEmpty())
            {
                SelectFxlCode(NLSmartString.Empty);
            }
            else
            {
                // The reset and attribute-edit rules match the point path: a missing code or a
                // cancelled editor clears the selection and returns false.
                if (m_bResetFxlCodeAfterSaving)
                {
                    if (SaveObjectWorkflowArgs.LastObjectType.IntValue == (int)LASTOBJECTTYPE.POINT)
                    {
                        m_bResetFxlCodeAfterSaving = SaveObjectWorkflowArgs.ShowEveryTimePoint.BoolValue;
                    }
                }
                if (m_bResetFxlCodeAfterSaving)
                {
                    if (bInMeasuring)
                    {
                        FxlCode code;
                        if (!SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(FxlFavoriteEditWorkflowArgs.GetSelectedCode().StringValue, out code))
                        {
                            ResetSelectedFxlCode();
                            m_bResetFxlCodeAfterSaving = false;
                            return false;
                        }
                        if (code.GetSupportedAttributeCount() > 0)
                        {
                            workflowArgsMapFxl = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
                            workflowArgsMapFxl.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);
                            FxlCodeAttribute attribute = SCS900ShapeObjectDB.Instance.GetFxlFile().CurrentCodeAttribute;
                            wfSavePointMapFxl = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WT_FXL_EDIT_ATTRIBUTE);
                            wfSavePointMapFxl.Args.SetData(WorkflowArgsDefinition.FxlAttribute, attribute);
                            if (!ExecuteWorkflow(wfSavePointMapFxl))
                            {
                                ResetSelectedFxlCode();
                                m_bResetFxlCodeAfterSaving = false;
                                return false;
                            }
                        }
                    }
                }
            }

            // Points and new lines use ChangeToPoint and ChangeToNewLine here, while an existing
            // line uses the same onChangeToExistingLine as the point path.
            int lastObjectType = SaveObjectWorkflowArgs.LastObjectType.IntValue;
            IFeature changedFeature = null;
            if (lastObjectType == (int)LASTOBJECTTYPE.POINT)
            {
                changedFeature = ChangeToPoint(!bInMeasuring);
            }
            else if (lastObjectType == (int)LASTOBJECTTYPE.NEWLINE)
            {
                changedFeature = ChangeToNewLine(!bInMeasuring);
            }
            else if (lastObjectType == (int)LASTOBJECTTYPE.EXISTINGLINE)
            {
                changedFeature = onChangeToExistingLine(!bInMeasuring);
            }
            // Another feature is marked as having shown its dialog. When this feature is kept, it
            // takes CloseOnCompletion from the dialog instead.
            if (changedFeature != null)
            {
                if (changedFeature != this)
                {
                    if (changedFeature is MeasurePointFeature)
                    {
                        ((MeasurePointFeature)changedFeature).m_parameterDialogWasShown = true;
                    }
                }
                else if (!m_bMeasurePoint)
                {
                    m_closeOnCompletion = SaveObjectWorkflowArgs.CloseOnCompletion.BoolValue;
                }
            }
            return FinishObjectChoice(bInMeasuring);
        }

        /// <summary>
        /// Outside measuring, with a code selected, both shown flags are cleared, so the next
        /// measurement shows the dialogs again through the check before the save-line workflow.
        /// Otherwise only m_parameterDialogWasShown is set. The method always returns true.
        /// </summary>
        private bool FinishObjectChoice(bool bInMeasuring)
        {
            if (!bInMeasuring && !FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value.IsEmpty())
            {
                m_parameterDialogWasShown = false;
                m_FXLParameterDialogWasShown = false;
            }
            else
            {
                m_parameterDialogWasShown = true;
            }
            return true;
        }

        /// <summary>
        /// If base activation fails, false is returned before the map or GlobalData is touched. On
        /// success the current line becomes the map's active measured line and FeatureID is stored
        /// as the last measure feature type.
        /// </summary>
        public override bool Activate(IFeature pPreviousMode)
        {
            if (!base.Activate(pPreviousMode))
            {
                return false;
            }

            if (m_line != null)
            {
                MapManager.GetPlanMap().SetActiveMeasuredLine(m_line);
            }

            GlobalData.lastMeasureFeatureType = FeatureID;
            return true;
        }

        /// <summary>
        /// Does the same map registration as Activate and also draws the line at once; it does
        /// nothing when there is no line.
        /// </summary>
        public void ActivateAlignment()
        {
            if (m_line != null)
            {
                MapManager.GetPlanMap().SetActiveMeasuredLine(m_line);

                MapManager.GetPlanMap().DrawLineImmediately(m_line);
            }
        }

        /// <summary>
        /// The active line is cleared and the offset line is folded back into the measured points
        /// before the temporary objects are removed. If a map frame exists, its temporary objects
        /// are redrawn with an empty rectangle, and base deactivation runs last.
        /// </summary>
        public override bool Deactivate(bool bFromWorkflow)
        {
            MapManager.GetPlanMap().SetActiveMeasuredLine(null);
            UpdateMeasuredPointsFromOffsetLine();
            RemoveTempObjects();
            if (_currentMapFrame != null)
            {
                _currentMapFrame.Map.RedrawTemporaryObjects(new System.Drawing.Rectangle(), false);
            }
            return base.Deactivate(bFromWorkflow);
        }
    }
}
