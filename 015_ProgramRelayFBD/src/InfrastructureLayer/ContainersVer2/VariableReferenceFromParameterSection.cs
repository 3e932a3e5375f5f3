/*
 * Stores a parameter array in one "LinkedContainerParameters" section, wrapped in a version-1
 * VersionSection, and reads it back.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
  internal sealed class VariableReferenceFromParameterSection : BaseSection
  {
    private readonly object[] _parameters;

    public VariableReferenceFromParameterSection(
      object[] parameters,
      BaseSection next = null)
      : base(next)
    {
      _parameters = parameters;
    }

    protected override IEnumerable<NPersistentSection> GetSections(SectionLoader loader)
    {
      yield return new NPersistentSection("LinkedContainerParameters", new VersionSection(1, _parameters));
    }

    /// <summary>
    /// The version number is not checked. A section whose inner object is not a VersionSection, or
    /// whose content is not an object array, throws SerializationException.
    /// </summary>
    public static object[] DeserializeSection(NPersistentSection section)
    {
      if (!(section.Object is VersionSection versionSection))
        throw new SerializationException();

      var parameters = versionSection.Object as object[];
      if (parameters == null)
        throw new SerializationException();

      return parameters;
    }
  }
}
