/*
 * Reads untyped JSON values into inferred .NET types: booleans stay booleans, whole numbers become
 * long, other numbers become float, date strings become DateTime, other strings stay strings, and
 * anything else becomes a detached JsonElement. Writing serializes the value by its runtime type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Класс конвертера объекта в выведенные типы для json файла.
/// </summary>
public sealed class ObjectToInferredTypesConverter : JsonConverter<object>
{
    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.True:
                return true;
            case JsonTokenType.False:
                return false;
            case JsonTokenType.Number:
                // Example: 42 comes back as long 42, while 2.5 or a number beyond the long range
                // falls through to GetSingle.
                if (TryReadInt64(reader, out long l))
                    return l;

                return reader.GetSingle();
            case JsonTokenType.String:
                // A string in a format that TryGetDateTime accepts becomes a DateTime; any other
                // text stays a string.
                if (TryReadDateTime(reader, out DateTime datetime))
                    return datetime;

                return reader.GetString();
            default:
                // Objects, arrays and other tokens are parsed as a whole. Clone is needed because
                // the element would be unusable once the document is disposed at the end of the
                // using block.
                using (var documentValue = JsonDocument.ParseValue(ref reader))
                    return documentValue.RootElement.Clone();
        }
    }

    /// <summary>
    /// Passing the runtime type makes the serializer use the converter and contract of the actual
    /// value type.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, object objectToWrite, JsonSerializerOptions options) => 
        JsonSerializer.Serialize(writer, objectToWrite, objectToWrite.GetType(), options);

    /// <summary>
    /// Takes the reader by value, so the caller's reader is not moved, and any exception becomes
    /// false.
    /// </summary>
    private static bool TryReadDateTime(Utf8JsonReader reader, out DateTime dateTime)
    {
        dateTime = default;
        try
        {
            if (!reader.TryGetDateTime(out var value))
                return false;

            dateTime = value;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Uses the same pattern as TryReadDateTime, for 64-bit integers.
    /// </summary>
    private static bool TryReadInt64(Utf8JsonReader reader, out Int64 value)
    {
        value = 0;
        try
        {
            if (!reader.TryGetInt64(out var value64))
                return false;

            value = value64;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
