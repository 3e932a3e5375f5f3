/*
 * A stateless specification, reached only through Instance because its constructor is private. A
 * port is available when its plug collection is null or empty.
 */
using DomainTemplates;
using Nevron.Collections;

namespace ProgramRelayFBD.DomainLayer.SchemeModels;
internal sealed class PortIsAvailableSpecification : ISpecification<PortConnection>
{
    private PortIsAvailableSpecification()
    { }

    public bool IsSatisfied(PortConnection port)
    {
        return port.Plugs == null || port.Plugs.Count == 0;
    }

    public static ISpecification<PortConnection> Instance { get; } = new PortIsAvailableSpecification();
}
