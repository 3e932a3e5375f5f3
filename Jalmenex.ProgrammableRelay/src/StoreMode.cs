namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// When a network variable written by the program keeps its value in the device.
    /// </summary>
    public enum StoreMode
    {
        Never,
        AfterLoading
    }
}
