namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

/// <summary>
/// Stored project setting kind; each value is the Discriminator of its store model, so members
/// keep their values and new kinds go at the end.
/// </summary>
public enum ProjectSettingDiscriminator
{
    None = 0,
    MainDevice,
    DateTime,
    MappingParameters,
    Rs485Interface,
    RemoteSlaveDevice,
    SymbolScreen,
    AlgorithmProperties,
    DeviceModuleModel,
    DeviceExtensionModelVer2,
    InputFilter,
    LoraInterface
}
