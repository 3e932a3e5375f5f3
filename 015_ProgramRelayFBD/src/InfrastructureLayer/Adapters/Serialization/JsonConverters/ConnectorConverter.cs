/*
 * Reads a connector by buffering its whole JSON object, picking the concrete model from the
 * Discriminator number and deserializing the buffered text again as that type; writing goes
 * through the runtime type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Connectors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Maps the integer "Discriminator" of a stored connector to its model type.
/// </summary>
public sealed class ConnectorConverter : JsonConverter<BaseConnectorStoreModel>
{
    public override BaseConnectorStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // ParseValue consumes the whole object from the reader, so the Discriminator can be found
        // wherever it sits among the properties.
        using var jsonDoc = JsonDocument.ParseValue(ref reader);
        if (!jsonDoc.RootElement.TryGetProperty(nameof(BaseConnectorStoreModel.Discriminator), out var discriminatorElement))
        {
            throw new JsonException();
        }

        Type type = (ConnectorDiscriminator)discriminatorElement.GetInt32() switch
        {
            ConnectorDiscriminator.Simple => typeof(SimpleConnectorStoreModel),
            ConnectorDiscriminator.Feedback => typeof(FeedBackConnectorStoreModel),
            _ => throw new JsonException()
        };

        // The default CanConvert matches only the exact base type, so deserializing as the derived
        // type does not come back into Read.
        return (BaseConnectorStoreModel)JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options);
    }

    public override void Write(Utf8JsonWriter writer, BaseConnectorStoreModel value, JsonSerializerOptions options)
    {
        // Casting to object makes the serializer use the runtime type, so the derived model's own
        // properties are written and this converter is not re-entered.
        JsonSerializer.Serialize(writer, (object)value, options);
    }
}
