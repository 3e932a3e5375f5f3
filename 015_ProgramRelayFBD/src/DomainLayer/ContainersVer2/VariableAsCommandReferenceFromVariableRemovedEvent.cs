/*
 * A domain event carrying the unique id of a variable whose use as a command reference was
 * removed. The constructor sets only that id.
 */
using DomainTemplates;
using System;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    public sealed class VariableAsCommandReferenceFromVariableRemovedEvent : DomainEvent
    {

        /// <summary>
        /// Идентификатор переменной
        /// </summary>
        public Guid VariableModelUId { get; }

        /// <summary>
        /// Название свойства
        /// </summary>
        public string PropertyName { get; private set; }

        public VariableAsCommandReferenceFromVariableRemovedEvent(Guid variableModelUId)
        {
            VariableModelUId = variableModelUId;
        }

    }
}
