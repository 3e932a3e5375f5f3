/*
 * Wraps a single value of type T under tag 5, which is the same for every T; the translator uses
 * it only for bool.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

public class PrimitivePropertyStoreModel<T> : BaseMacroPropertyStoreModel
{
    public override int Discriminator => 5;
    public T Value { get; init; }

    internal static PrimitivePropertyStoreModel<T> From(T value)
    {
        return new PrimitivePropertyStoreModel<T>()
        {
            Value = value
        };
    }
}
