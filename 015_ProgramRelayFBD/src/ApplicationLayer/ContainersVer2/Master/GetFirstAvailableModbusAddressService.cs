/*
 * Builds one storage that starts at register 0 and spans maxRegisterCount registers. It hands this
 * storage, with the variable type and the existing network variables, to
 * IGetFreeModbusAddressService, whose answer and out register and bit are returned as they are.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Первый свободный регистр (и бит для дискретной переменной) подчиненного прибора среди
/// регистров с нулевого по maxRegisterCount - 1.
/// </summary>
internal sealed class GetFirstAvailableModbusAddressService : IGetFirstAvailableModbusAddressService
{
    private readonly IGetFreeModbusAddressService _getFreeModbusAddressService;

    public GetFirstAvailableModbusAddressService(IGetFreeModbusAddressService getFreeModbusAddressService)
    {
        _getFreeModbusAddressService = getFreeModbusAddressService;
    }

    public bool ByVariableType(VariableType variableType, IEnumerable<NetworkVariableData> networkVariableDatas, int maxRegisterCount, out uint register, out uint bit)
    {
        // The start register is given as the text 0, with maxRegisterCount as its count; a count
        // of 100 covers registers 0 to 99.
        var storages = new[]
        {
            new StorageDescription(new List<AddressOutside> { new AddressOutside { AddressRegister = "0", Count = maxRegisterCount } })
        };
        // No check is added here: whether a free address was found, and which one, depends
        // entirely on the called service.
        return _getFreeModbusAddressService.GetForRemoteDevice(variableType, networkVariableDatas, storages, out register, out bit);
    }
}
