/*
 * Picks and builds the concrete dock zone store model from JSON, and writes any dock zone back out
 * by its runtime type. Read buffers the whole object and reads its integer Discriminator property.
 * It maps that value to one of six store model types, then deserializes the same object text again
 * as that type with the caller's options. Write hands the value straight back to the serializer.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DockingPanels;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

public sealed class DockZoneConverter : JsonConverter<BaseDockZoneStoreModel>
{
    public override BaseDockZoneStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // The reader must be on the object's opening brace; a null, array or scalar value fails
        // here.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // ParseValue consumes the whole object and leaves the reader on its closing brace, which
        // is where a converter must leave it; disposal frees the document after its text has been
        // copied.
        using var jsonDoc = JsonDocument.ParseValue(ref reader);
        // The property lookup is case-sensitive, so a lower-case "discriminator" counts as
        // missing.
        if (!jsonDoc.RootElement.TryGetProperty("Discriminator", out var discriminatorElement))
        {
            throw new JsonException();
        }

        Type type;
        // GetInt32 throws if the value is not a number that fits in an int; any int casts to the
        // enum, so values that are not defined reach the default case.
        switch ((DockZoneDiscriminator) discriminatorElement.GetInt32())
        {
            case DockZoneDiscriminator.ControlHost:
                type = typeof(ControlHostStoreModel);
                break;
            case DockZoneDiscriminator.DockingPanelHost:
                type = typeof(DockingPanelHostStoreModel);
                break;
            case DockZoneDiscriminator.DocumentHost:
                type = typeof(DocumentHostStoreModel);
                break;
            case DockZoneDiscriminator.DocumentViewHost:
                type = typeof(DocumentViewHostStoreModel);
                break;
            case DockZoneDiscriminator.RootDockZone:
                type = typeof(RootDockZoneStoreModel);
                break;
            case DockZoneDiscriminator.DockZone:
                type = typeof(DockZoneStoreModel);
                break;
            default:
                // The message is built from the element's raw text, so a stored 99 shows as 99.
                throw new JsonException(string.Format(Resources.Json_DockZoneDiscriminatorNotFound, discriminatorElement));
        }

        // The target is the concrete type, not the base type this converter is declared for, so
        // the default CanConvert does not pick this converter again and the call does not recurse.
        return (BaseDockZoneStoreModel) JsonSerializer.Deserialize(jsonDoc.RootElement.GetRawText(), type, options);
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, BaseDockZoneStoreModel value, JsonSerializerOptions options)
    {
        // Casting to object makes the serializer use the runtime type, so derived properties are
        // written and this converter is not re-entered.
        JsonSerializer.Serialize(writer, (object)value, options);
    }
}
