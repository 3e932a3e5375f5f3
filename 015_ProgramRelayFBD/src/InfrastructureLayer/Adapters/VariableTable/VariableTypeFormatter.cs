/*
 * Turns text into a boxed uint, int or float for the given variable type, using the standard
 * TypeDescriptor converters. Parse lets conversion errors and unsupported types throw, while
 * TryParse reports them as false with a null result.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;
using ProgramRelayFBD.DomainLayer;
using Jalmenex.ProgrammableRelay;
using System;
using System.ComponentModel;
using System.Globalization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    internal sealed class VariableTypeFormatter : IVariableTypeFormatter
    {
        public object Parse(string value, Jalmenex.ProgrammableRelay.VariableType variableType)
        {
            // Single text has commas turned into dots and is read with the invariant culture, so
            // "1,5" and "1.5" both give 1.5. The integer types convert with the current culture.
            return variableType switch
            {
                Jalmenex.ProgrammableRelay.VariableType.UInt32 => TypeDescriptor.GetConverter(typeof(uint)).ConvertFrom(value)!,
                Jalmenex.ProgrammableRelay.VariableType.Int32 => TypeDescriptor.GetConverter(typeof(int)).ConvertFrom(value)!,
                Jalmenex.ProgrammableRelay.VariableType.Single => TypeDescriptor.GetConverter(typeof(float)).ConvertFrom(EmptyTypeDescriptorContext.Insance, CultureInfo.InvariantCulture, value.Replace(',', '.'))!,
                _ => throw new NotSupportedException()
            };
        }

        public bool TryParse(string value, Jalmenex.ProgrammableRelay.VariableType variableType, out object? result)
        {
            try
            {
                result = variableType switch
                {
                    Jalmenex.ProgrammableRelay.VariableType.UInt32 => TypeDescriptor.GetConverter(typeof(uint)).ConvertFrom(value),
                    Jalmenex.ProgrammableRelay.VariableType.Int32 => TypeDescriptor.GetConverter(typeof(int)).ConvertFrom(value),
                    Jalmenex.ProgrammableRelay.VariableType.Single => TypeDescriptor.GetConverter(typeof(float)).ConvertFrom(EmptyTypeDescriptorContext.Insance, CultureInfo.InvariantCulture, value.Replace(',', '.')),
                    _ => throw new NotSupportedException()
                };
                return true;
            }
            catch (Exception e) when (e.GetBaseException() is FormatException || e.GetBaseException() is OverflowException || e.GetBaseException() is NotSupportedException)
            {
              
            }

            // The converters wrap parse failures in an outer exception, so the filter tests the
            // base exception. For example, "4294967296" for UInt32 ends in OverflowException and
            // lands here, as does an unsupported type; other exceptions propagate.
            result = null;
            return false;
        }
    }
}
