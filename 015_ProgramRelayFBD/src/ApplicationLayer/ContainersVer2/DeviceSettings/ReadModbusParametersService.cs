using Modbus;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;

/// <summary>
/// Reads the device settings parameters one after another from their Modbus registers.
/// </summary>
internal class ReadModbusParametersService
{
    private readonly IModbusParameterCommunication _communication;

    public ReadModbusParametersService(IModbusParameterCommunication communication)
    {
        _communication = communication ?? throw new ArgumentNullException(nameof(communication));
    }

    /// <summary>
    /// Yields one result per parameter in input order; a failed read is reported on that parameter
    /// and the remaining ones are still read.
    /// </summary>
    public async IAsyncEnumerable<ModbusParameter> Read(IEnumerable<ModbusParameter> parameters, IDevice device)
    {
        foreach (var parameter in parameters)
        {
            ModbusParameter result;
            try
            {
                var value = await _communication.ReadParameter((ushort)parameter.Register, parameter.Size, parameter.Type);
                result = parameter.AddValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            catch (Exception exception)
            {
                result = exception.GetBaseException() switch
                {
                    InvalidOperationException invalidOperationException => parameter.MarkAsError(invalidOperationException.Message),
                    SlaveException slaveException => parameter.MarkAsError(slaveException.Message),
                    _ => parameter.MarkAsError(exception.ToString())
                };
            }

            yield return result;
        }
    }
}
