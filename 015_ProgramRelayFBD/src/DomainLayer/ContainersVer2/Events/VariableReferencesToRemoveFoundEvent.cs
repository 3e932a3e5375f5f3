namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

using References;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Событие, возникающее, когда найдены ссылки на переменные, которые нужно удалить.
/// </summary>
public class VariableReferencesToRemoveFoundEvent : DomainTemplates.DomainEvent
{
    #region Properties

    /// <summary>
    /// Возвращает ссылки на переменные, которые нужно удалить.
    /// </summary>
    public VariableReferenceFromContainer[] VariableReferencesToRemove
    {
        get;
    }
    #endregion

    #region Constructors

    /// <summary>
    /// Создает экземпляр класса.
    /// </summary>
    /// <param name="variableReferencesToRemove">Ссылки на переменные, которые нужно удалить.</param>
    public VariableReferencesToRemoveFoundEvent(IEnumerable<VariableReferenceFromContainer> variableReferencesToRemove)
    {
        // Takes a copy of the sequence at creation, so later changes to the source do not affect
        // the event; a null argument throws.
        VariableReferencesToRemove = variableReferencesToRemove.ToArray();
    }
    #endregion
}
