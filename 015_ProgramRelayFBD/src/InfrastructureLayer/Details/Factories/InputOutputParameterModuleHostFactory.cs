/*
 * Creates module hosts for input/output parameters from a device description, container templates,
 * project settings and linker entries. The description, the template repository and the settings
 * repository are fixed at construction. Each Create builds fresh description and linker
 * repositories and reloads link items from the temporarily deployed target every time.
 */
using System;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters;

namespace ProgramRelayFBD.InfrastructureLayer.Details.Factories;

public class InputOutputParameterModuleHostFactory : IModuleHostFactory
{
	private readonly DeviceDescription _deviceDescription;

	private readonly IContainerTemplateRepository _containerTemplateRepository;

	private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

	private readonly ILoadTemporaryDeployedTargetService _loadTemporaryDeployedTargetService;

	public InputOutputParameterModuleHostFactory(DeviceDescription deviceDescription, IContainerTemplateRepository containerTemplateRepository, IProjectSettingsModelRepository projectSettingsModelRepository, ILoadTemporaryDeployedTargetService loadTemporaryDeployedTargetService)
	{
		_deviceDescription = deviceDescription;
		_containerTemplateRepository = containerTemplateRepository;
		_projectSettingsModelRepository = projectSettingsModelRepository;
		// Only this dependency is null-checked; the others are stored as given.
		_loadTemporaryDeployedTargetService = loadTemporaryDeployedTargetService ?? throw new ArgumentNullException("loadTemporaryDeployedTargetService");
	}

	public IModuleHost Create()
	{
		DeviceDescriptionRepository deviceDescriptionRepository = new DeviceDescriptionRepository(_deviceDescription, _projectSettingsModelRepository);
		// Link items are loaded on every call, so each host sees the deployed target as it is
		// loaded at that call.
		LinkerEntriesRepository linkEntryRepository = new LinkerEntriesRepository(_loadTemporaryDeployedTargetService.LoadLinkDescriptionItems());
		return new InputOutputParameterModuleHost(_deviceDescription, _containerTemplateRepository, linkEntryRepository, deviceDescriptionRepository);
	}
}
