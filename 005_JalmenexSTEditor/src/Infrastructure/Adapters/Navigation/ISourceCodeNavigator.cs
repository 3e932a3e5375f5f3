using Jalmenex.STLanguage.Application.BoundaryObjects;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

/// <summary>
/// Shows a selection in a source file's editor, opening the editor when it is not open.
/// </summary>
internal interface ISourceCodeNavigator
{
    /// <summary>
    /// False when the source file has no compilation unit.
    /// </summary>
    bool TryNavigateTo(NavigationData navigationData, string sourceFileId, IEditorPresenterManager editorPresenterManager);
}
