/*
 * Root of the application configuration in XML, named ConfigApplication. It holds panel
 * visibility, offline mode, recent files, library and background options, and nested settings
 * blocks. The constructor sets nothing, so the nested ApplicationSettings and
 * ScreenGridSettingsConfig blocks stay null unless deserialized or assigned.
 */
using System.Collections;
using System.Drawing;
using System.Xml.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

[XmlRoot("ConfigApplication")]
public sealed class ConfigApplicationStoreModel
{
	public ConfigApplicationStoreModel()
	{
	}

	public bool WatchPanelVisible { get; set; }

	public bool VariablesPanelVisible { get; set; }

	public int IndicationPanelState { get; set; }

	public bool IsOfflineMode { get; set; }

	public ArrayList RecentFile { get; set;}

	[XmlElement("ApplicationSettings")]
	public ApplicationSettingsConfig ApplicationSettingsConfig { get; set; }

	[XmlElement("ScreenGridSettingsConfig")]
	public ScreenGridSettingsConfigStoreModel ScreenGridSettingsConfig { get;  set; }

	public bool IsDefaultGroupingLibrary { get; set; }

	public Color ColorBackgroundValue { get; set; }

	public bool IsChangedBackgroundValue { get; set; }

	public int IdCommandViewLibrary { get; set; }

	public Device Device { get; set; }
}
