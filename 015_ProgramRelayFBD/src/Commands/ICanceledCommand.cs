/*
 * Limits ICommand<T> to commands whose effect can be reversed. The in modifier lets a command for
 * a base argument type be used where a derived one is expected.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Commands
{
    internal interface ICanceledCommand<in T>: ICommand<T>
    {
        #region Methods


        #region Command's Methods

        /// <summary>
        /// Отмена действия, вызванного командой.
        /// </summary>
        void Cancel();

        #endregion

        #endregion
    }
}
