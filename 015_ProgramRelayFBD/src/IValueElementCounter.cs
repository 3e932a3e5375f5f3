/*
 * Exposes an element's settable Count value property.
 */
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD
{
    public interface IValueElementCounter
    {
        ValueProperty Count { get; set; }
    }
}
