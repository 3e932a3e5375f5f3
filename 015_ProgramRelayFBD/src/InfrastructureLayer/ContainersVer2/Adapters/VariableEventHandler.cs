/*
 * Keeps variable descriptors in step with user-interface events. Handle dispatches each event to
 * the matching private When overload through dynamic binding. A link event adds a write reference
 * from the visualization element, an unlink event removes it by target id, and a path change
 * updates the path of the one matching reference. Every change goes through descriptors obtained
 * from the variable manager.
 */
using System;
using System.Linq;
using CommandProcessor;
using VisualizationContext.Messages.Events;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters
{
    /// <summary>
    /// Представляет обработчик для событий пользовательского интерфейса.
    /// </summary>
    public sealed class VariableEventHandler: IEventHandler
    {
        private readonly IVariableManager _variableManager;
        private readonly string _visualizationContainerName;

        /// <summary>
        /// Инициализирует объект.
        /// </summary>
        /// <param name="variableManager">Предоставляет операции для управления переменными.</param>
        /// <param name="visualizationContainerName">Имя визуализации.</param>
        public VariableEventHandler(IVariableManager variableManager, string visualizationContainerName)
        {
            this._variableManager = variableManager;
            this._visualizationContainerName = visualizationContainerName;
        }

        /// <summary>
        /// Обрабатывает событие.
        /// </summary>
        /// <param name="event">Объект с информацией о событии.</param>
        public void Handle(Event @event)
        {
            try
            {
                // The cast to dynamic picks the When overload at runtime from the event's actual
                // type. An event type with no overload raises RuntimeBinderException, which the
                // empty catch swallows, so such events are ignored.
                this.When((dynamic)@event);
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
            }
        }

        private void When(VariableLinkedEvent @event)
        {
            if (@event.VariableUniqueId.Equals(Guid.Empty))
            {
                return;
            }

            // An id the manager does not know throws InvalidOperationException, which escapes
            // Handle because only binder exceptions are caught.
            var descriptor = this._variableManager.GetVariableDescriptor(@event.VariableUniqueId) ?? throw new InvalidOperationException();
            // Path segments are joined with "->", the same separator used when paths change.
            descriptor.AddVariableReference(new VariableReferenceFromVisualization(@event.TargetUniqueId, ReferenceAction.Write, @event.TargetPath.GetPath("->"), this._visualizationContainerName));
        }

        private void When(VariableUnlinkedEvent @event)
        {
            if (@event.VariableUniqueId.Equals(Guid.Empty))
            {
                return;
            }

            var descriptor = this._variableManager.GetVariableDescriptor(@event.VariableUniqueId) ?? throw new InvalidOperationException();
            descriptor.RemoveExternalReference(@event.TargetUniqueId);
        }

        private void When(ElementPropertyPathChangedEvent @event)
        {
            // SingleOrDefault throws if two references match the target. With none, the
            // null-conditional skips SetPath.
            this._variableManager.GetVariables(null)
                .SelectMany(item => item.GetReferences())
                .OfType<VariableReferenceFromVisualization>()
                .SingleOrDefault(item => item.EqualsTarget(@event.TargetUniqueId))
                ?.SetPath(@event.GetTargetPath("->"));
        }
    }
}
