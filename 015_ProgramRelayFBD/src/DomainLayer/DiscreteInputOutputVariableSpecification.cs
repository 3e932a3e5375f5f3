using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
    /// <summary>
    /// Вход или выход с дискретным (битовым) выводом.
    /// </summary>
    internal sealed class DiscreteInputOutputVariableSpecification : ISpecification<IInputOutputDescription>
    {
        public bool IsSatisfied(IInputOutputDescription description) =>
            description is InOutDescription inOutDescription && inOutDescription.PinType == VariableType.Bool;
    }
}
