/*
 * An immutable pair of a date-time value and a float correction, both fixed at construction.
 */
using System;

namespace ProgramRelayFBD.DomainLayer.SchemeModels;
public sealed class DateTimeModelSnapshot
{
    public DateTime DateTime { get; }
    public float Correction { get; }
        
    public DateTimeModelSnapshot(DateTime dateTime, float correction)
    {
        DateTime = dateTime;
        Correction = correction;
    }
}
