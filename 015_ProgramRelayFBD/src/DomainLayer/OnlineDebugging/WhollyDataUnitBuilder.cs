/*
 * Assembles one byte array from blocks that may arrive in any order, each keyed by its
 * offsetUntilEnd. Blocks stay sorted by that key and must not overlap. Overlapping blocks are
 * dropped, and too many drops in a row end in an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class WhollyDataUnitBuilder
    {
        private readonly SortedDictionary<int, byte[]> _dataUnits;
        private readonly AttemptCounter _attemptCounter;

        public WhollyDataUnitBuilder()
        {
            _dataUnits = new SortedDictionary<int, byte[]>();
            // Bounds consecutive rejected blocks; each accepted block resets it.
            _attemptCounter = new AttemptCounter(3);
        }

        public void AddBlock(int offsetUntilEnd, byte[] dataBlock)
        {
            if (offsetUntilEnd < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(offsetUntilEnd));
            }

            // A block covers offset through offset plus length minus 1. A block at 3 with length 2
            // covers 3..4 and clashes with a stored block at 0 with length 4, which covers 0..3.
            // This check also keeps Add from meeting a duplicate key.
            if (IsNotIntersected(offsetUntilEnd, offsetUntilEnd + dataBlock.Length - 1))
            {
                _dataUnits.Add(offsetUntilEnd, dataBlock);
                _attemptCounter.Reset();

                return;
            }

            // The overlapping block is discarded. Once the counter refuses another increment, the
            // device data is treated as wrong.
            if (!_attemptCounter.TryIncrement())
            {
                throw new OnlineDebuggingException(Resources.DeviceSendWrongCommandBlockData);
            }
        }

        public byte[] GetResult()
        {
            // Descending key order puts the largest offsetUntilEnd first, so blocks at 4 and 0
            // yield the bytes at 4 and then those at 0.
            return _dataUnits.Reverse().SelectMany(item => item.Value).ToArray();
        }

        private bool IsNotIntersected(int beginPosition, int endPosition)
        {
            return _dataUnits.All(item => (item.Key + item.Value.Length - 1 < beginPosition) ||
                                          (endPosition < item.Key));
        }
    }
}
