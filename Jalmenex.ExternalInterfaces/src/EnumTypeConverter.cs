/*
 * Converts enum values to and from the text shown for them, using each member's description where
 * one exists.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Shows enum values in property grids by the text of their DescriptionAttribute, and reads
    /// them back from it.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        public EnumTypeConverter(Type type) : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only defined single values are turned into descriptions. Combined flags or undefined
            // numbers go to the base converter.
            if (destinationType == typeof(string) && value != null && Enum.IsDefined(EnumType, value))
                return GetDescription(Enum.GetName(EnumType, value));

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text)
            {
                // The first member whose shown text exactly matches (case-sensitive) wins. For
                // example, with [Description("High speed")] on a member Fast, "High speed" reads
                // back as Fast. Text that matches no member goes to the base converter.
                var name = Enum.GetNames(EnumType).FirstOrDefault(item => GetDescription(item) == text);
                if (name != null)
                    return Enum.Parse(EnumType, name);
            }

            return base.ConvertFrom(context, culture, value);
        }

        private string GetDescription(string name)
        {
            var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(EnumType.GetField(name), typeof(DescriptionAttribute));
            // Members without a DescriptionAttribute show their own name, so their names also read
            // back through the match above.
            return attribute?.Description ?? name;
        }
    }
}
