using System.Collections.Generic;

using Brimeto.SCS900.UI;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Survey;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Data.DataManagement;

using Brimeto.Notelib;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This task is used to select an existing polyline
    /// </summary>
    class ExistingLinePanelTask : WorkflowPanelTask
    {
        /// <summary>
        /// Property to get the task name
        /// </summary>
        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Menu_Measuring_ExistingLine;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">IWorkflowArgs</param>
        public ExistingLinePanelTask(IWorkflowArgs args)
            : base(args)
        {
            SetActionButtonText(SCS900Strings.Btn_Select);
        }

        private IGCListBoxControl lineListBox;

        /// <summary>
        /// Overriden function to create a custom panel
        /// </summary>
        /// <param name="panel">GCExpandablePanel</param>
        /// <param name="UIFactory">UIFactory</param>
        /// <returns>True if successful, false otherwise</returns>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            // The list box is kept in a field so validation can read the selection after the panel
            // is built.
            lineListBox = UIFactory.CreateListBoxControl();

            int c = 0;

            List<IGCPolyline> lines = SCS900ShapeObjectDB.Instance.GetAllRegularPolylines();

            string lineName = "";
            // Only job polylines are listed and counted, so c stays equal to the list box row
            // index used for the preselection below.
            foreach (IGCPolyline line in lines)
            {
                GCJobPolyline gcLine = line as GCJobPolyline;

                if (null == gcLine)
                    continue;

                lineName = ((IGCShapeObject)line)[PolylineAttributes.Description].ToString();

                lineListBox.AddRow(NLSmartString.FromFixedText(lineName));

                // Preselects the line saved last time. If several lines share that description,
                // the last matching one stays selected.
                if (lineName == SaveObjectWorkflowArgs.LastLineName.StringValue)
                    lineListBox.SelectedIndex = c;

                c++;
            }

            // Shows at most ten rows at a time.
            lineListBox.ViewableRowCount = 10;

            panel.AddControl(lineListBox);

            return true;
        }

        /// <summary>
        /// Overriden function to validate data
        /// </summary>
        /// <param name="errorMsg">Error message that explains why data validation may have failed</param>
        /// <returns>True if data validation is successful, false otherwise</returns>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = NLSmartString.Empty;

            // An empty list passes validation without touching LastLineName, so the previously
            // saved name is kept.
            if (lineListBox.RowCount == 0)
                return true;

            // With no row selected, an empty name is saved in place of the last line name.
            if (null != lineListBox.SelectedItem)
                SetParamValue(SaveObjectWorkflowArgs.LastLineName, lineListBox.SelectedItem.ToSmartString());
            else
                SetParamValue(SaveObjectWorkflowArgs.LastLineName, NLSmartString.Empty);

            return true;
        }

        /// <summary>
        /// Callback function that executes on controller item action
        /// </summary>
        /// <returns>True if successful, false otherwise</returns>
        protected override bool OnAction()
        {
            // Records the object type for the save step. The meaning of 2 is defined elsewhere.
            SetIntParamValue(SaveObjectWorkflowArgs.LastObjectType, 2);

            return true;
        }
    }
}
