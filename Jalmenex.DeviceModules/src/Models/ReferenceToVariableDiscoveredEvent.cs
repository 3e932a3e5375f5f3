using System;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.DeviceModules.Models
{
    /// <summary>
    /// Событие, возникающее при нахождении ссылки модуля расширения на переменную процесса.
    /// </summary>
    public sealed class ReferenceToVariableDiscoveredEvent : DomainEvent
    {
        /// <param name="variableUId">Идентификатор переменной.</param>
        /// <param name="target">Модель, у которой нашлась ссылка.</param>
        /// <param name="fieldHandle">Поле модели, в которое ставится переменная.</param>
        /// <param name="referenceToVariable">Ссылка, которую переменная запоминает.</param>
        public ReferenceToVariableDiscoveredEvent(Guid variableUId, object target, RuntimeFieldHandle fieldHandle,
            BaseReferenceToVariableDescriptor referenceToVariable)
        {
            if (variableUId == Guid.Empty)
                throw new ArgumentNullException(nameof(variableUId));
            if (fieldHandle == default)
                throw new ArgumentNullException(nameof(fieldHandle));

            VariableUId = variableUId;
            Target = target ?? throw new ArgumentNullException(nameof(target));
            FieldHandle = fieldHandle;
            ReferenceToVariable = referenceToVariable ?? throw new ArgumentNullException(nameof(referenceToVariable));
        }

        public Guid VariableUId { get; }

        public object Target { get; }

        public RuntimeFieldHandle FieldHandle { get; }

        public BaseReferenceToVariableDescriptor ReferenceToVariable { get; }
    }
}
