/*
 * Resolves each macro property object to its concrete store model through an integer Discriminator
 * property, then deserializes the buffered raw text as that type. Write serializes by runtime
 * type, so each subtype's own contract writes its fields.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

public sealed class MacroPropertyConverter : JsonConverter<BaseMacroPropertyStoreModel>
{
    public override BaseMacroPropertyStoreModel? Read(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        // Only a JSON object can hold the discriminator, so any other token fails before the value
        // is parsed.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        using var jsonDocument = JsonDocument.ParseValue(ref reader);

        // A missing Discriminator fails the read instead of falling back to a default type.
        if (!jsonDocument.RootElement.TryGetProperty(nameof(BaseMacroPropertyStoreModel.Discriminator),
                out var discriminatorProperty))
        {
            throw new JsonException();
        }

        // GetInt32 throws if Discriminator is not a number that fits an int.
        var discriminator = discriminatorProperty.GetInt32();

        // Each listed MacroPropertyDiscriminator value maps to exactly one store model, and
        // Boolean maps to the generic PrimitivePropertyStoreModel<bool>. Any other number throws,
        // so a new property kind needs its own arm here before it can be read.
        var propertyType = discriminator switch
        {
            (int)MacroPropertyDiscriminator.TimeScale => typeof(TimeScaleStoreModel),
            (int)MacroPropertyDiscriminator.PidMode => typeof(PidModePropertyStoreModel),
            (int)MacroPropertyDiscriminator.PidOutputType => typeof(PidOutputTypePropertyStoreModel),
            (int)MacroPropertyDiscriminator.ValuePropertyScale => typeof(ValuePropertyScaleStoreModel),
            (int)MacroPropertyDiscriminator.ValueProperty => typeof(ValuePropertyStoreModel),
            (int)MacroPropertyDiscriminator.ListPropertiesControlItems => typeof(ListPropertiesControlItemsStoreModel),
            (int)MacroPropertyDiscriminator.Boolean => typeof(PrimitivePropertyStoreModel<bool>),
            (int)MacroPropertyDiscriminator.NestedMacroProperties => typeof(NestedMacroElementPropertyStoreModel),
            (int)MacroPropertyDiscriminator.ValuePropertyClock => typeof(ValuePropertyClockStoreModel),
            (int)MacroPropertyDiscriminator.ValuePropertyWeek => typeof(ValuePropertyWeekStoreModel),
            (int)MacroPropertyDiscriminator.VariableType => typeof(VariableTypePropertyStoreModel),
            _ => throw new JsonException()
        };

        // The same options are passed on, so any converters they hold also apply to the members of
        // the chosen subtype.
        return (BaseMacroPropertyStoreModel?)JsonSerializer.Deserialize(jsonDocument.RootElement.GetRawText(),
            propertyType,
            options);
    }

    public override void Write(Utf8JsonWriter writer, BaseMacroPropertyStoreModel value, JsonSerializerOptions options)
    {
        // Serializing as object uses the runtime type, so the concrete property model's fields are
        // written rather than only those of the base type.
        JsonSerializer.Serialize<object>(writer, value, options);
    }
}
