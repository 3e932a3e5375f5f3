using System;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    /// <summary>
    /// Правило равенства для элементов массива.
    /// Переменные считаются равными, если у них одинаковый индекс элемента и
    /// одинаковое имя массива и тип массива.
    /// </summary>
    internal class ArrayElementEqualityRule : IVariablesEqualityRule
    {
        /// <inheritdoc/>
        public bool Equals(BaseVariableInfo x, BaseVariableInfo y)
        {
            // Two nulls are equal and one null is not, as IEqualityComparer expects.
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Non-element variables are never equal under this rule; IsApplicable keeps it from
            // being asked about them.
            if (x is not ArrayElementVariableInfo xe || y is not ArrayElementVariableInfo ye)
            {
                return false;
            }

            // The array id is not compared: elements of two arrays with the same name and type and
            // the same index count as equal.
            var isEqual = xe.ElementIndex == ye.ElementIndex;
            isEqual &= xe.Parent.NameVariable == ye.Parent.NameVariable;
            isEqual &= xe.Parent.ArrayType.Equals(ye.Parent.ArrayType);

            return isEqual;
        }

        /// <inheritdoc/>
        public bool IsApplicable(BaseVariableInfo x, BaseVariableInfo y)
        {
            return x is ArrayElementVariableInfo && y is ArrayElementVariableInfo;
        }
    }
}
