/*
 * Option enums with description keys for the UI. Their numbers are not interchangeable: Discret is
 * 0 in ModeDiscreteOutput but 1 in TypeInputEnum, though both share the key String255.
 */
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Attributes;
namespace ProgramRelayFBD
{
    /// <summary>
    /// Each value is the unit's length in milliseconds, e.g. Min = 60 × 1000 = 60000 and Hour = 60
    /// × 60000 = 3600000.
    /// </summary>
    public enum ScaleTimeCycle
    {
        [MyDescription("String199")] Ms = 1,
        [MyDescription("String129")] Sec = 1000,
        [MyDescription("String130")] Min = 60000,
        [MyDescription("String131")] Hour = 3600000
    }

    public enum ModeDiscreteOutput
    {
        [MyDescription("String255")] Discret = 0,
        [MyDescription("String279")] PWM = 1
    }

    public enum PidMode
    {
        [MyDescription("String613")] Heater = 0,
        [MyDescription("String614")] Cooler = 1
    }

    public enum PortType
    {
        Input = 0,
        Output = 1
    }

    public enum StoreMode
    {
        [MyDescription("String662")] BeforeLoading = 0,
        [MyDescription("String663")] AfterLoading = 1
    }

    /// <summary>
    /// Unlike ScaleTimeCycle, these values are plain ordinals 0 to 3, not unit lengths.
    /// </summary>
    public enum TimeScale
    {
        [MyDescription("String129")] Sec = 0,
        [MyDescription("String130")] Min = 1,
        [MyDescription("String131")] Hour = 2,
        [MyDescription("String132")] Day = 3
    }

    public enum TypeInputEnum
    {
        [MyDescription("String256")] Analogue = 0,
        [MyDescription("String255")] Discret = 1
    }
}
