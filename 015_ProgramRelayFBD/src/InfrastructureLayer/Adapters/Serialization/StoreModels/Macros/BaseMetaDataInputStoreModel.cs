/*
 * Abstract persisted shape of a macro input: name, integer data-type code and description.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public abstract class BaseMetaDataInputStoreModel
{
    public string Name { get; init; }

    public int DataType { get; init; }

    public string Description { get; init; }
}
