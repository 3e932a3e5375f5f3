/*
 * Rejects a variable whose registers overlap those of another variable of the same mode on the
 * device. The comparison uses inclusive ranges built from each variable's register and register
 * count.
 */
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.InterfaceLora.Properties;

namespace Jalmenex.InterfaceLora.Domain.Validation;

/// <summary>
/// Валидация регистров переменной на предмет пересечения с другими переменными.
/// </summary>
internal sealed class RegisterIntersectionValidator
{
    public ValidationResult IsValid(LoraVariableModel variable, LoraDeviceModel device)
    {
        var variableRange = GetRange(variable);
        // The variable itself is skipped by id, so revalidating a variable that is already on the
        // device doesn't clash with itself.
        var containsVariable = device.Variables.Any(
            item =>
                item.Mode == variable.Mode &&
                HasIntersection(GetRange(item), variableRange) &&
                item.VariableId != variable.VariableId);

        return containsVariable == false ? ValidationResult.Success : new ValidationResult(Resources.RegisterAddressIntersection);
    }

    private static RegisterRange GetRange(LoraVariableModel variable)
    {
        var count = variable.GetRegisterCount();

        return count != 1
            ? new RegisterRange(variable.Register, variable.Register + ((uint)count - 1))
            : new RegisterRange(variable.Register, variable.Register);
    }

    private static bool HasIntersection(RegisterRange range1, RegisterRange range2)
    {
        // Two inclusive ranges overlap when either start falls inside the other. For example, [5,
        // 6] and [6, 6] overlap, while [5, 6] and [7, 7] don't.
        return range1.Start >= range2.Start && range1.Start <= range2.End ||
               range2.Start >= range1.Start && range2.Start <= range1.End;
    }

    private readonly struct RegisterRange
    {
        public readonly uint Start;
        public readonly uint End;

        public RegisterRange(uint start, uint end)
        {
            Start = start;
            End = end;
        }
    }
}
