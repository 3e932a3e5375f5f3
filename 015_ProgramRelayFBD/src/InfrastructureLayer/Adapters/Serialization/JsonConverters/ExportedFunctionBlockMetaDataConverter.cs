/*
 * Converts an exported function block's store model to and from JSON with System.Text.Json. Read
 * walks the object one token at a time, fills a private mutable builder for each property it
 * recognises, and builds the store model when the closing brace arrives. Write emits the
 * properties in a fixed order. It includes the input and output array ranges only when
 * ShouldSerializeArrayRanges finds a range with content, and then it writes both. Nested values
 * such as the screenshot and metadata go to the serializer with the same options, so the
 * converters registered there decide their format.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Nothing here checks that the input or output name, display name, type and range arrays have
/// matching lengths.
/// </summary>
public class ExportedFunctionBlockMetaDataConverter : JsonConverter<ExportedFunctionBlockMetaDataStoreModel>
{
    /// <summary>
    /// The reader must be on the object's opening brace, and it returns positioned on the matching
    /// closing brace, as the serializer requires of a converter. Properties absent from the JSON
    /// keep the builder's defaults: null for strings, arrays and nested objects, false for
    /// HasPassword, and the default DateTime and Guid values.
    /// </summary>
    public override ExportedFunctionBlockMetaDataStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException("Expected StartObject");
        }

        // A builder collects the values because JSON properties may come in any order and the
        // store model is created only once, at the end.
        var storeModelBuilder = new ExportedFunctionBlockMetaDataStoreModelBuilder();

        while (reader.Read())
        {
            // Nested objects and arrays are consumed whole by their Deserialize calls, so the only
            // EndObject reached here closes this object.
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                return storeModelBuilder.BuildToStoreModel();
            }

            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                throw new JsonException("Expected PropertyName");
            }

            // Names are matched case-sensitively against the switch labels. Read then moves the
            // reader onto the value, which every case below expects as the current token.
            string propertyName = reader.GetString();
            reader.Read();

            switch (propertyName)
            {
                case "Screenshot":
                    // The converter that the options provide for Image reads the screenshot.
                    storeModelBuilder.Screenshot = JsonSerializer.Deserialize<Image>(ref reader, options);

                    break;

                case "MetaData":
                    storeModelBuilder.MetaData = JsonSerializer.Deserialize<FunctionBlockMetaDataStoreModel>(ref reader, options);

                    break;

                case "ModificationLabel":
                    // GetGuid needs a string token in a GUID format and throws on null, other
                    // tokens or a malformed string; Write's ToString output is accepted.
                    storeModelBuilder.ModificationLabel = reader.GetGuid();

                    break;

                case "Name":
                    storeModelBuilder.Name = reader.GetString();

                    break;

                case "Tags":
                    storeModelBuilder.Tags = JsonSerializer.Deserialize<string[]>(ref reader, options);

                    break;

                case "CreationDateTime":
                    // Only CreationDateTime accepts a JSON null. This matches Write, which emits
                    // null when the date is absent; any other token must be an ISO 8601 date
                    // string.
                    storeModelBuilder.CreationDateTime = reader.TokenType == JsonTokenType.Null ? null : reader.GetDateTime();

                    break;

                case "ModificationDateTime":
                    // A null or non-date token throws here instead of falling back to a default.
                    storeModelBuilder.ModificationDateTime = reader.GetDateTime();

                    break;

                case "HasPassword":
                    storeModelBuilder.HasPassword = reader.GetBoolean();

                    break;

                case "InputVariableNames":
                    storeModelBuilder.InputVariableNames = JsonSerializer.Deserialize<string[]>(ref reader, options);

                    break;

                case "InputVariableDisplayNames":
                    storeModelBuilder.InputVariableDisplayNames = JsonSerializer.Deserialize<string[]>(ref reader, options);

                    break;

                case "InputVariableTypes":
                    storeModelBuilder.InputVariableTypes = JsonSerializer.Deserialize<int[]>(ref reader, options);

                    break;

                case "InputArrayRanges":
                    storeModelBuilder.InputArrayRanges = JsonSerializer.Deserialize<ArrayRangesStoreModel[]>(ref reader, options);

                    break;

                case "OutputVariableNames":
                    storeModelBuilder.OutputVariableNames = JsonSerializer.Deserialize<string[]>(ref reader, options);

                    break;

                case "OutputVariableDisplayNames":
                    storeModelBuilder.OutputVariableDisplayNames = JsonSerializer.Deserialize<string[]>(ref reader, options);

                    break;

                case "OutputVariableTypes":
                    storeModelBuilder.OutputVariableTypes = JsonSerializer.Deserialize<int[]>(ref reader, options);

                    break;

                case "OutputArrayRanges":
                    storeModelBuilder.OutputArrayRanges = JsonSerializer.Deserialize<ArrayRangesStoreModel[]>(ref reader, options);

                    break;

                // Skip consumes the whole value, including nested objects or arrays, so
                // unrecognised properties are ignored without losing the reader's position.
                default:
                    reader.Skip();

                    break;
            }
        }

        // This is reached only when the input ends before the object's closing brace.
        throw new JsonException("Unexpected end of JSON.");
    }

    /// <summary>
    /// The property order is fixed for stable output, but Read does not depend on it.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, ExportedFunctionBlockMetaDataStoreModel value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();

        writer.WritePropertyName("Screenshot");

        JsonSerializer.Serialize(writer, value.Screenshot, options);

        writer.WritePropertyName("MetaData");
        JsonSerializer.Serialize(writer, value.MetaData, options);

        writer.WriteString("ModificationLabel", value.ModificationLabel.ToString());

        writer.WriteString("Name", value.Name);

        writer.WritePropertyName("Tags");
        JsonSerializer.Serialize(writer, value.Tags, options);

        // A present date is written as an ISO 8601 string; an absent one is serialized as JSON
        // null, which Read turns back into null.
        if (value.CreationDateTime.HasValue)
        {
            writer.WriteString("CreationDateTime", value.CreationDateTime.Value);
        }
        else
        {
            writer.WritePropertyName("CreationDateTime");

            JsonSerializer.Serialize(writer, value.CreationDateTime, options);
        }

        writer.WriteString("ModificationDateTime", value.ModificationDateTime);

        writer.WriteBoolean("HasPassword", value.HasPassword);

        writer.WritePropertyName("InputVariableNames");
        JsonSerializer.Serialize(writer, value.InputVariableNames, options);

        writer.WritePropertyName("InputVariableDisplayNames");
        JsonSerializer.Serialize(writer, value.InputVariableDisplayNames, options);

        writer.WritePropertyName("InputVariableTypes");
        JsonSerializer.Serialize(writer, value.InputVariableTypes, options);

        // This is decided once, so both range properties are written or both are left out; when
        // they are left out, Read leaves both range arrays null.
        bool writeArrayRanges = ShouldSerializeArrayRanges(value.InputArrayRanges, value.OutputArrayRanges);

        if (writeArrayRanges)
        {
            writer.WritePropertyName("InputArrayRanges");
            JsonSerializer.Serialize(writer, value.InputArrayRanges, options);
        }

        writer.WritePropertyName("OutputVariableNames");
        JsonSerializer.Serialize(writer, value.OutputVariableNames, options);

        writer.WritePropertyName("OutputVariableDisplayNames");
        JsonSerializer.Serialize(writer, value.OutputVariableDisplayNames, options);

        writer.WritePropertyName("OutputVariableTypes");
        JsonSerializer.Serialize(writer, value.OutputVariableTypes, options);

        if (writeArrayRanges)
        {
            writer.WritePropertyName("OutputArrayRanges");
            JsonSerializer.Serialize(writer, value.OutputArrayRanges, options);
        }

        writer.WriteEndObject();
    }

    /// <summary>
    /// Returns true when any range in either array has a non-empty Start or End. Example: inputs
    /// with one range whose Start and End are empty, and null outputs, give false, so both
    /// properties are dropped. Empty inputs and outputs with one range whose Start has one entry
    /// give true, so both are written and InputArrayRanges appears as an empty array.
    /// </summary>
    private static bool ShouldSerializeArrayRanges(ArrayRangesStoreModel[] inputs, ArrayRangesStoreModel[] outputs)
    {
        bool shouldSerializeArrayRanges;

        if (inputs is not null && inputs.Length > 0 && inputs.Any(inputRange => inputRange.Start.Any() || inputRange.End.Any()))
        {
            shouldSerializeArrayRanges = true;
        }
        else
        {
            // The outputs are examined only when no input range has content.
            shouldSerializeArrayRanges = outputs is not null && outputs.Length > 0 && outputs.Any(outputRange => outputRange.Start.Any() || outputRange.End.Any());
        }

        return shouldSerializeArrayRanges;
    }

    /// <summary>
    /// Holds one settable property per JSON field and is used only while Read is in progress.
    /// </summary>
    private class ExportedFunctionBlockMetaDataStoreModelBuilder
    {
        public Image Screenshot { get; set; }

        public FunctionBlockMetaDataStoreModel MetaData { get; set; }

        public Guid ModificationLabel { get; set; }

        public string Name { get; set; }

        public string[] Tags { get; set; }

        public DateTime? CreationDateTime { get; set; }

        public DateTime ModificationDateTime { get; set; }

        public bool HasPassword { get; set; }

        public string[] InputVariableNames { get; set; }

        public string[] InputVariableDisplayNames { get; set; }

        public int[] InputVariableTypes { get; set; }

        public ArrayRangesStoreModel[] InputArrayRanges { get; set; }

        public string[] OutputVariableNames { get; set; }

        public string[] OutputVariableDisplayNames { get; set; }

        public int[] OutputVariableTypes { get; set; }

        public ArrayRangesStoreModel[] OutputArrayRanges { get; set; }

        /// <summary>
        /// Copies each collected value into a new store model; arrays and nested objects are passed
        /// as references, not copied.
        /// </summary>
        public ExportedFunctionBlockMetaDataStoreModel BuildToStoreModel() => new()
        {
            Screenshot = Screenshot,
            MetaData = MetaData,
            ModificationLabel = ModificationLabel,
            Name = Name,
            Tags = Tags,
            CreationDateTime = CreationDateTime,
            ModificationDateTime = ModificationDateTime,
            HasPassword = HasPassword,
            InputVariableNames = InputVariableNames,
            InputVariableDisplayNames = InputVariableDisplayNames,
            InputVariableTypes = InputVariableTypes,
            InputArrayRanges = InputArrayRanges,
            OutputVariableNames = OutputVariableNames,
            OutputVariableDisplayNames = OutputVariableDisplayNames,
            OutputVariableTypes = OutputVariableTypes,
            OutputArrayRanges = OutputArrayRanges
        };
    }
}
