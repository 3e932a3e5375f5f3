/*
 * Builds the visualization part of a project snapshot by running CreateEntry through the UI thread
 * invoker and returning its result. An entry flagged empty, with no content, is returned in two
 * cases: when there is no current visualization module, or when that module serializes to null or
 * to no bytes. Otherwise the serialized JSON is copied into an array and wrapped in a non-empty
 * entry. Both kinds of entry carry the name Visualization.
 */
using System;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.Settings.Autosave;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings;

public sealed class VisualizationSnapshotEntryProvider : 
    IVisualizationSnapshotEntryProvider
{
    private readonly IVisualizationModuleAccessor _visualizationModuleAccessor;
    private readonly IUiThreadInvoker _uiThreadInvoker;

    public VisualizationSnapshotEntryProvider(
        IVisualizationModuleAccessor visualizationModuleAccessor,
        IUiThreadInvoker uiThreadInvoker)
    {
        _visualizationModuleAccessor = visualizationModuleAccessor
            ?? throw new ArgumentNullException(
                nameof(visualizationModuleAccessor));
        _uiThreadInvoker = uiThreadInvoker
            ?? throw new ArgumentNullException(nameof(uiThreadInvoker));
    }

    public ProjectSnapshotEntry GetEntry()
        => _uiThreadInvoker.Invoke(CreateEntry);

    private ProjectSnapshotEntry CreateEntry()
    {
        var visualizationModule =
            _visualizationModuleAccessor.GetCurrentOrDefault();
        if (visualizationModule == null)
            return CreateEmpty();

        var content = visualizationModule.SerializeToJson()?.ToArray();
        if (content == null || content.Length == 0)
            return CreateEmpty();

        return new ProjectSnapshotEntry(
            "Visualization",
            content,
            isEmpty: false);
    }

    private static ProjectSnapshotEntry CreateEmpty()
        => new("Visualization", ReadOnlyMemory<byte>.Empty, isEmpty: true);
}
