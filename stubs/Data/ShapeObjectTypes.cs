// Stand-in for the host application: the classification masks of the job's points and line strings.
namespace Brimeto.SCS900.Framework.Data
{
    /// <summary>Classes of line strings (a mask for the job database's line queries).</summary>
    public enum GCLineStringTypes : uint
    {
        SURVEY_POINTS = 1,
        SURVEY_BREAKLINES = 2,
        SURVEY_DESIGN_BOUNDARY = 4,
    }

    /// <summary>Classes of points (a mask for the job database's point queries).</summary>
    public enum GCPointTypes : uint
    {
        SURVEY_CLASSIFICATION = 1,
    }
}
