/*
 * Marks a property with one ModeDiscreteOutput value, fixed by the constructor and read back
 * through Value; at most one per property and not inherited.
 */
using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Атрибут для дискретного выхода
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class DiscreteOutputAttribute : Attribute
    {
        private ModeDiscreteOutput value;

        public ModeDiscreteOutput Value
        {
            get
            {
                return value;
            }
        }

        public DiscreteOutputAttribute(ModeDiscreteOutput value)
        {
            this.value = value;
        }
    }
}
