using Modbus;
using Modbus.Message;

using ProgramRelayFBD.Properties;

using System;
using System.IO;
using System.Linq;

using TransportLevel;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// стандартный MODBUS-ответ, который приходит с устройства в рамках туннелирования PRM
    /// </summary>
    public sealed class PrmTunnelResponse : IModbusMessage
    {
        private const byte _prmMeiType = 1;

        /// <inheritdoc />
        public byte FunctionCode { get; set; }

        /// <inheritdoc />
        public byte SlaveAddress { get; set; }

        /// <inheritdoc />
        public byte[] MessageFrame
        {
            // Rebuilt on every read from SlaveAddress and the stored PDU. It is only valid after
            // Initialize, since ProtocolDataUnit is null before that.
            get
            {
                byte[] pdu = ProtocolDataUnit;
                using (var ms = new MemoryStream(1 + pdu.Length))
                {
                    ms.WriteByte(SlaveAddress);
                    ms.Write(pdu, 0, pdu.Length);
                    return ms.ToArray();
                }
            }
        }

        /// <inheritdoc />
        public byte[] ProtocolDataUnit { get; private set; }

        /// <inheritdoc />
        public ushort TransactionId { get; set; }

        /// <inheritdoc />
        public void Initialize(byte[] frame)
        {
            /* Формат ответа:
             0   UINT8 Идентификатор устройства
             1   UINT8 Идентификатор функции (0x2B)
             2   UINT8 Подфункция MEI = 0x01
             3-4 UINT16 Номер пакета.
                 0 – пакет данных
                 В случае если пакет является последним, старший бит взводится в 1.
             5-8 UINT32 Данные. Формат PRM пакета
             9-N UINT8 Данные приёма. Если есть
             N+1…N+2 UINT16 Контрольная сумма CRC */
            if (frame is null)
                throw new ArgumentNullException(nameof(frame));
            // Fewer than 9 bytes cannot hold the header, the package number and the 4-byte status
            // read below.
            if (frame.Length < 9)
                throw new FormatException(Resources.OnlineDebug_FrameSizeTooSmall);
            SlaveAddress = frame[0];
            // The function code is stored as received and is not compared with 0x2B.
            FunctionCode = frame[1];
            // Устройство может вернуть ответ с указанием, что MEI не поддерживается или с кодом _prmMeiType.
            // Остальные ответы должны дальше считаться недопустимыми.
            if (frame[2] != _prmMeiType)
                throw new SlaveException();
            var packageNumber = BitConverter.ToUInt16(frame.Skip(3).Take(2).ToArray(), 0);
            var data = frame.Skip(5).Take(4).ToArray();
            var loaderStatus = BitConverter.ToUInt32(data, 0);
            // Together the two branches hold for any nonzero status, whatever the package number.
            // A zero status skips decoding.
            if (packageNumber == 0 && loaderStatus != 0 || packageNumber != 0 && loaderStatus != 0)
            {
                TransportLevel.LoaderProtocol.Decode(data);
            }
            // Keeps bytes 1–8: function code, MEI type, package number and status. Any receive
            // data and the CRC after index 8 are dropped, so a 14-byte frame still yields an
            // 8-byte PDU.
            ProtocolDataUnit = frame.Skip(1).Take(8).ToArray();
        }
    }
}
