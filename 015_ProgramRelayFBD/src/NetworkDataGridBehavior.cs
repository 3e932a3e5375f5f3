/*
 * Combines the network-table base, which keeps the device's storage descriptions, with an inner
 * DataGridBehavior that does all the filtering. The preferred type, permission to edit a cell and
 * acceptance of a variable are each forwarded to that inner behavior.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Таблица выбора сетевой переменной: отбирает переменные так же, как <see cref="DataGridBehavior"/>.
    /// </summary>
    public sealed class NetworkDataGridBehavior : NetworkDataGridBaseBehavior
    {
        private readonly DataGridBehavior _behavior;

        public NetworkDataGridBehavior(IEnumerable<StorageDescription> storageDescriptions,
            ISpecification<BaseVariableInfo> specification, VariableType preferVariableType,
            IEnumerable<VariableType> allowedVariableTypes)
            : base(storageDescriptions)
        {
            // The specification, preferred type and allowed types go to the inner behavior
            // unchanged; this class keeps no filtering rules of its own.
            _behavior = new DataGridBehavior(specification, preferVariableType, allowedVariableTypes);
        }

        public NetworkDataGridBehavior(IEnumerable<StorageDescription> storageDescriptions, VariableType variableType)
            : base(storageDescriptions)
        {
            // Single-type form: the inner behavior is built from one variable type alone.
            _behavior = new DataGridBehavior(variableType);
        }

        public override VariableType GetPreferVariableType() => _behavior.GetPreferVariableType();

        public override bool OnCellBeginEdit(DataGridViewCell cell) => _behavior.OnCellBeginEdit(cell);

        protected override bool IsVariableAccepted(BaseVariableInfo variableInfo) => _behavior.IsVariableAcceptedBy(variableInfo);
    }
}
