/*
 * Gives an FXL code to the shape held in Shape and, where there is one, to its partner line on
 * Owner. It opens the rapid point dialog workflow with the shape's current code and line flag,
 * then reads back the chosen code and looks it up in the FXL file. A non-surface code is refused
 * for a non-survey job line with a segment that crosses another line. It then writes the code and
 * data group into the header records inside one batched map update, optionally recodes every
 * point, and finally makes the code the selected favourite and the default attribute.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Driver.GPS;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Testing.API;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.ProData;

namespace Brimeto.SCS900.FeatureSet
{
    public partial class MeasureFXLMapFeature: MeasurePointFeature
    {
		private sealed partial class ApplyCodeContext
		{
			public void ApplyFxlCode()
			{
				IGCShapeObject shapeObject = Owner.m_line;
				// The partner is the saved offset reference line when Shape is Owner.m_line, and
				// Owner.m_line itself for any other shape.
				if (Shape == (object)Owner.m_line)
					shapeObject = Owner.m_savedOffsetRefLine;
				FxlJobFileHandler fxlFileHandler = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;
				string codeName;

				IWorkflow specificWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.RapidPointDialogWorkflow);

				specificWorkflow.Args.SetData(XorStringDecoder.Decode("", 58757), true);

				// Only job polylines carry a code in their header record; any other shape opens
				// the dialog with an empty code.
				if (Shape is GCJobPolyline)
					codeName = fxlFileHandler.ReadCodeNameFromPolyHeaderRecord(Shape as GCJobPolyline);
				else
					codeName = "";

				specificWorkflow.Args.SetData(WorkflowArgsField.FeatureCode, codeName);

				// The fix-line flag is true for any IGCPolyline and false for points.
				if (!(Shape is IGCPolyline))
					specificWorkflow.Args.SetData(WorkflowArgsField.IsFixLine, false);
				else
					specificWorkflow.Args.SetData(WorkflowArgsField.IsFixLine, true);

				specificWorkflow.Args.SetData(XorStringDecoder.Decode("", 58483), true);

				bool workflowResult = Owner.ExecuteWorkflow(specificWorkflow);

				// These keys are cleared before the result is checked, so they are cleared after a
				// cancelled dialog as well.
				specificWorkflow.Args.SetData(WorkflowArgsField.IsFixLine, null);
				specificWorkflow.Args.SetData(XorStringDecoder.Decode("", 58483), null);

				if (!workflowResult)
					return;

				// A missing or empty code, or one the FXL file cannot find, ends the method with
				// nothing written.
				object o = specificWorkflow.Args.GetData(WorkflowArgsField.FeatureCode);
				NLSmartString featureCode = NLSmartString.Empty;
				if (o != null)
				{
					string featureCodeText = (string)o;
					featureCode = NLSmartString.FromFixedText(featureCodeText);
				}

				if (featureCode.IsEmpty())
					return;

				FxlCode theCode;
				if (!SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(featureCode.ToString(), out theCode))
					return;
				// Attributes edited in the dialog win; without them the code's own defaults are
				// used.
				FxlCodeAttribute attr = (FxlCodeAttribute)specificWorkflow.Args.GetData(WorkflowArgsField.FXLCodeProperties);
				if (attr == null)
					attr = new FxlCodeAttribute(theCode);

				if (Shape is GCJobPolyline)
				{
					GCJobPolyline line = Shape as GCJobPolyline;
					// A segment is refused when SegmentLinesCrossed is true and
					// SegmentSelfLinesCrossed is false. The first such segment shows the warning
					// and returns before any record is changed.
					if (!line.IsJobSurveyData())
						if (!attr.GetFxlCode().IsCodeInSurface())
						{
							int segmentNum = line.SegmentCount;

							for (int ii = 0; ii < segmentNum; ii++)
							{
								IGCSegment segment = line.GetSegment(ii);
								if (!SCS900ShapeObjectDB.Instance.SegmentLinesCrossed(segment.Point1.Location, segment.Point2.Location)
									|| SCS900ShapeObjectDB.Instance.SegmentSelfLinesCrossed(segment.Point1.Location, segment.Point2.Location, line))
									continue;
								Owner.UIFactory.ShowInfoMessage(SCS900Strings.Wanrning_LineXLine_bad_For_FXL);
								return;
							}
						}
					// The same crossing check runs on the partner line, so both lines must pass
					// before either is coded.
					if (shapeObject != null)
					{
						GCJobPolyline offsettedLine = shapeObject as GCJobPolyline;
						if (!offsettedLine.IsJobSurveyData())
							if (!attr.GetFxlCode().IsCodeInSurface())
							{
								int segmentNum1 = offsettedLine.SegmentCount;

								for (int ii = 0; ii < segmentNum1; ii++)
								{
									IGCSegment segment = offsettedLine.GetSegment(ii);
									if (!SCS900ShapeObjectDB.Instance.SegmentLinesCrossed(segment.Point1.Location, segment.Point2.Location)
										|| SCS900ShapeObjectDB.Instance.SegmentSelfLinesCrossed(segment.Point1.Location, segment.Point2.Location, offsettedLine))
										continue;
									Owner.UIFactory.ShowInfoMessage(SCS900Strings.Wanrning_LineXLine_bad_For_FXL);
									return;
								}
							}
					}
				}

				bool applyThisCodeToAnyExistingFxlLine = false;
				IGCPolyline codedPolyline = null;
				IGCPolyline codedPolylineOffsetLine = null;
				
				// Only Yes recodes the existing points. No and Cancel both still code the line
				// header records below.
				MessageBoxResultType applyCodeAnswer = Owner.UIFactory.ShowMessageBox(
																	SCS900Strings.Warning_ApplyCodeToAllPointsFormat(featureCode), 
																	MessageBoxType.YesNoCancelMessageBox
																);
				if (applyCodeAnswer == MessageBoxResultType.Yes)
				{
					applyThisCodeToAnyExistingFxlLine = true;
					codedPolyline = Shape as IGCPolyline;
					codedPolylineOffsetLine = shapeObject as IGCPolyline;
				}

				// All record and attribute edits happen between Start and FinishUpdateDrawing. The
				// finally disposes the updater even when an edit throws.
				IGCMapBatchedUpdateDrawing drawingUpdateService = Owner.MapManager.GetPlanMap().CreateJobUpdator();
				try
				{
					drawingUpdateService.StartUpdateDrawing();
						
					if (Shape is IGCPolyline)
					{
						GCJobPolyline planLine = Shape as GCJobPolyline;

						fxlFileHandler.AddFxlCodeToPolyHeaderRecord(planLine, theCode.GetCodeName());
							
						// The data group keeps its stored value, or SURPATH when none is stored. A
						// non-surface code replaces it: for example, a closed line becomes FXPAREC
						// and an open one FXLREC.
						object objDataGroup = planLine[PolylineAttributes.DataGroup];
						jobDataGroup dataGrp = jobDataGroup.SURPATH;
						if (objDataGroup != null)
							dataGrp = (jobDataGroup)objDataGroup;
						if (!theCode.IsCodeInSurface())
							if (planLine.Closed)
								dataGrp = jobDataGroup.FXPAREC;
							else
								dataGrp=jobDataGroup.FXLREC; 

						SCS900ShapeObjectDB.Instance.SetAttributeValue(planLine, PolylineAttributes.DataGroup, dataGrp);
					}

					if (shapeObject is IGCPolyline)
					{
						GCJobPolyline offsetPlanLine = shapeObject as GCJobPolyline;
						fxlFileHandler.AddFxlCodeToPolyHeaderRecord(offsetPlanLine, theCode.GetCodeName());
							
						object objDataGroup = offsetPlanLine[PolylineAttributes.DataGroup];
						jobDataGroup dataGrp = jobDataGroup.SURPATH;
						if (objDataGroup != null)
							dataGrp = (jobDataGroup)objDataGroup;
						if (!theCode.IsCodeInSurface())
							if (offsetPlanLine.Closed)
								dataGrp = jobDataGroup.FXPAREC;
							else
								dataGrp = jobDataGroup.FXLREC;

						SCS900ShapeObjectDB.Instance.SetAttributeValue(offsetPlanLine, PolylineAttributes.DataGroup, dataGrp); 
					}

					if (applyThisCodeToAnyExistingFxlLine)
					{
						// Each point's record-type load flag is reset before its point record is
						// rewritten with attr.
						for (int i=0; codedPolyline != null && i < codedPolyline.PointCount; ++i)
						{
							IGCPoint point = codedPolyline.GetPoint(i);

							# region Handle deletion of ExtendedPointRecord
								
							GCJobPoint existingPoint = point as GCJobPoint;
							existingPoint.ResetPointRecTypeLoadFlag();
							fxlFileHandler.EditFxlCodeToPointRecord(existingPoint, attr);
								
							#endregion
								
						}
						if (codedPolylineOffsetLine != null)
						{
							for (int i=0; i < codedPolylineOffsetLine.PointCount; ++i)
							{
								IGCPoint point = codedPolylineOffsetLine.GetPoint(i);

								# region Handle deletion of ExtendedPointRecord

								GCJobPoint existingPoint = point as GCJobPoint;
								existingPoint.ResetPointRecTypeLoadFlag();
								fxlFileHandler.EditFxlCodeToPointRecord(existingPoint, attr);

								#endregion

							}
						}
					}
					drawingUpdateService.FinishUpdateDrawing();
				}
				finally
				{
					if (drawingUpdateService != null)
					{
						((IDisposable)drawingUpdateService).Dispose();
					}
				}

				// The code is stored as the favourite selection first, and SelectFxlCode then
				// presses the favourite button whose text matches it.
				WorkflowArgsQuickModifier argsAdapter = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlFavoriteEditWorkflowArgs));
				argsAdapter.SetValue(FxlFavoriteEditWorkflowArgs.GetSelectedCode(), NLSmartString.FromFixedText(theCode.GetCodeName()));
				Owner.SelectFxlCode(FxlFavoriteEditWorkflowArgs.GetSelectedCode().Value);
				
				// The chosen attributes become the FXL file's default, and the current code
				// attribute is rebuilt from that default.
				SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute = attr;
				SCS900ShapeObjectDB.Instance.GetFxlFile().RePopulateCurrentCodeAttribute();
				
				// The point subtype comes from the first measured point, so m_measuredPoints must
				// hold at least one point here.
				Owner.m_pointSubTypeForExistingLine = ((JOB_POINT_RECORD_TYPE)Owner.m_measuredPoints[0][PointAttributes.RecordType]).ePointRecSubType;

				// ChangeToPoint and ChangeToNewLine clear this flag again when the mode changes.
				Owner.m_FXLParameterDialogWasShown = true;

			}
		}
	}
}
