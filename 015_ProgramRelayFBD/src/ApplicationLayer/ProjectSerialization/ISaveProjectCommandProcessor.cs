/*
 * Declares an asynchronous handler for SaveProjectCommand that returns no result.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public interface ISaveProjectCommandProcessor
    {
        Task Handle(SaveProjectCommand command);
    }
}
