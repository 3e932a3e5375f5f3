/*
 * Finds free register addresses on a device from the registers its variables occupy; a
 * two-register variable also occupies the address after its own. One method scans the device range
 * upward for the first address that no variable uses, in any mode. The other steps forward from a
 * variable's register to collect a given number of addresses that fit the range and are unused by
 * variables of the same mode.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.InterfaceLora.Domain;

/// <summary>
/// Пул адресов регистров переменных.
/// </summary>
internal sealed class RegisterAddressPool
{
    /// <summary>
    /// Получить первый свободный адрес
    /// </summary>
    /// <param name="device">Устройство</param>
    /// <param name="address">Адрес регистра</param>
    /// <returns><see langword="True"/>, если адрес найден, иначе - <see langword="false"/></returns>
    public bool TryGetFirstAvailableAddress(LoraDeviceModel device, out uint address)
    {
        // Example: range 0..9 with variables at 0 (two registers) and 3 gives reserved {0, 1, 3},
        // so the scan returns 2.
        var reservedAddresses = device.Variables.SelectMany(GetReservedRegisterAddresses).ToHashSet();

        address = device.RegisterAddressRange.StartAddress;

        while (address <= device.RegisterAddressRange.EndAddress)
        {
            if (reservedAddresses.Contains(address) == false)
            {
                return true;
            }

            address++;
        }

        // On failure the out value is zero, so callers must rely on the returned flag.
        address = 0;
        return false;
    }

    public bool TryReserveAddressRange(LoraDeviceModel device, LoraVariableModel variable, int addressesCount,
        uint addressStep, out uint[] addresses)
    {
        addresses = new uint[addressesCount];
        var registerCount = variable.GetRegisterCount();
        var reservedAddresses = device.Variables
            .Where(item => item.Mode == variable.Mode)
            .SelectMany(GetReservedRegisterAddresses).ToHashSet();

        var address = variable.Register;
        for (uint i = 0; i < addressesCount; i++)
        {
            // Every attempt advances by addressStep, retries included. With step 2 from register
            // 4, the candidates are 6, 8, 10 and so on.
            address += addressStep;
            if (registerCount != 1)
            {
                // A two-register variable needs both the candidate and the next address inside the
                // range. Running past the end fails the whole reservation, even if some slots were
                // already filled.
                if (address > device.RegisterAddressRange.EndAddress || address + 1 > device.RegisterAddressRange.EndAddress)
                {
                    return false;
                }
            }
            else
            {
                if (address > device.RegisterAddressRange.EndAddress)
                {
                    return false;
                }
            }
            
            if (registerCount != 1)
            {
                if (reservedAddresses.Contains(address) || address > device.RegisterAddressRange.EndAddress || 
                    reservedAddresses.Contains(address + 1) || address + 1 > device.RegisterAddressRange.EndAddress)
                {
                    // Stepping i back cancels the loop increment, so the same slot is retried with
                    // the next candidate.
                    i--;
                    continue;
                }
            }
            else
            {
                if (reservedAddresses.Contains(address))
                {
                    i--;
                    continue;
                }
            }

            addresses[i] = address;
        }

        return true;
    }

    private static IEnumerable<uint> GetReservedRegisterAddresses(LoraVariableModel variable)
    {
        yield return variable.Register;
        if (variable.GetRegisterCount() == 2)
        {
            yield return variable.Register + 1;
        }
    }
}
