/*
 * Replaces the project settings models with a rebuilt set. The builder is seeded with the device
 * description and the models currently in the repository, and it adds the screen, date-time and
 * algorithm-properties models. The repository is then cleared and refilled with the built list.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    public sealed class LoadDefaultDeviceSettingCommand : ICommand
    {
        private readonly IFormView _mainForm;
        private readonly IProjectSettingsModelRepository _deviceAdjustmentOptionsRepo;

        public LoadDefaultDeviceSettingCommand(IFormView mainForm, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo)
        {
            _mainForm = mainForm;
            _deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
        }

        public void Execute()
        {
            var modelCollectionBuilder = new ModelInfoCollectionBuilder(_mainForm.Presenter.GetDeviceDescription(), _deviceAdjustmentOptionsRepo.GetAll());
            var modelsToAdd = modelCollectionBuilder.AddScreenModel()
                .AddDataTimeModel(_mainForm.Device)
                .AddAlgorithmPropertiesModel()
                .Build();

            // Clearing happens after Build, because the builder was given the result of GetAll.
            _deviceAdjustmentOptionsRepo.Clear();

            foreach (var model in modelsToAdd)
            {
                // Each model is added with null as the second argument.
                _deviceAdjustmentOptionsRepo.Add(model, null);
            }
        }
    }
}
