/*
 * Creates the project property pages, one for algorithm properties and one for project
 * information, each bound to its presenter.
 */
using ProgramRelayFBD.ApplicationLayer.Presenters;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public interface IProjectPropertyPageFactory
    {
        IProjectPropertyPage CreateAlgorithmPropertiesView(AlgorithmPropertiesPresenter presenter);

        IProjectPropertyPage CreateProjectInformationView(FormPresenter presenter);
    }
}
