/*
 * Provides the device-settings components. GetTreeNodes takes node containers, such as those
 * returned by CreateNodeContainers, and yields tree nodes for them. DisposeModules releases the
 * modules.
 */
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Factories;

public interface IDeviceSettingComponentsProvider
{
    IEnumerable<IInterfaceModule> GetModuleInterfaces();

    IEnumerable<INodeContainer> CreateNodeContainers();
    
    IEnumerable<NTreeNode> GetTreeNodes(IEnumerable<INodeContainer> nodeContainers);

    void CreateDefaultComponents();

    void DisposeModules();
}
