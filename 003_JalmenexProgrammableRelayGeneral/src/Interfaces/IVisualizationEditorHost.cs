/*
 * Contract for the host of visualization editors, extending variable selection. It lists, adds,
 * activates and removes editor views, gives the component library factory and device package
 * location, marks the project modified, looks up variable descriptors by Guid, and takes events
 * and event-handler registrations.
 */
using System;
using System.Collections.Generic;
using CommandProcessor;
using Jalmenex.General.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ProgrammableRelayGeneral.Interfaces
{
    public interface IVisualizationEditorHost : ISelectVariableDescriptor
    {
        IEnumerable<IVisualizationItemView> GetOpenedEditors();
        void AddEditor(IVisualizationItemView view);
        void ActivateEditor(IVisualizationItemView view);
        void RemoveEditor(IVisualizationItemView view);
        ILibraryFactory GetComponentLibraryFactory();
        string DevicePackageLocation { get; }
        void SetModifiedProject();
        IVariableDescriptor GetVariableDescriptor(Guid idVariableDescriptor);
        void HandleEvent(Event @event);
        void RegisterEventHandler(IEventHandler eventHandler);
    }
}
