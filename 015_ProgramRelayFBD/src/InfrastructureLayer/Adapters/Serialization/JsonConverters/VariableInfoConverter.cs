/*
 * Deserializes variable store models polymorphically. The JSON object is buffered, its integer
 * Discriminator property picks one of seven concrete variable types, and the raw text is
 * deserialized again as that type with the same options. Writing serializes by the runtime type
 * through the object overload.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Класс конвертер информации о переменной по дискриминанту в свойстве <see cref="VariableDiscriminator"/>.
/// </summary>
public sealed class VariableInfoConverter : JsonConverter<BaseVariableStoreModel>
{
    public override BaseVariableStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A token that does not start an object throws JsonException.
        if (reader.TokenType != JsonTokenType.StartObject)
            throw new JsonException();

        // ParseValue reads the complete object, so the reader ends up after it whatever the
        // concrete type turns out to be.
        using var doc = JsonDocument.ParseValue(ref reader);

        // A missing Discriminator property fails with JsonException, and the lookup is
        // case-sensitive.
        if (!doc.RootElement.TryGetProperty(nameof(StandardVariableStoreModel.Discriminator), out var discriminator))
            throw new JsonException();
        
        // A discriminator that is not an Int32 number makes GetInt32 throw
        // InvalidOperationException.
        var type = (VariableDiscriminator)discriminator.GetInt32();
        // RamVariable maps to StandardVariableStoreModel, RamArrayVariable to
        // ArrayVariableStoreModel and RamArrayElementVariable to ArrayElementVariableStoreModel;
        // any other number throws JsonException.
        var typeInfo = type switch
        {
            VariableDiscriminator.RamVariable => typeof(StandardVariableStoreModel),
            VariableDiscriminator.NetworkVariable => typeof(NetworkVariableStoreModel),
            VariableDiscriminator.RemoteVariable => typeof(RemoteVariableStoreModel),
            VariableDiscriminator.EmptyVariable => typeof(EmptyVariableStoreModel),
            VariableDiscriminator.ServiceVariable => typeof(ServiceVariableStoreModel),
            VariableDiscriminator.RamArrayVariable => typeof(ArrayVariableStoreModel),
            VariableDiscriminator.RamArrayElementVariable => typeof(ArrayElementVariableStoreModel),
            _ => throw new JsonException()
        };

        // Deserializing as the concrete type does not select this converter again, because it is
        // bound to the base type.
        return (BaseVariableStoreModel)JsonSerializer.Deserialize(doc.RootElement.GetRawText(), typeInfo, options);
    }

    /// <summary>
    /// Serializing as object writes the derived type's properties rather than only those of the
    /// base type.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseVariableStoreModel value, JsonSerializerOptions options) => 
        JsonSerializer.Serialize(writer, (object)value, options);
}
