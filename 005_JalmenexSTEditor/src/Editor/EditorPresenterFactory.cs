using CommunityToolkit.Mvvm.Input;
using ICSharpCode.AvalonEdit.Document;
using Jalmenex.STEditor.ApplicationLayer;
using Jalmenex.STEditor.Infrastructure.Adapters;
using Jalmenex.STLanguage.Domain;
using Jalmenex.STLanguage.Domain.Compilation;

namespace Jalmenex.STEditor.Editor;

/// <summary>
/// Opens an editor on a compilation unit's stored source, with the unit's errors and the zoom the
/// file's editor had last.
/// </summary>
internal sealed class EditorPresenterFactory
{
    private readonly ISourceDocumentRepository _sourceDocumentRepo;
    private readonly IEditorScaleStore _editorScaleStore;
    private readonly IOutputAdapter _outputAdapter;

    public EditorPresenterFactory(ISourceDocumentRepository sourceDocumentRepo, IEditorScaleStore editorScaleStore, IOutputAdapter outputAdapter)
    {
        _sourceDocumentRepo = sourceDocumentRepo;
        _editorScaleStore = editorScaleStore;
        _outputAdapter = outputAdapter;
    }

    /// <summary>
    /// Throws when no source is stored for the unit. The presenter does not exist yet when the
    /// edition command is made, so the command finds it through the manager when it runs.
    /// </summary>
    public EditorPresenter Create(ICompilationUnit compilationUnit, IEditorPresenterManager editorPresenterManager)
    {
        var sourceFileId = compilationUnit.SourceFileId;
        var sourceDocument = _sourceDocumentRepo.LoadByFileId(sourceFileId)
            ?? throw new InvalidOperationException();

        var editionCompletedCommand = new RelayCommand(() =>
            CompleteEdition(editorPresenterManager.GetEditorPresenter(sourceFileId), sourceFileId));
        var editorText = new TextDocument(sourceDocument.Code);
        var editorViewModel = new EditorViewModel(sourceFileId, editionCompletedCommand, compilationUnit.Errors, editorText)
        {
            Scale = _editorScaleStore.GetScale(sourceFileId)
        };
        editorViewModel.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(EditorViewModel.Scale))
                _editorScaleStore.SaveScale(sourceFileId, editorViewModel.Scale);
        };

        return new EditorPresenter(editorViewModel, editorText);
    }

    /// <summary>
    /// Stores the editor's text as the file's source and reports it.
    /// </summary>
    private void CompleteEdition(EditorPresenter presenter, string sourceFileId)
    {
        var code = presenter.EditorText.Text;
        var sourceDocument = _sourceDocumentRepo.LoadByFileId(sourceFileId)
            ?? throw new InvalidOperationException();
        _sourceDocumentRepo.Store(sourceDocument.SetNewCode(code));
        _outputAdapter.NotifyOnSourceCodeChanged(code, sourceFileId);
    }
}
