/*
 * XML store model whose autosave block is written as an AutosaveSettings element and starts filled
 * with defaults.
 */
using System.Xml.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

public sealed class ApplicationSettingsConfig
{
    public ApplicationSettingsConfig()
    {
        AutosaveSettingsConfig = new AutosaveSettingsConfig();
    }

    [XmlElement("AutosaveSettings")]
    public AutosaveSettingsConfig AutosaveSettingsConfig { get; set; }
}
