namespace ProgramRelayFBD
{
    /// <summary>
    /// Codes with which the poll of the port reports to the main window (its IProgress of
    /// Tuple&lt;int, object&gt;).
    /// </summary>
    public enum ConnectingPhases
    {
        /// <summary>
        /// No device answered; the payload is the reason.
        /// </summary>
        TestConnectionFailedByCheckSum = 0,

        /// <summary>
        /// A device answered; the payload holds its Dev value.
        /// </summary>
        TestConnectionSuccess = 1,

        /// <summary>
        /// Text of a port error, empty when there is none.
        /// </summary>
        ConnectingData = 5
    }
}
