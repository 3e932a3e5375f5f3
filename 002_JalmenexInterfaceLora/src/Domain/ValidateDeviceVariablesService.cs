/*
 * Checks a device's variables for register problems and returns the ids of the offending ones.
 * Read and write variables are checked separately, each group sorted by register. Overlaps are
 * therefore looked for only within one mode and only between neighbours in that order. A variable
 * is flagged when its register, or its second register, lies outside the device range, or when it
 * collides with the next variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.InterfaceLora.Domain;

/// <summary> 
/// Сервис для проверки корректности переменных устройства интерфейса Lora.
/// </summary>
internal sealed class ValidateDeviceVariablesService
{
    /// <summary>
    /// Проверить коррекутность переменных
    /// </summary>
    /// <param name="device">Модель устройства интерфейса Lora</param>
    /// <returns>Список переменных, возникли проблемы с регистрами</returns>
    public IEnumerable<Guid> Validate(LoraDeviceModel device)
    {
        var readVaeriables = device.Variables.Where(item => item.Mode == VariableMode.Read).OrderBy(item => item.Register)
            .ToArray();
        var writeVariables = device.Variables.Where(item => item.Mode == VariableMode.Write).OrderBy(item => item.Register)
            .ToArray();

        return Validate(readVaeriables).Union(Validate(writeVariables)).Distinct();

        IEnumerable<Guid> Validate(LoraVariableModel[] variables)
        {
            //проверка пересечения регистров
            if (variables.Length == 0)
            {
                yield break;
            }

            for (var index = 0; index < variables.Length - 1; index++)
            {
                var registerCount = variables[index].GetRegisterCount();

                // Both the current variable and its neighbour are reported, even when only the
                // current one is out of range. Example: read variables at 10 (two registers) and
                // at 11 give 10 + 1 == 11, so both ids are returned.
                if (IsIncorrectRegisters(index, registerCount) || IsIntersectedWith(index, registerCount))
                {
                    yield return variables[index].VariableId;
                    yield return variables[index + 1].VariableId;
                }
            }

            // The last variable has no neighbour, so only its range is checked.
            if (IsIncorrectRegisters(variables.Length - 1, variables[variables.Length - 1].GetRegisterCount()))
            {
                yield return variables[variables.Length - 1].VariableId;
            }

            bool IsIncorrectRegisters(int index, int registerCount)
            {
                return variables[index].Register < device.RegisterAddressRange.StartAddress ||
                       variables[index].Register > device.RegisterAddressRange.EndAddress ||
                       (registerCount == 2 && variables[index].Register + 1 > device.RegisterAddressRange.EndAddress);
            }

            bool IsIntersectedWith(int index, int registerCount)
            {
                return variables[index].Register == variables[index + 1].Register ||
                       (registerCount == 2 && variables[index].Register + 1 == variables[index + 1].Register);
            }
        }
    }
}
