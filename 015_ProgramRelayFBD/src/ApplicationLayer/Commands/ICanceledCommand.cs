/*
 * Adds a Cancel operation to ICommand<T>, contravariant in T.
 */
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    public interface ICanceledCommand<in T> : ICommand<T>
    {
        void Cancel();
    }
}
