/*
 * Contract for an asynchronous handler of one export command type.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
	public interface IExportMacroProcessor<in TCommand>
	{
		Task Handle(TCommand command);
	}
}
