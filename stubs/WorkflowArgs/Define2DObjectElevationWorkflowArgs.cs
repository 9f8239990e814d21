// Stand-in for the host application: the args the host hands the define 2D object elevation workflow.
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    /// <summary>
    /// The data a caller fills before it runs the workflow, at the values the workflow puts back when it ends:
    /// an underlying object with elevation, no active design surface, road or points.
    /// </summary>
    public class Define2DObjectElevationWorkflowArgs : BaseWorkflowArgs
    {
        public Define2DObjectElevationWorkflowArgs()
        {
            AddDataType(Define2DObjectElevationTaskArgs.UnderlyingObjectHasElevation, typeof(bool), true);
            AddDataType(Define2DObjectElevationTaskArgs.HasActiveDesignSurface, typeof(bool), false);
            AddDataType(Define2DObjectElevationTaskArgs.HasActiveDesignRoad, typeof(bool), false);
            AddDataType(Define2DObjectElevationTaskArgs.HasActiveDesignPoints, typeof(object), null);
            AddDataType(Define2DObjectElevationTaskArgs.UnderlyingObject, typeof(object), null);
        }
    }
}
