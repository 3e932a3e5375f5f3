/*
 * Matches description node values whose property name contains the substring M0x8 anywhere, so
 * longer names containing it match too.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using Jalmenex.DeviceContainersVer2.ValueObjects;

    public sealed class DescriptionNodeValueWithParameterNameSpecification :
        DomainTemplates.ISpecification<DescriptionNodeValue>
    {
        public bool IsSatisfied(DescriptionNodeValue value)
        {
            return value.PropertyName.Contains("M0x8");
        }
    }
}
