/*
 * Immutable copy of an algorithm's four properties. It is compared by value over name, group,
 * number and version.
 */
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Entities;

public sealed class AlgorithmPropertiesSnapshot : ValueObject<AlgorithmPropertiesSnapshot>
{
    public AlgorithmPropertiesSnapshot(string name, string group, string number, string version)
    {
        Name = name;
        Group = group;
        Number = number;
        Version = version;
    }

    public string Name { get; }

    public string Group { get; }

    public string Number { get; }

    public string Version { get; }

    /// <summary>
    /// Order matters here; the four fields listed are what the ValueObject base compares.
    /// </summary>
    protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return Name;
        yield return Group;
        yield return Number;
        yield return Version;
    }
}
