/*
 * One shared behavior that accepts every variable, so the grid hides none and grays none, and a
 * new variable gets the Boolean type.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Таблица показывает все переменные, новая переменная - логическая.
    /// </summary>
    public sealed class DataGridDefaultBehavior : DataGridBaseBehavior
    {
        public static DataGridDefaultBehavior Instance { get; } = new DataGridDefaultBehavior();

        /// <summary>
        /// The private constructor leaves Instance as the only object.
        /// </summary>
        private DataGridDefaultBehavior()
        {
        }

        public override VariableType GetPreferVariableType() => VariableType.Boolean;

        protected override bool IsVariableAccepted(BaseVariableInfo variableInfo) => true;
    }
}
