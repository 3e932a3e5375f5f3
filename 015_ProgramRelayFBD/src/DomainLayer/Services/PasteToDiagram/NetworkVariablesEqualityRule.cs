namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
    /// <summary>
    /// Правило равенства для сетевых переменных.
    /// Сетевые переменные считаются равными, если у них одинаковые регистры адреса и бита адреса.
    /// </summary>
    internal class NetworkVariablesEqualityRule : IVariablesEqualityRule
    {
        /// <inheritdoc/>
        public bool IsApplicable(BaseVariableInfo x, BaseVariableInfo y)
        {
            // Only pairs of network variables use this rule.
            return x is NetworkVariableInfo && y is NetworkVariableInfo;
        }

        /// <inheritdoc/>
        public bool Equals(BaseVariableInfo x, BaseVariableInfo y)
        {
            // Null handling mirrors the other rules.
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            if (x is not NetworkVariableInfo netX || y is not NetworkVariableInfo netY)
            {
                return false;
            }

            // Equal network variables point to the same register and bit; the base comparer has
            // already required the same name and type.
            return netX.AddressRegister == netY.AddressRegister && 
                   netX.AddressBit == netY.AddressBit;
        }
    }
}
