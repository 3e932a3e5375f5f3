using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Помечает свойство, значение которого окно свойств редактирует через вложенное свойство с
    /// заданным именем.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExternalPropertyAttribute : Attribute
    {
        public ExternalPropertyAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        /// <summary>
        /// Имя вложенного свойства.
        /// </summary>
        public string PropertyName { get; }
    }
}
