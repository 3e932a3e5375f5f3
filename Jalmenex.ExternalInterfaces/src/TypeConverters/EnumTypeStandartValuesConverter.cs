using System;
using System.ComponentModel;
using System.Linq;

namespace Jalmenex.ExternalInterfaces.TypeConverters
{
    /// <summary>
    /// Shows enum values by the text of their DescriptionAttribute and offers as standard values
    /// only those that are not marked [Browsable(false)].
    /// </summary>
    public class EnumTypeStandartValuesConverter : EnumTypeConverter
    {
        public EnumTypeStandartValuesConverter(Type type) : base(type)
        {
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var values = Enum.GetNames(EnumType)
                .Where(name => IsStandardValue(name))
                .Select(name => Enum.Parse(EnumType, name))
                .ToArray();
            return new StandardValuesCollection(values);
        }

        protected virtual bool IsStandardValue(string name)
        {
            var browsable = (BrowsableAttribute)Attribute.GetCustomAttribute(EnumType.GetField(name), typeof(BrowsableAttribute));
            return browsable?.Browsable ?? true;
        }
    }
}
