/*
 * Declares a public sealed class that has no members or behaviour.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    public sealed class MappingParameterEnumValue
    {
    }
}
