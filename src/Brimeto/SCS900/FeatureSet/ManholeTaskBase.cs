using Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// What the manhole inspection tasks share: the data key under which a task hands the
    /// measurement it takes (cover, outer edge, floor point) to the workflows it starts, such as the help.
    /// </summary>
    public abstract class ManholeTaskBase
    {
        public const string CurrentManholeMeasurementType = ManholeInspectionSettingsArgs.MeasurementTypeKey;
    }
}
