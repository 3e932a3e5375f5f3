/*
 * Copies values read from the device's stack into pin shapes. It is built from pairs of a
 * data-block pointer and the read commands sharing that block. UpdatePinShapes lets each pointer
 * cut its slice from one received byte sequence and hands that slice to every command in the pair.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class StackReadingDataBlockParser
    {
        private readonly List<(IDataBlockPointer DataBlockPointer,
                               ICollection<IUserProgramReadStackCommand> stackReadingCommands)> _dataBlockPointers;

        private readonly int _totalDataSize;

        public StackReadingDataBlockParser(
            IEnumerable<(IDataBlockPointer DataBlockPointer,
                         ICollection<IUserProgramReadStackCommand> stackReadingCommands)> dataBlockPointers)
        {
            _dataBlockPointers = dataBlockPointers.ToList();
            // The expected size counts only the DataSize of each group's first command, and an
            // empty group adds 0.
            _totalDataSize = _dataBlockPointers.Sum(item => item.stackReadingCommands.FirstOrDefault()?.DataSize ?? 0);
        }

        public void UpdatePinShapes(IEnumerable<byte> data)
        {
            var dataList = data.ToList();
            // Longer data is rejected. Shorter data is accepted and left to the pointers to slice.
            if (dataList.Count > _totalDataSize)
            {
                throw new OnlineDebuggingException(Resources.ReceivedDataBlockMoreCalculated);
            }

            foreach (var (dataBlockPointer, stackReadingCommands) in _dataBlockPointers)
            {
                var bytes = dataBlockPointer.GetData(dataList).ToArray();
                if (bytes.Length == 0)
                {
                    // An empty slice ends the whole update, so the remaining groups keep their
                    // previous values.
                    return;
                }

                foreach (var i in stackReadingCommands)
                {
                    i.SetElementShapeValue(bytes);
                }
            }
        }
    }
}
