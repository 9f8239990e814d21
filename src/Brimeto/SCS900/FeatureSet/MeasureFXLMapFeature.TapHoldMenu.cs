using System;
using System.Linq;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.JobData;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Map;


namespace Brimeto.SCS900.FeatureSet
{    
    /// <summary>
    /// File-based MapFeature object, used specifically for measuring lines
    /// against FXL files.  This object's main purpose is to take from the 
    /// measurement client StartMeasureFXLLine and EndMeasureFXLLine and 
    /// transform them from NETSRV_MEASURE-like measurment objects into locally
    /// defined IGCPolylines which will be the basis from future measurements.
    /// The project objects that ProDOT has access/memory of during measurement 
    /// will be this IGCPolylines instead of network measurement objects.
    /// </summary>
    public partial class MeasureFXLMapFeature : MeasurePointFeature
    {
        /// <summary>
        /// Override of ProcessTapHold so we can caputure when Edit Attribute is pressed, and instead of
        /// going to the normal Edit Polyline workflow, launches the FXL Attribute Edit Workflowargs
        /// </summary>
        /// <param name="iCode">int of the Tap Hold menu item selected</param>
        /// <param name="shObj">Necessary for calling base PTH method if necessary. If "Edit Attribute" is 
        /// pressed, this value is casted to an IGCPolyline to be edited Selected item in PTH menu.</param>
        /// <param name="locTap">Necessary for calling base PTH method if necessary</param>
        /// <returns>True if the menu item is processed succesfully, else false.</returns>
        protected override bool ProcessTapHold(int iCode, object shObj, NLLocation locTap)
        {
            if (iCode == TapHoldHelper.constSelectFeatureCode)
            {
                if (shObj == m_line || shObj == m_savedOffsetRefLine)
                {
                    UIFactory.GetActiveForm().BeginInvoke(new Action(delegate
                    { 
                        DisplayObjectChoice(false); 
                    }));

                    return true;
                }
            }
            if (iCode == TapHoldHelper.constEditAttributes)
            {
                //if Edit Attribute was pressed on our measured line we're going to use that
                if (shObj == m_line || shObj == m_savedOffsetRefLine)
                {
                    //anything that's an FXL file is going to have this handler
                    FxlJobFileHandler jobFxlHandler = SCS900ShapeObjectDB.Instance.GetJobFxlHandler() as FxlJobFileHandler;

                    //Hopefully we will never see this case, since this Handler should get
                    //initialized if the program launches an FXL job
                    if (jobFxlHandler == null)
                    {
                        return true;
                    }

                    //get the polyline the PTH was opened on
                    IGCPolyline gcPoly = shObj as IGCPolyline;                    
                    
                    //the other measured line gets the same code
                    IGCPolyline gcUpdatedPoly = m_line;
                    if (gcPoly == m_line)
                    {
                        gcUpdatedPoly = m_savedOffsetRefLine;
                    }

                    if (gcPoly != null)
                    {
                        //find out what attribute this line already has
                        string codeName = jobFxlHandler.ReadCodeNameFromPolyHeaderRecord(
                            (GCJobPolyline)gcPoly);

                        //We only want to overwrite the code if it's some default-looking
                        //text
                        if (SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute != null)
                        {
                            bool isdefaultCode = 
                                (SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute.GetCodeName() == codeName);

                            if (!isdefaultCode)
                            {
                                return true;
                            }
                        }

                        //we only want to continue if the default code attribute has any attributes.
                        FxlCodeAttribute code = SCS900ShapeObjectDB.Instance.GetFxlFile().DefaultCodeAttribute;
                        if (code == null || code.GetSupportedAttributeCount() <= 0)
                        {
                            return true;
                        }


                        //create a workflow and inject our custom attribute editing workflowargs, and then trigger the workflow
                        IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WKF_FXLATTRIBUTE);

                        //give the workflowargs the data we just mucked around with and launch it
                        WorkflowArgsQuickModifier quickGen = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));
                        quickGen.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);

