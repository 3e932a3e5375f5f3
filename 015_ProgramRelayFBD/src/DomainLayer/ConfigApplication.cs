using System.Collections;
using System.Drawing;
using System.Linq;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

namespace ProgramRelayFBD.DomainLayer;

/// <summary>
/// Настройки программы, общие для всех её окон: видимость панелей, режим работы, последние
/// файлы, сетка экрана и связь с прибором. Программа читает их из файла при запуске.
/// </summary>
public sealed class ConfigApplication
{
    /// <summary>
    /// Настройки, с которыми работает программа; до чтения файла это настройки по умолчанию.
    /// </summary>
    public static ConfigApplication Instance { get; private set; } = new ConfigApplication();

    public bool WatchPanelVisible { get; set; }

    public bool VariablesPanelVisible { get; set; }

    public int IndicationPanelState { get; set; }

    public bool IsOfflineMode { get; set; }

    private const int MaxRecentFileCount = 10;

    public ArrayList RecentFile { get; set; } = new ArrayList();

    public ApplicationSettingsConfig ApplicationSettingsConfig { get; set; } = new ApplicationSettingsConfig();

    public ScreenGridSettingsConfig ScreenGridSettingsConfig { get; set; } = new ScreenGridSettingsConfig();

    public bool IsDefaultGroupingLibrary { get; set; }

    public Color ColorBackgroundValue { get; set; }

    public bool IsChangedBackgroundValue { get; set; }

    public int IdCommandViewLibrary { get; set; }

    public Device Device { get; set; }

    /// <summary>
    /// Делает прочитанные настройки настройками программы.
    /// </summary>
    public static void Load(ConfigApplication config)
    {
        Instance = config ?? throw new System.ArgumentNullException(nameof(config));
    }

    /// <summary>
    /// Файл становится первым в списке последних файлов, повтор того же файла из списка уходит;
    /// список хранит не больше <see cref="MaxRecentFileCount"/> файлов. Меню главного окна
    /// показывает список заново.
    /// </summary>
    public void AddRecentFile(PresentationLayer.Form1 mainForm, string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            return;

        foreach (var file in RecentFile.OfType<string>().Where(item => string.Equals(item, fileName, System.StringComparison.OrdinalIgnoreCase)).ToList())
        {
            RecentFile.Remove(file);
        }
        RecentFile.Insert(0, fileName);
        while (RecentFile.Count > MaxRecentFileCount)
        {
            RecentFile.RemoveAt(RecentFile.Count - 1);
        }

        mainForm?.UpdateRecentFilesMenu();
    }

    /// <summary>
    /// Связь с прибором; при первом обращении создаётся связь по умолчанию, и её настройки
    /// сохраняются вместе с остальными.
    /// </summary>
    public Device GetDevice()
    {
        return Device ??= new Device();
    }
}
