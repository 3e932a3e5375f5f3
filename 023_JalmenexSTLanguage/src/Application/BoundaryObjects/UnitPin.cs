using StParser.Types;

namespace Jalmenex.STLanguage.Application.BoundaryObjects
{
    /// <summary>
    /// An input or output of a function or function block as the scheme shows it.
    /// </summary>
    public class UnitPin
    {
        public UnitPin(string name, StType type, string description)
        {
            Name = name;
            Type = type;
            Description = description;
        }

        public string Name { get; }
        public StType Type { get; }
        public string Description { get; }
    }
}
