using System.Collections.Generic;
using DomainTemplates;

namespace Jalmenex.InterfaceLora.Domain;

/// <summary>
/// Диапазон адресов регистров <see cref="LoraVariableModel"/>.
/// </summary>
internal sealed class RegisterAddressRange : ValueObject<RegisterAddressRange>
{
    /// <summary>
    /// Инициализирует экземпляр <see cref="RegisterAddressRange"/>
    /// </summary>
    /// <param name="startAddress">Начальный адрес диапазона</param>
    /// <param name="registerCount">Количество регистров</param>
    public RegisterAddressRange(uint startAddress, uint registerCount)
    {
        StartAddress = startAddress;
        // The range is inclusive. Start 100 with count 10 gives an end address of 109.
        EndAddress = startAddress + registerCount - 1;
    }

    /// <summary>
    /// Начальный адрес диапазона
    /// </summary>
    public uint StartAddress { get; }

    /// <summary>
    /// Конечный адрес диапазона
    /// </summary>
    public uint EndAddress { get; }

    /// <summary>
    /// Two ranges are equal when their start and end addresses match.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return StartAddress;
        yield return EndAddress;
    }
}
