/*
 * Null-object ICommand with one shared instance whose Execute does nothing, for places that need a
 * command where none should run.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Nevron.Diagram;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Пустая команда
    /// </summary>
    internal sealed class EmptyCommand : ProgramRelayFBD.ICommand
    {
        /// <summary>
        /// Private, so Current is the only instance.
        /// </summary>
        private EmptyCommand()
        {
        }
        /// <summary>
        /// Получить пустую команду
        /// </summary>
        public static ProgramRelayFBD.ICommand Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Set when the type initializes, so Current never returns null.
        /// </summary>
        static ProgramRelayFBD.ICommand current = new EmptyCommand();

        #region ICommand Members

        /// <summary>
        /// Ничего не выполняет
        /// </summary>
        public void Execute()
        {
        }

        #endregion
    }
}
