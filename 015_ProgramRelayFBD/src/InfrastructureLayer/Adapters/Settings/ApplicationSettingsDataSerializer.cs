/*
 * Bridges settings to the process-wide ConfigApplication singleton: Load returns whatever
 * ApplicationSettingsConfig that singleton currently holds, and Store replaces it with the given
 * object.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

public sealed class ApplicationSettingsDataSerializer : IApplicationSettingsDataSerializer
{
    public ApplicationSettingsConfig Load()
    {
        return ConfigApplication.Instance.ApplicationSettingsConfig;
    }

    public void Store(ApplicationSettingsConfig applicationSettingsConfig)
    {
        ConfigApplication.Instance.ApplicationSettingsConfig = applicationSettingsConfig;
    }
}
