/*
 * Turns visualization-context events about variable links into calls on the
 * change-variable-reference service. Each new reference is tagged with the visualization container
 * name given at construction, and target paths are joined with "->". Handle dispatches each event
 * at run time to the When overload that matches its concrete type. Event types without an overload
 * end in a RuntimeBinderException, which is caught and ignored. That lets the handler receive
 * every event while reacting to only five kinds.
 */
using System;
using System.Linq;
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Translators;
using VisualizationContext.Messages.Events;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;

public sealed class VariableEventHandler : IEventHandler
{
    private readonly IChangeVariableReferenceFromVisualization _changeVariableReferenceService;
    private readonly string _visualizationContainerName;

    public VariableEventHandler(IChangeVariableReferenceFromVisualization changeVariableReference,
        string visualizationContainerName)
    {
        _changeVariableReferenceService = changeVariableReference;
        _visualizationContainerName = visualizationContainerName;
    }
	
    public void Handle(Event @event)
    {
        try
        { 
            // The dynamic cast chooses the When overload by the event's runtime type; it can bind
            // to private overloads because the call is made inside the class.
            When((dynamic)@event);
        }
        catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException) { }
    }

    private void When(VariableLinkedEvent @event)
    {
        // A link whose variable id is Guid.Empty is ignored, so no reference is added for it.
        if (Equals(@event.VariableLink.VariableUniqueId, Guid.Empty))
            return;
        _changeVariableReferenceService
            .AddReference(@event.VariableLink.VariableUniqueId
                , new VariableReferenceFromVisualization(
                    uniqueId: @event.VariableLink.TargetUniqueId,
                    path: @event.VariableLink.TargetPath.GetPath("->"), 
                    visualizationName: _visualizationContainerName,
                    variableReferenceMode: VariableReferenceTranslator.FromVisualizationContext(@event.VariableLink.BindingDirection)));
    }
    
    private void When(VariableUnlinkedEvent @event)
    {
        // As with linking, an unlink with an empty variable id is dropped before the service is
        // called.
        if (Equals(@event.VariableUniqueId, Guid.Empty))
            return;
        _changeVariableReferenceService
            .RemoveReference(@event.VariableUniqueId, @event.TargetUniqueId);
    }

    private void When(ElementPropertyPathChangedEvent @event)
    {
        // Path changes and action changes are passed on without any Guid.Empty check.
        _changeVariableReferenceService
            .ChangeReferencePath(@event.GetTargetPath("->"), @event.TargetUniqueId);
    }

    private void When(VariableReferenceActionChangedEvent @event)
    {
        _changeVariableReferenceService
            .ChangeVariableReferenceAction(@event.VariableUniqueId, VariableReferenceTranslator.FromVisualizationContext(@event.BindingDirection), @event.TargetUniqueId);
    }

    private void When(VariableLinksDeserializedEvent @event)
    {
        // Both Select queries run lazily over VariableLinks at ToArray. The two arrays line up by
        // index, so the i-th id owns the i-th reference. Unlike single links, empty variable ids
        // are not filtered here.
        var variableUniqueIds = @event.VariableLinks.Select(link => link.VariableUniqueId);
        var variableReferencesFromVisualization = @event.VariableLinks.Select(link =>new VariableReferenceFromVisualization(
            uniqueId: link.TargetUniqueId,
            path: link.TargetPath.GetPath("->"),
            visualizationName: _visualizationContainerName,
            variableReferenceMode: VariableReferenceTranslator.FromVisualizationContext(link.BindingDirection)));
        var data = new VariablesReferencesData(
            variableUniqueIds.ToArray(),
            variableReferencesFromVisualization.ToArray());
        _changeVariableReferenceService.InitializeReferences(data);
    }
}
