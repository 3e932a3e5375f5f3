namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using Properties;

    /// <summary>
    /// Makes the enum-values property expandable in a property grid. Each (Order, Value) pair
    /// becomes a read-only string sub-property named by its order number. The collapsed cell shows
    /// one fixed resource text whatever the list holds.
    /// </summary>
    internal sealed class MappingParameterListStringConverter : TypeConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            // Works only when the grid is showing a MappingParameterViewModel, otherwise
            // InvalidOperationException is thrown.
            var mappingParameterViewModel = context.Instance as MappingParameterViewModel ?? throw new InvalidOperationException();
            var attrs = new Attribute[] { new ReadOnlyAttribute(true) };

            // The pairs (0, "Off") and (1, "On") become sub-properties "0" showing "Off" and "1"
            // showing "On". They are rebuilt from the current list each time the grid asks.
            return new PropertyDescriptorCollection(
                mappingParameterViewModel.EnumValues
                    .Select(pair => new EnumValuePropertyDescriptor(
                        pair.Order.ToString(CultureInfo.InvariantCulture), 
                        pair.Value,
                        attrs))
                    .Cast<PropertyDescriptor>()
                    .ToArray(),
                readOnly: true);
        }

        /// <summary>
        /// Culture, value and target type are ignored.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return Resources.EditPropertyValue;
        }

        /// <summary>
        /// Holds the value captured when the collection was built and returns it for any component.
        /// </summary>
        private class EnumValuePropertyDescriptor : SimplePropertyDescriptor
        {
            private readonly string _value;

            public EnumValuePropertyDescriptor(string name, string value, Attribute[] attributes)
                : base(typeof(string), name, typeof(string), attributes)
            {
                _value = value;
            }

            public override object GetValue(object component)
            {
                return _value;
            }

            /// <summary>
            /// Values change only through the drop-down editor, so this setter has no effect.
            /// </summary>
            public override void SetValue(object component, object value)
            {
            }
        }
    }
}
