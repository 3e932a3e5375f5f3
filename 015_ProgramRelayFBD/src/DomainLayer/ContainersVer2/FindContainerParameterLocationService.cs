using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Находит параметр контейнера, с которым связан вход или выход устройства на шине. Контейнер
/// модуля расширения назван по экземпляру: его номер равен позиции модуля на шине, у основного
/// устройства (позиция 0) имя контейнера остается именем шаблона.
/// </summary>
public sealed class FindContainerParameterLocationService
{
    private readonly Dictionary<DevicePositionOnBus, DeviceDescription> _deviceDescriptions;

    public FindContainerParameterLocationService(Dictionary<DevicePositionOnBus, DeviceDescription> deviceDescriptions)
    {
        _deviceDescriptions = deviceDescriptions ?? throw new ArgumentNullException(nameof(deviceDescriptions));
    }

    /// <summary>
    /// Параметр входа; null, если у устройства нет входа с таким индексом.
    /// </summary>
    public ParameterLocation FindByInputVariableIndex(GlobalVariableIndex inputVariableIndex)
    {
        return Find(inputVariableIndex, _deviceDescriptions[(DevicePositionOnBus)inputVariableIndex.DevicePositionOnBus].InputDescriptions);
    }

    /// <summary>
    /// Параметр выхода; null, если у устройства нет выхода с таким индексом.
    /// </summary>
    public ParameterLocation FindByOutputVariableIndex(GlobalVariableIndex outputVariableIndex)
    {
        return Find(outputVariableIndex, _deviceDescriptions[(DevicePositionOnBus)outputVariableIndex.DevicePositionOnBus].OutputDescriptions);
    }

    /// <summary>
    /// Индексы выходов устройства, связанных с тем же параметром, что и выход с этим индексом.
    /// </summary>
    public IEnumerable<GlobalVariableIndex> FindOutputVariableIndexesWithSameLocation(GlobalVariableIndex outputVariableIndex)
    {
        var location = FindByOutputVariableIndex(outputVariableIndex);
        return _deviceDescriptions[(DevicePositionOnBus)outputVariableIndex.DevicePositionOnBus].OutputDescriptions
            .Select(output => new GlobalVariableIndex(outputVariableIndex.DevicePositionOnBus, output.VariableIndex))
            .Where(item => Equals(FindByOutputVariableIndex(item), location))
            .ToList();
    }

    /// <summary>
    /// Параметры всех входов всех устройств шины, каждый один раз.
    /// </summary>
    public IEnumerable<ParameterLocation> FindAllInputParameterLocations()
    {
        return _deviceDescriptions
            .SelectMany(item => item.Value.InputDescriptions.Select(input => CreateLocation(item.Key, input)))
            .Distinct()
            .ToList();
    }

    /// <summary>
    /// Параметры всех выходов всех устройств шины, каждый один раз.
    /// </summary>
    public IEnumerable<ParameterLocation> FindAllOutputParameterLocations()
    {
        return _deviceDescriptions
            .SelectMany(item => item.Value.OutputDescriptions.Select(output => CreateLocation(item.Key, output)))
            .Distinct()
            .ToList();
    }

    private static ParameterLocation Find(GlobalVariableIndex variableIndex, IEnumerable<InOutDescription> descriptions)
    {
        var description = descriptions.FirstOrDefault(item => item.VariableIndex == variableIndex.VariableIndex);
        return description == null
            ? null
            : CreateLocation((DevicePositionOnBus)variableIndex.DevicePositionOnBus, description);
    }

    private static ParameterLocation CreateLocation(DevicePositionOnBus positionOnBus, InOutDescription description)
    {
        // Вход без контейнера остается без имени контейнера: такие места построитель пропускает.
        if (string.IsNullOrEmpty(description.ContainerName))
        {
            return description.CreateContainerParameterLocation();
        }

        return new ParameterLocation(
            DescriptionItem.CreateInstanceContainerName(description.ContainerName, positionOnBus.PositionOnBus),
            description.ParameterId);
    }
}
