using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nevron.Dom;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

/// <summary>
/// Presenter for diagram actions.
/// </summary>
public interface IDrawingViewPresenter
{
    /// <summary>
    /// Runs the function while a progress form is shown.
    /// </summary>
    Task ShowProgressForm(ProgressViewModel progressViewModel, string title, Func<Task> func);

    /// <summary>
    /// Snaps the given nodes to the scheme grid.
    /// </summary>
    void AlignToGrid(NNodeList nodes, ISchemeView schemeView);

    /// <summary>
    /// Puts elements, ST functions and function blocks, variables and their connections on the
    /// clipboard.
    /// </summary>
    void SetDataToClipboard(IDrawingDocumentRepository drawingDocumentRepository,
        IEnumerable<ImportingStComponentData> functionsData,
        IEnumerable<ImportingStComponentData> functionBlocksData,
        IEnumerable<Guid> elementsGuid,
        IEnumerable<Guid> variablesGuids, Guid sourceDocumentUniqueId,
        IEnumerable<Guid> fromConnectedElementsGuids, IEnumerable<Guid> toConnectedElementsGuids);
}
