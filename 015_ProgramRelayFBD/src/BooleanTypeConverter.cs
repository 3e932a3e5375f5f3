/*
 * Shows booleans in the property grid as Resources.String175 for true or Resources.No for false,
 * and parses those strings back.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD {

    internal sealed class BooleanTypeConverter : BooleanConverter {

        public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destType) => (bool)value! ? Resources.String175 : Resources.No;

        /// <summary>
        /// Any string other than Resources.String175, Resources.No included, gives false; a
        /// non-string value throws InvalidCastException.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext? context, CultureInfo? culture, object value) => (string)value == Resources.String175;

    }

}
