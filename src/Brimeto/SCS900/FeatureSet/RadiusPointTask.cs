/*
 * Creates a stakeout point at the radius location of a tapped arc. The constructor allows only
 * line segment selection and hides the list, reset and undo buttons, and OnInit creates the
 * RadiusPointModel. Whenever the model has a RadiusLoc, OnUpdateData shows its radius in a label
 * on the second top row. OnAction wraps that location in a point, adjusts its elevation and runs a
 * create-stakeout-point workflow, then resets the model if the workflow succeeds.
 */
using System.Collections.Generic;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Feature;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.DataModel;
using Brimeto.Notelib;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.FeatureSet
{
    public class RadiusPointTask : PointCreationBaseTask
    {
        #region Private Members
        private IGCStaticTextControl m_radiusLabel;
        private RadiusPointModel m_dataModel;
        #endregion

        #region Protected methods
        protected override NLSmartString InitFirstRowText
        {
            get
            {
                return SCS900Strings.Lbl_RadiusPoint;
            }
        }

        protected override NLSmartString InitSecondRowText
        {
            get
            {
                return SCS900Strings.Lbl_TapAnArc;
            }
        }

        protected override ICogoModel DataModel
        {
            get { return m_dataModel; }
        }
        #endregion

        #region Constructor
        public RadiusPointTask(IWorkflowArgs args)
            : base(args)
        {
            DisablePointSelection();
            // Point selection is turned off on the line above, so taps can only pick line segments
            // that this filter accepts.
            EnableLineSegmentSelection(16u, true);
            ShouldShowListButton = false;
            ShouldShowResetButton = false;
            ShouldShowUndoButton = false;
        }
        #endregion

        #region Protected methods
        protected override void OnInit()
        {
            base.OnInit();
            m_dataModel = new RadiusPointModel();
        }

        protected override void OnDestroy()
        {
            m_dataModel = null;
            m_radiusLabel = null;
            base.OnDestroy();
        }

        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            base.OnUpdateSecondTopControl(topControl, UIFactory);

            // The label is created once and reused on later updates, and it stays hidden until
            // OnUpdateData finds a radius location.
            if (m_radiusLabel == null)
            {
                m_radiusLabel = UIFactory.CreateStaticTextControl();
                m_radiusLabel.Visible = false;
            }

            // The same label instance is attached again each time the top control is rebuilt.
            topControl.AddRightControl(m_radiusLabel);
        }

        protected override void OnUpdateData()
        {
            base.OnUpdateData();

            // This dereferences m_radiusLabel, so OnUpdateSecondTopControl must have created the
            // label before this runs.
            if (m_dataModel.RadiusLoc != null)
            {
                // The text is the Lbl_Radius caption followed by the radius, formatted with the
                // linear-dimension formatter.
                m_radiusLabel.StaticText =
                    SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_Radius,
                        Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.LinearDimension).ToString(m_dataModel.Radius));
                m_radiusLabel.Visible = true;
            }
            else
            {
                m_radiusLabel.Visible = false;
            }

            // Only the SubMessageBar is refreshed, which is enough to show the label's new text or
            // visibility.
            RefreshTopControls(new TopControlType[] { TopControlType.SubMessageBar });
        }

        protected override bool OnAction()
        {
            // If no radius location has been found yet, there is nothing to stake and the action
            // does nothing.
            if (m_dataModel.RadiusLoc == null)
            {
                return false;
            }

            List<IGCPoint> newRadiusPoints = new List<IGCPoint>();
            newRadiusPoints.Add(new LocationPoint(m_dataModel.RadiusLoc));

            // adjust the elevation based on the design surface
            if (!AdjustPointsElev(ref newRadiusPoints, false, false))
            {
                return false;
            }

            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_CREATE_STAKEOUT_POINT_WORKFLOW);
            // If CurrentMap is not an IGCAlignmentBasedMap, the `as` cast stores null.
            wf.Args.SetData(SCS900WorkflowArgsKeys.MapInstance, CurrentMap as IGCAlignmentBasedMap);
            wf.Args.SetData(SCS900WorkflowArgsKeys.PointList, newRadiusPoints);

            bool wfResult = ExecuteWorkflow(wf);

            if (wfResult)
            {
                //Reset
                m_dataModel.Reset();
                // OnUpdateData re-evaluates the label against the reset model, so it hides
                // whenever RadiusLoc is now null.
                OnUpdateData();
            }

            // This returns false on every path. The workflow result only decides whether the model
            // is reset.
            return false;
        }
        #endregion
    }
}
