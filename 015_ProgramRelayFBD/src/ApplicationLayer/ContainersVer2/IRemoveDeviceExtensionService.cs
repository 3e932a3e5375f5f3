/*
 * Removes a device extension in two places: from a Nevron tree node, given a dictionary from
 * INodeContainer to module info, and from a project DrawingDocument, which returns a bool.
 */
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IRemoveDeviceExtensionService
{
    void RemoveFromTree(NTreeNode node, IDictionary<INodeContainer, IDeviceModuleModelInfo> deviceExtensionsModelsDictionary);
    bool RemoveFromProject(IDeviceModuleModelInfo moduleInfo, DrawingDocument projectDocument);
}
