/*
 * Creates a new project from a device description and returns it as an opened-or-created project.
 * Every collaborator is passed in on each call: the main presenter, network devices info,
 * stContextProcessor, the update service, the scheme document collection and the component
 * importer.
 */
using CommandProcessor;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Importing;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Project;

namespace ProgramRelayFBD.ApplicationLayer
{
	using ProgramRelayFBD.Macroes;
	using DomainTemplates;
	
    public interface ICreateNewProjectService
	{
		OpenedOrCreatedProject CreateByDeviceDescription(DeviceDescription deviceDescription, IMainPresenter mainPresenter,
			INetworkDevicesInfo networkDevicesInfo, ICommandProcessor stContextProcessor, IUpdateUserProgramService updateUserProgram,
			ISchemeDocumentCollection schemeDocumentCollection, IImportComponentToProject importComponentToProjectService);
	}
}