                        workflow.Args.SetData("fxlAttribute", code);
                        workflow.Args.SetData("enableUIULInputPromptDoneForm", true);

                        if (!ExecuteWorkflow(workflow)) return true;

                        //save the new attribute info to the point
                        jobFxlHandler.AddFxlCodeToPolyHeaderRecord((GCJobPolyline)gcPoly, code.GetCodeName());

                        //update the attributes on the points physically on the line
                        for (int i = 0; i < gcPoly.PointCount; i++)
                        {
                            GCJobPoint pt = (GCJobPoint)gcPoly.GetPoint(i);
                            jobFxlHandler.EditFxlCodeToPointRecord(pt, code);
                        }

                        if (gcUpdatedPoly != null)
                        {
                            jobFxlHandler.AddFxlCodeToPolyHeaderRecord((GCJobPolyline)gcUpdatedPoly, code.GetCodeName());

                            //update the attributes on the points physically on the line
                            for (int i = 0; i < gcUpdatedPoly.PointCount; i++)
                            {
                                GCJobPoint pt = (GCJobPoint)gcUpdatedPoly.GetPoint(i);
                                jobFxlHandler.EditFxlCodeToPointRecord(pt, code);
                            }
                        }
                        
                        //if this gets left alone, when the Voice Code attribute is modified later,
                        //this polyline's attributes will show up as editable, which is wrong because
                        //this (autogenerated) polyline does not have attributes.
                        //set code to auto-generated default so we don't accidentally save information
                        //related to MMR codes in the file.  
                        SCS900ShapeObjectDB.Instance.GetFxlFile().RePopulateCurrentCodeAttribute();

                    }

                    return true;
                }
            }
            if (iCode == TapHoldHelper.constDeleteLine)
            {
                if (!m_bMeasurePoint)
                {
                    if (shObj == m_line || shObj == m_savedOffsetRefLine)
                    {
                        UIFactory.ShowErrorMessage(SCS900Strings.Warning_DeleteCurrentlyMeasuredLine);

                        return true;
                    }
                }
            }
            if (iCode == TapHoldHelper.constDeletePoint)
            {
                if (!m_bMeasurePoint)
                {
                    if (m_measuredPoints.Contains(shObj as IGCPoint) || (m_savedOffsetRefLine != null && SCS900ShapeObjectDB.Instance.IsPointOnLine(shObj as IGCPoint, m_savedOffsetRefLine)))
                    {
                        UIFactory.ShowErrorMessage(SCS900Strings.Warning_DeletePointOnMeasuredLine);

                        return true;
                    }
                }
            }

            if (iCode == TapHoldHelper.constStakePoint ||
                iCode == TapHoldHelper.constStakeLine ||
                iCode == TapHoldHelper.constStakeNonRoadSurface ||
                iCode == TapHoldHelper.constStakeRoadSurface ||
                iCode == TapHoldHelper.constStakeoutRoadway ||
                iCode == TapHoldHelper.constCheckLine ||
                iCode == TapHoldHelper.constCheckPoint)
            {
                // Picked a staking feature from the TapHold menu. Need to set a flag so we know to go
                // back to the MeasureFXL feature after the staking is done.
                GlobalData.bMoveBackToLastMeasureFeature = true;

                bool p = base.ProcessTapHold(iCode, shObj, locTap);

                //If the tap hold processing failed or the new topfeature isn't a Stakeout feature,
                //stop trying to go back to the FXL feature.
                if (!p || !(TopFeature.Invoke() is StakeoutPointFeature))
                {
                    GlobalData.bMoveBackToLastMeasureFeature = false;
                }

                return p;
            }

            return base.ProcessTapHold(iCode, shObj, locTap);
        }

        private void DismissObjectChoice()
        {
            DisplayObjectChoice(false);
        }
    }
}
