/*
 * Declares registration of ProgramCode commands: a plain ICommand for after compiling and an
 * ICanceledCommand for before it.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Commands;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public interface IAddCompileCommandService
    {
        void AddAfterCompileCommand(ICommand<ProgramCode> command);

        void AddBeforeCompileCommand(ICanceledCommand<ProgramCode> command);
    }
}
