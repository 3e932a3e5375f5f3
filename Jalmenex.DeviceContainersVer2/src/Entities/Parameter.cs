using System;
using System.Globalization;
using Jalmenex.DeviceContainersVer2.ValueObjects;

namespace Jalmenex.DeviceContainersVer2.Entities
{
    /// <summary>
    /// A parameter of a container: a NODE with its descriptor and the type of its property.
    /// </summary>
    public sealed class Parameter
    {
        private readonly DescriptorSection _descriptor;
        private readonly ParameterType _type;
        private readonly int _registerShift;

        internal Parameter(DescriptorSection descriptor, PropertySection property, string displayName, int registerShift)
        {
            _descriptor = descriptor ?? throw new ArgumentNullException(nameof(descriptor));
            _type = ParameterType.FromPropertySection(property ?? throw new ArgumentNullException(nameof(property)));
            DisplayName = displayName;
            _registerShift = registerShift;
        }

        public int UniqueId => _descriptor.GetUniqueId();

        public string DisplayName { get; }

        public DataType ValueType => _type.ValueType;

        public DataType DisplayType => _type.DisplayType;

        /// <summary>
        /// First line of the parameter's names in the container strings, or -1 when it has none.
        /// </summary>
        public int StringNumber
        {
            get
            {
                var line = _descriptor.GetStringsLineNumber();
                return line == null ? -1 : line.ParseWithHexRecognitionAsInt();
            }
        }

        public int GetTypeSize() => _type.TypeSize;

        /// <summary>
        /// Modbus register of the parameter, moved by the offset of the container instance; null
        /// when the descriptor gives none.
        /// </summary>
        public string GetModbusRegister()
        {
            var register = _descriptor.DescriptorNode.GetPropertyValue(DescriptorSection.ModbusRegisterProperty);
            if (register == null || _registerShift == 0)
            {
                return register;
            }

            return "0x" + (register.ParseWithHexRecognitionAsInt() + _registerShift).ToString("X4", CultureInfo.InvariantCulture);
        }
    }
}
