using System;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Hands out the addresses of the nodes added to the master Modbus container one after another,
/// inputs and outputs each in their own area, after what the container already takes; each
/// address is aligned as the main device's architecture asks.
/// </summary>
public sealed class MasterContainerInputOutputAddressAllocator : IMasterContainerInputOutputAddressAllocator
{
    private readonly IDetermineBusyInputAndOutputAreasOfMasterContainer _determineBusyAreas;
    private readonly IContainerRepository _containerRepository;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
    private int? _nextInputAddress;
    private int? _nextOutputAddress;

    public MasterContainerInputOutputAddressAllocator(IDetermineBusyInputAndOutputAreasOfMasterContainer determineBusyAreas,
        IContainerRepository containerRepository, IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        _determineBusyAreas = determineBusyAreas ?? throw new ArgumentNullException(nameof(determineBusyAreas));
        _containerRepository = containerRepository ?? throw new ArgumentNullException(nameof(containerRepository));
        _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
    }

    public int GetInputAddress(int size)
    {
        LoadBusyAreas();
        int address = Align(_nextInputAddress.Value);
        _nextInputAddress = address + size;
        return address;
    }

    public int GetOutputAddress(int size)
    {
        LoadBusyAreas();
        int address = Align(_nextOutputAddress.Value);
        _nextOutputAddress = address + size;
        return address;
    }

    /// <summary>
    /// The container is read at the first address asked for, when its own nodes are in place.
    /// </summary>
    private void LoadBusyAreas()
    {
        if (_nextInputAddress.HasValue)
        {
            return;
        }

        var (busyInput, busyOutput) = _determineBusyAreas.GetBusyAreas(_containerRepository);
        _nextInputAddress = busyInput;
        _nextOutputAddress = busyOutput;
    }

    private int Align(int address)
    {
        int alignment = Math.Max(1, _deviceDescriptionRepository.LoadMainDeviceDescription().Architecture.Alignment);
        return (address + alignment - 1) / alignment * alignment;
    }
}
