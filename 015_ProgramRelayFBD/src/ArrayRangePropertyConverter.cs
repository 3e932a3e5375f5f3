/*
 * Converts between the text a user types for an array's index ranges and a list of range objects,
 * for use in a property grid. Incoming text is validated first. Valid text is parsed into a list.
 * Invalid text leaves the current property value in place and stores a FormatException, which
 * Release hands out once and then clears. Outgoing text comes from wrapping the ranges in an array
 * type and asking it for its range string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Threading;
using Array_range = Jalmenex.ProgrammableRelay.ArrayRange;
using Array_type = Jalmenex.ProgrammableRelay.ArrayType;
using VariableType = Jalmenex.ProgrammableRelay.VariableType;

namespace ProgramRelayFBD;

public sealed class ArrayRangePropertyConverter : TypeConverter,
    Jalmenex.ExternalInterfaces.Interfaces.IExceptionInterceptor
{
    /// <summary>
    /// Set by ConvertFrom on invalid input and cleared by Release, so it holds at most the latest
    /// unreported error.
    /// </summary>
    private Exception _exception = null;

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        var text = value as string;
        var validator = new InfrastructureLayer.Adapters.VariablesTable.Validation.ArrayVariableRangeValidator();
        var result = validator.GetValidationResult(value, new ValidationContext(context));

        if (result == ValidationResult.Success)
        {
            var parser = new InfrastructureLayer.Adapters.VariablesTable.ArrayRangeParser();
            return parser.ParseRange(text).ToList();
        }

        // The error is stored rather than thrown, so the conversion returns normally and a caller
        // picks the error up through Release.
        _exception = new FormatException(result.ErrorMessage);
        // мы хотим сохранить в настройках только корректные значения, поэтому возвращаем текущий диапазон. он корректен, иначе не был бы установлен
        return context.PropertyDescriptor?.GetValue(context.Instance) as IReadOnlyList<Array_range>;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => true;

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
        Type destinationType)
    {
        var ranges = value as IReadOnlyList<Array_range>;
        // The ranges are wrapped in an array type only to get its range string; the variable type
        // passed is -1 cast with unchecked, not a named member.
        return new Array_type(unchecked((VariableType)(-1)), ranges).GetRangesAsString();
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType) => true;

    /// <summary>
    /// Interlocked.Exchange returns the stored exception and leaves null in one step, so each error
    /// is handed out at most once; null means none is pending.
    /// </summary>
    public Exception Release() => Interlocked.Exchange(ref _exception, null);
}
