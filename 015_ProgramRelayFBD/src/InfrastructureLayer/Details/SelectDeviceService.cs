/*
 * Lets the user pick a device in a modal WPF window owned by a WinForms window. The choice is made
 * either from all non-macro targets or from targets of the same family as a given device. Each
 * target is wrapped in a view model with its interface description, and the current device's Dev
 * value sets the pre-selection. The chosen descriptor is returned, or null if the dialog is not
 * accepted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Interop;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Series200;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.PresentationLayer.Views;

namespace ProgramRelayFBD.InfrastructureLayer.Details;

internal sealed class SelectDeviceService : ISelectDeviceService
{
    private readonly IDeviceTargetRepository _targetRepository;
    private readonly System.Windows.Forms.IWin32Window _owner;
    private readonly DeviceInterfacesDescriptionBuilder _interfacesDescriptionBuilder;

    public SelectDeviceService(IDeviceTargetRepository targetRepository, System.Windows.Forms.IWin32Window owner, DeviceInterfacesDescriptionBuilder interfacesDescriptionBuilder)
    {
        _targetRepository = targetRepository;
        _owner = owner;
        _interfacesDescriptionBuilder = interfacesDescriptionBuilder;
    }

    /// <inheritdoc cref="ISelectDeviceService.AmongAllDevices"/>
    public DeviceDescription? AmongAllDevices(DeviceDescription? selectedDevice)
    {
        // Pre-selects the device passed in, matched by its Dev value.
        return SelectDeviceFrom(_targetRepository.GetAllButMacro(), selectedDevice);
    }

    /// <inheritdoc cref="ISelectDeviceService.ByDeviceFamily"/>
    public DeviceDescription? ByDeviceFamily(DeviceDescription deviceDescription, DeviceDescription? connectedDevice)
    {
        // Materialized once, because Except below enumerates the list again for the slot-display
        // filter.
        var targets = SelectTargetsOfSameDeviceFamily(deviceDescription).ToList();

        // Drops targets with a slot-type graphics display, then the target whose Dev equals the
        // given device's Dev, ignoring case. The pre-selection comes from connectedDevice, not
        // from deviceDescription.
        var selectedTargets = targets.Except(TargetsWithSlotDisplay(targets))
            .Where(item => !string.Equals(item.GetDevParameterValue(), deviceDescription.Dev, System.StringComparison.OrdinalIgnoreCase));

        return SelectDeviceFrom(selectedTargets, connectedDevice);
    }

    private IEnumerable<IDeviceTarget> SelectTargetsOfSameDeviceFamily(DeviceDescription deviceDescription)
    {
        // ContainersVer2 and Series200 devices match any target of the same family type;
        // DefaultSystem devices match only targets with the same GroupName. Any other family
        // throws ArgumentException.
        return deviceDescription.DeviceFamily switch
        {
            ContainersVer2System => _targetRepository.GetAllButMacro().Where(target => target.GetDeviceDescription().DeviceFamily is ContainersVer2System),
            Series200System => _targetRepository.GetAllButMacro().Where(target => target.GetDeviceDescription().DeviceFamily is Series200System),
            DefaultSystem => _targetRepository.GetAllButMacro().Where(target => target.GetDeviceDescription().GroupName == deviceDescription.GroupName),
            _ => throw new System.ArgumentException(nameof(deviceDescription.DeviceFamily)),
        };
    }

    private static IEnumerable<IDeviceTarget> TargetsWithSlotDisplay(IEnumerable<IDeviceTarget> targets)
    {
        return targets.Where(target =>
            target.GetDeviceDescription().DeviceFamily.Display is GraphicsDisplay graphicsDisplay
            && graphicsDisplay.GraphicsDisplayType == GraphicsDisplay.GraphicsType.Slot);
    }

    private static IEnumerable<IDeviceTarget> TargetsWithoutInOutputs(IEnumerable<IDeviceTarget> targets)
    {
        return targets.Where(target =>
            !target.GetDeviceDescription().InputDescriptions.Any()
            && !target.GetDeviceDescription().OutputDescriptions.Any());
    }

    /// <summary>
    /// The presenter gets the full view-model list plus the Dev to pre-select; a null
    /// selectedDevice means nothing is pre-selected.
    /// </summary>
    private DeviceDescription? SelectDeviceFrom(IEnumerable<IDeviceTarget> targets, DeviceDescription? selectedDevice)
    {
        var presenter = new SelectDevicePresenter(
            targets.Select(item => new DeviceDescriptionViewModel(item, _interfacesDescriptionBuilder))
                   .ToList(),
                  selectedDevice?.Dev);

        var view = new SelectDeviceWindow(presenter);
        // Setting the owner handle ties the modal WPF window to the WinForms owner.
        var ownerWindow = new WindowInteropHelper(view) { Owner = _owner.Handle };
        var showModalResult = view.ShowDialog();

        // ShowDialog returns a bool?, and only true reads the selection; cancel or close gives
        // null.
        return showModalResult is true ? view.SelectedDeviceDescription.Descriptor : null;
    }
}
