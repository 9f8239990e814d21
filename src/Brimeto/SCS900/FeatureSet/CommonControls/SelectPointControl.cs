using System;
using Brimeto.Notelib;

using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.GPS;
using System.Linq;
using System.Windows.Forms;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet.CommonControls
{
    #region SelectPointControl
    /// <summary>
    /// Select Point Control
    /// </summary>
    public class SelectPointControl
    {
        #region Private Fields

        /// <summary>
        /// Point name field
        /// </summary>
        private IGCEditableTextControl m_PointNameControl;

        /// <summary>
        /// Point list button
        /// </summary>
        private IGCBitmapButtonControl m_PointListButton;

        /// <summary>
        /// The Panel Task which contains this control
        /// </summary>
        private WorkflowPanelTask m_PanelTask;

        /// <summary>
        /// Task cancel callback
        /// </summary>
        public Action CancelTask;

        /// <summary>
        /// selected point
        /// </summary>
        private IGCPoint m_SelectedPoint;

        /// <summary>
        /// Event Handler to notify new point selected
        /// </summary>
        private EventHandler m_NewSelectedPointEvent;

        /// <summary>
        /// Point selection handler
        /// </summary>
        private Func<IGCPoint, bool> m_PointValidationFunc;

        #endregion

        #region Property

        /// <summary>
        /// Selected elevation. Do not use it for ADL sites
        /// </summary>
        public double SelectedElevation
        {
            get
            {
                if (m_SelectedPoint == null)
                {
                    return NLConstants.MissingValue;
                }

                return m_SelectedPoint.Location.z;
            }
        }

        /// <summary>
        /// Selected Point object
        /// </summary>
        public IGCPoint SelectedPoint
        {
            get
            {
                return m_SelectedPoint;
            }
            set
            {
                m_SelectedPoint = value;
                m_PointNameControl.ValueText = (m_SelectedPoint == null ? NLSmartString.Empty : NLSmartString.FromFixedText(m_SelectedPoint.Name));

                OnNewSelectedPoint(m_SelectedPoint);
            }
        }

        /// <summary>
        ///  PointName
        /// </summary>
        public string PointName { get => m_PointNameControl.ValueText.ToString(); }

        /// <summary>
        /// Control label text
        /// </summary>
        public NLSmartString LabelText
        {
            get
            {
                return m_PointNameControl.LabelText;
            }
            set
            {
                m_PointNameControl.LabelText = value;
            }
        }

        private Func<IGCPoint, bool> PointValidationFunc
        {
            get => m_PointValidationFunc;
            set => m_PointValidationFunc = value;
        }

        #endregion

        #region Event

        /// <summary>
        /// New Selected Point Event
        /// </summary>
        public event EventHandler NewSelectedPoint
        {
            add { m_NewSelectedPointEvent += value; }
            remove { m_NewSelectedPointEvent -= value; }
        }

        /// <summary>
        /// raise NewSelectedPoint event
        /// </summary>
        /// <param name="point"></param>
        public virtual void OnNewSelectedPoint(IGCPoint point)
        {
            m_NewSelectedPointEvent?.Invoke(this, new EventArgs());
        }
        #endregion

        #region Constructor
        private SelectPointControl(IGCUIFactory uiFactory, WorkflowPanelTask panelTask, Func<IGCPoint, bool> pointValidationFunc, Action cancelTask)
        {
            m_PanelTask = panelTask;

            m_PointNameControl = uiFactory.CreatePointNameEditControl();
            m_PointNameControl.LabelText = SCS900Strings.Lbl_Point;
            m_PointNameControl.ValueWidthType = UIControlWidthType.Large;

            CancelTask = cancelTask;
            PointValidationFunc = pointValidationFunc;

            m_PointListButton = uiFactory.CreatePointListButtonControl();
            m_PointNameControl.TextChanged += m_PointNameChangeHandler;
            m_PointListButton.Click += m_PointListButtonClickHandler;
            m_PointNameControl.AddBitmapButton(m_PointListButton);
        }
        #endregion

        /// <summary>
        /// Create an instance
        /// </summary>
        public static SelectPointControl Create(IGCUIFactory uiFactory, WorkflowPanelTask panelTask, Func<IGCPoint, bool> pointValidationFunc, Action cancelTask)
        {
            return new SelectPointControl(uiFactory, panelTask, pointValidationFunc, cancelTask);
        }

        /// <summary>
        /// Get the control
        /// </summary>
        public IGCUIControl Control
        {
            get { return m_PointNameControl; }
        }

        private void m_PointNameChangeHandler(object sender, EventArgs e)
        {
            // The user may change the name, for instance, delete the name at any time.
            // So we should check if the m_PointNameControl.ValueText is empty first.
            string readDBbyName = (m_PointNameControl.ValueText as NLSmartString).ToString();
            if (readDBbyName.Length == 0)
            {
                SelectedPoint = null;  // Set SelectedPoint to null if user deletes this name.
            }
            else
            {
                IGCPoint point = SCS900ShapeObjectDB.Instance.GetPointByName(m_PointNameControl.ValueText.ToString());
                if (point != null)
                {
                    SelectedPoint = point;
                }
            }
        }

        /// <summary>
        /// Register a handler for the text changed event of the point name field
        /// </summary>
        public void RegisterTextChangedEventHandler(EventHandler handler)
        {
            m_PointNameControl.TextChanged += handler;
        }

        public void UnRegisterTextChangedEventHandler(EventHandler handler)
        {
            m_PointNameControl.TextChanged -= handler;
        }

        /// <summary>
        /// Called when user select a point from select-point-workflow. Add any point selction modificication here
        /// </summary>
        protected void OnSelectPoint()
        {
            IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.SelectPointTask);

            workflow.Args.SetData(CogoSettingsArgs.SelectablePointTypes, uint.MaxValue);
            workflow.Args.SetData(CogoSettingsArgs.POI, null);
            ((SelectObjectsWorkflowArgs)workflow.Args).AllowPointMeasuring = false;
            workflow.Args.SetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.SELECTOBJECTTASK, CheckValidPoint);
            workflow.Args.SetData(CogoSettingsArgs.POI, SelectedPoint);

            IFeature feature = (IFeature)m_PanelTask.Args.GetData(BaseWorkflowArgs.Feature_Data);
            bool result = feature.ExecuteWorkflow(workflow);

            if (result)
            {
                SelectedPoint = (IGCPoint)workflow.Args.GetData(CogoSettingsArgs.POI);
            }

            workflow.Args.SetExternalTask(WORKFLOW_EXTERNAL_TASK_TYPE.SELECTOBJECTTASK, null);

            if (GlobalData.TapObject != null)
            {
                CancelTask();
            }
        }

        /// <summary>
        /// Check if the selected pointNameControl is valid
        /// </summary>
        protected bool CheckValidPoint(object selectedObject)
        {
            return PointValidationFunc(selectedObject as IGCPoint);
        }

        private void m_PointListButtonClickHandler(object sender, EventArgs e)
        {
            // Select the selected name from the point
            OnSelectPoint();
        }
    }
    #endregion
}
