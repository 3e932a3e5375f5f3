/*
 * Builds the device settings presenter for the main form and gives it a callback that later
 * creates its settings component provider. Module descriptions are read once and shared by the
 * presenter and the callback. The device family's VersionContainers picks the provider: 0 or 1
 * gives the default provider with an input/output module host, 2 gives the container provider with
 * password, parameter and date-time hosts, and any other value throws NotSupportedException.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.InfrastructureLayer
{
    public sealed class DeviceSettingsPresenterFactory : IDeviceSettingsPresenterFactory
    {
        private readonly AddOnsInstallerFacade _addOnsInstallerFacade;

        public DeviceSettingsPresenterFactory(AddOnsInstallerFacade addOnsInstallerFacade)
        {
            _addOnsInstallerFacade = addOnsInstallerFacade;
        }

        public DeviceSettingsPresenter Create(IFormView mainForm)
        {
            // ToList fixes the descriptions once, so the presenter and each later callback see the
            // same list without asking the agent again.
            var moduleDescriptions = ModuleDescriptionAgent.Instance.GetModuleDescriptions().ToList();
            return new DeviceSettingsPresenter(mainForm.Presenter, moduleDescriptions,
                settings => Create(settings, mainForm, moduleDescriptions));
        }

        /// <summary>
        /// The presenter calls this back with itself, which links the interface module adapter to
        /// that presenter.
        /// </summary>
        private IDeviceSettingComponentsProvider Create(DeviceSettingsPresenter deviceSettingsPresenter,
            IFormView mainForm, IEnumerable<DeviceDescription> moduleDescriptions)
        {
            var util = mainForm.Presenter;
            var deviceDescription = util.GetDeviceDescription();

            switch (deviceDescription.DeviceFamily.VersionContainers)
            {
                case 0:
                case 1:
                    return new DefaultComponentsProvider(
                        util,
                        new InputOutputModuleHost(deviceDescription, ((IWindow)mainForm).Window),
                        new InterfaceModuleHostAdapter(util, deviceSettingsPresenter),
                        deviceSettingsPresenter,
                        _addOnsInstallerFacade,
                        moduleDescriptions);
                case 2:
                    // With no project document open, variablesInfo stays null and reaches the
                    // parameter host factory as null.
                    var variablesInfo = mainForm.GetProjectDocument()?.ManagerInfoVariables;
                    // This page factory is built from the project, not from one drawing document.
                    var variablePageFactory = util.CreateVariablePageFactoryByProject();
                    var dateTimeFactory = new TimeContainerFactory(deviceDescription,
                        new DescriptionItemFileRepository());
                    return new DeviceContainerComponentsProvider(
                        new PasswordContainerHost(deviceDescription, mainForm.Device,
                            mainForm.CreateCheckDevicePasswordService(), util),
                        new InterfaceModuleHostAdapter(util, deviceSettingsPresenter),
                        util,
                        new ParameterContainerModuleHostFactory(util, util, variablePageFactory,
                            variablesInfo),
                        new DateTimeContainerHost(util, mainForm.Device, dateTimeFactory))
                    {
                        // Input/output modules are looked up under this fixed relative folder
                        // name.
                        ModulesPath = "InputOutputModules"
                    };
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
