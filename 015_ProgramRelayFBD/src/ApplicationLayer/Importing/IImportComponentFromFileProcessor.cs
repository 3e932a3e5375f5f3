/*
 * One asynchronous import driven by an ImportFromFileCommand.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Importing;

public interface IImportComponentFromFileProcessor
{
    Task Import(ImportFromFileCommand command);
}
