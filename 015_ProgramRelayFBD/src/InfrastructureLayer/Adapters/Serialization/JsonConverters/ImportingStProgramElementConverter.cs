/*
 * Converts program elements between store models and JSON, choosing the concrete type from an
 * integer Discriminator property when reading. Read buffers the object in a JsonDocument and reads
 * Discriminator. Plain entries are then deserialized from the raw text. Encrypted entries instead
 * have their base64 Content property decoded, decrypted through the injected IEncryptor and
 * deserialized. Write splits on Password: elements without one are written field by field, leaving
 * out array ranges that carry no data. Elements with a password are serialized, encrypted and
 * wrapped in an encrypted store model, which Read later turns back into the decrypted model rather
 * than the wrapper.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

internal class ImportingStProgramElementConverter : JsonConverter<BaseProgramElementStoreModel>
{
    /// <summary>
    /// The one coder used in both directions: EncryptModel calls Encrypt on Write and
    /// ReadEncryptedFunctionOrFunctionBlockStoreModel calls Decrypt on Read.
    /// </summary>
    private readonly IEncryptor _aesCoder;

    internal ImportingStProgramElementConverter(IEncryptor aesCoder)
    {
        _aesCoder = aesCoder;
    }

    public override BaseProgramElementStoreModel? Read(
        ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // ParseValue below needs the reader on the object's start token, so arrays, nulls and
        // scalars are rejected here.
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // Buffering the whole object lets Discriminator be found wherever it sits among the
        // properties, and lets the same text be deserialized again as the chosen type; disposing
        // the document returns its pooled memory.
        using var jsonDocument = JsonDocument.ParseValue(ref reader);

        if (!jsonDocument.RootElement.TryGetProperty(nameof(BaseProgramElementStoreModel.Discriminator),
                out var discriminator))
        {
            throw new JsonException();
        }

        // GetInt32 throws if Discriminator is not a JSON number that fits an int; the cast does no
        // range check, so an unlisted number reaches the default arm below.
        var disc = (ProgramElementDiscriminator)discriminator.GetInt32();

        // Raw JSON of the whole object, which the plain arms deserialize again as the concrete
        // model with the same options.
        var jsonObject = jsonDocument.RootElement.GetRawText();

        // Both encrypted arms return the decrypted FunctionStoreModel or FunctionBlockStoreModel,
        // so the encrypted wrapper types never leave this method. An unlisted discriminator throws
        // a JsonException whose message is built from a resource string.
        return disc switch
        {
            ProgramElementDiscriminator.EncryptedFunction =>
                ReadEncryptedFunctionOrFunctionBlockStoreModel<FunctionStoreModel>(typeToConvert,
                    nameof(EncryptedFunctionStoreModel.Content),
                    jsonObject,
                    options,
                    jsonDocument),
            ProgramElementDiscriminator.EncryptedFunctionBlock =>
                ReadEncryptedFunctionOrFunctionBlockStoreModel<FunctionBlockStoreModel>(typeToConvert,
                    nameof(EncryptedFunctionBlockStoreModel.Content),
                    jsonObject,
                    options,
                    jsonDocument),
            ProgramElementDiscriminator.Function =>
                JsonSerializer.Deserialize<FunctionStoreModel>(jsonObject,
                    options),
            ProgramElementDiscriminator.FunctionBlock =>
                JsonSerializer.Deserialize<FunctionBlockStoreModel>(jsonObject,
                    options),
            _ => throw new JsonException(
                string.Format(Properties.Resources.Json_StProgramElementDiscriminatorNotFound,
                    discriminator))
        };
    }

    public override void Write(Utf8JsonWriter writer, BaseProgramElementStoreModel value, JsonSerializerOptions options)
    {
        // Arm order matters: the first two arms take models whose Password is null or empty and
        // write them in plain form. A model with a password fails those guards and falls through
        // to the later arm for its type, which encrypts it.
        switch (value)
        {
            case FunctionStoreModel functionStoreModel when string.IsNullOrEmpty(functionStoreModel.Password):
                SerializeFunction(writer, functionStoreModel, options);
                break;
            case FunctionBlockStoreModel functionBlockStoreModel when string.IsNullOrEmpty(functionBlockStoreModel.Password):
                SerializeFunctionBlock(writer, functionBlockStoreModel, options);
                break;
            case FunctionStoreModel:
                // Serializing as object makes the serializer use the runtime type of the returned
                // wrapper, so its own contract is written rather than the declared base type's.
                JsonSerializer.Serialize<object>(writer, EncryptModel(value as FunctionStoreModel, options), options);
                break;
            case FunctionBlockStoreModel:
                JsonSerializer.Serialize<object>(writer, EncryptModel(value as FunctionBlockStoreModel, options), options);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(value), value, null);
        }
    }

    /// <summary>
    /// Writes a function object by hand, with a fixed property order, so the two array-range
    /// properties can be left out. Password is written even when null or empty, and Read finds
    /// Discriminator by name although it comes last.
    /// </summary>
    private static void SerializeFunction(Utf8JsonWriter writer, FunctionStoreModel value, JsonSerializerOptions options)
    {
        // Computed once so InputArrayRanges and OutputArrayRanges are either both written or both
        // omitted.
        var shouldSerializeArrayRanges =
            ShouldSerializeArrayRangesForFunction(value.InputArrayRanges, value.OutputArrayRanges);

        writer.WriteStartObject();

        writer.WritePropertyName(nameof(value.FunctionId));
        JsonSerializer.Serialize(writer, value.FunctionId, options);

        writer.WritePropertyName(nameof(value.InputNames));
        JsonSerializer.Serialize(writer, value.InputNames, options);

        writer.WritePropertyName(nameof(value.InputDataTypes));
        JsonSerializer.Serialize(writer, value.InputDataTypes, options);

        if (shouldSerializeArrayRanges)
        {
            writer.WritePropertyName(nameof(value.InputArrayRanges));
            JsonSerializer.Serialize(writer, value.InputArrayRanges, options);
        }

        writer.WritePropertyName(nameof(value.OutputDataType));
        JsonSerializer.Serialize(writer, value.OutputDataType, options);

        if (shouldSerializeArrayRanges)
        {
            writer.WritePropertyName(nameof(value.OutputArrayRanges));
            JsonSerializer.Serialize(writer, value.OutputArrayRanges, options);
        }

        writer.WritePropertyName(nameof(value.Name));
        JsonSerializer.Serialize(writer, value.Name, options);

        writer.WritePropertyName(nameof(value.SourceCode));
        JsonSerializer.Serialize(writer, value.SourceCode, options);

        writer.WritePropertyName(nameof(value.LastModificationId));
        JsonSerializer.Serialize(writer, value.LastModificationId, options);

        writer.WritePropertyName(nameof(value.ModificationLabel));
        JsonSerializer.Serialize(writer, value.ModificationLabel, options);

        writer.WritePropertyName(nameof(value.CreationDateTime));
        JsonSerializer.Serialize(writer, value.CreationDateTime, options);

        writer.WritePropertyName(nameof(value.Password));
        JsonSerializer.Serialize(writer, value.Password, options);

        writer.WritePropertyName(nameof(value.Discriminator));
        JsonSerializer.Serialize(writer, value.Discriminator, options);

        writer.WriteEndObject();
    }

    /// <summary>
    /// Returns true as soon as any input range has a non-empty Start or End; otherwise the single
    /// output range decides, and a null output gives false. Example: inputs [{Start empty, End
    /// empty}] with an output whose Start has one item returns true, while the same inputs with a
    /// null output return false. A null or empty input array goes straight to the output check.
    /// </summary>
    private static bool ShouldSerializeArrayRangesForFunction(ArrayRangesStoreModel[]? inputs,
        ArrayRangesStoreModel? output)
    {
        const bool shouldSerialize = true;
        if (inputs is not { Length: > 0 } || !inputs.Any(inputRange => inputRange.Start.Any() || inputRange.End.Any()))
        {
            if (output != null)
                return output.Start.Any() || output.End.Any();
            return false;
        }

        return shouldSerialize;
    }

    /// <summary>
    /// Same hand-written approach as SerializeFunction, but for a function block: input and output
    /// names, types and variable indexes, plus the block's variable and instance tables.
    /// ArrayRanges is always written; only the input and output range arrays depend on the check.
    /// </summary>
    private static void SerializeFunctionBlock(Utf8JsonWriter writer, FunctionBlockStoreModel value,
        JsonSerializerOptions options)
    {
        var shouldSerializeArrayRanges =
            ShouldSerializeArrayRangesForFunctionBlock(value.InputArrayRanges, value.OutputArrayRanges);

        writer.WriteStartObject();

        writer.WritePropertyName(nameof(FunctionBlockStoreModel.Id));
        JsonSerializer.Serialize(writer, value.Id, options);

        writer.WritePropertyName(nameof(FunctionBlockStoreModel.Name));
        JsonSerializer.Serialize(writer, value.Name, options);

        writer.WritePropertyName(nameof(FunctionBlockStoreModel.Password));
        JsonSerializer.Serialize(writer, value.Password, options);

        writer.WritePropertyName(nameof(value.InputNames));
        JsonSerializer.Serialize(writer, value.InputNames, options);

        writer.WritePropertyName(nameof(value.InputDataTypes));
        JsonSerializer.Serialize(writer, value.InputDataTypes, options);

        writer.WritePropertyName(nameof(value.InputVariableIndexes));
        JsonSerializer.Serialize(writer, value.InputVariableIndexes, options);

        if (shouldSerializeArrayRanges)
        {
            writer.WritePropertyName(nameof(value.InputArrayRanges));
            JsonSerializer.Serialize(writer, value.InputArrayRanges, options);
        }

        writer.WritePropertyName(nameof(value.OutputNames));
        JsonSerializer.Serialize(writer, value.OutputNames, options);

        writer.WritePropertyName(nameof(value.OutputDataTypes));
        JsonSerializer.Serialize(writer, value.OutputDataTypes, options);

        writer.WritePropertyName(nameof(value.OutputVariableIndexes));
        JsonSerializer.Serialize(writer, value.OutputVariableIndexes, options);

        if (shouldSerializeArrayRanges)
        {
            writer.WritePropertyName(nameof(value.OutputArrayRanges));
            JsonSerializer.Serialize(writer, value.OutputArrayRanges, options);
        }

        writer.WritePropertyName(nameof(value.SourceCode));
        JsonSerializer.Serialize(writer, value.SourceCode, options);

        writer.WritePropertyName(nameof(value.LastModificationId));
        JsonSerializer.Serialize(writer, value.LastModificationId, options);

        writer.WritePropertyName(nameof(value.VariableStorageTypes));
        JsonSerializer.Serialize(writer, value.VariableStorageTypes, options);

        writer.WritePropertyName(nameof(value.VariableDataTypes));
        JsonSerializer.Serialize(writer, value.VariableDataTypes, options);

        writer.WritePropertyName(nameof(value.VariableNames));
        JsonSerializer.Serialize(writer, value.VariableNames, options);

        writer.WritePropertyName(nameof(value.DefaultValues));
        JsonSerializer.Serialize(writer, value.DefaultValues, options);

        writer.WritePropertyName(nameof(value.VariableIndexes));
        JsonSerializer.Serialize(writer, value.VariableIndexes, options);

        writer.WritePropertyName(nameof(value.FbInstances));
        JsonSerializer.Serialize(writer, value.FbInstances, options);

        writer.WritePropertyName(nameof(value.FbInstanceIndexes));
        JsonSerializer.Serialize(writer, value.FbInstanceIndexes, options);

        writer.WritePropertyName(nameof(value.ArrayRanges));
        JsonSerializer.Serialize(writer, value.ArrayRanges, options);

        writer.WritePropertyName(nameof(value.ModificationLabel));
        JsonSerializer.Serialize(writer, value.ModificationLabel, options);

        writer.WritePropertyName(nameof(value.CreationDateTime));
        JsonSerializer.Serialize(writer, value.CreationDateTime, options);

        writer.WritePropertyName(nameof(value.Discriminator));
        JsonSerializer.Serialize(writer, value.Discriminator, options);

        writer.WriteEndObject();
    }

    /// <summary>
    /// Like the function version, but outputs is an array too. It returns false when both arrays
    /// are null or empty, or when every range in them has an empty Start and End. Example: inputs
    /// null and outputs [{empty}, {Start non-empty}] gives true, so both properties are written and
    /// InputArrayRanges appears as null.
    /// </summary>
    private static bool ShouldSerializeArrayRangesForFunctionBlock(ArrayRangesStoreModel[]? inputs,
        ArrayRangesStoreModel[]? outputs)
    {
        const bool shouldSerialize = true;
        if (inputs is not { Length: > 0 } || !inputs.Any(inputRange => inputRange.Start.Any() || inputRange.End.Any()))
        {
            if (outputs is { Length: > 0 })
            {
                return outputs.Any(outputRange => outputRange.Start.Any() || outputRange.End.Any());
            }

            return false;
        }

        return shouldSerialize;
    }
    
    /// <summary>
    /// Serializes the model to UTF-8 JSON with the current options and encrypts those bytes into a
    /// second stream. The ciphertext is wrapped in the matching encrypted model, whose byte array
    /// System.Text.Json writes as base64 and Read decodes with GetBytesFromBase64. Any other
    /// subtype is returned unchanged and unencrypted.
    /// </summary>
    private BaseProgramElementStoreModel EncryptModel<TModel>(TModel? model, JsonSerializerOptions options)
        where TModel : BaseProgramElementStoreModel
    {
        using var encryptedContent = new MemoryStream();
        using var content = new MemoryStream(JsonSerializer.SerializeToUtf8Bytes(model, options));

        _aesCoder.Encrypt(content, encryptedContent);

        return model switch
        {
            FunctionBlockStoreModel => new EncryptedFunctionBlockStoreModel(encryptedContent.ToArray()),
            FunctionStoreModel => new EncryptedFunctionStoreModel(encryptedContent.ToArray()),
            _ => model!
        };
    }

    /// <summary>
    /// Reverse of EncryptModel: it decodes the named base64 property, decrypts it and deserializes
    /// the plaintext JSON as the concrete model. A missing property throws a JsonException, and
    /// invalid base64 makes GetBytesFromBase64 throw.
    /// </summary>
    private TDecryptedModel ReadEncryptedFunctionOrFunctionBlockStoreModel<TDecryptedModel>(
        Type typeToConvert,
        string contentPropertyName,
        string jsonObject,
        JsonSerializerOptions options,
        JsonDocument jsonDocument)
        where TDecryptedModel : BaseProgramElementStoreModel
    {
        if (!jsonDocument.RootElement.TryGetProperty(contentPropertyName,
                out var content))
        {
            throw new JsonException($"Property {contentPropertyName} not found.");
        }

        using var encryptedContent = new MemoryStream(content.GetBytesFromBase64());

        using var decryptionResultStream = new MemoryStream();
        _aesCoder.Decrypt(encryptedContent, decryptionResultStream);

        // Rewinds the output stream, which Decrypt may leave positioned past the bytes it wrote,
        // so Deserialize reads from the first byte.
        decryptionResultStream.Seek(0, SeekOrigin.Begin);

        return JsonSerializer.Deserialize<TDecryptedModel>(decryptionResultStream, options);
    }
}
