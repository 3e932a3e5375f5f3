/*
 * Runs a device programming pass synchronously and returns its outcome as an already completed
 * task. It sets the loader's progress maximum and lets the loader write the frames stream. Any
 * exception becomes a false result, and its base exception's message is written to the error
 * stream.
 */
using System.IO;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Behaviors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Programming
{
    internal sealed class ProgrammingDeviceController : IProgrammingController
    {
        private readonly IDeviceCommunication _deviceCommunication;

        public ProgrammingDeviceController(IDeviceCommunication deviceCommunication)
        {
            _deviceCommunication = deviceCommunication;
        }

        public Task<bool> Programming(Stream framesStream, IDeviceLoader configurationLoader, IMessageStreamOut errorStreamOut)
        {
            TaskCompletionSource<bool> taskCompletionResult = new TaskCompletionSource<bool>();
            try
            {
                // The maximum is 100 plus the parameter count plus 1; with 5 configuration
                // parameters it is 106.
                configurationLoader.SetProgressMaxValue(100 + configurationLoader.GetConfigurationParametersCount() + 1);
                configurationLoader.WriteStreamToDevice(framesStream, _deviceCommunication);
                taskCompletionResult.SetResult(true);
            }
            catch (System.Exception ex)
            {
                taskCompletionResult.SetResult(false);
                errorStreamOut.WriteMessage(ex.GetBaseException().Message);
            }

            return taskCompletionResult.Task;
        }
    }
}
