/*
 * Handles a command by exporting to a file asynchronously and returning a result.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer
{
	public interface IExportToFileProcessor<in TCommand>
	{
		Task<ExportToFileCommandResult> Handle(TCommand command);
	}
}
