/*
 * Converts an exported function's store model to and from JSON with System.Text.Json. It uses the
 * same token loop and builder as the function block converter, but the output is one variable: a
 * name, display name, numeric type and a single range object. Read sets a private builder property
 * for each recognised name and builds the store model at the closing brace. Write emits the
 * properties in a fixed order. It includes both range properties only when
 * ShouldSerializeArrayRanges finds content in an input range or in the single output range. Nested
 * values use whatever converters the shared options hold.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

public class ExportedFunctionMetaDataConverter : JsonConverter<ExportedFunctionMetaDataStoreModel>
{
    /// <summary>
    /// The reader must be on the opening brace and finishes on the matching closing brace. Missing
    /// properties keep the builder's defaults: null references, zero for OutputType, false for
    /// HasPassword, and the default DateTime and Guid values.
    /// </summary>
    public override ExportedFunctionMetaDataStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException("Expected StartObject");
        }

        // Properties may come in any order, so the values are gathered first and the model is
        // created once at the end.
        var storeModelBuilder = new ExportedFunctionMetaDataStoreModelBuilder();

        while (reader.Read())
        {
            // Nested values are consumed whole by Deserialize, so this EndObject is the one
            // closing this object.
            if (reader.TokenType == JsonTokenType.EndObject)
            {
                return storeModelBuilder.BuildToStoreModel();
            }

            if (reader.TokenType != JsonTokenType.PropertyName)
            {
                throw new JsonException("Expected PropertyName");
            }

            // Names are matched case-sensitively; the next Read puts the reader on the value that
            // each case expects.
            string propertyName = reader.GetString();
            reader.Read();

            switch (propertyName)
            {
                case "Screenshot":
                    storeModelBuilder.Screenshot = JsonSerializer.Deserialize<Image>(ref reader, options);

                    break;

                case "MetaData":
                    storeModelBuilder.MetaData = JsonSerializer.Deserialize<FunctionMetaDataStoreModel>(ref reader, options);

                    break;

                case "ModificationLabel":
                    // GetGuid accepts only a string in a GUID format, such as the ToString output
                    // that Write produces; anything else throws.
                    storeModelBuilder.ModificationLabel = reader.GetGuid();

                    break;

                case "Name":
                    storeModelBuilder.Name = reader.GetString();

                    break;

                case "Tags":
                    storeModelBuilder.Tags = JsonSerializer.Deserialize<string[]>(ref reader, options);

                    break;

                case "CreationDateTime":
                    // A JSON null is accepted here and stored as null, matching Write;
                    // ModificationDateTime below throws on null instead.
                    storeModelBuilder.CreationDateTime = reader.TokenType == JsonTokenType.Null ? null : reader.GetDateTime();

                    break;

                case "ModificationDateTime":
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

                // GetString returns null for a JSON null and throws for a non-string token.
                case "OutputName":
                    storeModelBuilder.OutputName = reader.GetString();

                    break;

                case "OutputDisplayName":
                    storeModelBuilder.OutputDisplayName = reader.GetString();

                    break;

                case "OutputType":
                    // GetInt32 throws unless the token is a number that fits in an int without a
                    // fractional part.
                    storeModelBuilder.OutputType = reader.GetInt32();

                    break;

                case "OutputArrayRanges":
                    // Unlike the function block form, this is one range object and not an array.
                    storeModelBuilder.OutputArrayRanges = JsonSerializer.Deserialize<ArrayRangesStoreModel>(ref reader, options);

                    break;

                default:
                    // Unknown properties are skipped whole, nested content included.
                    reader.Skip();

                    break;
            }
        }

        // This is reached only when the input ends before the closing brace.
        throw new JsonException("Unexpected end of JSON.");
    }

    /// <summary>
    /// The property order is fixed for stable output; Read accepts any order.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, ExportedFunctionMetaDataStoreModel value, JsonSerializerOptions options)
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

        // A present date is written as an ISO 8601 string, an absent one as JSON null.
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

        // This is evaluated once, so InputArrayRanges and OutputArrayRanges are written together
        // or both left out; when left out, Read leaves both null.
        bool writeArrayRanges = ShouldSerializeArrayRanges(value.InputArrayRanges, value.OutputArrayRanges);

        if (writeArrayRanges)
        {
            writer.WritePropertyName("InputArrayRanges");
            JsonSerializer.Serialize(writer, value.InputArrayRanges, options);
        }

        writer.WriteString("OutputName", value.OutputName);

        writer.WriteString("OutputDisplayName", value.OutputDisplayName);

        // Written as a plain JSON number, which is what GetInt32 reads back.
        writer.WriteNumber("OutputType", value.OutputType);

        if (writeArrayRanges)
        {
            writer.WritePropertyName("OutputArrayRanges");
            JsonSerializer.Serialize(writer, value.OutputArrayRanges, options);
        }

        writer.WriteEndObject();
    }

    /// <summary>
    /// Returns true when an input range or the single output range has a non-empty Start or End.
    /// Example: one input range with empty Start and End, plus an output range whose End has one
    /// entry, gives true, and both properties are written. The same inputs with a null output give
    /// false.
    /// </summary>
    private static bool ShouldSerializeArrayRanges(ArrayRangesStoreModel[] inputs, ArrayRangesStoreModel outputs)
    {
        bool shouldSerializeArrayRanges;

        if (inputs is not null && inputs.Length > 0 && inputs.Any(inputRange => inputRange.Start.Any() || inputRange.End.Any()))
        {
            shouldSerializeArrayRanges = true;
        }
        else
        {
            // The output range is examined only when no input range has content.
            shouldSerializeArrayRanges = outputs is not null && (outputs.Start.Any() || outputs.End.Any());
        }

        return shouldSerializeArrayRanges;
    }

    /// <summary>
    /// Holds one settable property per JSON field and is used only during Read.
    /// </summary>
    private class ExportedFunctionMetaDataStoreModelBuilder
    {
        public Image Screenshot { get; set; }

        public FunctionMetaDataStoreModel MetaData { get; set; }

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

        public string OutputName { get; set; }

        public string OutputDisplayName { get; set; }

        public int OutputType { get; set; }

        public ArrayRangesStoreModel OutputArrayRanges { get; set; }

        /// <summary>
        /// Copies the collected values into a new store model; references such as arrays, the
        /// screenshot and the metadata are shared, not copied.
        /// </summary>
        public ExportedFunctionMetaDataStoreModel BuildToStoreModel() => new()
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
            OutputName = OutputName,
            OutputDisplayName = OutputDisplayName,
            OutputType = OutputType,
            OutputArrayRanges = OutputArrayRanges
        };
    }
}
