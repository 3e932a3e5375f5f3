namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Physical interface through which a device is reached.
    /// </summary>
    public enum InterfaceType
    {
        RS485,
        Ethernet,

        /// <summary>
        /// A device polled by the relay rather than reached from the computer.
        /// </summary>
        RemoteDevice,
        Unknow,
        Lora,

        Rs485 = RS485,
        Tcp = Ethernet,
        PartN = RS485,
        PartNm = Ethernet
    }
}
