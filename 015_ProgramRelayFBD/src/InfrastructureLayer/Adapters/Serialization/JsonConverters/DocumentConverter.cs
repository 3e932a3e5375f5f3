/*
 * Reads and writes project and macro document store models, adding encryption for macros that
 * carry a password. Read picks a type from the integer Discriminator. For an encrypted macro it
 * decodes the base64 Content, decrypts it with the injected encryptor and parses the result as a
 * plain macro. Write replaces a password-bearing macro with an EncryptedMacroStoreModel holding
 * the encrypted JSON of that macro, and serializes everything else unchanged.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

public sealed class DocumentConverter : JsonConverter<BaseDocumentStoreModel>
{
    /// <summary>
    /// Shared by both directions: Decrypt in Read and Encrypt in Write.
    /// </summary>
    private readonly IEncryptor _aesCoder;

    internal DocumentConverter(IEncryptor aesCoder)
    {
        _aesCoder = aesCoder;
    }

    public override BaseDocumentStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType != JsonTokenType.StartObject)
        {
            throw new JsonException();
        }

        string jsonObject;
        using var jsonDocument = JsonDocument.ParseValue(ref reader);

        // Captures jsonObject, which is assigned only after the discriminator check, before this
        // is ever called.
        BaseDocumentStoreModel DeserializeStoreModel(Type type)
        {
            return (BaseDocumentStoreModel) JsonSerializer.Deserialize(jsonObject, type, options);
        }

        MacroStoreModel DeserializeEncryptedMacroStoreModel()
        {
            if (!jsonDocument.RootElement.TryGetProperty("Content", out var contentElement))
            {
                throw new JsonException();
            }

            // GetBytesFromBase64 throws if Content is not a string of valid base64.
            using var encryptedStream = new MemoryStream(contentElement.GetBytesFromBase64());
            using var decryptedStream = new MemoryStream();

            _aesCoder.Decrypt(encryptedStream, decryptedStream);

            // Writing left the position at the end; without rewinding, the deserializer would find
            // no data.
            decryptedStream.Seek(0, SeekOrigin.Begin);

            // The decrypted bytes must be UTF-8 JSON of a macro, so an encrypted macro loads as
            // the same type as a plain one.
            return JsonSerializer.Deserialize<MacroStoreModel>(decryptedStream, options);
        }

        if (!jsonDocument.RootElement.TryGetProperty("Discriminator", out var discriminatorElement))
        {
            throw new JsonException();
        }

        jsonObject = jsonDocument.RootElement.GetRawText();

        BaseDocumentStoreModel result;
        var documentDiscriminator = (DocumentDiscriminator) discriminatorElement.GetInt32();
        if (documentDiscriminator == DocumentDiscriminator.EncryptedMacro)
        {
            result = DeserializeEncryptedMacroStoreModel();
        }
        else
        {
            Type type;
            switch (documentDiscriminator)
            {
                case DocumentDiscriminator.Project:
                    type = typeof(ProjectDocumentStoreModel);
                    break;
                case DocumentDiscriminator.Macro:
                    type = typeof(MacroStoreModel);
                    break;
                default:
                    // Only Project and Macro are valid here; EncryptedMacro was already handled
                    // above.
                    throw new JsonException();
            }

            result = DeserializeStoreModel(type);
        }

        return result;
    }

    public override void Write(Utf8JsonWriter writer, BaseDocumentStoreModel value, JsonSerializerOptions options)
    {
        BaseDocumentStoreModel GetStoreModelForSerialization()
        {
            // Projects, and macros without a password, pass through unchanged.
            if (value is not MacroStoreModel macroStoreModel || macroStoreModel.Password is null)
            {
                return value;
            }

            using var decryptedMemoryStream = new MemoryStream();
            // The macro is serialized with the same options, so the encrypted payload is what Read
            // later parses back into a MacroStoreModel.
            using var encryptedMemoryStream = new MemoryStream(JsonSerializer.SerializeToUtf8Bytes(macroStoreModel, options));

            // The first stream holds the macro's plain JSON and the second receives the encryptor
            // output, the same input-then-output order Decrypt uses in Read.
            _aesCoder.Encrypt(encryptedMemoryStream, decryptedMemoryStream);

            return new EncryptedMacroStoreModel(decryptedMemoryStream.ToArray());
        }

        // Serializing as object uses the runtime type, including the wrapper type.
        JsonSerializer.Serialize(writer, (object)GetStoreModelForSerialization(), options);
    }
}
