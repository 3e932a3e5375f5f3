/*
 * Holds the decoded parts of a received message. Only the slave address and the transaction id can
 * be changed after construction.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Details.OnlineDebugging;

internal class Frame
{
    #region Ctor

    public Frame(byte functionCode, byte[] messageFrame, byte[] protocolDataUnit, byte slaveAddress, ushort transactionId) =>
        (FunctionCode, MessageFrame, ProtocolDataUnit, SlaveAddress, TransactionId) = (functionCode, messageFrame, protocolDataUnit, slaveAddress, transactionId);

    #endregion

    #region Properties

    public byte FunctionCode { get; }

    public byte[] MessageFrame { get; }

    public byte[] ProtocolDataUnit { get; }

    /// <summary>
    /// Settable because OnlineDebugEthernetResponse passes its own SlaveAddress and TransactionId
    /// setters through to this object.
    /// </summary>
    public byte SlaveAddress { get; set; }

    public ushort TransactionId { get; set; }

    #endregion
}
