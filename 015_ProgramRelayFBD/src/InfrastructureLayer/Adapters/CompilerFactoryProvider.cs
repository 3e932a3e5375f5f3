/*
 * Picks the compiler factory for a project from the container version of its device family, and
 * pairs each compiler factory with the generator factory it needs. The constructor only stores the
 * repositories and the version map. CreateForProject reads the family again on each call, so one
 * provider can serve projects for different devices. The default and series 200 branches use only
 * the settings and drawing document repositories. The version 2 branch builds new per-call
 * repositories for additional variables and linker description items, and any other version throws
 * NotSupportedException.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    using System;
    using System.Collections.Generic;
    using Jalmenex.ProgrammableRelay;
    using Jalmenex.ProgrammableRelay.ContainersVer2;
    using Jalmenex.ProgrammableRelay.Helper;
    using Microsoft.Extensions.Options;
    using ProgramRelayFBD.ApplicationLayer;
    using ProgramRelayFBD.DomainLayer;
    using ProgramRelayFBD.DomainLayer.ContainersVer2;
    using ProgramRelayFBD.DomainLayer.ST;
    using ProgramRelayFBD.Helper;
    using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
    using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;

    /// <summary>
    /// Выбирает фабрику компиляторов проекта по версии контейнеров семейства устройства: версии 0
    /// и 1 собираются компилятором серии 200, когда семейство описывает контейнеры, и
    /// компилятором по умолчанию иначе; версия 2 собирается компилятором контейнеров.
    /// </summary>
    internal sealed class CompilerFactoryProvider
    {
        /// <summary>
        /// The mapping parameter, function and container template repositories are passed only to
        /// the version 2 compiler factory.
        /// </summary>
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IFunctionRepository _functionRepository;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        /// <summary>
        /// The description item repository is reached only through the linker repository built in
        /// the version 2 branch.
        /// </summary>
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly IDrawingDocumentRepository _drawingDocumentRepository;
        /// <summary>
        /// The version map goes only to the series 200 generator factory.
        /// </summary>
        private readonly IReadOnlyCollection<VersionSchema> _mapVersions;

        public CompilerFactoryProvider(IMappingParameterRepository mappingParameterRepository,
            IFunctionRepository functionRepository,
            IProjectSettingsModelRepository projectSettingsModelRepository,
            IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository,
            IDrawingDocumentRepository drawingDocumentRepository,
            IReadOnlyCollection<VersionSchema> mapVersions)
        {
            _mappingParameterRepository = mappingParameterRepository;
            _functionRepository = functionRepository;
            _projectSettingsModelRepository = projectSettingsModelRepository;
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
            _drawingDocumentRepository = drawingDocumentRepository;
            _mapVersions = mapVersions;
        }

        public ICompilerFactory CreateForProject(DeviceDescription deviceDescription, MainPresenterFacade facade,
            IFormView mainView, IGeneratorFacade generatorFacade)
        {
            // The description and its DeviceFamily must be non-null here, or this line throws
            // NullReferenceException.
            switch (deviceDescription.DeviceFamily.VersionContainers)
            {
                case 0:
                case 1:
                    // Versions 0 and 1 share one branch, and the choice inside it rests only on
                    // the count of container descriptions. A family with zero descriptions gets
                    // the default compiler, and a family with one or more gets series 200.
                    if (deviceDescription.DeviceFamily.ContainerDescriptions.Count == 0)
                    {
                        // The default generator factory is the only one here that takes both the
                        // generator facade and the presenter facade.
                        return new CompilerDefaultFactory(mainView, new GeneratorDefaultFactory(generatorFacade, facade),
                            _projectSettingsModelRepository, _drawingDocumentRepository);
                    }

                    // The series 200 generator factory takes the presenter facade and the version
                    // map, but not the generator facade.
                    return new Series200CompilerFactory(mainView, new GeneratorSeries200Factory(facade, _mapVersions),
                        _projectSettingsModelRepository, _drawingDocumentRepository);
                case 2:
                    // One new instance is handed to both the generator factory and the compiler
                    // factory, so both work on the same set of additional variables.
                    var additionalVariableRepository = new LogicAdditionalVariableRepository();
                    // The cast throws InvalidCastException when a family of version 2 is not a
                    // ContainersVer2System. The linker gets default settings wrapped by
                    // Options.Create.
                    var linkerDescriptionItemRepository = new LinkerDescriptionItemRepository(_descriptionItemRepository,
                        (ContainersVer2System)deviceDescription.DeviceFamily,
                        Options.Create(new LinkerDescriptionItemRepositorySettings()));
                    return new ContainersCompilerVer2Factory(mainView,
                        new ContainersGeneratorVer2Factory(generatorFacade, additionalVariableRepository, _projectSettingsModelRepository, facade),
                        linkerDescriptionItemRepository,
                        additionalVariableRepository,
                        _mappingParameterRepository,
                        _functionRepository,
                        _projectSettingsModelRepository,
                        _containerTemplateRepository,
                        _drawingDocumentRepository);
                default:
                    // Reached by a negative version or by any version above 2.
                    throw new NotSupportedException();
            }
        }
    }
}
