/*
 * Rebuilds the project settings models so that the missing ones are added. The builder is seeded
 * with the device description and the existing models, and it adds the algorithm-properties model
 * and a ContainersVer2 device model taken from the project document. The repository is then
 * cleared and refilled with the result.
 */
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD.ApplicationLayer.Commands
{
    public sealed class LoadMissingDeviceSettingCommand : ICommand
    {
        private readonly IFormView _mainForm;
        private readonly IProjectSettingsModelRepository _deviceAdjustmentOptionsRepo;

        public LoadMissingDeviceSettingCommand(IFormView mainForm, IProjectSettingsModelRepository deviceAdjustmentOptionsRepo)
        {
            _mainForm = mainForm;
            _deviceAdjustmentOptionsRepo = deviceAdjustmentOptionsRepo;
        }

        public void Execute()
        {
            var modelCollectionBuilder = new ModelInfoCollectionBuilder(_mainForm.Presenter.GetDeviceDescription(), _deviceAdjustmentOptionsRepo.GetAll());
            var modelsToAdd = modelCollectionBuilder.AddAlgorithmPropertiesModel()
                .AddContainersVer2DeviceModel(_mainForm.GetProjectDocument())
                .Build();

            // Clearing happens after Build, because the builder was given the result of GetAll.
            _deviceAdjustmentOptionsRepo.Clear();

            foreach (var model in modelsToAdd)
            {
                _deviceAdjustmentOptionsRepo.Add(model, null);
            }
        }
    }
}
