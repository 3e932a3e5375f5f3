/*
 * Restores project setting store models from JSON by their integer Discriminator. The object is
 * buffered into a JsonDocument, the number is mapped to one of eleven concrete setting types, and
 * the raw JSON is deserialized again as that type with the same options. Writing serializes by the
 * runtime type through the object overload.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.ExtensionModules;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.JsonConverters;

/// <summary>
/// Класс конвертер параметров.
/// </summary>
public sealed class ProjectSettingConverter : JsonConverter<BaseProjectSettingStoreModel>
{
    public override BaseProjectSettingStoreModel Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Any token other than the start of an object is rejected with JsonException.
        if (reader.TokenType != JsonTokenType.StartObject)
            throw new JsonException();

        // Parsing the value moves the reader past the whole object, so the serializer continues
        // with the next token.
        using var doc = JsonDocument.ParseValue(ref reader);

        // Only the name Discriminator is taken from DateTimeStoreModel, and it is looked up the
        // same way for every setting type; a missing property fails with JsonException.
        if (!doc.RootElement.TryGetProperty(nameof(DateTimeStoreModel.Discriminator), out var discriminator))
            throw new JsonException();
        
        // A non-number value makes GetInt32 throw InvalidOperationException rather than
        // JsonException.
        var type = (ProjectSettingDiscriminator)discriminator.GetInt32();
        // RemoteSlaveDevice maps to RemoteDeviceStoreModel, and DeviceExtensionModelVer2 maps to
        // DeviceExtensionStoreModel from another namespace. An unknown number throws a
        // JsonException without a message, unlike the primitive and ST metadata converters.
        var typeInfo = type switch
        {
            ProjectSettingDiscriminator.MainDevice => typeof(MainDeviceStoreModel),
            ProjectSettingDiscriminator.DateTime => typeof(DateTimeStoreModel),
            ProjectSettingDiscriminator.MappingParameters => typeof(MappingParametersStoreModel),
            ProjectSettingDiscriminator.Rs485Interface => typeof(Rs485InterfaceStoreModel),
            ProjectSettingDiscriminator.RemoteSlaveDevice => typeof(RemoteDeviceStoreModel),
            ProjectSettingDiscriminator.SymbolScreen => typeof(SymbolScreenStoreModel),
            ProjectSettingDiscriminator.AlgorithmProperties => typeof(AlgorithmPropertiesStoreModel),
            ProjectSettingDiscriminator.DeviceModuleModel => typeof(DeviceModuleStoreModel),
            ProjectSettingDiscriminator.DeviceExtensionModelVer2 => typeof(DeviceExtensionStoreModel),
            ProjectSettingDiscriminator.InputFilter => typeof(InputFilterStoreModel),
            ProjectSettingDiscriminator.LoraInterface => typeof(LoraInterfaceStoreModel),
            _ => throw new JsonException()
        };

        // The target type differs from BaseProjectSettingStoreModel, so this converter is not
        // picked again for it.
        return (BaseProjectSettingStoreModel)JsonSerializer.Deserialize(doc.RootElement.GetRawText(), typeInfo, options);
    }

    /// <summary>
    /// Casting to object lets the serializer write the derived type's own properties.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, BaseProjectSettingStoreModel value, JsonSerializerOptions options) => 
        JsonSerializer.Serialize(writer, (object)value, options);
}
