/*
 * Creates a device settings presenter for a main form, with a progress form and Modbus parameter
 * communication. The event aggregator is optional and defaults to null.
 */
using CommandProcessor;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Adapters.DeviceSettings;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IDeviceSettingsPresenterFactory
    {
        DeviceSettingsPresenter Create(IFormView mainForm, IShowProgressForm showProgressForm, IModbusParameterCommunication modbusParameterCommunication, IEventAggregator eventAggregator = null);
    }
}
