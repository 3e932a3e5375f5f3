/*
 * Declares an asynchronous handler that turns a command into a DrawingDocument.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public interface IOpenProjectCommandProcessor<in TComand>
    {
        Task<DrawingDocument> Handle(TComand command);
    }
}
