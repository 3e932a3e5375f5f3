namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Выдает значения FULL узлов PROPERTY, которые построитель добавляет в контейнер: идентификатор
/// контейнера в старших 16 битах и порядковый номер узла в младших, так что узлы разных
/// контейнеров и узлы одного контейнера не получают одинаковых значений.
/// </summary>
public sealed class UniquePropertyNodeFullValueManager
{
    private const int MaxNodeNumber = 0xFFFF;

    private readonly int _containerId;
    private int _nextNodeNumber;

    private UniquePropertyNodeFullValueManager(int containerId)
    {
        _containerId = containerId;
    }

    public static UniquePropertyNodeFullValueManager FromContainerId(int containerId)
    {
        return new UniquePropertyNodeFullValueManager(containerId);
    }

    /// <summary>
    /// Следующее значение, например "0x00050002" для третьего узла контейнера 5.
    /// </summary>
    public string Generate()
    {
        if (_nextNodeNumber > MaxNodeNumber)
        {
            throw new InvalidOperationException();
        }

        int value = (_containerId << 16) | _nextNodeNumber++;
        return "0x" + value.ToString("X8", System.Globalization.CultureInfo.InvariantCulture);
    }
}
