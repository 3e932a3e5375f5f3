using System;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary> 
    /// There are reference to variable from container was creates.
    /// </summary>
    public class VariableReferenceFromContainerCreatedEvent : DomainEvent
    {
        #region Constructors

        /// <summary>
        /// </summary>
        /// <param name="containerName">имя контейнера</param>
        /// <param name="parameterUniqueId">уникальный модификатор параметра контейнера</param>
        /// <param name="referenceAction">действие</param>
        /// <param name="bindingVariableUniqueId">привязываемая переменная</param>
        internal VariableReferenceFromContainerCreatedEvent(string containerName,
            int parameterUniqueId, ReferenceAction referenceAction, Guid bindingVariableUniqueId)
        {
            // The parameter is identified by its unique modifier, not by name, so renaming a
            // parameter does not break the reference.
            ContainerName = containerName;
            ParameterUniqueId = parameterUniqueId;
            ReferenceAction = referenceAction;
            BindingVariableUniqueId = bindingVariableUniqueId;
        }

        #endregion
        
        #region Public properties

        public string ContainerName { get; }

        public int ParameterUniqueId { get; }

        /// <summary>
        /// The reference action is stored as given and not checked here.
        /// </summary>
        public ReferenceAction ReferenceAction { get; }

        public Guid BindingVariableUniqueId { get; }

        #endregion
    }
}
