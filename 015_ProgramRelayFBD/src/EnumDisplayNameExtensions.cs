using System;
using System.ComponentModel;
using System.Reflection;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Имя значения перечисления для пользователя: текст его атрибута Description, иначе само имя.
    /// </summary>
    internal static class EnumDisplayNameExtensions
    {
        public static string ToDisplayName(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
