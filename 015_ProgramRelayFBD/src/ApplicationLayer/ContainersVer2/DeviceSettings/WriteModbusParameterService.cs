/*
 * Writes a batch of Modbus parameters to a device one at a time and streams each one back as soon
 * as it is handled. A parameter comes back unchanged if its write succeeds, or marked with an
 * error message if it fails. The port is opened once before the batch and closed in a finally
 * block after it. If the port cannot be opened, every parameter is returned as an error and no
 * write is tried. A failed write does not stop the rest of the batch.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.Properties;
using Modbus;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings
{
    /// <summary>
    /// Сервис, записывающий параметры типа "ModbusParameter"
    /// </summary>
    internal class WriteModbusParameterService
    {
        /// <summary>
        /// Сервис обмена параметрами Modbus
        /// </summary>
        private readonly IModbusParameterCommunication _communication;

        /// <summary>
        /// Конструктор класса <see cref="WriteModbusParameterService"/>
        /// </summary>
        /// <param name="communication">Сервис обмена параметрами Modbus</param>
        public WriteModbusParameterService(IModbusParameterCommunication communication)
        {
            _communication = communication ?? throw new ArgumentNullException(nameof(communication));
        }

        /// <summary>
        /// Записывает значения переданных параметров
        /// </summary>
        /// <param name="parameters">Параметры, значения которых следует записать</param>
        /// <param name="device">Устройство, в которое происходит запись параметров</param>
        /// <returns>Записанные параметры</returns>
        public async IAsyncEnumerable<ModbusParameter> Write(IEnumerable<ModbusParameter> parameters, IDevice device)
        {
            var items = parameters.ToList();
            if (!device.TryOpenPort())
            {
                foreach (var item in items.Select(item => item.MarkAsError(Resources.String420))) { yield return item; }
                // Stopping here means the try block is never entered, so the finally block never
                // closes a port that was not opened.
                yield break;
            }
            try
            {
                foreach (var item in items)
                {
                    ModbusParameter result;
                    try
                    {
                        await _communication.WriteParameter((ushort)item.Register, item.Value, item.Type, item.Size, default);
                        result = item;
                    }
                    catch (Exception exception)
                    {
                        // GetBaseException unwraps nested inner exceptions. A known exception
                        // wrapped in another exception still matches one of the cases below.
                        var baseException = exception.GetBaseException();

                        // The two known exception types keep only their message. Any other failure
                        // records the full text of the outer exception, including its stack trace.
                        result = baseException switch
                        {
                            InvalidOperationException invalidException 
                                => item.MarkAsError(invalidException.Message),
                            SlaveException slaveException 
                                => item.MarkAsError(slaveException.Message),
                            _ => item.MarkAsError(exception.ToString()),
                        };
                    }
                    // This yield sits outside the inner try/catch because C# does not allow yield
                    // return inside a try block that has a catch clause.
                    yield return result;
                }
            }
            finally
            {
                // Reached also when the caller stops the enumeration early.
                device.TryClosePort();
            }
        }
    }
}
