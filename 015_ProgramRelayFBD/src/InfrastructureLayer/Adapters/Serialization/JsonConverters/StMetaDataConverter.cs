/*
 * Reads ST function and function block metadata from JSON. The integer Discriminator selects
 * FunctionMetaDataStoreModel or FunctionBlockMetaDataStoreModel, and the buffered object is
 * deserialized again as that type. Writing serializes by the runtime type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Конвертер Функций и Функциональных блоков с ST алгоритмом.
/// </summary>
internal class StMetaDataConverter : JsonConverter<BaseMetaDataStoreModel>
{
    public override BaseMetaDataStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Only an object token is accepted, and anything else throws JsonException.
        if (reader.TokenType != JsonTokenType.StartObject)
            throw new JsonException();

        // Buffering the object both advances the reader past it and allows the discriminator to be
        // read before the type is known.
        using var doc = JsonDocument.ParseValue(ref reader);

        // The property is looked up by exact name, and without it the JSON is rejected.
        if (!doc.RootElement.TryGetProperty(nameof(FunctionMetaDataStoreModel.Discriminator), out var discriminator))
            throw new JsonException();

        var type = (MetaDataDiscriminator)discriminator.GetInt32();
        // Only two values are accepted; any other throws a JsonException whose message is
        // formatted from a resource string with the discriminator element.
        var typeInfo = type switch
        {
            MetaDataDiscriminator.Function => typeof(FunctionMetaDataStoreModel),
            MetaDataDiscriminator.FunctionBlock => typeof(FunctionBlockMetaDataStoreModel),
            _ => throw new JsonException(string.Format(Resources.Json_StMetaDataDiscriminatorNotFound, discriminator))
        };

        // The second pass deserializes into the concrete type, which does not route back into this
        // converter.
        return (BaseMetaDataStoreModel)JsonSerializer.Deserialize(doc.RootElement.GetRawText(), typeInfo, options);
    }

    /// <summary>
    /// The cast to object makes the runtime type decide which properties are written.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseMetaDataStoreModel value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, (object)value, options);
}
