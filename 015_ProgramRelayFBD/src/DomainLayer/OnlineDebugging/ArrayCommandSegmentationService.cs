/*
 * Chooses how many array elements one command can carry. The payload limit is the smaller of the
 * protocol's per-command maximum and the input buffer minus the header, rounded down to a power of
 * two. The element count is capped by that limit and then lowered until the layout's byte length
 * for it is a power of two. Callers call it repeatedly, each time subtracting the count it
 * returned from what is left.
 */
namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;
using System;
using static Jalmenex.General.ExtensionMethods;

/// <summary>
/// Разбивает данные на максимально возможные сегменты,
/// учитывая размер входящего буфера и протокольные ограничения массива команд,
/// опираясь на то, что размер отправленных данных должен быть равен 2 в степени n.
/// </summary>
public sealed class ArrayCommandSegmentationService : IArrayCommandSegmentationService
{
    private readonly ArrayCommandProtocolSettings _protocolSettings;
    /// <summary>
    /// The default of int.MaxValue leaves only the protocol limit in force.
    /// </summary>
    private readonly int _inputBufferSize;

    public ArrayCommandSegmentationService(ArrayCommandProtocolSettings protocolSettings, int inputBufferSize = int.MaxValue)
    {
        _protocolSettings = protocolSettings ?? throw new ArgumentNullException(nameof(protocolSettings));

        if (inputBufferSize <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(inputBufferSize));
        }

        _inputBufferSize = inputBufferSize;
    }

    public int FindLargestSegment(int remainingElementsCount, ArrayStackLayout layout)
    {
        if (remainingElementsCount <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(remainingElementsCount));
        }

        if (layout == null)
        {
            throw new ArgumentNullException(nameof(layout));
        }

        var maxPayloadBytes = GetEffectiveMaxPayloadBytes();
        // If even one element is larger than the payload limit, no command can carry it and an
        // exception is thrown.
        var maxElementsCount = maxPayloadBytes / layout.BytesPerElement;
        if (maxElementsCount < 1)
        {
            throw new InvalidOperationException();
        }

        // Могут уменьшить кол-во требуемых команд.
        var elementsCount = Math.Min(remainingElementsCount, maxElementsCount);
        // Подбираем length кратный 2-ой степени.
        while (elementsCount > 1 && !IsPowerOfTwo(layout.GetByteLengthForElements(elementsCount)))
        {
            elementsCount--;
        }

        // A single element whose byte length is not a power of two, such as 3 bytes, cannot be
        // sent and throws here.
        if (elementsCount < 1 || !IsPowerOfTwo(layout.GetByteLengthForElements(elementsCount)))
        {
            throw new InvalidOperationException();
        }

        return elementsCount;
    }

    private int GetEffectiveMaxPayloadBytes()
    {
        var protocolPayloadBytes = _protocolSettings.MaxPayloadBytesPerCommand;
        // Example: a 20-byte input buffer with a 3-byte header leaves 17 bytes, which is rounded
        // down to 16.
        var inputPayloadBytes = _inputBufferSize - _protocolSettings.HeaderSize;
        if (inputPayloadBytes < 1)
        {
            throw new InvalidOperationException();
        }

        return Math.Min(protocolPayloadBytes, RoundDownToPowerOfTwo(inputPayloadBytes));
    }

    /// <summary>
    /// Returns the largest power of two not above value; for 17 this is 16, and for 1 it is 1.
    /// </summary>
    private static int RoundDownToPowerOfTwo(int value)
    {
        var power = 1;
        while (power <= value / 2)
        {
            power <<= 1;
        }

        return power;
    }

    private static bool IsPowerOfTwo(int value)
    {
        return value > 0 && (value & (value - 1)) == 0;
    }
}
