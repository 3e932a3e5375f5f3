/*
 * Abstract empty root of the selection criteria; its protected constructor lets only subclasses
 * create instances.
 */
namespace ProgramRelayFbd.Messages.Criteria
{
    public abstract class BaseCriteria
    {
        protected BaseCriteria()
        {

        }
    }
}
