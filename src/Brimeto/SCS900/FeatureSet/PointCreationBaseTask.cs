/*
 * Base class for point-creation tasks. It puts bitmap buttons on the top bar, runs the workflows
 * that add a new line, pick a line or road and define elevation, and works out an elevation for 2D
 * points. Elevation lookup flows AdjustPointsElev → AdjustPointElev → the six-argument
 * OnDefine2DObjectElevationLinkClicked → GetElevationValueFromOption. The static
 * m_bShowedPointCreationElevDialog is shared by every instance and decides whether the elevation
 * dialog must be shown again. Buttons are created lazily, kept across top-bar rebuilds and
 * released in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	//////////////////////////////////////////
	// Ad Hoc Create, Add Point Task
	//////////////////////////////////////////
    public abstract class PointCreationBaseTask : BaseCogoTask
    {
        /// <summary>
        /// Read by OnUpdateFirstTopControl to decide whether the elevation button goes on the top
        /// bar; the constructor sets it to true.
        /// </summary>
        protected bool ShouldShowElevationOption
        {
            get { return m_bShouldShowElevation; }
            set { m_bShouldShowElevation = value; }
        }
        /// <summary>
        /// Passed to the elevation dialog as bHideSurfaceOption. When true and the saved option is
        /// Surface, the six-argument OnDefine2DObjectElevationLinkClicked reopens the dialog so
        /// another option can be chosen.
        /// </summary>
        public virtual bool ShouldHideSurfaceOption
        {
            get { return false; }
        }

        /// <summary>
        /// Report generation is turned off here and the elevation button is enabled by default;
        /// derived constructors may change either after this runs.
        /// </summary>
        public PointCreationBaseTask(IWorkflowArgs args)
            : base(args)
        {
            //The PointCreation task will do the macro support and not ask for reports
            ShouldGenerateReportWhenReady = false;
            ShouldShowElevationOption = true;
        }

        /// <summary>
        /// The button is created and its handlers wired only on the first call, so rebuilding the
        /// top bar never adds a second Click handler. The same instance is then placed on the right
        /// of each new top control.
        /// </summary>
        protected void AddDefine2DObjectElevationButtonControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_answerDefine2DObjectElevationBitmap == null)
            {
                m_answerDefine2DObjectElevationBitmap = UIFactory.CreateBitmapButtonControl(UIBitmapButton.Define2DObjectElevation);
                m_answerDefine2DObjectElevationBitmap.Click += new EventHandler(OnDefine2DObjectElevationClicked);
                BaseCogoTask.AddLiveHelpIconEventForTask(UIBitmapButton.Define2DObjectElevation, new EventHandler(OnDefine2DObjectElevationClicked));
            }

            topControl.AddRightControl(m_answerDefine2DObjectElevationBitmap);
        }

        /// <summary>
        /// Same lazy pattern as the elevation button: one button, one Click subscription and one
        /// live-help entry, re-added to each top control that is passed in.
        /// </summary>
        protected void AddNewLineButtonControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_answerNewLineBitmap == null)
            {
                m_answerNewLineBitmap = UIFactory.CreateBitmapButtonControl(UIBitmapButton.NewLine);
                m_answerNewLineBitmap.Click += new EventHandler(OnNewLineLinkClicked);
                BaseCogoTask.AddLiveHelpIconEventForTask(UIBitmapButton.NewLine, new EventHandler(OnNewLineLinkClicked));
            }
            topControl.AddRightControl(m_answerNewLineBitmap);
        }

        /// <summary>
        /// Runs the new-line workflow, reads the polyline it left in the workflow args, and adds it
        /// to the data model. Returns false if the workflow is cancelled, no polyline was produced,
        /// or DataModel.AddNewLine rejects it.
        /// </summary>
        private bool OnNewLineExecuteTask()
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_POINTCREATION_NEWLINE);

            if (!ExecuteWorkflow(workflow))
                return false;

            IGCPolyline linestring = workflow.Args.GetData(SCS900ContextData.SCS900CONTEXTDATA_NEWLINESTRING_ACTIVE) as IGCPolyline;

            if (linestring == null)
                return false;

            NLSmartString errorMessage;
            if (!DataModel.AddNewLine(linestring, out errorMessage))
                return false;

            // The active new-line entry is cleared only after the line has been added, so a later
            // read of the args will not pick up this line again.
            workflow.Args.SetData(SCS900ContextData.SCS900CONTEXTDATA_NEWLINESTRING_ACTIVE, null);
            return true;
        }

        /// <summary>
        /// The active map alignment is cleared before the workflow starts. OnUpdateData runs
        /// whether the workflow succeeded or not, so the UI is refreshed in every case.
        /// </summary>
        private void OnNewLineLinkClicked(object sender, EventArgs e)
        {
            SetMapAlignment(SCS900ContextData.SCS900CONTEXTDATA_ACTIVEALIGNMENT, null, null, null);
            OnNewLineExecuteTask();     // Go to add a new line workflow
            OnUpdateData();
        }

        /// <summary>
        /// The help and elevation buttons are added before the base class adds its own controls.
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (ShouldShowHelpButton)
                AddHelpButton(topControl, UIFactory);

            if (ShouldShowElevationOption)
                AddDefine2DObjectElevationButtonControl(topControl, UIFactory);
            
            base.OnUpdateFirstTopControl(topControl, UIFactory);
        }

        /// <summary>
        /// Clears the shared live-help handler table and drops both buttons, so the next
        /// AddXxxButtonControl call builds new buttons and wires their handlers again.
        /// </summary>
        protected override void OnDestroy()
        {
            BaseCogoTask.ClearTaskEventHandlerTable();
            m_answerDefine2DObjectElevationBitmap = null;
            m_answerNewLineBitmap = null;
            base.OnDestroy();
        }

        /// <summary>
        /// A manual click opens the dialog with surface elevation treated as available and vertical
        /// offset allowed. The shared flag is set even if the dialog was cancelled, so the
        /// first-time condition no longer forces a prompt later.
        /// </summary>
        private void OnDefine2DObjectElevationClicked(object sender, EventArgs e)
        {
            OnDefine2DObjectElevationLinkClicked(false, true, ShouldHideSurfaceOption);
            m_bShowedPointCreationElevDialog = true;
        }

        #region USE LINE
        /// <summary>
        /// use line: select from existing lines.
        /// </summary>
        protected void OnUseLineList()
        {
            // Lets the user pick an existing line with the select-object workflow, with point
            // measuring off and the feature-type filter set to the given value.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_SELECT_OBJECT);

            workflow.Args.SetData(SCS900ContextData.SCS900CONTEXTDATA_SELECTEDFEATURE, null);
            workflow.Args.SetData(SCS900ContextData.SCS900CONTEXTDATA_FEATURETYPE, 4294967199u);
            ((SelectObjectsWorkflowArgs)workflow.Args).AllowPointMeasuring = false;

            // On cancel the feature-type filter is put back to Unknown before returning, so it
            // does not stay set in the args.
            if (!ExecuteWorkflow(workflow))
            {
                workflow.Args.SetData(SCS900ContextData.SCS900CONTEXTDATA_FEATURETYPE, (uint)UIBitmapButton.Unknown);
                return;
            }

            // On success the filter is also reset, before the selection is read.
            workflow.Args.SetData(SCS900ContextData.SCS900CONTEXTDATA_FEATURETYPE, (uint)UIBitmapButton.Unknown);

            object data = workflow.Args.GetData(SCS900ContextData.SCS900CONTEXTDATA_SELECTEDFEATURE);
            IGCPolyline linestring = data as IGCPolyline;

            // Only a polyline selection is added; anything else is ignored and the UI is not
            // refreshed.
            if (linestring != null)
            {
                OnAddNewLine(linestring);

                // update UI data
                OnUpdateData();
            }
        }
        #endregion

        #region USE ROAD

        /// <summary>
        /// use road: select from existing roads.
        /// </summary>
        protected void OnUseRoadList()
        {
            // Same flow as OnUseLineList but with the road-selection workflow, and no feature-type
            // filter is set or reset.
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_SELECT_ROAD);

            workflow.Args.SetData(SCS900ContextData.SCS900CONTEXTDATA_SELECTEDFEATURE, null);
            ((SelectObjectsWorkflowArgs)workflow.Args).AllowPointMeasuring = false;

            if (!ExecuteWorkflow(workflow))
                return;

            object data = workflow.Args.GetData(SCS900ContextData.SCS900CONTEXTDATA_SELECTEDFEATURE);

            IGCPolyline linestring = data as IGCPolyline;

            if (linestring != null)
            {
                OnAddNewLine(linestring);

                // update UI data
                OnUpdateData();
            }
        }

        #endregion

        /// <summary>
        /// Shows the define-elevation workflow. The display-offset flag is true only when a surface
        /// elevation is available and the surface option is not hidden: (false, false) gives true,
        /// and either flag true gives false. Returns false when the user cancels.
        /// </summary>
        private bool OnDefine2DObjectElevationLinkClicked(bool bNoSurfaceElevation, bool bAllowVOffset, bool bHideSurfaceOption)
        {
            IWorkflow defineElevationWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_POINTCREATION_DEFINE_ELEVATION);

            defineElevationWorkflow.Args.SetData(SCS900ContextData.SCS900CONTEXTDATA_POINTCREATION_DISPLAYOFFSET, !bNoSurfaceElevation && (!bHideSurfaceOption));
            if (!ExecuteWorkflow(defineElevationWorkflow))
                return false;
            return true;
        }

        /// <summary>
        /// Decides whether the dialog must be shown and returns the saved elevation option through
        /// the out parameter. It shows the dialog when any of these holds: the dialog has not been
        /// shown yet; bAlwaysPromptForElev is set and the option is Entered; or the option is
        /// Surface but the surface is unavailable or hidden. Otherwise it shows the dialog if
        /// bAskElvWhenSetByUser is set and the option is Entered. Returns false only if a shown
        /// dialog was cancelled.
        /// </summary>
        private bool OnDefine2DObjectElevationLinkClicked
            (out Define2DObjectElevationArgs.Define2DObjectElevations elevationOption,
             bool bNoSurfaceElevation,
             bool bAskElvWhenSetByUser,
             bool bAllowVOffset,
             bool bHideSurfaceOption,
             bool bAlwaysPromptForElev)
        {
            // Assigned before the dialog so the out parameter holds a value on the early false
            // returns.
            elevationOption = (Define2DObjectElevationArgs.Define2DObjectElevations)
                Define2DObjectElevationArgs.ElevationOption.IntValue;

            if (!m_bShowedPointCreationElevDialog
                || (bAlwaysPromptForElev
                    && Define2DObjectElevationArgs.ElevationOption.IntValue == (int)Define2DObjectElevationArgs.Define2DObjectElevations.Elevation_EnteredElevation)
                || (Define2DObjectElevationArgs.ElevationOption.IntValue == (int)Define2DObjectElevationArgs.Define2DObjectElevations.Elevation_SurfaceElevation
                    && (bNoSurfaceElevation || bHideSurfaceOption)))
            {
                if (!OnDefine2DObjectElevationLinkClicked(bNoSurfaceElevation, bAllowVOffset, bHideSurfaceOption))
                    return false;

                // Only the first branch sets the shared flag; the second branch is reached only
                // when the flag is already true or its other conditions failed.
                m_bShowedPointCreationElevDialog = true;
            }
            else if (bAskElvWhenSetByUser
                && Define2DObjectElevationArgs.ElevationOption.IntValue == (int)Define2DObjectElevationArgs.Define2DObjectElevations.Elevation_EnteredElevation)
            {
                if (!OnDefine2DObjectElevationLinkClicked(bNoSurfaceElevation, bAllowVOffset, bHideSurfaceOption))
                    return false;
            }

            // Read again because the dialog may have changed the saved option.
            elevationOption = (Define2DObjectElevationArgs.Define2DObjectElevations)
                Define2DObjectElevationArgs.ElevationOption.IntValue;
            return true;
        }

        /// <summary>
        /// A 3D location gets MISSING_DOUBLE, meaning it keeps its own z. For a 2D location:
        /// Surface gives the design-surface grade, or missing when there is no surface or no grade;
        /// Entered gives the stored entered value; ElevationFromPoint gives the z of the named
        /// point, or missing if no point has that name. Original, Map and any other option give
        /// missing.
        /// </summary>
        private void GetElevationValueFromOption
            (NLLocation location, Define2DObjectElevationArgs.Define2DObjectElevations elevationOption, out double elevation)
        {
            if (location.Is3d())
            {
                elevation = NLConstants.MISSING_DOUBLE;
                return;
            }

            double elev = NLConstants.MISSING_DOUBLE;

            switch (elevationOption)
            {
                case Define2DObjectElevationArgs.Define2DObjectElevations.Elevation_SurfaceElevation:
                    // use the surface elevation if it's possible
                    if (SCS900ShapeObjectDB.Instance.GetDesignSurface() == null
                        || !SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(location, ref elev))
                    {
                        elev = NLConstants.MISSING_DOUBLE;
                    }
                    break;

                case Define2DObjectElevationArgs.Define2DObjectElevations.Elevation_OriginalElevation:
                    elevation = NLConstants.MISSING_DOUBLE;
                    return;

                case Define2DObjectElevationArgs.Define2DObjectElevations.Elevation_EnteredElevation:
                    elevation = Define2DObjectElevationArgs.EnteredElevation.DoubleValue;
                    return;

                case Define2DObjectElevationArgs.Define2DObjectElevations.Elevation_MapElevation:
                    elevation = NLConstants.MISSING_DOUBLE;
                    return;

                case Define2DObjectElevationArgs.Define2DObjectElevations.Elevation_ElevationFromPoint:
                    IGCPoint point = SCS900ShapeObjectDB.Instance.GetPointByName(Define2DObjectElevationArgs.ExtractFromPointName.StringValue);
                    elevation = point != null ? point.Location.z : NLConstants.MISSING_DOUBLE;
                    return;

                default:
                    // Following elevation options are not supported yet.  Defaulting to missing value and continuing.
                    elevation = NLConstants.MISSING_DOUBLE;
                    return;
            }

            // Only the Surface case reaches this line, and the result is always elev.
            elevation = elev != NLConstants.MISSING_DOUBLE
                ? elev : NLConstants.MISSING_DOUBLE;
        }

        /// <summary>
        /// For a 2D location it first checks whether the design surface yields a grade there, and
        /// marks surface elevation unavailable when there is no surface, the lookup fails, or the
        /// grade is missing. It then runs the dialog logic and turns the chosen option into
        /// dElevation. A 3D location returns true with dElevation missing and no prompt.
        /// </summary>
        protected bool AdjustPointElev(NLLocation location, bool bAskElvWhenSetByUser, bool bAllowVOffset, bool bHideSurfaceOption, out double dElevation, bool bAlwaysPromptForElev)
        {
            dElevation = NLConstants.MISSING_DOUBLE;
            if (location.Is3d())
                return true;

            // Default to using the data that was recorded
            bool bNoSurfaceElevation = false;
            double dTempElev = NLConstants.MISSING_DOUBLE;

            // If we have a surface, see if we have an intersection elevation
            if (SCS900ShapeObjectDB.Instance.GetDesignSurface() != null)
            {
                // dTempElev is used only to test whether a surface grade exists; the elevation
                // returned comes from GetElevationValueFromOption.
                if (!SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(location, ref dTempElev)
                    || dTempElev == NLConstants.MISSING_DOUBLE)
                {
                    bNoSurfaceElevation = true;
                }
            }
            else
            {
                bNoSurfaceElevation = true;
            }

            Define2DObjectElevationArgs.Define2DObjectElevations elevationOption;
            if (!OnDefine2DObjectElevationLinkClicked
                (out elevationOption, bNoSurfaceElevation, bAskElvWhenSetByUser, bAllowVOffset, bHideSurfaceOption, bAlwaysPromptForElev))
                return false;

            GetElevationValueFromOption(location, elevationOption,  out dElevation);
            return true;
        }

        /// <summary>
        /// Same as the four-argument overload with a vertical offset of zero.
        /// </summary>
        protected bool AdjustPointsElev(ref List<IGCPoint> points, bool bHideSurfaceOption, bool bNoPrompt)
        {
            return AdjustPointsElev(ref points, bHideSurfaceOption, bNoPrompt, 0.0);
        }

        /// <summary>
        /// Builds a new list with one entry per input entry, and null entries stay null in their
        /// place. points is replaced only after the whole list succeeds, so a cancelled prompt
        /// returns false and leaves the caller's list unchanged.
        /// </summary>
        protected bool AdjustPointsElev(ref List<IGCPoint> points, bool bHideSurfaceOption, bool bNoPrompt, double dVOffset)
        {
            List<IGCPoint> elevAdjPoints = new List<IGCPoint>();
            int nAdjustedPoints = 0;
            for (int i = 0; i < points.Count; ++i)
            {
                IGCPoint pt = points[i];
                if (pt == null)
                {
                    elevAdjPoints.Add(null);
                    continue;
                }

                if (!points[i].Location.Is3d())
                {
                    double dTempElev = NLConstants.MISSING_DOUBLE;
                    // bNoPrompt uses the saved option with no dialog. Otherwise
                    // bAskElvWhenSetByUser is true only for the first 2D point, so with the
                    // Entered option the dialog reopens at most once per call.
                    if (bNoPrompt)
                    {
                        GetElevationValueFromOption(points[i].Location, (Define2DObjectElevationArgs.Define2DObjectElevations)Define2DObjectElevationArgs.ElevationOption.IntValue, out dTempElev);
                    }
                    else if (!AdjustPointElev(points[i].Location, nAdjustedPoints == 0, false, bHideSurfaceOption, out dTempElev, false))
                    {
                        return false;
                    }

                    // The offset is added only when both values are real. For example, 100.0 with
                    // offset 1.5 gives 101.5, while a missing elevation stays missing.
                    if (!(NLConstants.IsMissingValue(dTempElev)) && !(NLConstants.IsMissingValue(dVOffset)))
                    {
                        dTempElev += dVOffset;
                    }

                    // The original point object is reused when its z already equals the result;
                    // otherwise a new LocationPoint keeps the name.
                    elevAdjPoints.Add((pt.Location.z == dTempElev) ? pt        // No changes
                        : new LocationPoint(new NLLocation(pt.Location.x, pt.Location.y, dTempElev), pt.Name));  // Change

                    ++nAdjustedPoints;
                    continue;
                }

                // 3D points get a new point only for a non-zero, non-missing offset, and that new
                // point is built without the original name.
                if (dVOffset != 0.0)
                {
                    if (!(NLConstants.IsMissingValue(dVOffset)))
                    {
                        elevAdjPoints.Add(new LocationPoint(new NLLocation(pt.Location.x, pt.Location.y, pt.Location.z + dVOffset)));
                        continue;
                    }
                }
                elevAdjPoints.Add(pt);
            }
            points = elevAdjPoints;
            return true;
        }

        /// <summary>
        /// True as soon as the design surface yields a non-missing grade at any point. It returns
        /// false for an empty list, when there is no design surface, or when no point has a grade.
        /// </summary>
        protected bool ShouldShowSurfaceOption(List<IGCPoint> points)
        {
            bool bIsSurfaceComputed = false;
            for (int i = 0; i < points.Count; i++)
            {
                double dElevation = NLConstants.MISSING_DOUBLE;

                if (SCS900ShapeObjectDB.Instance.GetDesignSurface() != null)
                {
                    if (SCS900ShapeObjectDB.Instance.GetDesignSurface().GetGradeFromSurface(points[i].Location, ref  dElevation))
                    {
                        if (dElevation != NLConstants.MISSING_DOUBLE)
                        {
                            bIsSurfaceComputed = true;
                            break;
                        }
                    }
                }

            }
            return bIsSurfaceComputed;
        }

        /// <summary>
        /// Alignments with no 2D point return true with no prompt. Surface elevation counts as
        /// unavailable when there is no design under the alignment. Returns false only if a shown
        /// dialog was cancelled.
        /// </summary>
        protected bool AdjustLineElev(SCS900PolyAlignment polyAlgnmt, bool bAskElvWhenSetByUser, bool bAllowVOffset)
        {
            //only alignments with 2D points need an elevation
            if (!polyAlgnmt.AlignmentHas2DPoint())
                return true;

            Define2DObjectElevationArgs.Define2DObjectElevations elevationOption;
            bool bNoSurfaceElevation = false;
            if (!polyAlgnmt.HasDesignUnderneathAlignment(true, SCS900ShapeObjectDB.Instance.GetDesignSurface()))
                bNoSurfaceElevation = true;

            if (!OnDefine2DObjectElevationLinkClicked(out elevationOption, bNoSurfaceElevation, bAskElvWhenSetByUser, bAllowVOffset, false, false))
                return false;

            return true;
        }
        #region Help Button Handling

        /// <summary>
        /// Adds a help entry for each of the two buttons that is currently visible on the top bar,
        /// on top of the base class list.
        /// </summary>
        protected override EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            EntryItemList<NLSmartBitmap> helperBitmap = base.GetHelpIconList();
            if (this.IsTopControlVisible(m_answerDefine2DObjectElevationBitmap))
                helperBitmap.AddToTop(m_answerDefine2DObjectElevationBitmap.Image, SCS900Strings.Task_Define2dObjectElev, m_answerDefine2DObjectElevationBitmap.ButtonType);
            if (this.IsTopControlVisible(m_answerNewLineBitmap))
                helperBitmap.AddToTop(m_answerNewLineBitmap.Image, SCS900Strings.Lbl_NewLine, m_answerNewLineBitmap.ButtonType);
            return helperBitmap;
        }
        #endregion
        private IGCBitmapButtonControl m_answerDefine2DObjectElevationBitmap;
        private IGCBitmapButtonControl m_answerNewLineBitmap;
        /// <summary>
        /// Static, so one value is shared by all point-creation tasks; it is true once the
        /// elevation dialog has been shown.
        /// </summary>
        public static bool m_bShowedPointCreationElevDialog = false;
        private bool m_bShouldShowElevation = true;
    }
}
