/*
 * Handles a macro import command asynchronously and returns an ImportMacroCommandResult.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
	using System.Threading.Tasks;

	public interface IImportMacroProcessor<in TCommand>
	{
		Task<ImportMacroCommandResult> Handle(TCommand command);
	}
}
