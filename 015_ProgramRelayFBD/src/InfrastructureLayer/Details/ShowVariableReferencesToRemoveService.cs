/*
 * Shows a WPF dialog listing the paths of variable references to remove. The dialog is owned by a
 * WinForms window, and its presenter is given the references. While the dialog is open, three
 * domain-event handlers are registered. Two of them handle slave-device and command reference
 * removals through remote repositories over the project settings repository. The third drops a
 * reset reference from the variable that holds it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using DomainTemplates;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views;
using Jalmenex.ProgrammableRelay;
using IWin32Window = System.Windows.Forms.IWin32Window;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

public class ShowVariableReferencesToRemoveService : IShowVariableReferencesToRemoveService
{
    private readonly IWin32Window _owner;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

    public ShowVariableReferencesToRemoveService(IWin32Window owner, IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _owner = owner;
        _projectSettingsModelRepo = projectSettingsModelRepo;
    }

    public void ShowVariableReferences(IEnumerable<BaseReferenceToVariableDescriptor> references, IVariableManager variableManager)
    {
        // Materialized once so the path list and the presenter see the same references and the
        // input is enumerated only once.
        List<BaseReferenceToVariableDescriptor> referencesList = references.ToList();
        var variablePaths = new RemoveVariableReferencesViewModel(referencesList.Select(item => item.GetPath()));
        var dialogWindow = new RemoveVariableReferencesWindow(new RemoveVariableReferencesPresenter(referencesList))
        {
            DataContext = variablePaths
        };
        // Setting the owner handle through WindowInteropHelper parents the WPF window to the
        // WinForms owner. The helper object itself is not kept.
        new WindowInteropHelper(dialogWindow)
        {
            Owner = _owner.Handle
        };
        
        // A snapshot of all variables is taken before the dialog opens, and the reset handler
        // searches only this list.
        var variableInfos = variableManager.GetVariables(null).ToList();
        var variableReferenceRemovedHandle = new VariableReferenceFromSlaveDeviceRemovedEventHandler(new RemoteSlaveDeviceRepository(_projectSettingsModelRepo));
        var variableReferenceHandle = new VariableReferenceEventHandler(new RemoteVariableModelRepository(_projectSettingsModelRepo));
        using (DomainEvents.RegisterHandler<VariableReferenceFromSlaveDeviceRemovedEvent>(variableReferenceRemovedHandle.Handle))
        using (DomainEvents.RegisterHandler<VariableAsCommandReferenceFromVariableRemovedEvent>(variableReferenceHandle.Handle))
        using (DomainEvents.RegisterHandler<VariableReferenceWasReseted>(@event =>
               {
                   // First throws if no variable in the snapshot holds the reset reference. The
                   // match compares references with ==.
                   BaseVariableInfo variableInfo =
                       variableInfos.First(item => item.GetReferences().Any(reference => reference == @event.Reference));
                   variableInfo.RemoveVariableReference(@event.Reference);
               }))
        {
            bool? result = dialogWindow.ShowDialog();
            // Only an explicit false throws OperationAbortedException; true and null both return
            // normally. In every case, the handlers are unregistered as the using blocks end.
            if (result == false)
            {
                throw new OperationAbortedException();
            }
        }
    }
}
