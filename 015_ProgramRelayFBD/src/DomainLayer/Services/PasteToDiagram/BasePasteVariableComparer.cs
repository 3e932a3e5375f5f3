using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    /// <summary>
    /// Базовый компаратор переменных.
    /// Сравнивает переменные только по их имени, типу и типу переменной (через <see cref="BaseVariableInfo"/>).
    /// </summary>
    internal class BasePasteVariableComparer : IEqualityComparer<BaseVariableInfo>
    {
        /// <inheritdoc/>
        public bool Equals(BaseVariableInfo x, BaseVariableInfo y)
        {
            // Null handling follows IEqualityComparer: two nulls equal, one null not.
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // The concrete class is compared too, so an array and a plain variable with the same
            // name and type differ.
            return x.NameVariable == y.NameVariable && 
                   x.TypeVariable == y.TypeVariable && 
                   x.GetType() == y.GetType();
        }

        /// <inheritdoc/>
        public int GetHashCode(BaseVariableInfo obj)
        {
            // Names are used when present; a null name falls back to type and class, so every pair
            // equal by Equals gets one hash.
            return obj.NameVariable?.GetHashCode() ??
                   (obj.TypeVariable.GetHashCode() ^ obj.GetType().GetHashCode());
        }
    }
}
