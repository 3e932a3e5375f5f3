/*
 * Creates the two project property pages, each wrapping the presenter it is given and titled with
 * a localized resource string.
 */
using ProgramRelayFBD.ApplicationLayer.Presenters;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.PresentationLayer.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public class ProjectPropertyPageFactory : IProjectPropertyPageFactory
{
    public IProjectPropertyPage CreateAlgorithmPropertiesView(AlgorithmPropertiesPresenter presenter)
    {
        // The Text set here becomes the page's caption.
        AlgorithmPropertiesView view = new(presenter)
        {
            Text = Properties.Resources.AlgorithmInformation
        };
        return view;
    }

    public IProjectPropertyPage CreateProjectInformationView(FormPresenter presenter)
    {
        ProjectInformationView view = new(presenter)
        {
            Text = Properties.Resources.ProjectInformation
        };
        return view;
    }
}
