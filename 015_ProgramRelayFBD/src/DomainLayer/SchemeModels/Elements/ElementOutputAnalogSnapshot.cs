/*
 * An immutable snapshot of an analog output element, built on ElementOutputSnapshot. It adds a
 * parameter index, an output type, a discrete mode, two 16-bit PWM values and an execution order.
 * Its OrderExecution is stored apart from the one inside ElementOutputSnapshot, and nothing keeps
 * the two equal.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementOutputAnalogSnapshot
    {
        public ElementOutputSnapshot ElementOutputSnapshot { get; }
        public int ParameterIndex { get; }
        public TypeInputEnum OutputType { get; }
        public ModeDiscreteOutput DiscreteModeType { get; }
        public ushort PwmPeriod { get; }
        public ushort PwmMinImpulse { get; }
        public int OrderExecution { get; }

        public ElementOutputAnalogSnapshot(ElementOutputSnapshot elementSnapshot, int parameterIndex,
            TypeInputEnum outputType, ModeDiscreteOutput discreteModeType, ushort pwmPeriod, ushort pwmMinImpulse, int orderExecution)
        {
            ElementOutputSnapshot = elementSnapshot;
            ParameterIndex = parameterIndex;
            OutputType = outputType;
            DiscreteModeType = discreteModeType;
            PwmPeriod = pwmPeriod;
            PwmMinImpulse = pwmMinImpulse;
            OrderExecution = orderExecution;
        }
    }
}
