/*
 * Remembers a zoom scale per source file in memory, returning 1 for files with no saved scale.
 */
using Jalmenex.STEditor.ApplicationLayer;

namespace Jalmenex.STEditor.Infrastructure.Adapters;

internal sealed class EditorScaleStore : IEditorScaleStore
{
    private const double DefaultScale = 1d;

    private readonly Dictionary<string, double> _scalesBySourceFileId = new();

    public double GetScale(string sourceFileId) =>
        _scalesBySourceFileId.TryGetValue(sourceFileId, out var scale)
            ? scale
            : DefaultScale;

    public void SaveScale(string sourceFileId, double scale) =>
        _scalesBySourceFileId[sourceFileId] = scale;

    public void RemoveScale(string sourceFileId) =>
        _scalesBySourceFileId.Remove(sourceFileId);
}
