/*
 * An empty sealed class whose only member is a parameterless constructor.
 */
namespace VisualizationContext.Messages
{
    public sealed class CommandViewModel
    {
        public CommandViewModel()
        {
        }
    }
}
