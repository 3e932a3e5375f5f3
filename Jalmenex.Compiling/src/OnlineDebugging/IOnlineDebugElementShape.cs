namespace Jalmenex.Compiling.OnlineDebugging
{
    /// <summary>
    /// What shows a value that is read from the device.
    /// </summary>
    public interface IOnlineDebugElementShape
    {
        void SetNewValue(byte[] value);

        void ResetValue();
    }
}
