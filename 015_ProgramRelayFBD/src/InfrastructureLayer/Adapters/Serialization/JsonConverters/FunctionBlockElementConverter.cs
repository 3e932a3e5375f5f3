/*
 * Reads and writes function-block store models as JSON, encrypting those that carry a password. On
 * read, the Discriminator property picks the path: a plain object is deserialized as a
 * FunctionBlockStoreModel, while an encrypted one has its base64 "Content" decoded, decrypted and
 * parsed as that model. On write, a FunctionBlockStoreModel with a non-empty Password is
 * serialized, encrypted and wrapped in an EncryptedFunctionBlockStoreModel, and any other value is
 * written unchanged. The one injected encryptor serves both directions.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

internal class FunctionBlockElementConverter : JsonConverter<BaseProgramElementStoreModel>
{
    private readonly IEncryptor _aesCoder;

    internal FunctionBlockElementConverter(IEncryptor aesCoder) =>
        _aesCoder = aesCoder;

    public override BaseProgramElementStoreModel? Read(
        ref Utf8JsonReader reader,
        Type typeToConvert,
        JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        // ParseValue consumes the whole object and leaves the reader past it, as a converter must.
        // The document is disposed when Read returns, after the local functions below have used
        // it.
        using var jsonDocument = JsonDocument.ParseValue(ref reader);

        // An object with no Discriminator property counts as an unencrypted function block.
        var discriminator =
            jsonDocument.RootElement.TryGetProperty(nameof(BaseProgramElementStoreModel.Discriminator),
                out var discriminatorValue)
                ? (ProgramElementDiscriminator) discriminatorValue.GetInt32()
                : ProgramElementDiscriminator.FunctionBlock;

        var jsonObject = jsonDocument.RootElement.GetRawText();

        // Any other discriminator value throws InvalidOperationException, not JsonException.
        return discriminator switch
        {
            ProgramElementDiscriminator.FunctionBlock => DeserializeFunctionBlockStoreModel(),
            ProgramElementDiscriminator.EncryptedFunctionBlock => DeserializeEncryptedFunctionBlockModel(
                "Content"),
            _ => throw new InvalidOperationException()
        };

        BaseProgramElementStoreModel? DeserializeFunctionBlockStoreModel() =>
            (BaseProgramElementStoreModel?) JsonSerializer.Deserialize(jsonObject,
                typeof(FunctionBlockStoreModel),
                options);

        FunctionBlockStoreModel? DeserializeEncryptedFunctionBlockModel(string contentPropertyName)
        {
            if (!jsonDocument.RootElement.TryGetProperty(contentPropertyName, out var contentElement))
            {
                throw new JsonException($"Property {contentPropertyName} not found.");
            }

            using var base64Stream = new MemoryStream(contentElement.GetBytesFromBase64());
            using var decryptedStream = new MemoryStream();
            _aesCoder.Decrypt(base64Stream, decryptedStream);
            // Rewinds the decrypted stream; otherwise deserialization would start at its end and
            // find no data.
            decryptedStream.Seek(0, SeekOrigin.Begin);
            return JsonSerializer.Deserialize<FunctionBlockStoreModel>(decryptedStream, options);
        }
    }

    public override void Write(
        Utf8JsonWriter writer,
        BaseProgramElementStoreModel value,
        JsonSerializerOptions options)
    {
        // Password null or "" keeps the model plain. Password "x" swaps it for the encrypted
        // wrapper.
        var modelForSerialization = GetModelForSerialization();
        // Serializing as object uses the runtime type, so the derived model's own properties are
        // written.
        JsonSerializer.Serialize<object>(writer, modelForSerialization, options);

        BaseProgramElementStoreModel GetModelForSerialization() =>
            value is FunctionBlockStoreModel {Password: var password} functionBlockStoreModel &&
            !string.IsNullOrEmpty(password)
                ? EncryptFunctionBlockModel(functionBlockStoreModel)
                : value;

        BaseProgramElementStoreModel EncryptFunctionBlockModel(FunctionBlockStoreModel model)
        {
            // The whole plain model, password included, is serialized with the caller's options
            // before being encrypted.
            var serializedModel = JsonSerializer.SerializeToUtf8Bytes(model, options);

            using var base64Stream = new MemoryStream();
            using var serializedModelStream = new MemoryStream(serializedModel);
            _aesCoder.Encrypt(serializedModelStream, base64Stream);
            return new EncryptedFunctionBlockStoreModel(base64Stream.ToArray());
        }
    }
}
