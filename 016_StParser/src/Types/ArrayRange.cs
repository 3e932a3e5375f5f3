namespace StParser.Types
{
  /// <summary>
  /// Bounds of one array dimension, both inclusive, as written in "ARRAY[Start..End]"
  /// </summary>
  public struct ArrayRange
  {
    public ArrayRange(int start, int end) {
      Start = start;
      End = end;
    }

    public int Start { get; }
    public int End { get; }
  }
}
