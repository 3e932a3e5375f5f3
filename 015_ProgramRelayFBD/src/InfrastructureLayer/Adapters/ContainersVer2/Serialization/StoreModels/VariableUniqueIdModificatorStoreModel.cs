/*
 * Immutable pair that ties an integer modificator value to a variable's unique id. Both values are
 * set only through the constructor.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public sealed class VariableUniqueIdModificatorStoreModel
{
	public int ModificatorValue { get; }
	public Guid VariableUniqueId { get; }

	public VariableUniqueIdModificatorStoreModel(int modificatorValue, Guid variableUniqueId)
	{
		ModificatorValue = modificatorValue;
		VariableUniqueId = variableUniqueId;
	}
}
