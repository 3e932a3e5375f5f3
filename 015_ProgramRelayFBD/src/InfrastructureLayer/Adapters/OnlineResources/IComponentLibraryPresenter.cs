/*
 * Presenter contract for loading macro or device-template files by name, logging errors and
 * successes, and showing or hiding progress.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources
{
    public interface IComponentLibraryPresenter
    {
        Task LoadMacroComponent(string componentFile);
        Task LoadDeviceTemplateComponent(string componentFile);

        void AddErrorToLog(string message);
        void AddSuccess(string message);
        void SetProgressValue(int value, string text);
        void HideProgress();
    }
}
