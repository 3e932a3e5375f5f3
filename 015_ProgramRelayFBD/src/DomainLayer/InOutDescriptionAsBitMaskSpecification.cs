/*
 * Decides whether an input or output description is treated as a bit mask. An explicit UsedBitMask
 * value wins; only when it is null does the shared discrete-variable specification decide.
 */
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer
{
    using InOutSpecification = ISpecification<IInputOutputDescription>;

    internal sealed class InOutDescriptionAsBitMaskSpecification : InOutSpecification
    {
        public static InOutSpecification Instance { get; } = new InOutDescriptionAsBitMaskSpecification();
        private readonly DiscreteInputOutputVariableSpecification _discreteInputOutputOutVariableSpecification;

        private InOutDescriptionAsBitMaskSpecification()
        {
            _discreteInputOutputOutVariableSpecification = new DiscreteInputOutputVariableSpecification();
        }
        /// <summary>
        /// Example: UsedBitMask false gives false even for a discrete variable, and UsedBitMask
        /// null with a discrete variable gives whatever that specification returns.
        /// </summary>
        public bool IsSatisfied(
            IInputOutputDescription description) =>
            description.UsedBitMask ?? _discreteInputOutputOutVariableSpecification.IsSatisfied(description);
    }
}
