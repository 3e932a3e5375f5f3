namespace StParser.Types
{
  /// <summary>
  /// A type of the language as seen by signatures and variables
  /// </summary>
  public interface IStType
  {
    string Name { get; }
  }
}
