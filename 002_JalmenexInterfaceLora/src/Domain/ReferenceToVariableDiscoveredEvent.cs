using System;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Domain;

/// <summary>
/// Событие, возникающее при нахождении переменной процесса <see cref="BaseReferenceToVariableDescriptor"/>. 
/// </summary>
public sealed class ReferenceToVariableDiscoveredEvent : DomainEvent
{
    /// <summary>
    /// Инициализирует экземпляр <see cref="ReferenceToVariableDiscoveredEvent"/>. 
    /// </summary>
    /// <param name="variableUId">Идентификатор переменной.</param>
    /// <param name="target">Модель класса, у которого нашлась переменная.</param>
    /// <param name="fieldHandle">Идентификатор поля, содержащего переменную</param>
    /// <param name="referenceToVariable">Переменная.</param>
    public ReferenceToVariableDiscoveredEvent(
        Guid variableUId, 
        object target, 
        RuntimeFieldHandle fieldHandle, 
        BaseReferenceToVariableDescriptor referenceToVariable)
    {
        // An empty id counts as a missing argument and is rejected with ArgumentNullException.
        if (Equals(variableUId, Guid.Empty))
        {
            throw new ArgumentNullException(nameof(variableUId));
        }

        // A default field handle points to no field, so it is rejected the same way.
        if (fieldHandle == default)
        {
            throw new ArgumentNullException(nameof(fieldHandle));
        }

        VariableUId = variableUId;
        // Target and the reference are required. Null for either throws before the event is
        // complete.
        Target = target ?? throw new ArgumentNullException(nameof(target));
        FieldHandle = fieldHandle;
        ReferenceToVariable = referenceToVariable ?? throw new ArgumentNullException(nameof(referenceToVariable));
    }

    /// <summary>
    /// Идентификатор переменной
    /// </summary>
    public Guid VariableUId { get; }

    /// <summary>
    /// Модель класса, у которого нашлась переменная. 
    /// </summary>
    public object Target { get; }

    /// <summary>
    /// Идентификатор поля, которое содержит переменную.
    /// </summary>
    public RuntimeFieldHandle FieldHandle { get; }

    /// <summary>
    /// Ссылка на переменную процесса.
    /// </summary>
    public BaseReferenceToVariableDescriptor ReferenceToVariable { get; }
}
