using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Аттрибут для обозначения видимости свойства на панеле свойств при значении "ОЗУ" свойства "Сохрание состояния"
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class BrowsableOfRetainAttribute : Attribute
    {
        /// <summary>
        /// Marker attribute with no data; only its presence on a property is checked.
        /// </summary>
        public BrowsableOfRetainAttribute()
        {
        }
    }
}
