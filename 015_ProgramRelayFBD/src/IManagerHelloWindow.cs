/*
 * Pauses and resumes the hello window.
 */
namespace ProgramRelayFBD
{
    public interface IManagerHelloWindow
    {
        void PauseHelloWindow();
        void ResumeHelloWindow();
    }
}
