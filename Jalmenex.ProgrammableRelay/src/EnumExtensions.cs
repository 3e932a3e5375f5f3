using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Jalmenex.ProgrammableRelay
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Text of the <see cref="DescriptionAttribute"/> of the value, from whichever of its names
        /// carries one; the name itself when none does.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var description = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => Equals(field.GetValue(null), value))
                .Select(field => field.GetCustomAttribute<DescriptionAttribute>())
                .FirstOrDefault(attribute => attribute != null);
            return description?.Description ?? value.ToString();
        }
    }
}
