/*
 * Declares an asynchronous import operation driven by an ImportFromFileCommand.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Importing
{
    public interface IImportComponentProcessor
    {
        Task Import(ImportFromFileCommand command);
    }
}
