/*
 * Builds the editor control for a macro document. It uses the default compiler factory for the
 * document's own device description and a ModifiedService, and makes two views of the same
 * document that share one simulation service, wrapped in a ContainerScheme. Each toolbar gets a
 * Save button at its start, and the document context commands are appended after the existing
 * ones. The Save buttons are registered with the global command manager, whose callback enables
 * them only while the document is modified, and are deregistered when the control is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces;
using Jalmenex.MessageBox;
using Jalmenex.General;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Helper;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Presenters;
using ProgramRelayFBD.Managers;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    internal sealed class MacroContainerFactory : BaseContainerFactory
    {
        internal override Control Create(DrawingDocument doc, FormPresenter presenter,
            DebuggingSettingsViewModel simulatorSettings)
        {
            var mainForm = presenter.View;

            var deviceDescription = doc.DeviceDescription;
            var generatorFacade = CreateGeneratorFacade(deviceDescription);
            // The default compiler factory is used whatever the device family is.
            doc.CompilerFactory = new CompilerDefaultFactory(mainForm,
                new GeneratorDefaultFactory(generatorFacade));

            var varPresenter = new VariablesWatchViewModel();
            // One simulation service instance is added to both views below, so both work with the
            // same simulation state and variables watch.
            var drawingSimulationService = new DrawingSimulationService(simulatorSettings, varPresenter, mainForm.GetSimulatorDateTimeProvider());
            var modifiedService = new ModifiedService(doc, new[] { mainForm });
            doc.ServiceManager.AddService(modifiedService);

            var libraryFactory = new LibraryDefaultFactory(mainForm.LibraryPresenter, presenter);

            var mainView = CreateView(Jalmenex.ExternalInterfaces.Properties.Resources.MainView, mainForm, doc, libraryFactory);
            mainView.ServiceManager.AddService(drawingSimulationService);
            var duplicateView = CreateView(Resources.DuplicateView, mainForm, doc, libraryFactory);
            duplicateView.ServiceManager.AddService(drawingSimulationService);
    
            var result = new ContainerScheme(new[] { mainView, duplicateView },
                presenter.View, simulatorSettings, varPresenter);
            // One context serves both Save buttons; each toolbar gets its own command created from
            // it.
            var saveCommandContext = new NCommandContext();
            saveCommandContext.Properties.TooltipText = Jalmenex.ExternalInterfaces.Properties.Resources.String6;
            saveCommandContext.Properties.ImageInfo.Image = Resources.Save_16;
            saveCommandContext.Executed += (sender, args) =>
            {
                // The button is greyed out as soon as it is clicked; enabling it again is left to
                // the callback registered with the command manager below.
                args.Context.SetEnabled(false);
                // The first view that implements IDocumentContainer is saved; if there is none,
                // null is passed on.
                var documentContainer = doc.Views.OfType<IDocumentContainer>().FirstOrDefault();
                var saveDocument = presenter.View.SaveView(documentContainer);
                // A failed save is reported in a message box showing the exception text.
                saveDocument.HandleException(ex => MessageBoxEx.Show(mainForm.Window, ex.ToString(),
                    Brand.Current.AppTitle, MessageBoxButtons.OK,
                    JalmenexSystemImages.Exclamation));
            };
            var commandManager = Program.CommandsManager;
            var commands = new List<NCommand>();
            foreach (var commandCollection in new[] { result.MainToolbar.Commands, result.DuplicateToolbar.Commands })
            {
                // Marking the current first command as the start of a group puts a separator
                // between it and the Save button inserted ahead of it.
                commandCollection[0].Properties.BeginGroup = true;
                var saveCommand = saveCommandContext.CreateCommand();
                commandCollection.Insert(0, saveCommand);
                commands.Add(saveCommand);
            }

            // Materialized once, so both toolbars receive the same command objects.
            var docCommands = MacroContextCommandFactory.GetDocumentContextCommands(doc).ToArray();
            result.MainToolbar.Commands.AddRange(docCommands);
            result.DuplicateToolbar.Commands.AddRange(docCommands);
            
            commandManager.RegisterCommands(commands, (commandCollection) =>
            {
                // Save stays disabled while ModifiedService is not activated, even if the document
                // is modified.
                var modified = doc.GetServiceOfType(typeof(ModifiedService)).Status ==
                               ServiceStatus.Activated && doc.IsModified;
                foreach (var command in commandCollection)
                {
                    command.Enabled = modified;
                }
            });
            // Deregistering on dispose stops the manager from updating commands of a control that
            // is gone.
            result.Disposed +=
                (a, b) => commandManager.DeregisterCommands(commands);
            return result;
        }

    }
}
