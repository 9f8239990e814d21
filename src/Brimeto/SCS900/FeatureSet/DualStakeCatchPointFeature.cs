/*
 * Runs a catch-point stakeout mode that starts from an earlier catch-point stakeout feature,
 * stakes one more point against it, and then exits. Initialize reads the last catch-point location
 * and cross-section plane from the workflow arguments and finds the alignment station through that
 * location. It then builds a model around the previous feature's catch-point model. Each
 * measurement goes through PreMeasurePoint and StakePoint, and a successful stake queues
 * ExitFeature on the main form's thread. ShowReportWorkflow runs a diagram or text report, copies
 * the stake name and code entered there into the reference model, and may run an attribute edit
 * for that code.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    class DualStakeCatchPointFeature : BaseMultiStakeCatchPointFeature
    {
        public override FEATURE_TYPE FeatureID { get { return FEATURE_TYPE.FT_DUAL_STAKE_CATCHPOINT; } }
        /// <summary>
        /// Adds one flag bit to the base report items; the result is passed as STAKEMARK_INITFLAGS
        /// in ShowReportWorkflow.
        /// </summary>
        protected override uint GetReportItems { get { return base.GetReportItems | 0x10000u; } }

        public override bool Activate(IFeature pPreviousMode)
        {
            // A null previous mode is rejected before base activation, since the previous mode
            // supplies the reference catch-point model used in Initialize.
            if (pPreviousMode == null)
                return false;
            if (!base.Activate(pPreviousMode))
                return false;
            return true;
        }
        protected override bool Initialize(Brimeto.SCS900.FeatureSet.IFeature pPreviousMode, Brimeto.SCS900.Framework.Workflow.IWorkflow workflow)
        {
            bool initialized = base.Initialize(pPreviousMode, workflow);
            if (!initialized)
                return false;
            NLLocation catchPtLoc = workflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTLOC) as NLLocation;
            IXSectionPlane ePlane = workflow.Args.GetData(StakeoutCatchPointSettingWorkflowArgs.STAKEOUT_CP_LASTXPLANE) as IXSectionPlane;
            // Both values must be left by an earlier catch-point stakeout; if either is missing or
            // of another type, initialization fails.
            if (catchPtLoc == null || ePlane == null)
                return false;

            // The azimuth stays MissingValue when there is no working alignment; otherwise it is
            // the direction at the catch point's station at zero offset, wrapped by Mod2PI into
            // one turn.
            m_dCatchPtStationAzimuth = NLConstants.MissingValue;
            if (WorkingAlignment != null)
            {
                StationPoint sp;
                double stationOffset;
                // If the catch point cannot be projected onto the alignment, initialization fails.
                if (!WorkingAlignment.GetStationOffsetOfPoint(catchPtLoc, out sp, out stationOffset, true))
                    return false;

                if (!WorkingAlignment.GetOffsetLoc(sp, 0.0, out m_catchPtStationLoc, out m_dCatchPtStationAzimuth))
                    return false;
                m_dCatchPtStationAzimuth = NLMath.Mod2PI(m_dCatchPtStationAzimuth);
            }
            
            // The cast throws InvalidCastException if the previous mode is not an
            // IStakeoutCatchPointFeature.
            StakeModel = new Brimeto.SCS900.DataModel.DualStakeCatchPointModel(((IStakeoutCatchPointFeature)pPreviousMode).CatchPointModel, catchPtLoc, ePlane);

            // The catch-point location is staked at once, with no raw device data.
            if (!StakePoint(null, catchPtLoc))
                return false;

            // A top-of-stake is copied only when the reference model has one, so otherwise
            // m_dCatchPointTopOfStake keeps its earlier value.
            if (StakeModel.RefCatchPointModel.TopOfStake != NLConstants.MissingValue)
            {
                m_dCatchPointTopOfStake = StakeModel.RefCatchPointModel.TopOfStake;
            }
            return true;
        }
        protected override void UpdateViewText()
        {
            if (IsInXSView)
                m_mainForm.SetViewText(SCS900Strings.Lbl_Selected_X_Section);
            else
                m_mainForm.SetCatchPointText(SCS900Strings.Lbl_ReferenceStake);
        }

        #region IFeature Implementation
        protected override IGCPoint MeasurePoint(bool showUI, NLLocation shotLocation, IDeviceData rawPosData, IGCPoint refPoint, bool bAdvanceToNext)
        {
            if (PreMeasurePoint(shotLocation, rawPosData))
            {
                if (StakePoint(rawPosData, shotLocation))
                {
                    // Only a successful stake leads to exit, and BeginInvoke queues it on the
                    // form's thread. Null is returned in every case.
                    m_mainForm.BeginInvoke(new Action(ExitFeatureAtMainThread));
                }
            }
            return null;
        }
        #endregion

        #region Stakeout Support
        protected override Boolean ShowReportWorkflow(NLLocation shotLoc, double dTopOfStake)
        {
            Boolean bShowAlignPtAfter = false;
            // The name and code are cleared before the report, so the report workflow starts blank
            // unless UseDesignName is zero.
            StakeModel.RefCatchPointModel.StakePtName = NLSmartString.Empty;
            StakeModel.RefCatchPointModel.StakePtCode = NLSmartString.FromFixedText(string.Empty);
            StakeModel.RefCatchPointModel.TopOfStake = dTopOfStake;
            // A valid staking location turns on stake-name use in the report and skips the
            // attribute step below.
            bShowAlignPtAfter = StakeModel.StakingLocation.IsValid();

            Report report = StakeModel.GenerateReport(shotLoc);
            try
            {
                bool hasDiagram = report.HasDiagram;
                IWorkflow workflow;

                // Setup common report arguments.
                workflow = hasDiagram ? WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_DIAGRAM_REPORT) : WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_TEXT_REPORT);
                workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_USESTAKENAMEENABLED, bShowAlignPtAfter);
                workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_STAKE_NAME, StakeModel.RefCatchPointModel.StakePtName);
                workflow.Args.SetData(XorStringDecoder.Decode("", 58117), StakeModel.RefCatchPointModel.StakePtCode);
                // When UseDesignName is zero, the code is replaced by the value the workflow
                // arguments already hold under STAKEMARK_STAKE_CODE, and that value is written
                // back on the next line.
                if (StakeMarkingWorkflowArgs.UseDesignName.IntValue == 0)
                    StakeModel.RefCatchPointModel.StakePtCode = workflow.Args.GetData(StakeMarkingWorkflowArgs.STAKEMARK_STAKE_CODE) as NLSmartString;
                workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_STAKE_CODE, StakeModel.RefCatchPointModel.StakePtCode);

                workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_SHOT_LOCATION, shotLoc);
                workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_REPORT, report);
                workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_DATAMODEL, StakeModel);
                workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_DESIGN, NLSmartString.FromFixedText(DesignPointName));
                workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_INITFLAGS, GetReportItems);

                // If the report workflow does not complete, false is returned with name and code
                // still cleared; the finally block still disposes the report.
                if (!ExecuteWorkflow(workflow))
                    return false;

                // Reads back the name and code the user may have edited in the report workflow.
                StakeModel.RefCatchPointModel.StakePtName = workflow.Args.GetData(StakeMarkingWorkflowArgs.STAKEMARK_STAKE_NAME) as NLSmartString;
                StakeModel.RefCatchPointModel.StakePtCode = workflow.Args.GetData(StakeMarkingWorkflowArgs.STAKEMARK_STAKE_CODE) as NLSmartString;


                if (!bShowAlignPtAfter)
                {
                    // And now show attributes.
                    workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_FXLATTRIBUTE, null);

                    // The attribute step runs only when LastStkCodeEntered is false and the stake
                    // code is non-empty.
                    if (!StakeMarkingWorkflowArgs.LastStkCodeEntered.BoolValue && !string.IsNullOrEmpty(StakeModel.RefCatchPointModel.StakePtCode.ToString()))
                    {
                        FxlCode code;
                        if (Brimeto.SCS900.Data.DataManagement.SCS900ShapeObjectDB.Instance.GetFxlFile().FindCode(StakeModel.RefCatchPointModel.StakePtCode.ToString(), out code))
                        {
                            WorkflowArgsQuickModifier attributeWorkflowArgs = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(FxlAttributeEditWorkflowArgs));

                            attributeWorkflowArgs.SetValue(FxlAttributeEditWorkflowArgs.FxlAttributeEditTitle, SCS900Strings.Workflow_Attributes);

                            FxlCodeAttribute myAttribute = new FxlCodeAttribute(code);
                            // The editor opens only for a code with at least one supported
                            // attribute; in either case the attribute object is stored on the next
                            // step.
                            if (myAttribute.GetSupportedAttributeCount() > 0)
                            {
                                IWorkflow attributeWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WF_ATTRIBUTE_EDIT);
                                attributeWorkflow.Args.SetData(XorStringDecoder.Decode("", 62807), myAttribute);
                                if (!ExecuteWorkflow(attributeWorkflow))
                                    return false;
                            }
                            workflow.Args.SetData(StakeMarkingWorkflowArgs.STAKEMARK_FXLATTRIBUTE, myAttribute);
                        }
                    }
                    // FxlAttribute ends up null when no matching code was found, because the
                    // argument was reset to null above.
                    StakeModel.RefCatchPointModel.FxlAttribute = workflow.Args.GetData(StakeMarkingWorkflowArgs.STAKEMARK_FXLATTRIBUTE) as FxlCodeAttribute;
                }
            }
            finally
            {
                // The report is disposed on every exit path, including the early returns.
                if (report != null)
                    report.Dispose();
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Wraps ExitFeature(true) as a parameterless method so it can be queued as an Action
        /// through BeginInvoke.
        /// </summary>
        private void ExitFeatureAtMainThread() { ExitFeature(true); }
    }
}
