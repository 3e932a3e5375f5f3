/*
 * One asynchronous import driven by an ImportFromClipboardCommand.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Importing;

public interface IImportComponentFromClipboardProcessor
{
    Task Import(ImportFromClipboardCommand command);
}
