/*
 * Switches an existing device variable between read and write mode. The variable is looked up by
 * the command's id, and its name postfix is swapped to match the mode. For Read or Write, its read
 * and write functions are set so that only one of them is active. The new name is returned to the
 * caller.
 */
using System;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Application.Commands;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Application;

/// <summary>
/// Сервис для изменения режима переменной.
/// </summary>
internal sealed class ChangeVariableModeService
{
    private readonly VariableNameGenerator _variableNameGenerator;
    private readonly IModbusDevice _deviceModel;

    /// <summary>
    /// Инициализирует экземпляр <see cref="ChangeVariableModeService"/>.
    /// </summary>
    public ChangeVariableModeService(IModbusDevice deviceModel, VariableNameGenerator variableNameGenerator)
    {
        _variableNameGenerator = variableNameGenerator;
        _deviceModel = deviceModel;
    }

    /// <summary>
    /// Изменить режим переменной
    /// </summary>
    /// <param name="command">Команда</param>
    public Result<string> Change(ChangeVariableModeCommand command)
    {
        // An unknown id throws instead of returning a failed result.
        var variable = _deviceModel.GetDeviceVariables().FirstOrDefault(item => item.VariableId == command.VariableId)
                       ?? throw new InvalidOperationException();
        
        var newName = _variableNameGenerator.ChangeVariableNameByMode(command.Mode, variable.Name);
        variable.Name = newName;

        // There is no default branch, so any other mode value renames the variable but leaves both
        // functions unchanged. For example, Lora3_R switched to Write becomes Lora3_W with
        // WriteMultipleRegisters and no read function.
        switch (command.Mode)
        {
            case VariableMode.Read:
                variable.ReadFunction = Rs485ReadFunction.ReadHoldingRegisters;
                variable.WriteFunction = Rs485WriteFunction.NoFunction;
                break;
            case VariableMode.Write:
                variable.WriteFunction = Rs485WriteFunction.WriteMultipleRegisters;
                variable.ReadFunction = Rs485ReadFunction.NoFunction;
                break;
        }

        return Result<string>.Success(newName);
    }
}
