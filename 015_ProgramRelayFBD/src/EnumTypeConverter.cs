/*
 * Converts values of an enum type to and from display strings for property editing. It prefers
 * each member's DescriptionAttribute text and falls back to the member name. GetStandardValues
 * narrows the members the base converter offers, using marker attributes on each member, the
 * edited property element's CanFloat and CanString flags, and the device currently selected in the
 * main form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    sealed class EnumTypeConverter : EnumConverter
    {
        private readonly Type _enumType;

        public EnumTypeConverter(Type type) : base(type)
        {
            _enumType = type;
        }

        #region Crutches for localization.

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destType)
        {
            return destType == typeof(string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destType)
        {
            // A value with no matching member, such as an out-of-range number, converts to null
            // rather than to its numeric text.
            if (!Enum.IsDefined(_enumType, value))
            {
                return null;
            }
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(_enumType.GetField(Enum.GetName(_enumType, value)),
                                                                                 typeof(DescriptionAttribute));
            // Members without a description show their name, which is the same text ConvertFrom
            // falls back to parsing.
            return description == null ? value.ToString() : description.Description;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type srcType)
        {
            return srcType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string s = (string)value;
            // Descriptions are tried before names; if two members share a description, the first
            // field returned wins.
            foreach (var field in _enumType.GetFields())
            {
                var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (attribute != null)
                {
                    if (s == attribute.Description)
                    {
                        return Enum.Parse(_enumType, field.Name);
                    }
                }
            }
            // No description matched, so the text is parsed as a member name; text matching
            // neither makes Enum.Parse throw.
            return Enum.Parse(_enumType, s);
        }
        #endregion

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // When the edited instance is not a property element, both capability flags stay
            // false.
            var propertyElement = context.Instance as Element.PropertyElement;
            var notElem = propertyElement == null;
            var canFloat = propertyElement != null && propertyElement.CanFloat;
            var canString = !notElem && propertyElement.CanString;
            var values = new ArrayList();
            foreach (var value in base.GetStandardValues(context))
            {
                var fieldInfo = _enumType.GetField(Enum.GetName(_enumType, value));
                bool isFloat = Attribute.IsDefined(fieldInfo, typeof(BrowsableFloatAttribute));
                // A BrowsableFloat member is dropped only when it also carries BrowsableAttribute
                // and the element cannot float; without BrowsableAttribute it is kept at this
                // step.
                if (!Attribute.IsDefined(fieldInfo, typeof(BrowsableAttribute)) || canFloat || !isFloat)
                {
                    bool isString = Attribute.IsDefined(fieldInfo, typeof(BrowsableStringAttribute));
                    if (canString || !isString)
                    {
                        var deviceBrowsable = (DeviceBrowsableAttribute)Attribute.GetCustomAttribute(fieldInfo, typeof(DeviceBrowsableAttribute));
                        // A DeviceBrowsable member is kept only if the attribute accepts the
                        // device of the main form's current description.
                        if (deviceBrowsable == null || deviceBrowsable.IsBrowsable(Program.MainForm.CurrentDeviceDescription.Dev))
                        {
                            values.Add(value);
                        }
                    }
                }
            }

            return new StandardValuesCollection(values);
        }
    }
}
