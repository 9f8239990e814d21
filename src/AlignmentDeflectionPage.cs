/*
 * Road-alignment version of the deflection page: it turns on the slope, vertical distance and
 * elevation readouts. After base initialization it shows surface elevation only when the alignment
 * has no elevation of its own, and shows elevation only when cross sections are defined.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.IO;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;

internal class AlignmentDeflectionPage : DeflectionFromLinePage
{
    public AlignmentDeflectionPage(IWorkflowArgs e)
        : base(e)
    {
        this.ShowSlopeValue = true;
        this.ShowVerticalDistance = true;
        this.ShowElevation = true;
    }

    protected override void OnInit()
    {
        base.OnInit();

        // The alignment selection must be a RoadSelectionModel; otherwise the as-cast yields null
        // and the next line throws.
        RoadSelectionModel road = (this.LineOffsetModel.AlignmentSelectionModel as RoadSelectionModel);
        this.ShowSurfaceElevation = !road.Alignment.IsElevationDefined;
        this.ShowElevation = road.Alignment.IsXSectionDefined;
    }
}
