/*
 * Network-table behavior with no filtering: every variable is accepted, and the type preferred for
 * new ones comes from the shared DataGridDefaultBehavior instance.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Таблица сетевых переменных показывает все переменные, новая переменная - логическая.
    /// </summary>
    public sealed class NetworkDataGridDefaultBehavior : NetworkDataGridBaseBehavior
    {
        public NetworkDataGridDefaultBehavior(IEnumerable<StorageDescription> storageDescriptions)
            : base(storageDescriptions)
        {
        }

        public override VariableType GetPreferVariableType() => DataGridDefaultBehavior.Instance.GetPreferVariableType();

        /// <summary>
        /// No check is made, so variables of every type and kind appear.
        /// </summary>
        protected override bool IsVariableAccepted(BaseVariableInfo variableInfo) => true;
    }
}
