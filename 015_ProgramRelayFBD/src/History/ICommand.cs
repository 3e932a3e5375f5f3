

/*
 * Contract for reversible history entries: apply and revert, each reporting success.
 */
namespace ProgramRelayFBD.History
{
    public interface ICommand
    {        
        bool Execute();      
        bool UnExecute();
    }   
}
