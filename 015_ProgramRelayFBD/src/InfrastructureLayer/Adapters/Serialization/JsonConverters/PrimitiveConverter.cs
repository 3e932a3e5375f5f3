/*
 * Reads polymorphic primitive store models by loading the JSON object into a JsonDocument and
 * reading its integer Discriminator property. It then deserializes the same JSON again as the
 * concrete type that value maps to. Writing goes through the object overload, so the properties of
 * the runtime type are written.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Класс конвертер примитивов.
/// </summary>
public sealed class PrimitiveConverter : JsonConverter<BasePrimitiveStoreModel> 
{
    public override BasePrimitiveStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Only an object can carry a discriminator; any other token is rejected with
        // JsonException.
        if (reader.TokenType != JsonTokenType.StartObject)
            throw new JsonException();

        // ParseValue consumes the whole object, leaving the reader at its end as the converter
        // contract requires.
        using var doc = JsonDocument.ParseValue(ref reader);

        // The property name is matched exactly as written, so a differently cased Discriminator is
        // not found.
        if (!doc.RootElement.TryGetProperty(nameof(CustomPathPrimitiveStoreModel.Discriminator), out var discriminator))
            throw new JsonException();
        
        // GetInt32 requires a number in Int32 range, and a value outside the enum's named members
        // reaches the default arm.
        var type = (PrimitiveDiscriminator)discriminator.GetInt32();
        var typeInfo = type switch
        {
            PrimitiveDiscriminator.CustomPath => typeof(CustomPathPrimitiveStoreModel),
            PrimitiveDiscriminator.Text => typeof(TextPrimitiveStoreModel),
            PrimitiveDiscriminator.PinLine => typeof(PinLinePrimitiveStoreModel),
            PrimitiveDiscriminator.Line => typeof(LinePrimitiveStoreModel),
            PrimitiveDiscriminator.AutoText => typeof(AutoTextPrimitiveStoreModel),
            PrimitiveDiscriminator.EllipsePath => typeof(EllipsePathPrimitiveStoreModel),
            PrimitiveDiscriminator.EllipseText => typeof(EllipseTextPrimitiveStoreModel),
            PrimitiveDiscriminator.RectanglePath => typeof(RectanglePathPrimitiveStoreModel),
            PrimitiveDiscriminator.PolygonPath => typeof(PolygonPathStoreModel),
            _ => throw new JsonException(string.Format(Resources.Json_PrimitiveDiscriminatorNotFound, discriminator))
        };

        // The concrete type is not the converter's own type, so this call does not enter Read
        // again.
        return (BasePrimitiveStoreModel)JsonSerializer.Deserialize(doc.RootElement.GetRawText(), typeInfo, options);
    }
    
    /// <summary>
    /// The cast to object makes the serializer use the runtime derived type instead of calling this
    /// converter again.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BasePrimitiveStoreModel value, JsonSerializerOptions options) => 
        JsonSerializer.Serialize(writer, (object)value, options);
}
