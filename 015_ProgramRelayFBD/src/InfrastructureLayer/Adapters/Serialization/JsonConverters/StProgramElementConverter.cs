/*
 * Reads and writes ST program elements as JSON through their common base type. On read, the object
 * is buffered, its integer Discriminator selects the Function or FunctionBlock store model, and
 * the buffered text is deserialized into that type with the same options.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters
{
    internal class StProgramElementConverter : JsonConverter<BaseProgramElementStoreModel>
    {
        public override BaseProgramElementStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType != JsonTokenType.StartObject)
            {
                throw new JsonException();
            }

            // Parsing the whole object moves the reader past it, as Read must, and lets the
            // property be checked before a type is chosen.
            using var doc = JsonDocument.ParseValue(ref reader);

            if (!doc.RootElement.TryGetProperty("Discriminator", out var discriminator))
            {
                throw new JsonException();
            }

            // A discriminator that is not a JSON number makes GetInt32 throw
            // InvalidOperationException rather than JsonException.
            var typeDiscriminator = (ProgramElementDiscriminator)discriminator.GetInt32();
            Type type;
            switch (typeDiscriminator)
            {
                case ProgramElementDiscriminator.Function:
                    type = typeof(FunctionStoreModel);
                    break;
                case ProgramElementDiscriminator.FunctionBlock:
                    type = typeof(FunctionBlockStoreModel);
                    break;
                default:
                    throw new JsonException(string.Format(Resources.Json_StProgramElementDiscriminatorNotFound, discriminator));
            }

            var json = doc.RootElement.GetRawText();
            return (BaseProgramElementStoreModel)JsonSerializer.Deserialize(json, type, options);
        }

        /// <summary>
        /// Serializing as object uses the runtime type, so the derived members are written and this
        /// base-type converter is not re-entered for a derived instance.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, BaseProgramElementStoreModel value, JsonSerializerOptions options)
            => JsonSerializer.Serialize<object>(writer, value, options);
    }
}
