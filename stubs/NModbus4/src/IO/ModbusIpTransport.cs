// Stands in for NModbus4's TCP transport (NModbus4 is not served by the registry): Modbus TCP
// frames, an MBAP header before the unit identifier and the PDU, over a TCP client that may
// connect after the master is made.
using System;
using System.IO;
using System.Net.Sockets;
using Modbus.Message;

namespace Modbus.IO
{
    internal sealed class ModbusIpTransport : ModbusTransport
    {
        private readonly TcpClient _client;
        private ushort _transactionId;

        public ModbusIpTransport(TcpClient client)
        {
            _client = client ?? throw new ArgumentNullException(nameof(client));
        }

        public override int ReadTimeout
        {
            get => _client.ReceiveTimeout == 0 ? System.Threading.Timeout.Infinite : _client.ReceiveTimeout;
            set => _client.ReceiveTimeout = value < 0 ? 0 : value;
        }

        public override int WriteTimeout
        {
            get => _client.SendTimeout == 0 ? System.Threading.Timeout.Infinite : _client.SendTimeout;
            set => _client.SendTimeout = value < 0 ? 0 : value;
        }

        protected override void Write(IModbusMessage request)
        {
            request.TransactionId = unchecked(++_transactionId);
            byte[] message = request.MessageFrame;
            var frame = new byte[6 + message.Length];
            frame[0] = (byte)(request.TransactionId >> 8);
            frame[1] = (byte)request.TransactionId;
            frame[4] = (byte)(message.Length >> 8);
            frame[5] = (byte)message.Length;
            Array.Copy(message, 0, frame, 6, message.Length);
            // GetStream throws InvalidOperationException while the client is not connected.
            Translate(() => _client.GetStream().Write(frame, 0, frame.Length));
        }

        protected override byte[] Read(IModbusMessage request)
        {
            while (true)
            {
                byte[] header = ReadBytes(6);
                int length = (header[4] << 8) | header[5];
                if (length < 3)
                {
                    throw new IOException($"Response length {length} is too short.");
                }

                byte[] frame = ReadBytes(length);
                // An answer to an attempt that timed out earlier is skipped.
                if (((header[0] << 8) | header[1]) == request.TransactionId)
                {
                    return frame;
                }
            }
        }

        private byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            int offset = 0;
            NetworkStream stream = _client.GetStream();
            while (offset < count)
            {
                int read = Translate(() => stream.Read(buffer, offset, count - offset));
                if (read == 0)
                {
                    throw new IOException("The connection was closed by the slave.");
                }

                offset += read;
            }

            return buffer;
        }

        /// <summary>
        /// A socket timeout surfaces as <see cref="TimeoutException"/>, as over a serial port.
        /// </summary>
        private static T Translate<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (IOException exception) when (exception.InnerException is SocketException socketException && (socketException.SocketErrorCode == SocketError.TimedOut || socketException.SocketErrorCode == SocketError.WouldBlock))
            {
                throw new TimeoutException(exception.Message, exception);
            }
        }

        private static void Translate(Action action) => Translate(() =>
        {
            action();
            return 0;
        });
    }
}
