// The feature set's operations namespace: TurnToTargetWorkflow imports it; no type of it is used yet.
namespace Brimeto.SCS900.FeatureSet.Operation
{
}
