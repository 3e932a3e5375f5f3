using System;
using Jalmenex.InterfaceLora.Domain;

namespace Jalmenex.InterfaceLora.Application.Commands;

/// <summary>
/// Команда на изменение режима переменной.
/// </summary>
internal sealed class ChangeVariableModeCommand
{
    /// <summary>
    /// Инициализирует экземпляр <see cref="ChangeVariableModeCommand"/>.
    /// </summary>
    /// <param name="variableId">Идентификатор переменной.</param>
    /// <param name="mode">Режим переменной.</param>
    public ChangeVariableModeCommand(Guid variableId, VariableMode mode)
    {
        // Nothing is checked here. An unknown id makes ChangeVariableModeService throw
        // InvalidOperationException.
        VariableId = variableId;
        Mode = mode;
    }

    /// <summary>
    /// Идентификатор переменной.
    /// </summary>
    public Guid VariableId { get; }

    /// <summary>
    /// Режим переменной.
    /// </summary>
    public VariableMode Mode { get; }
}
