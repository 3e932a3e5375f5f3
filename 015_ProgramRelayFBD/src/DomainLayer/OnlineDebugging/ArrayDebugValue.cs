using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging;

/// <summary>
/// Класс реализует <see cref="DebugValue"/> для массива LD-стека.
/// </summary>
public class ArrayDebugValue : DebugValue
{
    private readonly VariableType _elementType;

    /// <summary>
    /// Массив из значений, указывающих, фиксированы ли входящие элементы.
    /// </summary>
    public bool[] FixedValues { get; }

    /// <summary>
    /// Диапазоны элементов массива.
    /// </summary>
    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    /// <summary>
    /// Создает экземпляр типа <see cref="ArrayDebugValue"/>.
    /// </summary>
    /// <param name="ranges">Диапазоны массива.</param>
    /// <param name="elementType">Тип массива.</param>
    /// <param name="value">Массив значений.</param>
    /// <param name="stackCellIndex">Индекс ячейки стека. </param>
    /// <param name="fixedValues">Признаки фиксации элементов.</param>
    public ArrayDebugValue(IReadOnlyList<ArrayRange> ranges, VariableType elementType, byte[] value, int stackCellIndex, bool[] fixedValues) : base(value, stackCellIndex, fixedValues.All(fixedValue => fixedValue))
    {
        ArrayRanges = ranges;
        _elementType = elementType;
        // Copied so later changes to the caller's array do not alter this value. The base Fixed
        // flag is true only when every element is fixed, and also for an empty array.
        FixedValues = new bool[fixedValues.Length];
        for (var i = 0; i < fixedValues.Length; i++)
        {
            FixedValues[i] = fixedValues[i];
        }
    }

    /// <summary>
    /// Создает пустое значение типа.
    /// </summary>
    /// <param name="ranges">Диапазоны массива.</param>
    /// <param name="elementType">Тип элементов массива.</param>
    /// <returns><see cref="ArrayDebugValue"/>.</returns>
    public static ArrayDebugValue AsEmpty(IReadOnlyList<ArrayRange> ranges, VariableType elementType)
    {
        // Ranges are inclusive, so 2..5 counts 4 slots. Bytes are slots times element size, all
        // zero, with no element fixed.
        var slotCount = ranges.Sum(arrayRange => arrayRange.EndIndex - arrayRange.StartIndex + 1);
        return new ArrayDebugValue(ranges, elementType, new byte[slotCount * GetBytesPerElement(elementType)], 0, new bool[slotCount]);
    }

    /// <summary>
    /// Возвращает значения элементов массива.
    /// </summary>
    /// <returns>Байты каждого элемента массива.</returns>
    public override IEnumerable<byte[]> GetValue()
    {
        // One chunk per element. A length that is not a multiple of the element size leaves a
        // shorter last chunk.
        return Value.Chunk(GetBytesPerElement(_elementType));
    }

    private static int GetBytesPerElement(VariableType elementType)
    {
        // A Bit element takes a whole byte here, the same as Byte.
        return elementType switch
        {
            VariableType.Bit or VariableType.Byte => 1,
            VariableType.Word => 2,
            VariableType.Dword or VariableType.Int32 or VariableType.Float => 4,
            _ => throw new System.NotSupportedException(nameof(elementType)),
        };
    }

    /// <summary>
    /// Определяет, какие компоненты входят в равенство значений типа.
    /// </summary>
    /// <returns>Коллекция аттрибутов.</returns>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        // Equality covers the ranges in order, element type, every value byte, cell index and the
        // overall Fixed flag. The per-element FixedValues are not compared.
        foreach (var arrayRange in ArrayRanges)
        {
            yield return arrayRange;
        }

        yield return _elementType;
        foreach (var valueByte in Value)
        {
            yield return valueByte;
        }

        yield return StackCellIndex;
        yield return Fixed;
    }
}
