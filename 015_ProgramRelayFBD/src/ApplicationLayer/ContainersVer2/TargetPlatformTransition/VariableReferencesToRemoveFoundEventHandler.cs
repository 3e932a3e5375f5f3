/*
 * Handles the event about variable references that must be removed. It forwards the event's
 * references, together with the injected variable manager, to the display service. The handler
 * keeps no state besides its two dependencies.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.TargetPlatformTransition;

using DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using System;

/// <summary>
/// Представляет обработчик события <see cref="VariableReferencesToRemoveFoundEvent" />.
/// </summary>
public class VariableReferencesToRemoveFoundEventHandler : DomainTemplates.IDomainEventHandler<VariableReferencesToRemoveFoundEvent>
{
    #region Fields
    /// <summary>
    /// Displays the references.
    /// </summary>
    private readonly IShowVariableReferencesToRemoveService _showVariableReferencesToRemove;
    /// <summary>
    /// Passed on each time so the display can resolve the references against the full list of
    /// variables.
    /// </summary>
    private readonly IVariableManager _variableManager;
    #endregion

    #region Constructors

    /// <summary>
    /// Создает экземпляр класса <see cref="VariableReferencesToRemoveFoundEventHandler" />.
    /// </summary>
    /// <param name="showVariableReferencesToRemove">Сервис отображения ссылок на переменные, которые нужно удалить.</param>
    /// <param name="variableManager">Менеджер переменных.</param>
    public VariableReferencesToRemoveFoundEventHandler(IShowVariableReferencesToRemoveService showVariableReferencesToRemove, IVariableManager variableManager)
    {
        // Both dependencies are required, so Handle never has to check for null.
        _showVariableReferencesToRemove =
            showVariableReferencesToRemove ?? throw new ArgumentNullException(nameof(showVariableReferencesToRemove));
        _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
    }
    #endregion

    #region Implementation of IDomainEventHandler<in VariableReferencesToRemoveFoundEvent>
    /// <inheritdoc />
    public void Handle(VariableReferencesToRemoveFoundEvent @event)
    {
        // The event already holds its references as an array, so they are not enumerated again
        // lazily here.
        _showVariableReferencesToRemove.ShowVariableReferences(@event.VariableReferencesToRemove, _variableManager);
    }
    #endregion
}
