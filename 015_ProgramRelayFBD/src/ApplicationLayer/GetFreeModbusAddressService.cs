/*
 * Finds a free Modbus register and bit for a new variable of a given type by trying each storage
 * area in order and stopping at the first one with room. Both public methods read each area's
 * register range and pass it, with the existing variables, to GetNextAddress. That method removes
 * taken registers, then removes start registers that lack enough free registers after them, then
 * picks the first register with a spare bit. On a false result, register and bit are zero.
 */
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer;

internal sealed class GetFreeModbusAddressService : IGetFreeModbusAddressService
{
    public bool GetForRemoteDevice(VariableType variableType,
        IEnumerable<NetworkVariableData> variableDatas,
        IEnumerable<StorageDescription> storages,
        out uint register, out uint bit)
    {
        var variables = variableDatas.ToList();
        foreach (var storage in storages)
        {
            storage.GetRegisterRange(out var startRegister, out var registerCount);
            // For a Boolean request the area's count is divided by 16, so an area with start 100
            // and count 160 is searched as registers 100 through 109; other types use the full
            // count.
            if (GetNextAddress(startRegister, variableType == VariableType.Boolean ? registerCount / 16 : registerCount,
                    variableType, variables, out register, out bit))
            {
                return true;
            }
        }

        register = 0;
        bit = 0;
        return false;
    }

    public bool GetForSelfDevice(VariableType variableType,
        IEnumerable<NetworkVariableData> variableDatas,
        IEnumerable<StorageDescription> storages,
        out uint register, out uint bit)
    {
        var variables = variableDatas.ToList();
        foreach (var storage in storages)
        {
            storage.GetRegisterRange(out var startRegister, out var registerCount);
            // Unlike the remote case, every type searches the area's full register count.
            if (GetNextAddress(startRegister, registerCount, variableType, variables, out register, out bit))
            {
                return true;
            }
        }

        register = 0;
        bit = 0;
        return false;
    }

    private static bool GetNextAddress(
        int startRegister, int registerCount,
        VariableType variableType,
        IEnumerable<NetworkVariableData> variableInfos, out uint register, out uint bit)
    {
        register = 0;
        bit = 0;
        var registerList = new List<uint>();

        for (var i = (uint)startRegister; i < startRegister + registerCount; i++)
        {
            registerList.Add(i);
        }

        var variables = variableInfos.ToList();
        foreach (var variableInfo in variables)
        {
            var variableSize = variableInfo.RegisterCount;

            // Booleans share registers bit by bit, so a Boolean request removes only spans held by
            // other types. Any other request removes every span
            // Register..Register+RegisterCount-1, including those holding Booleans.
            if (variableType == VariableType.Boolean)
            {
                if (variableInfo.VariableType != VariableType.Boolean)
                {
                    registerList.RemoveAll(r => r >= variableInfo.Register && r <= variableInfo.Register + variableSize - 1);
                }
            }
            else
            {
                registerList.RemoveAll(r => r >= variableInfo.Register && r <= variableInfo.Register + variableSize - 1);
            }
        }

        // A value of the requested type fills as many registers as its bytes take, e.g. two for a
        // float, so a register stays only when the ones after it are free and in the area too.
        var requestedSize = (Architecture.SizeOf(variableType) + 1) / 2;
        var freeRegisters = new HashSet<uint>(registerList);
        registerList.RemoveAll(r => Enumerable.Range(1, requestedSize - 1).Any(k => !freeRegisters.Contains(r + (uint)k)));

        if (registerList.Count == 0)
        {
            return false;
        }

        register = registerList[0];
        // Candidates stay in ascending order; e.g. if register 102 is first and holds Boolean bits
        // 0 and 1, the result is register 102, bit 2. A non-Boolean request finds no Boolean bits
        // left in its candidates, so its bit is 0.
        for (var i = 0; i < registerList.Count; i++)
        {
            var idx = i;
            var bitList = new List<uint>(variables
                .Where(v => v.VariableType == VariableType.Boolean && v.Register == registerList[idx])
                .Select(item => item.Bit));
            
            // Sixteen or more bits mark the register full; a full last candidate ends the search
            // with false.
            if (bitList.Count > 15)
            {
                if (i == registerList.Count - 1)
                {
                    return false;
                }
                continue;
            }

            register = registerList[i];
            for (uint j = 0; j < 16; j++)
            {
                var bitNumber = j;
                if (bitList.Exists(b => b == bitNumber))
                {
                    continue;
                }
                bit = bitNumber;
                return true;
            }
        }
        return true;
    }
}
