/*
 * Output counterpart of the input metadata converter: it buffers the object and reads its integer
 * DataType. A value of 7 selects MetaDataArrayOutputStoreModel and any other value selects
 * MetaDataOutputStoreModel, and the raw text is then deserialized as that type. A non-object token
 * or a missing DataType throws a JsonException.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

public sealed class MacroOutputConverter : JsonConverter<BaseMetaDataOutputStoreModel>
{
    public override BaseMetaDataOutputStoreModel? Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        using var jsonDocument = JsonDocument.ParseValue(ref reader);

        // The property name comes from the input model's DataType member, so input and output
        // objects are keyed by the same name.
        if (!jsonDocument.RootElement.TryGetProperty(nameof(MetaDataInputStoreModel.DataType),
                out var discriminatorProperty))
        {
            throw new JsonException();
        }

        var discriminator = discriminatorProperty.GetInt32();
        var type = discriminator == 7
            ? typeof(MetaDataArrayOutputStoreModel)
            : typeof(MetaDataOutputStoreModel);
        return (BaseMetaDataOutputStoreModel?)JsonSerializer.Deserialize(jsonDocument.RootElement.GetRawText(),
            type,
            options);
    }

    public override void Write(Utf8JsonWriter writer, BaseMetaDataOutputStoreModel value,
        JsonSerializerOptions options)
    {
        // Serializing as object writes the runtime subtype's properties instead of only those of
        // the base type.
        JsonSerializer.Serialize<object>(writer, value, options);
    }
}
