/*
 * Contract for an import that passes a FileStream to the given asynchronous callback.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Macros
{
    public interface IImportMacroFromFileService
    {
        Task Import(Func<FileStream, Task> action);
    }
}
