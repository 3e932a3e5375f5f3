/*
 * Handles a device template import command asynchronously, returning no result.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
	using System.Threading.Tasks;

	public interface IImportDeviceTemplateProcessor<in TCommand>
	{
		Task Handle(TCommand command);
	}
}
