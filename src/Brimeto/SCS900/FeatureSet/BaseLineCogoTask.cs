using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900.Framework.Controller.Tasks;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.UI.Views;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Data.JobData.BO;
using Brimeto.SCS900.UI.Forms;
using Brimeto.SCS900.Data.JobData.DBAdapters;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Controller.Rules;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Data.JobData.DBAccess;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Map;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// An abstract class that derives from PointCreationBaseTask. This class is the base of the cogo
    /// tasks which involve a line, such as Mid point of a line. This abstract class sets up the
    /// visual controls for selecting a line segment or an entire line, and submits the resulting
    /// points. Classes that derive from this class only need to supply the cogo model.
    /// </summary>
    public abstract class BaseLineCogoTask : PointCreationBaseTask
    {
        private IGCDropDownMenuControl m_dropDownMenu = null;
        private BaseLineCogoModel m_baseLineCogoModel = null;

        protected abstract BaseLineCogoModel CreateLineCogoModel ();

        protected override NLSmartString InitFirstRowText
        {
            get { return NLSmartString.Empty; }
        }

        protected override NLSmartString InitSecondRowText
        {
            get { return NLSmartString.Empty; }
        }

        protected override ICogoModel DataModel
        {
            get { return m_baseLineCogoModel; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="args">WorkflowArgs. args are passed between each task of a workflow, so
        /// information could persist within the entire workflow. This should be handled by the
        /// framework and should NEVER be manually cached here or in other areas.</param>
        public BaseLineCogoTask(IWorkflowArgs args)
            : base(args)
        {
            // Base cogo tasks shouldnt report their own points
            this.DisablePointSelection();

        }



        /// <summary>
        /// Overriding virtual function called when the derived class is about to be "inited", and once
        /// inited, the derived class is in "active" state.
        /// Hide the list button, make line segments selectable and create the cogo model.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();

            // this workflow does not support any kind of selection or
            // creation of points
            this.DisablePointSelection();

            // Whole line selection is off until the entire line item is chosen
            this.DisableLineSelection();

            // Make line segments selectable
            this.EnableLineSegmentSelection(uint.MaxValue);

            // No list button on the source page
            ShouldShowListButton = false;

            m_baseLineCogoModel = CreateLineCogoModel();
        }

        /// <summary>
        /// Overriding virtual function, which is called when the derived class is about to be "destroyed".
        /// Reset the data model and the dropDown menu control.
        /// </summary>
        protected override void OnDestroy()
        {
            // We must null out the data model because of an issue
            // where changing the operation repops the dropdowns, and
            // the overriden update methods get faulted because the Model
            // is not the old instance.
            m_baseLineCogoModel = null;
            m_dropDownMenu = null;
            base.OnDestroy();
        }
        /// <summary>
        /// Overriding virtual OnUseList(). Used when list button is pressed.
        /// </summary>
        protected override void OnUseList()
        {
            OnUseLineList();
        }
        
        /// <summary>
        /// Overriding virtual OnUpdateSecondTopControl(). Change the second row of TopControl when
        /// the workflow activates.
        /// </summary>
        /// <param name="topControl">Newly created TopControl</param>
        /// <param name="UIFactory">UIFactory used to create UI objects.</param>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (m_dropDownMenu == null)
            {
                //create the dropDownMenu IGCUIControl.
                m_dropDownMenu = UIFactory.CreateDropDownMenuControl();
                (m_dropDownMenu as IGCComboBoxControl).AddItem(SCS900Strings.Lbl_SelectSegment);
                (m_dropDownMenu as IGCComboBoxControl).AddItem(SCS900Strings.Lbl_SelectEntireLine);

                // Register the on change events
                (m_dropDownMenu as IGCComboBoxControl).OnSelectedItemChanged += new EventHandler(HandleDropDownSelectionChanged);
                m_dropDownMenu.TextDisplayPositionType = TextDisplayPositionType.textLocation_LEFT;
            }
            //Add buttons onto topControl
            topControl.AddLeftControl(m_dropDownMenu);
            AddListButton(topControl, UIFactory);
            AddNewLineButtonControl(topControl, UIFactory);
        }

        /// <summary>
        ///  Event handler for the drop down list. Switches between selecting a line
        ///  segment and selecting an entire line, and updates the UI to reflect it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void HandleDropDownSelectionChanged(object sender, EventArgs args)
        {
            // Nothing to do if the selection mode already matches the chosen item
            if ((m_dropDownMenu as IGCComboBoxControl).SelectedIndex == 0 && LineSegmentSelectionEnabled)
            {
                return;
            }
            if ((m_dropDownMenu as IGCComboBoxControl).SelectedIndex == 1 && !LineSegmentSelectionEnabled)
            {
                return;
            }

            if ((m_dropDownMenu as IGCComboBoxControl).SelectedIndex == 0)
            {
                // There is no list for line segments
                ShouldShowListButton = false;

                m_dropDownMenu.ValueText = SCS900Strings.Lbl_SelectSegment;

                DisableLineSelection();
                EnableLineSegmentSelection(uint.MaxValue);
            }
            else
            {
                // bring up the list
                ShouldShowListButton = true;

                // change the label to reflect the operation about to occure
                m_dropDownMenu.ValueText = SCS900Strings.Lbl_SelectEntireLine;

                DisableLineSegmentSelection();
                EnableLineSelection(uint.MaxValue, false);
            }

            // Refresh the map to reflect the new state of the rubber band.
            TopControlType[] topControls = { TopControlType.TOP_CONTROL_LINE_MATCH };

            // Refresh the first row text and enable/disable the OK button if all input fields are filled
            // in with valid values
            RefreshTopControls(topControls);
            OnUpdateData();
        }

        /// <summary>
        /// Overriden virtual function. Adjusts the elevations of the calculated points and
        /// submits them to a new workflow.
        /// </summary>
        /// <returns>Always false</returns>
        protected override bool OnAction()
        {
            bool executed = false;

            if (m_baseLineCogoModel.Points.Count <= 0)
                return false;

            List<IGCPoint> points = new List<IGCPoint>();
            foreach (IGCPoint point in m_baseLineCogoModel.Points)
            {
                points.Add(new LocationPoint(((INLPointLocation)point).Location));
            }
            
            if (!AdjustPointsElev(ref points, false, false))
               return false;

            IWorkflow mWorkflow;

            // Creates a new workflow for the calculated points
            mWorkflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.WORKFLOW_TYPE_CREATE_STATION_FROM_CURVE);
            mWorkflow.Args.SetData((int)Brimeto.SCS900.UI.DataKeyType.DATA_KEY_MAP, CurrentMap as IGCAlignmentBasedMap);
            mWorkflow.Args.SetData((int)Brimeto.SCS900.Resources.DataKeyType.DATA_KEY_COGO_POINT, points);
            executed = this.ExecuteWorkflow(mWorkflow);

            if (executed)
            {
                // Reset the model to allow for the next time the workflow is run.
                this.m_baseLineCogoModel.Reset();
                OnUpdateData();
            }

            return false;
        }

    }
}
