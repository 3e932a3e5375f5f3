/*
 * An immutable snapshot of an analog input element, built on ElementInputSnapshot. It adds a
 * filter value, a measuring range, two levels, an input resistance, a sensor type, a dot value, a
 * parameter index and the input type. No argument is checked, so MinMeasuring may exceed
 * MaxMeasuring.
 */
namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementInputAnalogSnapshot
    {
        public ElementInputSnapshot ElementInputSnapshot { get; }
        public int ParameterIndex { get; }
        public TypeInputEnum InputType { get; }
        public float FilterValue { get; }
        public float MinMeasuring { get; }
        public float MaxMeasuring { get; }
        public float Level0 { get; }
        public float Level1 { get; }
        public float ResistanceInput { get; }
        public EnumTypeSensor SensorType { get; }
        public int DotValue { get; }

        /// <summary>
        /// The argument order differs from the property order: parameterIndex and inputType come
        /// last, after dotValue.
        /// </summary>
        public ElementInputAnalogSnapshot(ElementInputSnapshot elementSnapshot, float filterValue, float minMeasuring, float maxMeasuring,
            float level0, float level1, float resistanceInput, EnumTypeSensor sensorType, int dotValue, int parameterIndex, TypeInputEnum inputType)
        {
            ElementInputSnapshot = elementSnapshot;
            FilterValue = filterValue;
            MinMeasuring = minMeasuring;
            MaxMeasuring = maxMeasuring;
            Level0 = level0;
            Level1 = level1;
            ResistanceInput = resistanceInput;
            SensorType = sensorType;
            DotValue = dotValue;
            ParameterIndex = parameterIndex;
            InputType = inputType;
        }
    }
}
