/*
 * Handles the macro export command by storing the macro and its internal macros in the
 * drawing-document repository.
 */
using System;
using System.Threading.Tasks;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.Macros
{
    public sealed class StoreMacroToRepositoryProcessor : IExportToFileProcessor<ExportMacroCommand>
    {
        private readonly IDrawingDocumentRepository _drawingDocumentRepo;

        public StoreMacroToRepositoryProcessor(IDrawingDocumentRepository drawingDocumentRepo)
        {
            _drawingDocumentRepo = drawingDocumentRepo;
        }

        public async Task<ExportToFileCommandResult> Handle(ExportMacroCommand command)
        {
            // Inputs, outputs and their metadata are brought up to date before anything is stored,
            // so the stored copies reflect the current state.
            command.Macro.SynchronizeInputOutput();
            command.Macro.UpdateInputsOutputsMetaData();

            try
            {
                var internalMacros = command.Macro.GetInternalMacroes();
                foreach (var internalMacro in internalMacros)
                {
                    await _drawingDocumentRepo.Store(internalMacro);
                }
                // сохраняем макрос после сохранения всех своих внутренних макросов
                await _drawingDocumentRepo.Store(command.Macro);
            }
            catch (RecursionInfiniteException)
            {
                // On recursion during storing, the macro's own recursion check is run instead of
                // letting the exception escape.
                command.Macro.CheckMacroRecursion();
            }

            // Nothing is written to a file here, so the result carries an empty byte array
            // together with the command's file name.
            return new ExportToFileCommandResult(Array.Empty<byte>(), command.FileName);
        }
    }
}
