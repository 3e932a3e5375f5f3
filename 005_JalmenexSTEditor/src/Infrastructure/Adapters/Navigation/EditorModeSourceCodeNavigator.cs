/*
 * Opens an editor for a source file on demand and moves its selection. When the shared presenter
 * collection has no editor for the file, the file's compilation unit is looked up, and a presenter
 * made from it is stored under the file id. The stored presenter is then told to navigate. A file
 * with no compilation unit gets no editor, and the call returns false.
 */
using Jalmenex.STEditor.Editor;
using Jalmenex.STLanguage.Application.BoundaryObjects;
using Jalmenex.STLanguage.Infrastructure.Adapters.Compilation;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

internal sealed class EditorModeSourceCodeNavigator : ISourceCodeNavigator
{
    private readonly EditorPresenterCollection _presentersCollection;
    private readonly IUnitCollection _unitCollection;
    private readonly EditorPresenterFactory _editorPresenterFactory;

    public EditorModeSourceCodeNavigator(EditorPresenterCollection presentersCollection, IUnitCollection unitCollection, EditorPresenterFactory editorPresenterFactory)
    {
        _presentersCollection = presentersCollection;
        _unitCollection = unitCollection;
        _editorPresenterFactory = editorPresenterFactory;
    }

    public bool TryNavigateTo(NavigationData navigationData, string sourceFileId, IEditorPresenterManager editorPresenterManager)
    {
        if (!_presentersCollection.ContainsBySourceFileId(sourceFileId))
        {
            var compilationUnit = _unitCollection.GetCompilationUnit(sourceFileId);
            if (compilationUnit == null)
            {
                return false;
            }
            // Stored before navigating so the lookup below finds it, and later calls for the same
            // file reuse this presenter instead of making another.
            _presentersCollection.Add(sourceFileId, _editorPresenterFactory.Create(compilationUnit, editorPresenterManager));
        }

        _presentersCollection.GetBySourceFileId(sourceFileId).NavigateTo(navigationData);
        return true;
    }
}
