using System;

namespace Jalmenex.ExternalInterfaces.TypeConverters
{
    /// <summary>
    /// Variable types for the elements of an array: every standard value but Array.
    /// </summary>
    public class EnumTypeWithNoArrayConverter : EnumTypeStandartValuesConverter
    {
        public EnumTypeWithNoArrayConverter(Type type) : base(type)
        {
        }

        protected override bool IsStandardValue(string name)
        {
            return name != "Array" && base.IsStandardValue(name);
        }
    }
}
