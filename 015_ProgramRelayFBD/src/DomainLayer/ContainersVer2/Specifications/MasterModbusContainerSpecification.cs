/*
 * Stateless singleton that recognises one container description by its numeric Id. The private
 * constructor leaves Instance as the only way to obtain it.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications
{
    using DomainTemplates;
    using Jalmenex.ProgrammableRelay.Containers;

    internal sealed class MasterModbusContainerSpecification : ISpecification<ContainerDescription>
    {
        private MasterModbusContainerSpecification()
        {
        }

        public static ISpecification<ContainerDescription> Instance { get; } = new MasterModbusContainerSpecification();

        public bool IsSatisfied(ContainerDescription entity)
        {
            return entity.Id == 4357;
        }
    }
}
