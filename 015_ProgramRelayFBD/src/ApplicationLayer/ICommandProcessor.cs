/*
 * Synchronous command handlers, with or without a result; commands are contravariant and results
 * covariant.
 */
using CommandProcessor;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface ICommandProcessor<in TCommand>
    {
        void Handle(TCommand command);
    }
    
    public interface ICommandProcessor<in TCommand, out TResult>
    {
        TResult Handle(TCommand command);
    }
}
