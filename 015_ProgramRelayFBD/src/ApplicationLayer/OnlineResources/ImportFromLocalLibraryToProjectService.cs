/*
 * Imports the components a user selected in the local library into the current project and reports
 * each outcome through the presenter. Selected components already in the project are only reported
 * and deselected. The rest are marked pending (null state), and then imported in groups: devices
 * first, then macros, ST functions, function blocks and visualization styles. Devices are copied
 * into the devices folder and registered as templates. The other groups go through the shared
 * project importer. Domain events raised during each import tell which library entries the file
 * produced, and those entries get a fresh in-project state.
 */
using DomainTemplates;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources;
using ProgramRelayFBD.DomainLayer.OnlineResources.Events;
using ProgramRelayFBD.DomainLayer.OnlineResources.ExternalComponents;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources
{
    public class ImportFromLocalLibraryToProjectService
    {
        private readonly IDeviceTemplateRepository _deviceTemplateRepository;
        private readonly ICopyFileService _copyFileService;
        private readonly ISpecification<ComponentMetaDataBase> _componentInProjectSpecification;
        private readonly IImportComponentToProject _importComponentToProject;

        public ImportFromLocalLibraryToProjectService(IDeviceTemplateRepository deviceTemplateRepository,
            ICopyFileService copyFileService,
            ISpecification<ComponentMetaDataBase> componentInProjectSpecification,
            IImportComponentToProject importComponentToProject)
        {
            _deviceTemplateRepository = deviceTemplateRepository;
            _copyFileService = copyFileService;
            _componentInProjectSpecification = componentInProjectSpecification;
            _importComponentToProject = importComponentToProject;
        }

        public async Task Import(IEnumerable<ComponentMetaDataBase> components, IComponentLocalLibraryPresenter presenter, DeviceDescription projectDeviceDescription)
        {
            var componentArray = components.ToArray();

            // InProjectState is three-valued: true means in the project, false means not, and null
            // means an import is in progress. Null entries are skipped. Selected components that
            // are already in the project get a success message, are deselected, and take no
            // further part.
            foreach (var successLoadComponent in componentArray.Where(c => c?.IsSelected is true && c.InProjectState is true))
            {
                successLoadComponent.IsSelected = false;
                presenter.AddSuccess(string.Format(Resources.ComponentSuccesfullyLoaded, successLoadComponent.Name));
            }

            var notInstalledComponents = componentArray.Where(c => c?.IsSelected is true && c.InProjectState is false).ToList();
            
            // With nothing left to install, the method returns before any device copy or import is
            // attempted.
            if (notInstalledComponents.Count == 0)
                return;

            // Pending components are marked null first, so a later group can tell them apart from
            // components whose import already failed.
            foreach (var component in notInstalledComponents)
                component.InProjectState = null;

            await LoadDeviceToProject(notInstalledComponents.OfType<DeviceMetaData>(), presenter);

            await ImportComponentsToProject(notInstalledComponents.OfType<MacroMetaData>(),
                componentArray.OfType<MacroMetaData>(),
                presenter, 
                Resources.MacroLoadedToProject,
                Resources.MacroFileMissing,
                Resources.MacroLoadFail);

            await ImportComponentsToProject(notInstalledComponents.OfType<FunctionMetaData>(),
                componentArray.OfType<FunctionMetaData>(),
                presenter,
                Resources.StComponentLoadedToProject,
                Resources.StComponentFileMissing,
                Resources.StComponentLoadFail,
                projectDeviceDescription, 
                StSupportedSpecification.Instance,
                Resources.StComponentNotSupported);

            // The library set for function blocks is chosen by type value (FB or DiagnosticFb),
            // not by runtime type as in the other groups.
            await ImportComponentsToProject(notInstalledComponents.OfType<FunctionBlockMetaData>(),
                componentArray.Where(c => c?.Type is ComponentTypesEnum.FB or ComponentTypesEnum.DiagnosticFb),
                presenter,
                Resources.StComponentLoadedToProject,
                Resources.StComponentFileMissing,
                Resources.StComponentLoadFail,
                projectDeviceDescription,
                StSupportedSpecification.Instance,
                Resources.StComponentNotSupported);

            await ImportComponentsToProject(notInstalledComponents.OfType<ExternalComponentMetaData>(),
                componentArray.OfType<ExternalComponentMetaData>(),
                presenter,
                Resources.VisualizationStyleLoadedToProject,
                Resources.VisualizationStyleFileMissing,
                Resources.VisualizationStyleLoadFail,
                projectDeviceDescription,
                VisualizationStyleSupportedSpecification.Instance,
                Resources.VisualizationStyleNotSupported);
        }

        /// <summary>
        /// Each device file is copied into the brand's devices folder and then registered under its
        /// UniqueId. Any exception, whatever its cause, is reported with the file-missing message.
        /// Every device is deselected in all cases.
        /// </summary>
        private async Task LoadDeviceToProject(IEnumerable<DeviceMetaData> notInstalledComponents, IComponentLocalLibraryPresenter presenter)
        {
            foreach (var component in notInstalledComponents)
            {
                try
                {
                    var sourceFullFileName = presenter.GetComponentFileName(LocalLibraryComponentData.FromMetaData(component));
                    var destinationFileName = await _copyFileService.CopyFileToPathAsync(sourceFullFileName, Brand.Current.LocalNetDevicesPath);

                    // The existing template is removed before the new one is added, so
                    // re-importing a device replaces its registration instead of adding a second
                    // one.
                    _deviceTemplateRepository.RemoveTemplate(component.UniqueId);
                    _deviceTemplateRepository.AddTemplate(component.UniqueId, destinationFileName);

                    component.InProjectState = true;

                    presenter.AddSuccess(string.Format(Resources.DeviceLoadedToProject, component.Name, Brand.Current.LocalNetDevicesPath));
                }
                catch (Exception)
                {
                    MarkComponentLoadFailed(component, presenter, Resources.DeviceFileMissing);
                }
                finally
                {
                    component.IsSelected = false;
                }
            }
        }

        private async Task ImportComponentsToProject(IEnumerable<ComponentMetaDataBase> notInstalledComponents, 
            IEnumerable<ComponentMetaDataBase> libraryComponents,
            IComponentLocalLibraryPresenter presenter,
            string successMessageFormat,
            string fileMissingMessageFormat,
            string loadFailedMessageFormat,
            DeviceDescription projectDeviceDescription = null, 
            ISpecification<DeviceDescription> deviceSupportSpecification = null,
            string notSupportedMessageFormat = null)
        {
            // These lists collect the ids reported by events that the importer raises while this
            // method runs. The combined handler registration is disposed when the method ends, so
            // the handlers listen only for the duration of this call.
            var macrosIds = new List<Guid>();
            var styleIds = new List<Guid>();
            using var stubHandlers = DomainEvents.RegisterAsyncHandler<MacroTemplateStoredEvent>(ev =>
            {
                macrosIds.Add(ev.MacroUId);
                return Task.CompletedTask;
            }).Union(DomainEvents.RegisterAsyncHandler<VisualizationStyleAdded>(ev =>
            {
                styleIds.Add(ev.StyleUniqueId);
                return Task.CompletedTask;
            }));

            var libraryComponentArray = libraryComponents.ToArray();

            foreach (var component in notInstalledComponents)
            {
                try
                {
                    // A pending component can already be true here. The refresh loop below may
                    // have marked it while importing an earlier file in the same group. In that
                    // case it is only reported, not imported again.
                    if (component.InProjectState is true)
                    {
                        presenter.AddSuccess(string.Format(successMessageFormat, component.Name));
                        continue;
                    }

                    // The support check runs only when both a device description and a
                    // specification are passed. The macro group passes neither, so macros are
                    // never rejected as unsupported.
                    if (projectDeviceDescription != null && deviceSupportSpecification != null && !deviceSupportSpecification.IsSatisfied(projectDeviceDescription))
                    {
                        MarkComponentLoadFailed(component, presenter, notSupportedMessageFormat);
                        continue;
                    }

                    // The lists are cleared for each component, so ids from the previous file's
                    // import are not counted for this one.
                    macrosIds.Clear();
                    styleIds.Clear();
                    var sourceFullFileName = presenter.GetComponentFileName(LocalLibraryComponentData.FromMetaData(component));
                    var result = await _importComponentToProject.ImportFromFile(new ImportFromFileRequest(sourceFullFileName));

                    // An import counts as a success only if it stored a macro, added a style or
                    // returned modification labels. Otherwise the component is set to false and no
                    // message is written. The finally block still deselects it.
                    if (macrosIds.Any() || styleIds.Any() || result.ModificationLabels.Any())
                    {
                        presenter.AddSuccess(string.Format(successMessageFormat, component.Name));
                    }
                    else
                    {
                        component.InProjectState = false;
                        continue;
                    }

                    // Every library entry of this group that the file produced is re-evaluated,
                    // including entries other than the one imported. The state comes from the
                    // in-project specification, not simply from being set to true.
                    foreach (var libraryComponent in libraryComponentArray.Where(c => IsComponentImported(c, macrosIds, styleIds, result.ModificationLabels)))
                    {
                        libraryComponent.InProjectState = _componentInProjectSpecification.IsSatisfied(libraryComponent);
                    }
                }
                catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
                {
                    MarkComponentLoadFailed(component, presenter, fileMissingMessageFormat);
                }
                catch (VisualizationModuleNotLoadedException)
                {
                    MarkComponentLoadFailed(component, presenter, Resources.VisualizationStyleModuleNotLoaded);
                }
                catch (AggregateException ae)
                {
                    // The "{0}" argument keeps a placeholder in the text for
                    // MarkComponentLoadFailed to fill with the name. For example, a format "Cannot
                    // load {0}: {1}" becomes "Cannot load {0}: <corrupted text>", and then becomes
                    // the final message with the component name.
                    MarkComponentLoadFailed(component, presenter, string.Format(loadFailedMessageFormat, "{0}", Resources.FileCorrupted));
                    presenter.AddErrorToLog(ae.Flatten().GetBaseException().ToString());
                }
                catch (ImportDataVersionException exc)
                {
                    // The minimum version text is lower-cased because it is placed inside the
                    // load-failed sentence.
                    var requiredVersion = string.Format(Resources.ComponentSupportedVersion, exc.MinRequiredVersion).ToLower();

                    MarkComponentLoadFailed(component, presenter, string.Format(loadFailedMessageFormat, "{0}", requiredVersion));
                }
                catch (Exception)
                {
                    MarkComponentLoadFailed(component, presenter, string.Format(loadFailedMessageFormat, "{0}", Resources.FileCorrupted));
                }
                finally
                {
                    component.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Macros and styles are matched by UniqueId against ids gathered from events. Functions
        /// and function blocks are matched by ModificationLabel against the importer's result. Any
        /// other type never counts as imported.
        /// </summary>
        private static bool IsComponentImported(ComponentMetaDataBase component, ICollection<Guid> macroUniqueIds, ICollection<Guid> styleUniqueIds, IReadOnlyCollection<Guid> modificationLabels)
        {
            return component switch
            {
                MacroMetaData macroMetaData => macroUniqueIds.Contains(macroMetaData.UniqueId),
                FunctionBlockMetaData functionBlock => modificationLabels.Contains(functionBlock.ModificationLabel),
                FunctionMetaData function => modificationLabels.Contains(function.ModificationLabel),
                ExternalComponentMetaData externalComponent => styleUniqueIds.Contains(externalComponent.UniqueId),
                _ => false
            };
        }

        /// <summary>
        /// The message format's {0} receives the component name, and the component is recorded as
        /// not in the project.
        /// </summary>
        private static void MarkComponentLoadFailed(ComponentMetaDataBase component, IComponentLocalLibraryPresenter presenter, string messageFormat)
        {
            component.InProjectState = false;
            presenter.AddErrorToLog(string.Format(messageFormat, component.Name));
        }
    }
}
