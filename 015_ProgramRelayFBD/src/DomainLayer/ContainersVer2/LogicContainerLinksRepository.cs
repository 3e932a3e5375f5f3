/*
 * Collects links between variable-info ids, built variables and link points in insertion order,
 * and hands them back as a single sequence.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public sealed class LogicContainerLinksRepository
{
    private readonly List<(Guid uniqueId, BaseVariable variable, LinkPoint linkPointer)> _buildingLinks;

    public LogicContainerLinksRepository()
    {
        _buildingLinks = new();
    }

    public void AddLinkFromVariable(Guid variableInfoGuid, BaseVariable variable, LinkPoint linkPointer)
    {
        _buildingLinks.Add((variableInfoGuid, variable, linkPointer));
    }

    public IEnumerable<(Guid uniqueId, BaseVariable variable, LinkPoint linkPointer)> GetAllLinks()
    {
        // Returns the underlying list itself, so links added later also appear in it; duplicates
        // are kept.
        return _buildingLinks;
    }
}
