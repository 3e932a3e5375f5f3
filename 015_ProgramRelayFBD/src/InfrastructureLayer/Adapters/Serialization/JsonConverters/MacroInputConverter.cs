/*
 * Picks the concrete input metadata type on read. The object is buffered and its integer DataType
 * property is read. A value of 7 selects MetaDataArrayInputStoreModel and any other value selects
 * MetaDataInputStoreModel, and the raw text is then deserialized as that type. A non-object token
 * or a missing DataType throws a JsonException.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

public sealed class MacroInputConverter : JsonConverter<BaseMetaDataInputStoreModel>
{
    public override BaseMetaDataInputStoreModel? Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        using var jsonDocument = JsonDocument.ParseValue(ref reader);

        if (!jsonDocument.RootElement.TryGetProperty(nameof(MetaDataInputStoreModel.DataType),
                out var discriminatorProperty))
        {
            throw new JsonException();
        }

        var discriminator = discriminatorProperty.GetInt32();
        var type = discriminator == 7
            ? typeof(MetaDataArrayInputStoreModel)
            : typeof(MetaDataInputStoreModel);
        return (BaseMetaDataInputStoreModel?)JsonSerializer.Deserialize(jsonDocument.RootElement.GetRawText(),
            type,
            options);
    }

    public override void Write(Utf8JsonWriter writer, BaseMetaDataInputStoreModel value,
        JsonSerializerOptions options)
    {
        // Serializing as object uses the runtime subtype's contract, so properties of the array or
        // plain subtype are written, not just the base ones.
        JsonSerializer.Serialize<object>(writer, value, options);
    }
}
