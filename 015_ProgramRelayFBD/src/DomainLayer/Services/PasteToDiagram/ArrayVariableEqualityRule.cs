/*
 * Equality rule for array variables that compares only their array types. PasteVariableComparer
 * applies it together with the base name and type check.
 */
using System;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    /// <summary>
    /// Правило равенства для массивов.
    /// Массивы считаются равными, если у них одинаковый тип массива.
    /// </summary>
    internal class ArrayVariableEqualityRule : IVariablesEqualityRule
    {
        /// <inheritdoc/>
        public bool Equals(BaseVariableInfo x, BaseVariableInfo y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Returns false when either side is not an array. PasteVariableComparer asks
            // IsApplicable first, so such pairs do not reach this method through it.
            if (x is not ArrayVariableInfo xa || y is not ArrayVariableInfo ya)
            {
                return false;
            }

            return xa.ArrayType.Equals(ya.ArrayType);
        }

        /// <inheritdoc/>
        public bool IsApplicable(BaseVariableInfo x, BaseVariableInfo y)
        {
            // A null argument fails the type test, so the rule is not applied to pairs containing
            // null.
            return x is ArrayVariableInfo && y is ArrayVariableInfo;
        }
    }
}
