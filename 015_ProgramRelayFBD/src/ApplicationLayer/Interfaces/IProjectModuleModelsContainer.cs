/*
 * Contract giving a project's module models in three groups: device adjustments, device extensions
 * and device interface options, each as model-info entries.
 */
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces
{
    public interface IProjectModuleModelsContainer
    {
        IEnumerable<IModelInfo> GetDeviceAdjustments();
        IEnumerable<IModelInfo> GetDeviceExtensions();
        IEnumerable<IModelInfo> GetDeviceInterfacesOptions();
    }
}
