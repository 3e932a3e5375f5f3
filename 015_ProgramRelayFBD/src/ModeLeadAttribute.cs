/*
 * Marks a property with one TypeInputEnum value, fixed by the constructor and read back through
 * TypeLead; one per property, not inherited.
 */
using System;

namespace ProgramRelayFBD
{   
    /// <summary>
    /// Аннотация типов ввода каждому входу
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class ModeLeadAttribute : Attribute
    {
        TypeInputEnum type;

        public TypeInputEnum TypeLead { get { return type; } }

        public ModeLeadAttribute(TypeInputEnum type)
        {
            this.type = type;
        }
    }
}
