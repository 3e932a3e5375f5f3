using System;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Domain.Snapshots;

/// <summary>
/// Снимок переменной 
/// </summary> 
public sealed class LoraVariableSnapshot
{
    /// <summary>
    /// Инициализирует экземпляр <see cref="LoraVariableSnapshot"/> класса.
    /// </summary>
    /// <param name="name">Имя переменной</param>
    /// <param name="register">Регистр переменной</param>
    /// <param name="comment">Комментарий</param>
    /// <param name="readFunction">Команда чтения</param>
    /// <param name="writeFunction">Команда записи</param>
    /// <param name="variableId">Уникальный идентификатор переменной</param>
    /// <param name="type">Тип переменной</param>
    /// <param name="registerCount">Количество регистров</param>
    /// <param name="commandVariableId">Идентификатор переменной команд</param>
    /// <param name="statusVariableId">Идентификатор переменной состояния</param>
    /// <param name="writeOnChange">Флажок отправки переменной при измении значения</param>
    public LoraVariableSnapshot(string name, uint register, string comment, Rs485ReadFunction readFunction, Rs485WriteFunction writeFunction,
        Guid variableId, VariableType type, int registerCount, Guid commandVariableId, Guid statusVariableId, bool writeOnChange)
    {
        // Values are stored without checks. A name may be empty and a register may be any uint.
        Name = name;
        Register = register;
        Comment = comment;
        // In read mode the variable uses ReadHoldingRegisters with NoFunction for writing. Write
        // mode is the reverse, as set by ChangeVariableModeService.
        ReadFunction = readFunction;
        WriteFunction = writeFunction;
        VariableId = variableId;
        Type = type;
        // The register pool and validators treat a count of 2 as occupying both Register and
        // Register + 1.
        RegisterCount = registerCount;
        // Guid.Empty is accepted for either linked variable id.
        CommandVariableId = commandVariableId;
        StatusVariableId = statusVariableId;
        WriteOnChange = writeOnChange;
    }

    /// <summary>
    /// Имя переменной.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Регистр переменной.
    /// </summary>
    public uint Register { get; }

    /// <summary>
    /// Комментарий к переменной.
    /// </summary>
    public string Comment { get; }

    /// <summary>
    /// Операция чтения
    /// </summary>
    public Rs485ReadFunction ReadFunction { get; }

    /// <summary>
    /// Операция записи
    /// </summary>
    public Rs485WriteFunction WriteFunction { get; }

    /// <summary>
    /// Уникальный идентификатор переменной
    /// </summary>
    public Guid VariableId { get; }

    /// <summary>
    /// Тип переменной - Вход/выход
    /// </summary>
    public VariableType Type { get; }

    /// <summary>
    /// Количество регистров переменной.
    /// </summary>
    public int RegisterCount { get; }

    /// <summary>
    /// Идентификатор переменной команд
    /// </summary>
    public Guid CommandVariableId { get; }

    /// <summary>
    /// Идентификатор переменной состояния
    /// </summary>
    public Guid StatusVariableId { get; }

    /// <summary>
    /// Флажок отправки переменной при измении значения
    /// </summary>
    public bool WriteOnChange { get; }
}
