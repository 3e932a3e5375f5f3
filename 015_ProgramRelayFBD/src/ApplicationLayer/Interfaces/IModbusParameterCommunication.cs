/*
 * Reads and writes a parameter at a ushort address in the range 0 to 65535; a read returns a boxed
 * object that the caller must cast to parameterType.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Interfaces;

public interface IModbusParameterCommunication
{
    /// <summary>
    /// The token defaults to CancellationToken.None, which never signals cancellation.
    /// </summary>
    Task<object> ReadParameter(ushort address, int dataLength, Type parameterType, CancellationToken token = default(CancellationToken));

    Task WriteParameter(ushort address, object value, Type type, int typeSize, CancellationToken token = default(CancellationToken));
}
