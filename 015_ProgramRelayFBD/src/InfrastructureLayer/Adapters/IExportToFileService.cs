/*
 * Exports either a macro to a named file or an ST program element identified by Guid, each through
 * a processor typed by its own command.
 */
using System;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.ST.Exporting;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Сервис <see cref="IExportToFileProcessor{TCommand}"/>
    /// </summary>
    public interface IExportToFileService
    {
        Task ExportMacro(Macro macro, string fileName, IExportToFileProcessor<ExportMacroCommand> processor);
        /// <summary>
        /// No file name is passed here, unlike ExportMacro.
        /// </summary>
        Task ExportStProgramElement(Guid stProgramElementUId, IExportToFileProcessor<ExportStProgramElementCommand> processor);
    }
}
