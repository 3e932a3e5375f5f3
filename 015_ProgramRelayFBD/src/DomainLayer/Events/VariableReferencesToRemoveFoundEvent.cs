using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Представляет событие возникающее при обнаружении дублирующих ссылок на переменные в проекте
    /// </summary>
    public class VariableReferencesToRemoveFoundEvent : DomainEvent
    {
        /// <summary>
        /// The references are copied into an array when the event is created. The array holds
        /// duplicate references that are candidates for removal.
        /// </summary>
        public VariableReferencesToRemoveFoundEvent(IEnumerable<BaseReferenceToVariableDescriptor> variableReferencesToRemove)
        {
            VariableReferencesToRemove = variableReferencesToRemove.ToArray();
        }

        /// <summary>
        /// Представляет множество ссылок на переменные - кандидаты на удаление
        /// </summary>
        public BaseReferenceToVariableDescriptor[] VariableReferencesToRemove { get; }
    }
}
