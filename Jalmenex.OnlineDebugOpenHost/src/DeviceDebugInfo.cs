namespace Jalmenex.OnlineDebugOpenHost
{
    /// <summary>
    /// What the relay can take for online debugging.
    /// </summary>
    public sealed class DeviceDebugInfo
    {
        public DeviceDebugInfo(int commandBufferSize, int maxFragmentSize)
        {
            CommandBufferSize = commandBufferSize;
            MaxFragmentSize = maxFragmentSize;
        }

        /// <summary>
        /// Bytes of command data that one command block may hold.
        /// </summary>
        public int CommandBufferSize { get; }

        /// <summary>
        /// Bytes of command data that one write request may carry.
        /// </summary>
        public int MaxFragmentSize { get; }
    }
}
