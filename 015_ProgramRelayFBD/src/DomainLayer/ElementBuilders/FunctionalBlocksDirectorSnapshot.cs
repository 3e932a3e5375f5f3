using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders
{
    /// <summary>
    /// Представляет снимок для директора FB
    /// </summary>
    /// <remarks>Предназначен для случаев когда анализ содержимого выполняется в другом потоке</remarks>
    public sealed class FunctionalBlocksDirectorSnapshot
    {
        /// <summary>
        /// The six arrays are parallel: index i of each input array describes the same input, and
        /// the same holds for the output arrays.
        /// </summary>
        public FunctionalBlocksDirectorSnapshot(
            string[] inputNames, VariableType[] inputDataTypes,
            IReadOnlyList<ArrayRange>[] inputArrayRanges,
            string[] outputNames, VariableType[] outputDataTypes,
            IReadOnlyList<ArrayRange>[] outputArrayRanges)
        {
            InputNames = inputNames;
            InputDataTypes = inputDataTypes;
            // An entry is null for an input that is a scalar variable, and holds the array ranges
            // for an input that is an array.
            InputArrayRanges = inputArrayRanges;

            OutputNames = outputNames;
            OutputDataTypes = outputDataTypes;
            // The arrays are stored by reference, not copied. To keep the snapshot unchanged when
            // it is read on another thread, callers must not change them after passing them in.
            OutputArrayRanges = outputArrayRanges;
        }

        /// <summary>
        /// Получает имена входов
        /// </summary>
        public string[] InputNames { get; }

        /// <summary>
        /// Получает типы данных входов
        /// </summary>
        public VariableType[] InputDataTypes { get; }
        
        /// <summary>
        /// Получает множества диапазонов каждого из элементов-массивов, представляющих входы
        /// </summary>
        /// <remarks>
        /// Элементы коллекции содержат:<br></br>
        /// - null для входов, представляющих обычные переменные<br></br>
        /// - перечислимое, состоящих из элементов-диапазонов массива для входов-массивов
        /// </remarks>
        public IReadOnlyList<ArrayRange>[] InputArrayRanges { get; }

        /// <summary>
        /// Получает имена выходов
        /// </summary>
        public string[] OutputNames { get; }

        /// <summary>
        /// Получает типы данных выходов
        /// </summary>
        public VariableType[] OutputDataTypes { get; }

        /// <summary>
        /// Получает множества диапазонов каждого из элементов-массивов, представляющих выходы
        /// </summary>
        /// <remarks>
        /// Элементы коллекции содержат:<br></br>
        /// - null для выходов, представляющих обычные переменные<br></br>
        /// - перечислимое, состоящих из элементов-диапазонов массива для
        /// выходов-массивов
        /// </remarks>
        public IReadOnlyList<ArrayRange>[] OutputArrayRanges { get; }
    }
}
