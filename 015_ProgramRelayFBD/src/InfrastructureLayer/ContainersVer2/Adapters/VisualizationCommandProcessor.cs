/*
 * Keeps variable descriptors in step with visualization events, while
 * VisualizationCommandProcessor rejects every command with NotSupportedException.
 * VisualizationEventHandler.Handle routes each event to the When overload for its runtime type. A
 * link event adds references to variables, an unlink event removes one, and a path change rewrites
 * the path of an existing reference. Variables are looked up through the shared IVariableManager,
 * and references created here carry the container name given to the constructor.
 */
using System;
using System.Linq;
using CommandProcessor;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using VisualizationContext.Messages;
using VisualizationContext.Messages.Events;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters
{
    public sealed class VisualizationCommandProcessor : ICommandProcessor
    {
        public CommandResult Handle(Command command)
        {
            throw new NotSupportedException();
        }
    }

    public sealed class VisualizationEventHandler : IEventHandler
    {
        private readonly IVariableManager _variableManager;
        private readonly string _visualizationContainerName;

        public VisualizationEventHandler(IVariableManager variableManager, string visualizationContainerName)
        {
            _variableManager = variableManager;
            _visualizationContainerName = visualizationContainerName;
        }

        public void Handle(Event @event)
        {
            // The dynamic cast picks the When overload at run time, so an event type with no
            // matching overload fails with a RuntimeBinderException.
            When((dynamic)@event);
        }

        private void When(VariableLinkedEvent @event)
        {
            foreach (VariableBinding item in @event.Bindings)
            {
                // An unknown variable id throws InvalidOperationException, and references already
                // added for earlier bindings of the same event stay in place.
                var parent = _variableManager.GetVariableDescriptor(item.VariableUniqueId) ??
                             throw new InvalidOperationException();
                       // The new reference records the variable, the target element, the converted
                       // direction and the target path obtained with "->" as the separator
                       // argument.
                       parent.AddVariableReference(new VariableReferenceFromVisualization(item.VariableUniqueId, 
                                                                                          item.TargetUniqueId,
                                                                                          ConvertFrom(item.BindingDirection),
                                                                                          item.TargetPath.GetPath("->"),
                                                                                          _visualizationContainerName)
                           );
            }
        }

        private void When(VariableUnlinkedEvent @event)
        {
            // An event with an empty variable id is ignored instead of being looked up.
            if (Equals(@event.VariableUniqueId, Guid.Empty))
                return;

            var parent = _variableManager.GetVariableDescriptor(@event.VariableUniqueId) ??
                         throw new InvalidOperationException();
            parent.RemoveExternalReference(@event.TargetUniqueId);
        }

        private void When(ElementPropertyPathChangedEvent @event)
        {
            // Searches the references of every variable for the single visualization reference
            // with this target. No match leaves everything unchanged, and more than one match
            // makes SingleOrDefault throw InvalidOperationException.
            var variableReferenceFromVisualization =
                _variableManager.GetVariables().SelectMany(item => item.GetReferences())
                    .OfType<VariableReferenceFromVisualization>()
                    .SingleOrDefault(item => item.EqualsTarget(@event.TargetUniqueId));

            if(variableReferenceFromVisualization != null)
                variableReferenceFromVisualization.SetPath(@event.GetTargetPath("->"));
        }

        private static ReferenceAction ConvertFrom(VariableBindingDirection action)
        {
            // A module-to-element binding becomes Write and an element-to-module binding becomes
            // Read, while any other direction throws NotSupportedException.
            switch (action)
            {
                case VariableBindingDirection.ModuleVariableToVisualizationElement:
                    return ReferenceAction.Write;
                case VariableBindingDirection.VisualizationElementToModuleVariable:
                    return ReferenceAction.Read;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
