/*
 * Provides one shared table row that has no variable behind it. Its variable is always the empty
 * variable object.
 */
namespace ProgramRelayFBD
{
    /// <summary>
    /// Строка таблицы, за которой нет переменной.
    /// </summary>
    internal sealed class EmptyVariableDecorator : VariableInfoBaseDecorator
    {
        public static EmptyVariableDecorator Instance { get; } = new EmptyVariableDecorator();

        private EmptyVariableDecorator()
        {
        }

        /// <summary>
        /// Hidden from the property grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public override BaseVariableInfo InfoVariable => EmptyVariableInfo.Instance;
    }
}
