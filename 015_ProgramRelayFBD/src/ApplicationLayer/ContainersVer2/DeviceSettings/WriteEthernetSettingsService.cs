/*
 * Writes Ethernet settings to a device over Modbus after the device password check. Write streams
 * one result per parameter and turns a failed write into a parameter marked with an error instead
 * of stopping. Apply writes a single parameter, closes the device connection on success, and
 * reports communication failures as DeviceOfflineException.
 */
using Modbus;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings.BoundaryDataObjects;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;

internal class WriteEthernetSettingsService
{
    private readonly IModbusParameterCommunication _communication;
    private readonly ICheckDevicePasswordService _checkDevicePasswordService;

    public WriteEthernetSettingsService(IModbusParameterCommunication communication, ICheckDevicePasswordService checkDevicePasswordService)
    {
        _communication = communication ?? throw new ArgumentNullException(nameof(communication));
        _checkDevicePasswordService = checkDevicePasswordService;
    }

    /// <summary>
    /// As an async iterator, nothing here runs, not even the password check, until the caller
    /// starts enumerating.
    /// </summary>
    public async IAsyncEnumerable<ModbusParameter> Write(IEnumerable<ModbusParameter> parameters, IDevice device,
        IWin32Window owner)
    {
        try
        {
            await _checkDevicePasswordService.GetPasswordFromRepositoryIfExistOrFromUser(device, owner);
        }
        catch (AggregateException exception)
        {
            // Rethrows the innermost exception of the AggregateException with its original stack
            // trace, so callers see the underlying cause.
            ExceptionDispatchInfo.Capture(exception.GetBaseException()).Throw();
        }

        foreach (var parameter in parameters)
        {
            ModbusParameter result;
            try
            {
                await _communication.WriteParameter((ushort)parameter.Register, parameter.Value, parameter.Type, parameter.Size);
                result = parameter;
                // The 100 ms pause follows only a successful write, before its result is yielded;
                // after a failed write the loop moves straight on.
                await Task.Delay(100);
            }
            catch (Exception exception)
            {
                // The innermost exception decides the text: InvalidOperationException and
                // SlaveException give their plain message, and any other exception gives the full
                // ToString text.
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

    public async Task Apply(ModbusParameter applyParameter, IDevice device, IWin32Window owner)
    {
        // Unlike in Write, an AggregateException from the password check is not unwrapped here.
        await _checkDevicePasswordService.GetPasswordFromRepositoryIfExistOrFromUser(device, owner);
        try
        {
            await _communication.WriteParameter((ushort)applyParameter.Register, applyParameter.Value, applyParameter.Type, applyParameter.Size);
            // The connection is closed only after a successful write.
            device.CloseConnection();
        }
        catch (Exception exception) when (exception is InvalidOperationException or SlaveException)
        {
            throw new DeviceOfflineException(Properties.Resources.DeviceOfflineReconnectAndRepeatOperation, exception);
            
        }
    }
}
