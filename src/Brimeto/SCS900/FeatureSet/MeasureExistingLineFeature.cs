/*
 * Resumes measuring an existing job line, which is taken from GlobalData.NewMeasureLine or looked
 * up by the last saved line name. Activate first applies the line's FXL code through
 * ApplyLineFxlCode, then loads the line's points into m_measuredPoints and, for a closed line,
 * rebuilds it as an open polyline before handing off to the base measuring mode.
 * GetLinePointSubType then supplies the point subtype for new points: the subtype of the line's
 * first point, or the saved workflow setting when no points exist. FeatureID reports
 * MeasureLineFeature, which is also recorded as the last measure feature type once activation
 * succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Common;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
  internal class MeasureExistingLineFeature : MeasureFXLMapFeature
  {
    /// <summary>
    /// Passes false to the base MeasureFXLMapFeature constructor.
    /// </summary>
    public MeasureExistingLineFeature()
      : base(false)
    {
    }

    public override bool Activate(IFeature pPreviousMode)
    {
      // When the previous mode is also an FXL measuring mode, the existing-line choice and its
      // list are carried over so they survive the mode switch.
      MeasureFXLMapFeature measureFxlMapFeature = pPreviousMode as MeasureFXLMapFeature;
      if (measureFxlMapFeature != null)
      {
        this.m_bChooseExistingLine = ((MeasureFXLMapFeature) pPreviousMode).m_bChooseExistingLine;
        this.m_existingLines = ((MeasureFXLMapFeature) pPreviousMode).m_existingLines;
      }
      if (!this.EnsureJobOpen())
        return false;
      // A pending new line takes priority, and its description is stored as the last line name so
      // that a later activation with no pending line can find it again by name.
      if (GlobalData.NewMeasureLine != null)
      {
        this.m_line = GlobalData.NewMeasureLine;
        WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (SaveObjectWorkflowArgs));
        workflowArgsQuickModifier.SetValue((Param) SaveObjectWorkflowArgs.LastLineName, (NLSmartString) NLSmartString.FromFixedText((string) ((IGCShapeObject) this.m_line)[PolylineAttributes.Description]));
      }
      else if (((Param) SaveObjectWorkflowArgs.LastLineName).IsValid)
        this.m_line = SCS900ShapeObjectDB.Instance.GetLineByName(SaveObjectWorkflowArgs.LastLineName.StringValue);
      // A null line, a cancelled or failed code choice, or a line without a data group stops
      // activation here, before any points are loaded.
      if (!this.ApplyLineFxlCode(this.m_line))
        return false;
      // Coming from the surface line feature skips loading the points and rebuilding the line.
      if (pPreviousMode.FeatureID != FEATURE_TYPE.SurfaceLineFeature)
      {
        jobDataGroup dataGroup = (jobDataGroup) ((IGCShapeObject) this.m_line)[PolylineAttributes.DataGroup];
        int closedIndicator = ((IGCReadonlyPolyline) this.m_line).Closed ? 1 : 0;
        // For a closed line the final point is not read. For example, with PointCount 5 a closed
        // line reads keys 0 to 3 and an open line reads keys 0 to 4.
        int index1 = closedIndicator != 0 ? ((IGCReadonlyPolyline) this.m_line).PointCount - 2 : ((IGCReadonlyPolyline) this.m_line).PointCount - 1;
        for (int key = 0; key <= index1; ++key)
        {
          IGCPoint pointByCoord = ((IGCReadonlyPolyline) this.m_line).GetPoint(key);
          // If a point can't be read from the line, the point named by the line's first-point
          // attribute is added in its place.
          if (pointByCoord == null)
            pointByCoord = SCS900ShapeObjectDB.Instance.GetPointByName(((IGCShapeObject) this.m_line)[PolylineAttributes.FirstPointName].ToString());
          this.m_measuredPoints.Add(pointByCoord);
        }
        // New points measured on this line reuse the record subtype of its first point, which
        // GetLinePointSubType returns while m_measuredPoints is not empty.
        this.m_pointSubTypeForExistingLine = (((IGCShapeObject) this.m_measuredPoints[0])[PointAttributes.RecordType] as JOB_POINT_RECORD_TYPE).ePointRecSubType;
        if (((IGCReadonlyPolyline) this.m_line).Closed)
        {
          // The rebuilt line is left open, and this flag records that the line was closed when it
          // was loaded.
          this.m_closeOnCompletion = true;
          IGCMapBatchedUpdateDrawing batchedUpdateDrawing = MapManager.GetPlanMap().CreateJobUpdator();
          try
          {
            // All map changes for the rebuild are batched in one drawing update, and the finally
            // block disposes the updater even if a step throws.
            batchedUpdateDrawing.StartUpdateDrawing((object) this.CurrentMapFrame());
            // The description and the FXL code name are read before the old polyline is deleted,
            // because they have to be copied onto the replacement.
            string text = (string) ((IGCShapeObject) this.m_line)[PolylineAttributes.Description];
            FxlJobFileHandler fxlJobFileHandler = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
            string fxlCodeName = "";
            if (fxlJobFileHandler != null)
            {
              GCJobPolyline p = this.m_line as GCJobPolyline;
              fxlCodeName = fxlJobFileHandler.ReadCodeNameFromPolyHeaderRecord(p);
            }
            SCS900ShapeObjectDB.Instance.DeleteJobPolyline(this.m_line);
            this.CreateNewLine(out this.m_line, dataGroup, this.m_measuredPoints[0].Name);
            // Joins each measured point to the one before it. With 4 points this adds the segments
            // 0 to 1, 1 to 2 and 2 to 3, and no closing segment.
            for (int index2 = 1; index2 < this.m_measuredPoints.Count; ++index2)
            {
              this.m_line.AddSegment((IGCSegment) SCS900ShapeObjectDB.Instance.CreateLineSegment(this.m_line, this.m_measuredPoints[index2 - 1], this.m_measuredPoints[index2], true));
            }
            IShapeAttributeMap shapeAttributeMap = SCS900ShapeObjectDB.Instance.CreateAttributeMap((IGCShapeObject) this.m_line);
            shapeAttributeMap[PolylineAttributes.Description] = (object) text;
            SCS900ShapeObjectDB.Instance.SetAttributeValues((IGCShapeObject) this.m_line, shapeAttributeMap);
            // The code name is copied onto the new header only when a handler exists and the old
            // line had a non-empty code.
            if (!(fxlJobFileHandler == (FxlJobFileHandler) null) && !string.IsNullOrEmpty(fxlCodeName))
            {
              GCJobPolyline polyline = this.m_line as GCJobPolyline;
              fxlJobFileHandler.AddFxlCodeToPolyHeaderRecord(polyline, fxlCodeName);
            }
            batchedUpdateDrawing.FinishUpdateDrawing();
          }
          finally
          {
            if (batchedUpdateDrawing != null)
              batchedUpdateDrawing.Dispose();
          }
        }
      }
      if (this.m_measuredPoints.Count > 0)
      {
        // If the last point of the line is a curve point, the user is asked whether to continue by
        // measuring a curve point. Answering No leaves m_bMeasureCurvePoint unchanged.
        if ((bool) ((IGCShapeObject) ((IEnumerable<IGCPoint>) this.m_measuredPoints).Last<IGCPoint>())[PointAttributes.Curve])
        {
          MessageBoxResultType messageBoxResultType = UIFactory.ShowMessageBox(SCS900Strings.Warning_LineEndWithCurve, MessageBoxType.YesNo);
          if (messageBoxResultType == MessageBoxResultType.Yes)
            this.m_bMeasureCurvePoint = true;
        }
      }
      // The base activation runs only after the line and its points are set up, and the line is
      // drawn and the temporary line refreshed whatever its result.
      bool activated = base.Activate(pPreviousMode);
      MapManager.GetPlanMap().DrawLineImmediately(this.m_line);
      this.UpdateTempLine((NLLocation) null);
      if (activated)
        GlobalData.lastMeasureFeatureType = FEATURE_TYPE.MeasureLineFeature;
      return activated;
    }

    protected override jobPointSubType GetLinePointSubType()
    {
      // With no points loaded, the subtype is taken from the saved LinePointSubType setting and
      // cached in the same field.
      if (this.m_measuredPoints.Count == 0)
      {
        this.m_pointSubTypeForExistingLine = (jobPointSubType) SaveObjectWorkflowArgs.LinePointSubType.IntValue;
      }
      return this.m_pointSubTypeForExistingLine;
    }

    public override FEATURE_TYPE FeatureID
    {
      get
      {
        return FEATURE_TYPE.MeasureLineFeature;
      }
    }

    /// <summary>
    /// Makes the line's FXL code the active selection and code attribute, and returns false if
    /// activation should stop. When the code in the line header is missing from the FXL file, the
    /// user is asked to choose: Cancel aborts, Yes runs the FXL code workflow to pick a
    /// replacement, and No clears the code. When the header has no code, the selection and the
    /// attribute are cleared. Lines with no FXL handler skip straight to the data group check.
    /// </summary>
    private bool ApplyLineFxlCode(IGCPolyline line)
    {
      if (line == null)
        return false;
      FxlJobFileHandler fxlJobFileHandler = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
      if (fxlJobFileHandler != null)
      {
        GCJobPolyline polyline = line as GCJobPolyline;
        string fxlCode = fxlJobFileHandler.ReadCodeNameFromPolyHeaderRecord(polyline);
        if (!string.IsNullOrEmpty(fxlCode))
        {
          FxlCode pFxlCode;
          if (SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(fxlCode, out pFxlCode))
          {
            // The selected code is written only when it differs from the line's code, which avoids
            // an extra workflow argument update.
            if (((Param) FxlFavoriteEditWorkflowArgs.GetSelectedCode()).Value.ToString() != fxlCode)
            {
              WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (FxlFavoriteEditWorkflowArgs));
              workflowArgsQuickModifier.SetValue((Param) FxlFavoriteEditWorkflowArgs.GetSelectedCode(), (NLSmartString) NLSmartString.FromFixedText(fxlCode));
            }
            pFxlCode.IsCodeInSurface();
            pFxlCode.IsPointFeatureCode();
            this.UpdateFxlCodeTypeInSettings(pFxlCode);
            SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute(fxlCode);
            return true;
          }
          // The message is formatted with the text of the No button.
          NLSmartString text = SCS900Strings.Warning_FxlCodeForLineDoesNotExistFormat(SCS900Strings.Btn_No);
          MessageBoxResultType messageBoxResultType = UIFactory.ShowMessageBox(text, MessageBoxType.YesNoCancel);
          if (messageBoxResultType == MessageBoxResultType.Cancel)
            return false;
          if (messageBoxResultType == MessageBoxResultType.Yes)
          {
            IWorkflow pWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_FXL_CODE);
            // Three arguments are set before the code selection workflow runs, and two of them are
            // reset to null afterwards whether or not it succeeded.
            pWorkflow.Args.SetData(XorStringDecoder.Decode("", 58757), (object) true);
            pWorkflow.Args.SetData(XorStringDecoder.Decode("", 58207), (object) true);
            pWorkflow.Args.SetData(XorStringDecoder.Decode("", 58483), (object) false);
            bool executed = this.ExecuteWorkflow(pWorkflow);
            pWorkflow.Args.SetData(XorStringDecoder.Decode("", 58207), (object) null);
            pWorkflow.Args.SetData(XorStringDecoder.Decode("", 58483), (object) null);
            if (!executed)
              return false;
            // Stops with false when the workflow returns no code, an empty code, or a code that
            // the FXL file doesn't contain.
            object data = pWorkflow.Args.GetData(XorStringDecoder.Decode("", 63529));
            NLSmartString nlSmartString = NLSmartString.Empty;
            string aStr = "";
            if (data != null)
            {
              aStr = (string) data;
              nlSmartString = NLSmartString.FromFixedText(aStr);
            }
            if (nlSmartString.IsEmpty())
              return false;
            FxlCode pFxlCode1;
            if (!SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(nlSmartString.ToString(), out pFxlCode1))
              return false;
            if (((Param) FxlFavoriteEditWorkflowArgs.GetSelectedCode()).Value.ToString() != aStr)
            {
              WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (FxlFavoriteEditWorkflowArgs));
              workflowArgsQuickModifier.SetValue((Param) FxlFavoriteEditWorkflowArgs.GetSelectedCode(), (NLSmartString) NLSmartString.FromFixedText(aStr));
            }
            this.UpdateFxlCodeTypeInSettings(pFxlCode1);
            SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute(aStr);
            // The chosen code is written into the line header, and the data group is recomputed
            // from it: a surface code gives SurfaceArea for a closed line and SurfaceLine for an
            // open one, and any other code gives Line.
            fxlJobFileHandler.AddFxlCodeToPolyHeaderRecord(polyline, pFxlCode1.GetCodeName());
            jobDataGroup dataGroup;
            if (pFxlCode1.IsCodeInSurface())
              dataGroup = polyline.Closed ? jobDataGroup.SurfaceArea : jobDataGroup.SurfaceLine;
            else
              dataGroup = jobDataGroup.Line;
            SCS900ShapeObjectDB.Instance.SetAttributeValue((IGCShapeObject) polyline, PolylineAttributes.DataGroup, (object) dataGroup);
            return true;
          }
          // Answering No removes the code from the header and clears both the selected code and
          // the code attribute, then goes on to the data group check.
          fxlJobFileHandler.AddFxlCodeToPolyHeaderRecord(polyline, "");
          WorkflowArgsQuickModifier workflowArgsQuickModifier1 = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (FxlFavoriteEditWorkflowArgs));
          workflowArgsQuickModifier1.SetValue((Param) FxlFavoriteEditWorkflowArgs.GetSelectedCode(), (NLSmartString) NLSmartString.Empty);
          SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute("");
        }
        else
        {
          WorkflowArgsQuickModifier workflowArgsQuickModifier3 = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (FxlFavoriteEditWorkflowArgs));
          workflowArgsQuickModifier3.SetValue((Param) FxlFavoriteEditWorkflowArgs.GetSelectedCode(), (NLSmartString) NLSmartString.Empty);
          SCS900ShapeObjectDB.Instance.GetFxlFile().SetCodeAttribute("");
        }
      }
      // A line without a data group can't be measured, so activation fails.
      if ((object) ((IGCShapeObject) line)[PolylineAttributes.DataGroup] == null)
        return false;
      jobDataGroup lineDataGroup = (jobDataGroup) ((IGCShapeObject) line)[PolylineAttributes.DataGroup];
      WorkflowArgsQuickModifier workflowArgsQuickModifier2 = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof (SaveObjectWorkflowArgs));
      // Any data group other than Line, such as SurfaceLine or SurfaceArea, marks the saved
      // settings as a surface line.
      workflowArgsQuickModifier2.SetBoolValue(SaveObjectWorkflowArgs.IsSurfaceLine, lineDataGroup != jobDataGroup.Line);
      return true;
    }
  }
}
