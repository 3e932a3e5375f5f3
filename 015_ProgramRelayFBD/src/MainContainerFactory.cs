/*
 * Builds the editor control for the main project. It takes the device description from the
 * presenter, wraps the presenter and project in a MainPresenterFacade, and picks the compiler
 * factory by the device family's container version. If the family has a visualization module, that
 * module is loaded. The project gets a ModifiedService and two views that share one simulation
 * service, wrapped in a ContainerScheme; no toolbar commands are added here.
 */
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Errors;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    internal sealed class MainContainerFactory : BaseContainerFactory
    {
        internal override Control Create(DrawingDocument project, FormPresenter presenter,
            DebuggingSettingsViewModel simulatorSettings)
        {
            var mainForm = presenter.View;

            var deviceDescription = presenter.GetDeviceDescription();
            // This facade goes into MainPresenterFacade; CreateCompilerFactory creates a separate
            // one for the default compiler path.
            var generatorFacade = CreateGeneratorFacade(deviceDescription);

            var mainPresenterFacade = new MainPresenterFacade(presenter, project,
                new DeviceModuleParametersResolver(), generatorFacade);
            var libraryFactory = new LibraryDefaultFactory(mainForm.LibraryPresenter, presenter);

            project.CompilerFactory = CreateCompilerFactory(deviceDescription, mainPresenterFacade, mainForm);
            if (deviceDescription.DeviceFamily.HasVisualizationModule())
            {
                // The module is loaded by assembly file name and full type name.
                presenter.LoadVisualizationModule("Jalmenex.Visualization.dll", "Jalmenex.Visualization.VisualizationAdapter");
            }

            var variablesWatchPresenter = new VariablesWatchViewModel();
            // One simulation service instance is shared by both views below.
            var drawingSimulationService = new DrawingSimulationService(simulatorSettings, variablesWatchPresenter, mainForm.GetSimulatorDateTimeProvider());
            var modifiedService = new ModifiedService(project, new[] { mainForm });
            project.ServiceManager.AddService(modifiedService);

            var mainView = CreateView(Jalmenex.ExternalInterfaces.Properties.Resources.MainView, mainForm, project, libraryFactory);
            mainView.ServiceManager.AddService(drawingSimulationService);
            var duplicateView = CreateView(Resources.DuplicateView, mainForm, project, libraryFactory);
            duplicateView.ServiceManager.AddService(drawingSimulationService);
            
            return new ContainerScheme(new[] { mainView, duplicateView },
                mainForm, simulatorSettings, variablesWatchPresenter);
        }

        /// <summary>
        /// Chooses the compiler factory from VersionContainers. Versions 0 and 1 use the default
        /// factory when the family has no container descriptions, and Series200 otherwise; for
        /// example, version 1 with 3 descriptions gives Series200CompilerFactory. Version 2 uses
        /// the Ver2 containers factory with the facade's GeneratorFacade. Any other version throws
        /// NotSupportedException.
        /// </summary>
        private ICompilerFactory CreateCompilerFactory(DeviceDescription deviceDescription,
            MainPresenterFacade mainPresenterFacade, IFormView mainForm)
        {
            var generatorFacade = CreateGeneratorFacade(deviceDescription);
            switch (deviceDescription.DeviceFamily.VersionContainers)
            {
                case 0:
                case 1:
                    {
                        if (deviceDescription.DeviceFamily.ContainerDescriptions.Count == 0)
                            return new CompilerDefaultFactory(mainForm,
                                new GeneratorDefaultFactory(generatorFacade));
                        return new Series200CompilerFactory(mainForm,
                            new GeneratorSeries200Factory(mainPresenterFacade));
                    }
                case 2:
                    return new ContainersCompilerVer2Factory(mainForm,
                        new BuildProgramFileService(), new ContainersGeneratorVer2Factory(mainPresenterFacade.GeneratorFacade));
                default:
                    throw new System.NotSupportedException();
            }
        }
    }
}
