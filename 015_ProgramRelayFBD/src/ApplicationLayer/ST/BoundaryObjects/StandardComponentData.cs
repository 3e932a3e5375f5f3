using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.ST.BoundaryObjects
{
  /// <summary>
  /// Модель стандартного компонента языка ST для транспортировки между слоями.
  /// </summary>
  public class StandardComponentData
  {
    /// <summary>
    /// Name of the standard component as written in ST source.
    /// </summary>
    public string Name { get; }

    public string SourceCode { get; }

    public StandardComponentData(string name, string source)
    {
      Name = name;
      SourceCode = source;
    }
  }
}
