/*
 * Converts polymorphic external variable reference store models to and from JSON. Reading buffers
 * the whole object, reads its integer "Discriminator" property to pick one of three concrete
 * store-model types, then deserializes the raw text as that type with the same options. Writing
 * serializes the value by its runtime type.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters
{
    public sealed class ExternalVariableReferenceConverter : JsonConverter<BaseExternalVariableReferenceStoreModel>
    {
        public override BaseExternalVariableReferenceStoreModel? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Any token that does not start an object, including null, is rejected rather than
            // read as null.
            if (reader.TokenType != JsonTokenType.StartObject)
                throw new JsonException();

            using JsonDocument jsonDocument = JsonDocument.ParseValue(ref reader);
            // Buffering the object first lets the discriminator appear anywhere among its
            // properties.
            if (!jsonDocument.RootElement.TryGetProperty("Discriminator", out JsonElement discriminatorJsonElement))
                throw new JsonException();

            // GetInt32 throws on a non-integer value, and unknown integers fall to the throwing
            // default arm.
            var discriminator = (ExternalVariableReferenceDiscriminator)discriminatorJsonElement.GetInt32();
            var externalVariableType = discriminator switch
            {
                ExternalVariableReferenceDiscriminator.ReferenceFromContainer => typeof(VariableReferenceFromContainerStoreModel),
                ExternalVariableReferenceDiscriminator.VariableReferenceFromSlaveDevice => typeof(VariableReferenceFromSlaveDeviceStoreModel),
                ExternalVariableReferenceDiscriminator.VariableAsCommandReferenceFromMasterModbus => typeof(VariableAsCommandReferenceFromVariableStoreModel),
                _ => throw new JsonException(),
            };

            JsonElement rootElement = jsonDocument.RootElement;
            // The call asks for the concrete type, while this converter matches only the exact
            // base type, so it is not chosen again.
            return (BaseExternalVariableReferenceStoreModel?)JsonSerializer.Deserialize(rootElement.GetRawText(), externalVariableType, options);
        }

        public override void Write(Utf8JsonWriter writer, BaseExternalVariableReferenceStoreModel value, JsonSerializerOptions options)
        {
            // Serializing as object makes the serializer write the runtime type's members, not
            // just the base type's.
            JsonSerializer.Serialize<object>(writer, value, options);
        }
    }
}
