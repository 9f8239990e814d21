// The feature state namespace that SaveInstrumentPtWorkflow names in its using lines; it uses none of its types.
namespace Brimeto.SCS900.FeatureSet.Feature.State
{
}
