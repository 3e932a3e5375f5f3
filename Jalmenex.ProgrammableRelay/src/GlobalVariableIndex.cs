using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Index of an input or output variable over the whole bus: the position of the device that
    /// holds it and the index of the variable in that device.
    /// </summary>
    public readonly struct GlobalVariableIndex : IEquatable<GlobalVariableIndex>, IComparable<GlobalVariableIndex>
    {
        public GlobalVariableIndex(int devicePositionOnBus, int variableIndex)
        {
            DevicePositionOnBus = devicePositionOnBus;
            VariableIndex = variableIndex;
        }

        public int DevicePositionOnBus { get; }

        public int VariableIndex { get; }

        public bool Equals(GlobalVariableIndex other)
        {
            return other.DevicePositionOnBus == DevicePositionOnBus && other.VariableIndex == VariableIndex;
        }

        public override bool Equals(object obj) => obj is GlobalVariableIndex other && Equals(other);

        public override int GetHashCode() => (DevicePositionOnBus * 397) ^ VariableIndex;

        /// <summary>
        /// Orders by the position of the device on the bus, then by the index in the device.
        /// </summary>
        public int CompareTo(GlobalVariableIndex other)
        {
            int byPosition = DevicePositionOnBus.CompareTo(other.DevicePositionOnBus);
            return byPosition != 0 ? byPosition : VariableIndex.CompareTo(other.VariableIndex);
        }

        /// <summary>
        /// Number of indexes from <paramref name="right"/> to <paramref name="left"/> in the device.
        /// </summary>
        public static int operator -(GlobalVariableIndex left, GlobalVariableIndex right)
        {
            return left.VariableIndex - right.VariableIndex;
        }
    }
}
