/*
 * A try-style search, over the existing network variables for a variable type, that yields a
 * register and a bit within a maximum register count.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

public interface IGetFirstAvailableModbusAddressService
{
    /// <summary>
    /// As with any out parameter, every implementation must assign register and bit even when it
    /// returns false, so rely on them only after true.
    /// </summary>
    bool ByVariableType(VariableType variableType, IEnumerable<NetworkVariableData> networkVariableDatas, int maxRegisterCount, out uint register, out uint bit);
}
