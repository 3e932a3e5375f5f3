/*
 * Declares lookup and removal of editor presenters by source file id.
 */
namespace Jalmenex.STEditor.Infrastructure.Adapters
{
    interface IEditorPresenterManager
    {
        void Remove(string sourceFileId);
        EditorPresenter GetEditorPresenter(string sourceFileId);
    }
}
