using System;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Picks the address width for stack array commands from the size of the dynamic LD-stack area.
/// </summary>
public class ArrayCommandAddressWidthResolver
{
    /// <summary>
    /// Возвращает минимальное число бит в адресе для программируемого реле,
    /// необходимое для покрытия всей доступной памяти с данным максимальным ее размером.
    /// Адрес нумерует только байты памяти ОП, доступные для динамической области LD-стека.
    /// </summary>
    /// <param name="maxRamSize"> Максимальный размер динамической области LD-стека.</param>
    /// <returns> Число бит в адресе. Минимальное возможное число бит - 15.</returns>
    /// <exception cref="ArgumentOutOfRangeException"></exception>
    /// <exception cref="InvalidOperationException"></exception>
    public int Resolve(long maxRamSize)
    {
        if (maxRamSize < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(maxRamSize));
        }

        // Адрес расширяется целыми байтами, то есть шагом в 8 бит.
        const int minWidthStep = 8;
        // Базовый размер адреса 2 байта, но 15 бит из них кодируют адрес, 1 - тип команды.
        const int baseAddressBits = 15;
        // Значение максимального адреса ячейки ОП.
        // Например, если ОП размером 256 байт, то адреса могут быть от 0 до FF, а значит все адреса могут быть представлены 1 байтом, что укладывается в 15 бит базового размера адреса.
        var maxAddressValue = (ulong)(maxRamSize == 0 ? 0 : maxRamSize - 1);
        // Width starts at 15 bits and grows by 8. For example, 32768 bytes gives a top address of
        // 0x7FFF and 15 bits, while 32769 bytes needs 23. Sizes 0 and 1 both give 15.
        var result = baseAddressBits;
        while ((1L << result) - 1 < (long)maxAddressValue)
        {
            result += minWidthStep;
            // Widths above 63 do not fit a 64-bit address. ArrayCommandProtocolSettings rejects
            // them as well.
            if (result > 63)
            {
                throw new InvalidOperationException();
            }
        }

        return result;
    }
}
