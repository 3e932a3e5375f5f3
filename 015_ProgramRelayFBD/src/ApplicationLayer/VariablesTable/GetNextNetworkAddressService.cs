/*
 * Finds a free register and bit for a new RS-485 device variable. The public method tries each
 * storage's register range in order and returns the first address found, with both outputs set to
 * zero on failure. The private method removes occupied registers from a range, drops registers
 * that leave too little room for the requested size, then picks the first remaining register that
 * still has a free bit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal sealed class GetNextNetworkAddressService : DomainLayer.ContainersVer2.Model.IGetNextNetworkAddressService
    {
        public bool GetNextAddress(IEnumerable<StorageDescription> storages, IEnumerable<IRs485VariableInfo> deviceVariables, VariableType variableType, out uint register, out uint bit)
        {
            // Materialised once, so the source is not enumerated again for each storage.
            List<IRs485VariableInfo> variableInfos = deviceVariables.ToList();

            foreach (StorageDescription storageDescription in storages)
            {
                storageDescription.GetRegisterRange(out int regStart, out int regCount);
                if (GetNextAddress(regStart, regCount, variableType, variableInfos, out register, out bit))
                    return true;
            }

            register = 0;
            bit = 0;
            return false;
        }

        private static bool GetNextAddress(int startRegister, int registerCount, VariableType variableType, ICollection<IRs485VariableInfo> deviceVariables, out uint register, out uint bit)
        {
            register = 0;
            bit = 0;
            List<uint> registerList = new List<uint>();
            // A start of 10 with a count of 4 gives registers 10, 11, 12 and 13.
            for (uint i = (uint)startRegister; i < startRegister + registerCount; i++)
            {
                registerList.Add(i);
            }

            foreach (IRs485VariableInfo variableInfo in deviceVariables)
            {
                int variableSize = variableInfo.GetRegisterCount();
                var variableDeviceType = variableInfo.Type;
                // For a bit request, registers holding bit variables stay available because a
                // register can hold up to 16 bits; for any other type, every register used by any
                // variable is removed.
                if (variableType == VariableType.Bit) // Если нужен адрес для битовой переменной
                {
                    // Проверяем, занят ли регистр небитовой переменной
                    if (variableDeviceType != VariableType.Bit)
                    {
                        // Удаляем из списка регистры, занятые небитовыми переменными
                        registerList.RemoveAll(r => r >= variableInfo.Register && r <= variableInfo.Register + variableSize - 1);
                        continue;
                    }
                }
                else // Аналогово-дискретный тип - не рассматриваем регистры с битовыми типами
                {
                    registerList.RemoveAll(r => r >= variableInfo.Register && r <= variableInfo.Register + variableSize - 1);
                    continue;
                }
            }
            // A value of the requested type fills as many registers as its bytes take, e.g. two for
            // a float, so a register stays only when the ones after it are free and in the area too.
            int requestedSize = (Architecture.SizeOf(variableType) + 1) / 2;
            HashSet<uint> freeRegisters = new HashSet<uint>(registerList);
            // For example, in range 0..9 a two-register variable at 2 leaves 0, 1 and 4..9; a
            // two-register request then drops 1 (2 is taken) and 9 (10 is outside), so 0 is
            // chosen. When requestedSize is 1 the range is empty and nothing is dropped.
            registerList.RemoveAll(r => Enumerable.Range(1, requestedSize - 1).Any(k => !freeRegisters.Contains(r + (uint)k)));
            if (registerList.Count == 0) // Нет свободных регистров	
                return false;

            register = registerList[0];

            for (int i = 0; i < registerList.Count; i++)
            {
                // Bit numbers already taken in this register by bit variables.
                List<uint> bitsList = new List<uint>((from v in deviceVariables
                                                      where v.Type == VariableType.Bit && v.Register == registerList[i]
                                                      select v.Bit));
                // All 16 bits of this register are taken; if this is the last register in the
                // list, there is no free address.
                if (bitsList.Count > 15)
                {
                    if (i == registerList.Count - 1) // конец регистров
                        return false;
                    continue;
                }
                register = registerList[i];

                // For a non-bit request, every register used by a bit variable was already
                // removed, so bitsList is empty and bit 0 is returned.
                for (uint j = 0; j <= 15; j++)
                {
                    uint bitNumber = j;
                    if (!bitsList.Exists(b => b == bitNumber))
                    {
                        bit = bitNumber;
                        return true;
                    }
                }
            }

            return true;
        }
    }
}
