/*
 * Screen grid options whose GridStep accepts only 2 to 1000; any other value becomes 10.
 */
using ProgramRelayFBD.ApplicationLayer.Settings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

public sealed class ScreenGridSettingsConfig
{
    public const int DefaultGridStep = 10;
    public const int MinGridStep = 2;
    public const int MaxGridStep = 1000;

    public bool IsGridEnabled { get; set; }

    public int GridStep
    {
        get => _gridStep;
        set => _gridStep = NormalizeGridStep(value);
    }

    /// <summary>
    /// Out-of-range values are replaced, not clamped: 1 and 1001 both give 10, while 2 and 1000
    /// stay as set.
    /// </summary>
    private static int NormalizeGridStep(int value) =>
        (value >= MinGridStep && value <= MaxGridStep)
            ? value
            : DefaultGridStep;

    private int _gridStep = DefaultGridStep;
}
