/*
 * Variable selection table for a remote device; both constructors pass their arguments straight to
 * DataGridBehavior and add no behavior of their own.
 */
using System.Collections.Generic;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Таблица выбора переменной удалённого устройства.
    /// </summary>
    public sealed class RemoteDataGridBehavior : DataGridBehavior
    {
        /// <summary>
        /// Takes the full set of options the base accepts; the overload below takes only one
        /// variable type.
        /// </summary>
        public RemoteDataGridBehavior(ISpecification<BaseVariableInfo> specification, VariableType preferVariableType,
            IEnumerable<VariableType> allowedVariableTypes)
            : base(specification, preferVariableType, allowedVariableTypes)
        {
        }

        public RemoteDataGridBehavior(VariableType variableType)
            : base(variableType)
        {
        }
    }
}
