/*
 * Declares a parameterless Load and a Save of ApplicationSettings.
 */
namespace ProgramRelayFBD.ApplicationLayer.Settings;

public interface IApplicationSettingsService
{
    ApplicationSettings Load();

    void Save(ApplicationSettings settings);
}
