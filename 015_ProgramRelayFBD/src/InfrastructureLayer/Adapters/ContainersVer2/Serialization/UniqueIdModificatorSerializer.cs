/*
 * Exposes the variable unique-id modificators of a project document store model, copied into a new
 * list at construction. A null collection becomes an empty list, so Get never returns null.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization;

public sealed class UniqueIdModificatorSerializer : IUniqueIdModificatorSerializer
{
	private readonly List<VariableUniqueIdModificatorStoreModel> _storeModels;

	public UniqueIdModificatorSerializer(ProjectDocumentStoreModel projectDocumentStoreModel)
	{
		_storeModels = projectDocumentStoreModel.VariableUniqueIdModificators != null
			? projectDocumentStoreModel.VariableUniqueIdModificators.ToList()
			: new List<VariableUniqueIdModificatorStoreModel>();
	}

	public IEnumerable<VariableUniqueIdModificatorStoreModel> Get() => _storeModels;
}
