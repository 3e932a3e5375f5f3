namespace Jalmenex.ProgrammableRelay.Series200
{
    /// <summary>
    /// Description of a LoRa interface: its exchange buffer and power-loss notification.
    /// </summary>
    public class LoraInterfaceDescription : BaseInterfaceDescription
    {
        public bool CanNotifyOnPowerLoss { get; set; }

        public int BufferStartAddress { get; set; }

        public int BufferMaxSize { get; set; }
    }
}
