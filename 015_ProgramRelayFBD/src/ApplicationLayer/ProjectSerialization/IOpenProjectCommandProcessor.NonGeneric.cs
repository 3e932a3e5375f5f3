/*
 * Handles an OpenProjectCommand asynchronously and returns the resulting DrawingDocument.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
	using System.Threading.Tasks;

	public interface IOpenProjectCommandProcessor
	{
		Task<DrawingDocument> Handle(OpenProjectCommand command);
	}
}
