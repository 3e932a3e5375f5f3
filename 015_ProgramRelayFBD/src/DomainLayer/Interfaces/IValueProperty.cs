/*
 * A property holding an object value with minimum and maximum bounds. TrySetValue returns a bool
 * that says whether the value was accepted.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IValueProperty
{
    object Value { get; set; }

    object MinValue { get; set; }
    
    object MaxValue { get; set; }
    
    bool TrySetValue(object value);

    object GetExportValue();
    
    void PerformValueChanged();

    String GetExportType();
}
