/*
 * Finds the span of input variable indexes on one bus device whose container parameter location
 * equals that of a given index.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public class GenerateVariableIndexRangeService
{
    private readonly Dictionary<DevicePositionOnBus, DeviceDescription> _deviceDescriptions;

    public GenerateVariableIndexRangeService(Dictionary<DevicePositionOnBus, DeviceDescription> deviceDescriptions)
    {
        _deviceDescriptions = deviceDescriptions;
    }

    public ValueRange<GlobalVariableIndex> GetInputIndexesRangeWithSameParameterLocation(
        FindContainerParameterLocationService parameterLocationService, GlobalVariableIndex inputVariableIndex)
    {
        var positionOnBus = (DevicePositionOnBus) inputVariableIndex.DevicePositionOnBus;

        var location = parameterLocationService.FindByInputVariableIndex(inputVariableIndex);

        // Scans every input description of the device at the index's bus position; an unknown
        // position throws KeyNotFoundException from the dictionary.
        var items = _deviceDescriptions[positionOnBus].InputDescriptions
            .Select(inputDescription =>
                new GlobalVariableIndex(inputVariableIndex.DevicePositionOnBus, inputDescription.VariableIndex))
            .Where(item => Equals(parameterLocationService.FindByInputVariableIndex(item), location)).ToList();

        // Null when no index on the device shares the location; otherwise the range runs from the
        // smallest to the largest matching index.
        if (items.Count == 0)
        {
            return null;
        }

        return new ValueRange<GlobalVariableIndex>(items.Min(), items.Max());
    }
}
