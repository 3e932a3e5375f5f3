using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    /// <summary>
    /// Адаптер, обрабатывающий конфликт массивов с одинаковым ID при вставке на схему.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Будет работать следующим образом:
    /// </para>
    /// <list type="number">
    /// <item>
    /// <para>
    /// Если переменная - массив, и в текущем документе уже существует массив с тем же ID, но с другим типом массива,
    /// вставляемый массив получает новый ID.
    /// </para>
    /// </item>
    /// <item>
    /// <para>
    /// Если массива с таким ID нет, переменная остаётся без изменений.
    /// </para>
    /// </item>
    /// </list>
    /// </remarks>
    internal class ArrayVariableAdapter : VariableToProjectAdapter
    {
        /// <inheritdoc/>
        public override BaseVariableInfo AdaptVariable(BaseVariableInfo variable, IEnumerable<BaseVariableInfo> currentVariables)
        {
            // Non-array variables pass through unchanged for the other adapters to handle.
            if (variable is not ArrayVariableInfo arrayVariableInfo)
            {
                return variable;
            }

            // Only a same-id array with a different ArrayType counts as a conflict; a same-id
            // array of the same type is kept with its id, so both refer to one array.
            var conflict = currentVariables
                .OfType<ArrayVariableInfo>()
                .Any(item => item.UniqueId == variable.UniqueId &&
                             !item.ArrayType.Equals(arrayVariableInfo.ArrayType));

            // The returned clone is a new object; the caller must use the result, not the original
            // reference.
            return conflict
                ? variable.CloneWithNewId()
                : variable;
        }
    }
}
