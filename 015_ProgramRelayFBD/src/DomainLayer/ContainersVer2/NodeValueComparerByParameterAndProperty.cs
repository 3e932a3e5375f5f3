/*
 * Treats description node values as equal when their parameter ids match and their property names
 * match ignoring case; null equals only null.
 */
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

public class NodeValueComparerByParameterAndProperty : IEqualityComparer<DescriptionNodeValue>
{
    public bool Equals(DescriptionNodeValue x, DescriptionNodeValue y)
    {
        if (x == null && y == null)
            return true;
        if (x == null || y == null)
            return false;
        return x.ParameterId == y.ParameterId &&
               string.Equals(x.PropertyName, y.PropertyName, StringComparison.InvariantCultureIgnoreCase);
    }

    public int GetHashCode(DescriptionNodeValue obj)
    {
        // Upper-casing the name keeps the hash consistent with the case-insensitive Equals; a null
        // name contributes 0.
        return obj.ParameterId.GetHashCode() * 397 ^
               (obj.PropertyName != null ? obj.PropertyName.ToUpperInvariant().GetHashCode() : 0);
    }
}
