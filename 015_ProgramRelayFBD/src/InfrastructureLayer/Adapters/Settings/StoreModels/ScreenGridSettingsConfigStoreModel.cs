/*
 * XML store model keeping the grid enabled flag and the grid step as raw strings under their own
 * element names.
 */
using System.Xml.Serialization;
using ProgramRelayFBD.ApplicationLayer.Settings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

public sealed class ScreenGridSettingsConfigStoreModel
{
    [XmlElement("IsGridEnabled")]
    public string IsGridEnabled { get; set; }

    [XmlElement("GridStep")]
    public string GridStep { get; set; }
}
