using ProgramRelayFBD.DomainLayer.ElementBuilders;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;
using System.Xml.Serialization;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Timers;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    /// <summary>
    /// Данные директора
    /// </summary>
    public sealed class FunctionalBlocksDirectorStoreModel
    {
        /// <summary>
        /// Имена входов функционального блока
        /// </summary>
        public string[] InputNames { get; init; }

        /// <summary>
        /// Типы данных входов функционального блока
        /// </summary>
        public int[] InputDataTypes { get; init; }

        /// <summary>
        /// Индексы входов, являющихся массивами
        /// </summary>
        public ArrayRangesStoreModel[] InputArrayRanges { get; init; }

        /// <summary>
        /// Имена выходов функционального блока
        /// </summary>
        public string[] OutputNames { get; init; }

        /// <summary>
        /// Типы данных выходов функционального блока
        /// </summary>
        public int[] OutputDataTypes { get; init; }

        /// <summary>
        /// Индексы выходов, являющихся массивами
        /// </summary>
        public ArrayRangesStoreModel[] OutputArrayRanges { get; init; }

        /// <summary>
        /// Создаёт модель данных директора из снимка директора
        /// </summary>
        /// <param name="snapshot">Снимок директора, по которому необходимо создать модель данных</param>
        /// <returns>Построенная на основе снимка директора модель данных директора</returns>
        public static FunctionalBlocksDirectorStoreModel From(FunctionalBlocksDirectorSnapshot snapshot)
        {
            // Every snapshot array must be non-null, because Select throws on null. The name
            // arrays are assigned by reference, not copied. Data types are stored as their integer
            // values.
            return new FunctionalBlocksDirectorStoreModel()
            {
                InputNames = snapshot.InputNames,
                InputDataTypes = snapshot.InputDataTypes.Select(item => (int)item).ToArray(),
                InputArrayRanges = snapshot.InputArrayRanges
                    .Select(From).ToArray(),
                OutputNames = snapshot.OutputNames,
                OutputDataTypes = snapshot.OutputDataTypes.Select(item => (int)item).ToArray(),
                OutputArrayRanges = snapshot.OutputArrayRanges
                    .Select(From).ToArray()
            };
        }

        /// <summary>
        /// Создаёт снимок директора из модели данных директора
        /// </summary>
        /// <returns>Построенный из модели данных снимок директора</returns>
        public FunctionalBlocksDirectorSnapshot CreateFunctionalBlocksDirectorSnapshot()
        {
            // A missing range array loads as empty. The name and data-type arrays must be present,
            // or Select throws. Type numbers with no VariableType member are kept as raw values.
            return new FunctionalBlocksDirectorSnapshot(
                InputNames,
                InputDataTypes.Select(item => (VariableType)Enum.ToObject(typeof(VariableType), item)).ToArray(),
                InputArrayRanges != null ? InputArrayRanges.Select(To).ToArray() : Array.Empty<IReadOnlyList<ArrayRange>>(),
                OutputNames,
                OutputDataTypes.Select(item => (VariableType)Enum.ToObject(typeof(VariableType), item)).ToArray(),
                OutputArrayRanges != null ? OutputArrayRanges.Select(To).ToArray() : Array.Empty<IReadOnlyList<ArrayRange>>());
        }

        /// <summary>
        /// Splits the ranges into two parallel arrays. For example, ranges (0,3) and (5,7) are
        /// stored as Start [0,5] and End [3,7].
        /// </summary>
        private static ArrayRangesStoreModel From(IReadOnlyList<ArrayRange> ranges)
        {
            return new ArrayRangesStoreModel()
            {
                Start = ranges.Select(item => item.StartIndex).ToArray(),
                End = ranges.Select(item => item.EndIndex).ToArray()
            };
        }

        /// <summary>
        /// Pairs Start and End by position. End must be at least as long as Start, and extra End
        /// entries are ignored.
        /// </summary>
        private static IReadOnlyList<ArrayRange> To(ArrayRangesStoreModel s)
        {
            return s.Start.Select((item, i) => new ArrayRange(item, s.End[i])).ToList();
        }
    }
}
