/*
 * Marks a property with one EnumTypeSensor value, fixed by the constructor and read back through
 * TypeSensor; at most one per property and not inherited.
 */
using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Тип датчика
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class TypeSensorAttribute : Attribute
    {
        private EnumTypeSensor type;

        public EnumTypeSensor TypeSensor
        {
            get
            {
                return type;
            }
        }

        public TypeSensorAttribute(EnumTypeSensor type)
        {
            this.type = type;
        }
    }
}
