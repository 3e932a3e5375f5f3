/*
 * Builds an AlgorithmPropertiesSnapshot from the single AlgorithmPropertiesModel that the project
 * settings repository returns through GetOnlyOneModel. The repository is stored at construction
 * and queried again on each Generate call.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    public class GenerateAlgorithmPropertiesViewModelService
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public GenerateAlgorithmPropertiesViewModelService(IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _projectSettingsModelRepository = projectSettingsModelRepository;
        }

        public AlgorithmPropertiesSnapshot Generate()
        {
            return _projectSettingsModelRepository.GetOnlyOneModel<AlgorithmPropertiesModel>().CreateSnapshot();
        }
    }
}
