using System.Globalization;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Converters;

/// <summary>
/// Shows seconds since 1.1.2000-00:00:00 as a DT literal, e.g. 86400 as "DT#2000-01-02-00:00:00".
/// </summary>
public sealed class DateTimeValueConverter
{
    private static readonly DateTime _epoch = new(2000, 1, 1, 0, 0, 0);

    public string ConvertFromUintToString(uint value) =>
        _epoch.AddSeconds(value).ToString("'DT#'yyyy-MM-dd-HH:mm:ss", CultureInfo.InvariantCulture);
}
