using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    /// <summary>
    /// Адаптер, обрабатывающий конфликт по ID переменных при вставке на схему.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Будет работать следующим образом:
    /// </para>
    /// <list type="number">
    /// <item>
    /// <para>
    /// Если в текущем документе уже существует переменная с тем же ID,
    /// но с другим именем или типом, то вставляемая переменная получает новый ID.
    /// </para>
    /// </item>
    /// <item>
    /// <para>
    /// Если переменная с таким ID не найдена, переменная остаётся без изменений.
    /// </para>
    /// </item>
    /// </list>
    /// </remarks>
    internal sealed class CloneVariableOnSameIdAndDifferentType : VariableToProjectAdapter
    {
        /// <inheritdoc/>
        public override BaseVariableInfo AdaptVariable(BaseVariableInfo variable, IEnumerable<BaseVariableInfo> currentVariables)
        {
            // A conflict needs the same id and a different type or name; the same id with equal
            // name and type is treated as the same variable and keeps its id.
            var conflict = currentVariables.Any(v =>
                v.UniqueId == variable.UniqueId &&
                (v.TypeVariable != variable.TypeVariable ||
                 v.NameVariable != variable.NameVariable));

            // No match at all also keeps the original object and id.
            return conflict
                ? variable.CloneWithNewId()
                : variable;
        }
    }
}
