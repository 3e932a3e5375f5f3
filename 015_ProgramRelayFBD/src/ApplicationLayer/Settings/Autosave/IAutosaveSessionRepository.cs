/*
 * Declares storing, loading and clearing one AutosaveSession.
 */
namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    public interface IAutosaveSessionRepository
    {
        void Store(AutosaveSession session);

        AutosaveSession Load();

        void Clear();
    }
}
