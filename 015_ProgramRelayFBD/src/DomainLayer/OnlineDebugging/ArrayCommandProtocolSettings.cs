using System;
using static Jalmenex.General.ExtensionMethods;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Определяет настройки протокола, определяемые индивидуально для каждого устройства.
/// </summary>
public sealed class ArrayCommandProtocolSettings
{
    /// <summary>
    /// Минимально допустимое число бит в адресе.
    /// </summary>
    public const int MinAddressBits = 1;

    /// <summary>
    ///  Максимальная степень двойки, задающая максимум полезных данных в одной команде: 7 означает 128 байт.
    /// </summary>
    public const byte DefaultMaxPayloadPower = 7;

    /// <summary>
    /// Базовый размер адреса в 2 байта: 15 своих бит кодируют адрес, а 1 бит - тип команды.
    /// </summary>
    public const int BaseAddressBits = 15;

    /// <summary>
    /// Базовый размер адреса команд, попадающих под LongCommand
    /// </summary>
    public const int BaseAddressBytes = 2;

    /// <summary>
    /// Селектор LongCommand относится к вспомогательным технологическим командам,
    /// для этих команд в нулевом бите первого байта адреса всегда передается 0.
    /// </summary>
    private const byte LongCommandSelector = 0;

    /// <summary>
    /// Максимальный размер ОП для диапазона, участвующего в операциях чтения/записи в ОП программируемого реле
    /// </summary>
    public long MaxRamSize { get; }

    /// <summary>
    /// Число бит адреса, адресуемого командами чтения/записи диапазонов ОП.
    /// Базовый адрес занимает 2 байта: 15 бит кодируют адрес, а 1 бит - тип команды LongCommand, всегда равный 0.
    /// Большее число бит требует дополнительных байтов адреса.
    /// </summary>
    public int AddressBits { get; }


    /// <summary>
    /// Базовый размер адреса с учетом дополнительных байтов для адресации ОП реле.
    /// При меньшем ограничении размер адреса насчитывает 2 байта - 1 байт задает тип команды и часть адреса, а 2-ой - оставшуюся часть адреса.
    /// При большем же для адресации необходимо использовать дополнительные байты, указывающие оставшуюся часть адреса
    /// </summary>
    public int AddressBytes => BaseAddressBytes + ExtensionAddressBytes;

    /// <summary>
    /// Extra address bytes beyond the 15 base bits, rounded up: 15 gives 0, 23 gives 1, 31 gives 2.
    /// Widths below 15 also give 0.
    /// </summary>
    public int ExtensionAddressBytes => Math.Max(0, (AddressBits - BaseAddressBits + 7) / 8);
    /// <summary>
    /// Размер заголовка команды
    /// </summary>
    public int HeaderSize => 3 + ExtensionAddressBytes;
    /// <summary>
    /// Индекс байта команды в заголовке.
    /// </summary>
    public int CommandByteIndex => 2;
    /// <summary>
    /// Индекс начала полезной нагрузки команды
    /// </summary>
    public int PayloadStartIndex => HeaderSize;

    /// <summary>
    /// Степень двойки, задающая максимум полезных данных в одной команде.
    /// </summary>
    public byte MaxPayloadPower { get; }

    /// <summary>
    ///  Максимальный размер полезных данных одной команды в байтах.
    /// </summary>
    public int MaxPayloadBytesPerCommand => 1 << MaxPayloadPower;

    /// <summary>
    /// addressBits must be 1 to 63. Above 15 it must be 15 plus whole bytes (23, 31, ...), so that
    /// ExtensionAddressBytes covers it exactly. maxPayloadPower is capped at 7, that is 128 bytes.
    /// </summary>
    public ArrayCommandProtocolSettings(long maxRamSize, int addressBits, byte maxPayloadPower = DefaultMaxPayloadPower)
    {
        if (maxRamSize < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(maxRamSize));
        }

        if (addressBits < MinAddressBits || addressBits > 63)
        {
            throw new ArgumentOutOfRangeException(nameof(addressBits));
        }

        if (addressBits > BaseAddressBits && (addressBits - BaseAddressBits) % 8 != 0)
        {
            throw new ArgumentOutOfRangeException(nameof(addressBits));
        }

        if (maxPayloadPower > DefaultMaxPayloadPower)
        {
            throw new ArgumentOutOfRangeException(nameof(maxPayloadPower));
        }

        MaxRamSize = maxRamSize;
        AddressBits = addressBits;
        MaxPayloadPower = maxPayloadPower;
    }

    /// <summary>
    /// Inverse of EncodePayloadBytes, for example power 3 gives 8 bytes. Powers above the
    /// configured MaxPayloadPower are rejected.
    /// </summary>
    public int DecodePayloadBytes(byte encodedPower)
    {
        if (encodedPower > MaxPayloadPower)
        {
            throw new ArgumentOutOfRangeException(nameof(encodedPower));
        }

        return 1 << encodedPower;
    }

    /// <summary>
    /// Accepts only powers of two from 1 up to MaxPayloadBytesPerCommand and returns the exponent:
    /// 32 gives 5, 1 gives 0.
    /// </summary>
    public byte EncodePayloadBytes(int payloadBytes)
    {
        if (payloadBytes <= 0 || payloadBytes > MaxPayloadBytesPerCommand)
        {
            throw new ArgumentOutOfRangeException(nameof(payloadBytes));
        }

        if ((payloadBytes & (payloadBytes - 1)) != 0)
        {
            throw new ArgumentException("Payload bytes must be a power of two", nameof(payloadBytes));
        }

        byte result = 0;
        var value = payloadBytes;
        while (value > 1)
        {
            value >>= 1;
            result++;
        }

        return result;
    }

    /// <summary>
    /// Bits 0 to 6 of the offset go to bits 1 to 7 of the first byte, with bit 0 holding the
    /// selector. Bits 7 to 14 go to the second byte. For example, offset 0x1234 packs as 0x68,
    /// 0x24.
    /// </summary>
    public byte[] PackBaseAddress(ulong byteOffset)
    {
        ValidateByteOffset(byteOffset);

        return new byte[]
        {
            (byte)(((byteOffset & 0x7FUL) << 1) | LongCommandSelector),
            (byte)((byteOffset >> 7) & 0xFFUL)
        };
    }

    /// <summary>
    /// Offset bits from 15 upward, least significant byte first. With AddressBits 23, offset
    /// 0x12345 gives the single byte 0x02. With no extension bytes the result is empty.
    /// </summary>
    public byte[] PackExtensionAddress(ulong byteOffset)
    {
        ValidateByteOffset(byteOffset);

        var result = new byte[ExtensionAddressBytes];
        var highBits = byteOffset >> BaseAddressBits;

        for (var i = 0; i < result.Length; i++)
        {
            result[i] = (byte)(highBits & 0xFFUL);
            highBits >>= 8;
        }

        return result;
    }

    private ulong GetMaxAddressValue()
    {
        return (1UL << AddressBits) - 1;
    }

    /// <summary>
    /// The limit comes from AddressBits, not from MaxRamSize.
    /// </summary>
    private void ValidateByteOffset(ulong byteOffset)
    {
        if (byteOffset > GetMaxAddressValue())
        {
            throw new ArgumentOutOfRangeException(nameof(byteOffset));
        }
    }
}
