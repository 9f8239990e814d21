/*
 * Declares an empty interface with no members, so implementing it only marks a type.
 */
namespace Brimeto.SCS900.FeatureSet
{
    public interface IMeasureFeature
    {
    }
}
