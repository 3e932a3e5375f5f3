/*
 * Deletes the selected components from the local library one at a time. For each, it finds the
 * file name through the presenter, deletes the file, removes the entry and shows a success
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects;
using Resources = ProgramRelayFBD.Properties.Resources;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

public class RemoveComponentsService
{
    private readonly IDeleteFileService _deleteFileService;

    public RemoveComponentsService(IDeleteFileService deleteFileService)
    {
        _deleteFileService = deleteFileService;
    }

    public void Remove(IEnumerable<ComponentMetaDataBase> selectedComponents, IComponentLocalLibraryPresenter localLibraryPresenter)
    {
        var components = selectedComponents.ToList();

        foreach (var componentMetaData in components)
        {
            // Any exception, including an unsupported metadata type from FromMetaData or a failed
            // delete, is logged for that component and the loop moves on. Because the file is
            // deleted before RemoveComponent, a failed delete leaves the entry in the list.
            try
            {
                var componentFilePath = localLibraryPresenter.GetComponentFileName(LocalLibraryComponentData.FromMetaData(componentMetaData));
                _deleteFileService.Delete(componentFilePath);

                localLibraryPresenter.RemoveComponent(componentMetaData);

                localLibraryPresenter.AddSuccess(string.Format(Resources.ComponentRemoved, componentMetaData.Name));
            }
            catch (Exception)
            {
                localLibraryPresenter.AddErrorToLog(string.Format(Resources.ComponentRemoveError, componentMetaData.Name));
            }
        };
    }
}
