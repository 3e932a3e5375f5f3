/*
 * Generates one macro asynchronously from selected Nevron nodes, given a component name, a library
 * document, a progress model, the drawing presenter, a template source string and folder path, and
 * a scheme view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Nevron.Dom;
using Nevron.Diagram;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.InfrastructureLayer.Adapters;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IGenerateMacroFromSelectionService
{
    Task GenerateMacroFromSelection(IEnumerable<INNode> selectionNodes, string componentName, NLibraryDocument libraryGroup,
        ProgressViewModel model, IDrawingViewPresenter drawingViewPresenter, string templateSource, string templateSourceFolderPath, ISchemeView schemeView);
}
