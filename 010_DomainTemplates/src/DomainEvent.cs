/*
 * Base for synchronous events; a handler setting Handled stops every later handler.
 */
namespace DomainTemplates
{
    public abstract class DomainEvent
    {
        public bool Handled { get; set; }
    }
}
