/*
 * Pastes a drawing data object into a document asynchronously and extends INService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Nevron.Dom;
using Jalmenex.General.Interfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram;

internal interface IPasteService : INService
{
    /// <summary>
    /// Reports integer progress to the host while pasting. Besides the target document and device,
    /// it takes repositories for drawing documents and mapping parameters. The result is a sequence
    /// of strings.
    /// </summary>
    Task<IEnumerable<string>> Paste(
        DrawingDataObject drawingObject,
        DrawingDocument document,
        IProgressHost<int> progress,
        IDrawingDocumentRepository drawingDocumentRepository,
        Device device,
        IMappingParameterRepository mappingParameterRepository);
}
