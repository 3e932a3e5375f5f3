/*
 * Declares a synchronous handler for UpdateOldProjectCommand that returns no result.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public interface IUpdateOldProjectCommandProcessor
    {
        void Handle(UpdateOldProjectCommand command);
    }
}
