using Jalmenex.STEditor.Infrastructure.Adapters;

namespace Jalmenex.STEditor.Editor;

/// <summary>
/// The open editors' presenters by source file id.
/// </summary>
internal sealed class EditorPresenterCollection
{
    private readonly Dictionary<string, EditorPresenter> _presenters = new();

    public bool ContainsBySourceFileId(string sourceFileId) => _presenters.ContainsKey(sourceFileId);

    /// <summary>
    /// Throws for an id without a presenter.
    /// </summary>
    public EditorPresenter GetBySourceFileId(string sourceFileId) => _presenters[sourceFileId];

    public void Add(string sourceFileId, EditorPresenter presenter) => _presenters.Add(sourceFileId, presenter);

    public void Remove(string sourceFileId) => _presenters.Remove(sourceFileId);

    /// <summary>
    /// A snapshot, so presenters may be added or removed while it is walked.
    /// </summary>
    public List<EditorPresenter> GetAllPresenters() => _presenters.Values.ToList();
}
