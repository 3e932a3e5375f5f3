/*
 * Declares ParseRange, which turns a range string into a sequence of ArrayRange values.
 */
using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public interface IArrayRangeParser
    {
        IEnumerable<ArrayRange> ParseRange(string newRange);
    }
}
