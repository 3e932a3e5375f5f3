/*
 * Makes a collection-valued property display one fixed localized label, Resources.String177, in
 * the property grid.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD {

    internal sealed class CollectionTypeConverter : TypeConverter {

        public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destType) => destType == typeof(string);

        /// <summary>
        /// The value and destType are ignored, so every collection shows the same text.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destType) => Resources.String177;

    }

}
