using System.Text;

namespace Jalmenex.STEditor.Infrastructure.Adapters.Converters;

/// <summary>
/// Shows a time in milliseconds as a TIME literal, e.g. 5400000 as "T#1h30m". Zero parts are left
/// out; no time at all is "T#0ms".
/// </summary>
public sealed class TimeValueConverter
{
    private static readonly (string Unit, uint Milliseconds)[] _units =
    {
        ("d", 24u * 60 * 60 * 1000),
        ("h", 60u * 60 * 1000),
        ("m", 60u * 1000),
        ("s", 1000u),
        ("ms", 1u)
    };

    public string ConvertFromUintToString(uint value)
    {
        if (value == 0)
        {
            return "T#0ms";
        }

        var text = new StringBuilder("T#");
        foreach (var (unit, milliseconds) in _units)
        {
            var count = value / milliseconds;
            value %= milliseconds;
            if (count != 0)
            {
                text.Append(count).Append(unit);
            }
        }
        return text.ToString();
    }
}
