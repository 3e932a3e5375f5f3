namespace Jalmenex.Updater;

/// <summary>
/// Содержит константы, используемые в проекте, такие как имя конфигурационного файла.
/// </summary>
public static class Constants
{
	/// <summary>
	/// Имя конфигурационного файла, используемого для хранения настроек обновлений.
	/// </summary>
	public const string ConfigFileName = "config.cfg";
}
