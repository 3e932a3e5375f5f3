/*
 * Writes a new name, group, number and version into the project's single AlgorithmPropertiesModel
 * and raises ProjectModifiedEvent only when those values actually differ from before.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces.DomainEvents;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    public class ChangeAlgorithmPropertiesService
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public ChangeAlgorithmPropertiesService(IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _projectSettingsModelRepository = projectSettingsModelRepository;
        }

        public void Change(string name, string group, string number, string version)
        {
            var algorithmProperties = _projectSettingsModelRepository.GetOnlyOneModel<AlgorithmPropertiesModel>();
            // The snapshot is taken before the setters run, so comparing it with a fresh snapshot
            // shows whether any of the four values changed; writing identical values raises no
            // event.
            var currentAlgorithmProperties = algorithmProperties.CreateSnapshot();

            algorithmProperties.Name = name;
            algorithmProperties.Group = group;
            algorithmProperties.Number = number;
            algorithmProperties.Version = version;

            if (!currentAlgorithmProperties.Equals(algorithmProperties.CreateSnapshot()))
            {
                DomainEvents.Raise(new ProjectModifiedEvent());
            }
        }
    }
}
