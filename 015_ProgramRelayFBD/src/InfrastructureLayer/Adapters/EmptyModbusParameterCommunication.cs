/*
 * Stands in for Modbus parameter communication without contacting any device. Reads complete at
 * once with a new empty object, and writes complete at once, ignoring every argument and the
 * cancellation token.
 */
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using System.Threading;
using System.Threading.Tasks;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class EmptyModbusParameterCommunication : IModbusParameterCommunication
    {
        public Task<object> ReadParameter(ushort address, int dataLength, System.Type parameterType, CancellationToken token = default)
        {
            return Task.FromResult(new object());
        }

        public Task WriteParameter(ushort address, object value, System.Type type, int typeSize, CancellationToken token = default)
        {
          return  Task.FromResult(true);
        }
    }
}
