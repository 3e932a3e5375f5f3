/*
 * Holds a variables-view configuration that is replaced with an empty one whenever the view raises
 * ClosedAllDocuments.
 */
namespace ProgramRelayFBD.ApplicationLayer.ProjectSession
{
    internal sealed class SessionConfiguration
    {
        public ConfigVariablesViewModel VariablesViewConfiguration { get; private set; } = new ConfigVariablesViewModel();

        public SessionConfiguration(IFormView view)
        {
            view.ClosedAllDocuments += (s, e) => VariablesViewConfiguration = new ConfigVariablesViewModel();
        }
    }
}
