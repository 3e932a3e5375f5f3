/*
 * Serializable form of the input filter setting that copies the model's ValueTime string as is;
 * its discriminator is 10.
 */
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

public sealed class InputFilterStoreModel : BaseProjectSettingStoreModel
{
    public string? ValueTime { get; init; }

    public override int Discriminator => 10;
    
    internal static InputFilterStoreModel From(InputFilterModel model)
    {
        return new InputFilterStoreModel
        {
            ValueTime = model.ValueTime,
        };
    }
}
