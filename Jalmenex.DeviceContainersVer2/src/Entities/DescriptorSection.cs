using System;
using System.Globalization;
using Jalmenex.DeviceContainersVer2.Services;

namespace Jalmenex.DeviceContainersVer2.Entities
{
    /// <summary>
    /// DESCRIPTOR section of a container parameter. Its properties are named by codes: M0x03 the
    /// Modbus register, M0x06 the default value, M0x07 and M0x08 the bounds, M0x09 the first line
    /// of its strings, M0x0A the mapping mode, M0x0d the unique id, and M followed by a language
    /// code the name in that language.
    /// </summary>
    public sealed class DescriptorSection
    {
        internal const string ModbusRegisterProperty = "M0x03";
        internal const string DefaultValueProperty = "M0x06";
        internal const string MinimumValueProperty = "M0x07";
        internal const string MaximumValueProperty = "M0x08";
        internal const string StringsLineNumberProperty = "M0x09";
        internal const string MappingModeProperty = "M0x0A";
        internal const string UniqueIdProperty = "M0x0d";

        public DescriptorSection(DescriptionItem descriptorNode)
            : this(descriptorNode, null)
        {
        }

        /// <param name="descriptorNode">The DESCRIPTOR section.</param>
        /// <param name="propertyNode">PROPERTY section of the parameter's type, when known.</param>
        public DescriptorSection(DescriptionItem descriptorNode, DescriptionItem propertyNode)
        {
            DescriptorNode = descriptorNode ?? throw new ArgumentNullException(nameof(descriptorNode));
            if (!string.Equals(descriptorNode.Tag, "DESCRIPTOR", StringComparison.Ordinal))
            {
                throw new ArgumentException(nameof(descriptorNode));
            }

            PropertyNode = propertyNode;
        }

        public DescriptionItem DescriptorNode { get; }

        public DescriptionItem PropertyNode { get; }

        /// <summary>
        /// Name by which the nodes of the container refer to the descriptor.
        /// </summary>
        public string Name => DescriptorNode.OpeningAttributes;

        public int GetUniqueId()
        {
            var uniqueId = DescriptorNode.GetPropertyValue(UniqueIdProperty) ?? throw new InvalidOperationException(Name);
            return uniqueId.ParseWithHexRecognitionAsInt();
        }

        public string GetDefaultValue() => DescriptorNode.GetPropertyValue(DefaultValueProperty);

        public string GetMinimumValue() => DescriptorNode.GetPropertyValue(MinimumValueProperty);

        public string GetMaximumValue() => DescriptorNode.GetPropertyValue(MaximumValueProperty);

        /// <summary>
        /// Modbus register of the parameter; a section without one fails.
        /// </summary>
        public int GetModbusRegister()
        {
            var register = DescriptorNode.GetPropertyValue(ModbusRegisterProperty) ?? throw new InvalidOperationException(Name);
            return register.ParseWithHexRecognitionAsInt();
        }

        public string GetStringsLineNumber() => DescriptorNode.GetPropertyValue(StringsLineNumberProperty);

        /// <summary>
        /// Name of the parameter in the current language, or null when the section has none.
        /// </summary>
        public string GetCurrentCultureDisplayName()
        {
            return DescriptorNode.GetPropertyValue(CurrentLanguageService.Instance.GetDisplayNamePropertyName());
        }

        public DescriptorSection SetCurrentCultureDisplayName(string displayName)
        {
            DescriptorNode.SetPropertyValue(CurrentLanguageService.Instance.GetDisplayNamePropertyName(), displayName);
            return this;
        }

        public DescriptorSection SetUniqueId(int uniqueId)
        {
            DescriptorNode.SetPropertyValue(UniqueIdProperty, uniqueId.ToString(CultureInfo.InvariantCulture));
            return this;
        }

        public DescriptorSection SetModbusRegister(string modbusRegister)
        {
            DescriptorNode.SetPropertyValue(ModbusRegisterProperty, modbusRegister);
            return this;
        }

        public DescriptorSection SetDefaultValue(string defaultValue)
        {
            DescriptorNode.SetPropertyValue(DefaultValueProperty, defaultValue);
            return this;
        }

        public DescriptorSection SetMinimumValue(string minimumValue)
        {
            DescriptorNode.SetPropertyValue(MinimumValueProperty, minimumValue);
            return this;
        }

        public DescriptorSection SetMaximumValue(string maximumValue)
        {
            DescriptorNode.SetPropertyValue(MaximumValueProperty, maximumValue);
            return this;
        }

        public DescriptorSection SetMappingMode(string mappingMode)
        {
            DescriptorNode.SetPropertyValue(MappingModeProperty, mappingMode);
            return this;
        }
    }
}
