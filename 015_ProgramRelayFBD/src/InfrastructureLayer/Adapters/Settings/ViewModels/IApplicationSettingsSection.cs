using ProgramRelayFBD.ApplicationLayer.Settings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.ViewModels;

/// <summary>
/// One settings page; LoadFrom fills it and ApplyTo returns the settings with its values, which
/// HasErrors should block.
/// </summary>
public interface IApplicationSettingsSection
{
    /// <summary>
    /// Наименование секции
    /// </summary>
    public string Title { get; }
    /// <summary>
    /// Модель-представление для привязки данных
    /// </summary>
    public object PageViewModel { get; }
    /// <summary>
    /// Есть ли ошибки заполнения полей, в этом случае
    /// нельзя будет сохранить данные
    /// </summary>
    public bool HasErrors { get; }
    /// <summary>
    /// Загружает данные из настроек
    /// </summary>
    public void LoadFrom(ApplicationSettings settings);
    /// <summary>
    /// Применяет установочные данные к объекту
    /// </summary>
    public ApplicationSettings ApplyTo(ApplicationSettings settings);
}
