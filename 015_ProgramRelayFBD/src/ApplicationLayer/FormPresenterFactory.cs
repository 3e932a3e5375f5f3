/*
 * Holds the services shared by every main-form presenter and, on each Create call, combines them
 * with one window's view, facades and repositories to build a FormPresenter. The constructor
 * captures the long-lived dependencies once. Create adds the ones that belong to a particular form
 * and ties the presenter's task scheduler to the caller's synchronization context.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.PresentationLayer.Views;
using Jalmenex.Generator;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <summary>
    /// Построитель презентера главной формы.
    /// </summary>
    public sealed class FormPresenterFactory
    {
        private readonly AddOnsInstallerFacade _generalFactory;
        private readonly DeviceParameterFactory _deviceParameterFactory;
        private readonly IPluginManagerDialog _pluginManager;
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly ITargetFileRepository[] _targetFileRepositories;

        public FormPresenterFactory(AddOnsInstallerFacade generalFactory, DeviceParameterFactory deviceParameterFactory, IPluginManagerDialog pluginManager, IEnumerable<ITargetFileRepository> targetRepositories,  IDescriptionItemRepository descriptionItemRepository)
        {
            _generalFactory = generalFactory;
            _deviceParameterFactory = deviceParameterFactory;
            _pluginManager = pluginManager;
            _descriptionItemRepository = descriptionItemRepository;
            // ToArray enumerates the sequence once here, so presenters built later do not see
            // changes made to the source collection.
            _targetFileRepositories = targetRepositories.ToArray();
        }

        /// <summary>
        /// Must be called on the UI thread. TaskScheduler.FromCurrentSynchronizationContext throws
        /// InvalidOperationException when the calling thread has no current synchronization
        /// context, and the scheduler it returns is what lets the presenter run continuations back
        /// on the form's thread.
        /// </summary>
        internal FormPresenter Create(IFormView view, SerializationPresenter serializationPresenter,
            IMainFrameFacade facade, IMacroTemplateRepository macroTemplateRepository,
            ApplicationLayer.OnlineResources.ImportComponentToProjectService importComponentToProjectService,
            IInitializeElementService initializeElementService,
            ILoadedTargetRepository deviceTargets)
        {
            return new FormPresenter(view, serializationPresenter, _generalFactory, _deviceParameterFactory, facade, _pluginManager, macroTemplateRepository,
                initializeElementService, importComponentToProjectService,  _targetFileRepositories, deviceTargets)
            {
                CurrentTaskScheduler = System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext()
            };
        }
    }
}
