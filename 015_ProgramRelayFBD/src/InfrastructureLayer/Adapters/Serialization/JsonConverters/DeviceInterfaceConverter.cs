/*
 * Reads stored device interfaces as polymorphic JSON: the object is buffered, its integer
 * Discriminator picks the concrete store model, and the buffered text is deserialized again as
 * that type. Write serializes the value by its runtime type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Maps the integer "Discriminator" of a stored device interface to its model type.
/// </summary>
public sealed class DeviceInterfaceConverter : JsonConverter<BaseInterfaceStoreModel>
{
    public override BaseInterfaceStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        using var jsonDoc = JsonDocument.ParseValue(ref reader);
        // The name is matched exactly and case-sensitively, so a naming policy that renames
        // Discriminator makes every read throw here.
        if (!jsonDoc.RootElement.TryGetProperty(nameof(BaseInterfaceStoreModel.Discriminator), out var discriminatorElement))
        {
            throw new JsonException();
        }

        // Any unmapped number reaches the default arm and throws.
        Type type = (DeviceInterfaceDiscriminator)discriminatorElement.GetInt32() switch
        {
            DeviceInterfaceDiscriminator.WhenDeviceAsSlave => typeof(InterfaceWhenDeviceAsSlaveStoreModel),
            _ => throw new JsonException()
        };

        // By default JsonConverter<T> handles only its exact type, so this call for the subtype
        // does not re-enter this converter; the object cast in Write relies on the same rule.
        return (BaseInterfaceStoreModel)JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options);
    }

    public override void Write(Utf8JsonWriter writer, BaseInterfaceStoreModel value, JsonSerializerOptions options)
    {
        JsonSerializer.Serialize(writer, (object)value, options);
    }
}
