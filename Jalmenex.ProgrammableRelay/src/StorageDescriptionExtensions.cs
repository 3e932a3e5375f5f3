using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    public static class StorageDescriptionExtensions
    {
        /// <summary>
        /// The registers through which other devices reach each of the memories that have any.
        /// </summary>
        public static IReadOnlyList<ModbusRegisterRange> GetModbusRegisterRanges(this IEnumerable<StorageDescription> storageDescriptions)
        {
            var ranges = new List<ModbusRegisterRange>();
            foreach (var storageDescription in storageDescriptions.Where(item => item.modbusValues.Count > 0))
            {
                storageDescription.GetRegisterRange(out var start, out var count);
                ranges.Add(new ModbusRegisterRange(start, count));
            }

            return ranges;
        }
    }
}
