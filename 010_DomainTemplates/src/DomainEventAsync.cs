/*
 * Base for asynchronous events; setting Handled skips the handlers still waiting to run.
 */
namespace DomainTemplates
{
    public abstract class DomainEventAsync
    {
        public bool Handled { get; set; }
    }
}
