using System.Collections.Generic;
using System.Linq;

namespace StParser.Types
{
  /// <summary>
  /// Represents an array of elements of one type with one or more dimensions
  /// </summary>
  public class ArrayType : StType
  {
    /// <summary>
    /// The name spells the ranges and the element type, so two arrays are equal only when both
    /// match, e.g. "array[0..9] of real".
    /// </summary>
    public ArrayType(StType elementType, IEnumerable<ArrayRange> ranges)
      : this(elementType, ranges.ToArray()) {
    }

    private ArrayType(StType elementType, IReadOnlyList<ArrayRange> ranges)
      : base($"array[{string.Join(", ", ranges.Select(r => $"{r.Start}..{r.End}"))}] of {elementType.Name}") {
      ElementType = elementType;
      Ranges = ranges;
    }

    /// <summary>
    /// The type of each element
    /// </summary>
    public StType ElementType { get; }

    /// <summary>
    /// The dimensions in declaration order
    /// </summary>
    public IReadOnlyList<ArrayRange> Ranges { get; }

    /// <summary>
    /// Returns the number of elements: the product of the sizes of all dimensions
    /// </summary>
    /// <returns></returns>
    public int GetLength() {
      return Ranges.Aggregate(1, (length, range) => length * (range.End - range.Start + 1));
    }
  }
}
