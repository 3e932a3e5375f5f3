/*
 * Describes one input or output of a code element for export: its name, display name, data type
 * cast to an integer and its array ranges, which are copied into a list.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects
{
  public sealed class CodeElementInputOutputMetaData
  {
    public string Name { get; }

    public string DisplayName { get; }

    public int Type { get; }

    public IReadOnlyList<ArrayRange> ArrayRanges { get; }

    public CodeElementInputOutputMetaData(string name, string displayName, int type, IEnumerable<ArrayRange> arrayRanges)
    {
      Name = name;
      DisplayName = displayName;
      Type = type;
      ArrayRanges = arrayRanges.ToList();
    }
  }
}
