/*
 * Restores stored device differences by buffering the object, letting its integer Discriminator
 * choose the container changes or linker model, and deserializing the buffered text again as that
 * type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Maps the integer "Discriminator" of a stored device difference to its model type.
/// </summary>
public sealed class DeviceDifferencesConverter : JsonConverter<BaseDeviceDifferencesStoreModel>
{
    public override BaseDeviceDifferencesStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        using var jsonDoc = JsonDocument.ParseValue(ref reader);
        // TryGetProperty matches case-sensitively, so the property must be spelled exactly as
        // Discriminator.
        if (!jsonDoc.RootElement.TryGetProperty(nameof(BaseDeviceDifferencesStoreModel.Discriminator), out var discriminatorElement))
        {
            throw new JsonException();
        }

        // A number with no matching case falls to the default arm and throws JsonException; a
        // value that is not an integer makes GetInt32 throw first.
        Type type = (DeviceDifferencesDiscriminator)discriminatorElement.GetInt32() switch
        {
            DeviceDifferencesDiscriminator.Container => typeof(ContainerChangesStoreModel),
            DeviceDifferencesDiscriminator.Linker => typeof(LinkerStoreModel),
            _ => throw new JsonException()
        };

        return (BaseDeviceDifferencesStoreModel)JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options);
    }

    public override void Write(Utf8JsonWriter writer, BaseDeviceDifferencesStoreModel value, JsonSerializerOptions options)
    {
        // Serializing as object picks the derived type, so its own fields are written without
        // recursing into this converter.
        JsonSerializer.Serialize(writer, (object)value, options);
    }
}
