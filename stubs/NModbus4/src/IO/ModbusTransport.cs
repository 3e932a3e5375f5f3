// Stands in for NModbus4's Modbus.IO.ModbusTransport (NModbus4 is not served by the registry): the
// link a master sends its requests over. It checks each response against its request and sends
// the request again after a timeout or an I/O fault, Retries times at most.
using System;
using System.IO;
using Modbus.Message;

namespace Modbus.IO
{
    public abstract class ModbusTransport
    {
        private readonly object _sync = new object();

        internal ModbusTransport()
        {
        }

        /// <summary>
        /// How many times a request is sent again after the first attempt failed.
        /// </summary>
        public int Retries { get; set; } = 3;

        /// <summary>
        /// Milliseconds; <see cref="System.Threading.Timeout.Infinite"/> waits without end.
        /// </summary>
        public abstract int ReadTimeout { get; set; }

        public abstract int WriteTimeout { get; set; }

        /// <summary>
        /// Sends the request and returns the response frame in the form the message's
        /// <see cref="IModbusMessage.Initialize"/> takes. An exception response becomes
        /// <see cref="SlaveException"/>.
        /// </summary>
        internal byte[] UnicastMessage(IModbusMessage request)
        {
            lock (_sync)
            {
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        Write(request);
                        byte[] frame = Read(request);
                        Validate(request, frame);
                        return frame;
                    }
                    catch (Exception exception) when ((exception is TimeoutException || exception is IOException) && attempt < Retries)
                    {
                    }
                }
            }
        }

        protected abstract void Write(IModbusMessage request);

        /// <summary>
        /// Reads one whole response frame; its first byte is the slave address, the second the
        /// function code.
        /// </summary>
        protected abstract byte[] Read(IModbusMessage request);

        private static void Validate(IModbusMessage request, byte[] frame)
        {
            byte functionCode = request.FunctionCode;
            if (frame[0] != request.SlaveAddress)
            {
                throw new IOException($"Response slave address {frame[0]} does not match request {request.SlaveAddress}.");
            }

            if (frame[1] == (functionCode | 0x80))
            {
                throw new SlaveException(frame[0], functionCode, frame[2]);
            }

            if (frame[1] != functionCode)
            {
                throw new IOException($"Response function code {frame[1]} does not match request {functionCode}.");
            }
        }
    }
}
