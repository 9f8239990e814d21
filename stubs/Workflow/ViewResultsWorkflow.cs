// Stand-in for the host application: the view results workflow (shows the points a COGO task computed).
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>
    /// Shows the northing, easting and elevation of each point its caller hands it ("MobilePoints")
    /// in the display units; accept or cancel closes it. It stores nothing.
    /// </summary>
    public class ViewResultsWorkflow : WorkflowBase
    {
        private GCExpandablePanel panel;

        public ViewResultsWorkflow(IWorkflowArgs args)
            : base(args)
        {
        }

        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("ViewResultsWorkflow"); }
        }

        public override IGCExpandablePanel CurrentPanel
        {
            get { return panel; }
        }

        internal override void OnStartRun()
        {
            panel = new GCExpandablePanel();
            foreach (IGCPoint point in Args.GetData("MobilePoints") as IEnumerable<IGCPoint> ?? new IGCPoint[0])
            {
                if (point == null || point.Location == null)
                {
                    continue;
                }

                Show(SCS900Strings.Lbl_Northing, DoubleFormatTypes.Northing, point.Location.y);
                Show(SCS900Strings.Lbl_Easting, DoubleFormatTypes.Easting, point.Location.x);
                Show(SCS900Strings.Lbl_Elevation, DoubleFormatTypes.Elevation, point.Location.z);
            }
        }

        private void Show(NLSmartString label, DoubleFormatTypes type, double value)
        {
            panel.AddControl(new GCStaticTextControl
            {
                StaticTextLabel = label,
                StaticText = Formatters.Instance.GetDoubleFormatter(type).ToString(value),
            });
        }

        internal override void OnUserAccept()
        {
            Finish(WorkflowResult.Accepted);
        }

        internal override void OnUserCancel()
        {
            Finish(WorkflowResult.Cancelled);
        }
    }
}
