/*
 * Reads the parameters under a settings tree node from a device, then refreshes the node's model
 * from the values read. The parameter list comes from the node's model info through the factory.
 * The port is opened and the parameters are read on a worker thread, then the model is updated
 * after the await. Closing the port and re-enabling the read button run in finally, even on
 * failure. Failures surface as InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.ApplicationLayer.DeviceSettings;

namespace ProgramRelayFBD.ApplicationLayer.Series200.DeviceSettings
{
    internal class ReadParametersService : IReadParametersService
    {
        #region Fields       

        private readonly IDeviceParameterFactory _deviceParameterFactory;

        #endregion



        #region Constructors

        public ReadParametersService(IDeviceParameterFactory deviceParameterFactory)
        {
            _deviceParameterFactory = deviceParameterFactory ?? throw new System.ArgumentNullException(nameof(deviceParameterFactory));
        }

        #endregion



        #region Methods

        public async Task ReadByTreeNode(TreeNodeEx treeNode, IDevice device, IDeviceSettingsPresenter deviceSettingsPresenter)
        {
            if (treeNode == null)
            {
                // A null node returns without touching the button or the port.
                return;
            }

            // GetParameters is a lazy iterator, so the factory actually runs when the list is
            // built inside the worker task.
            IEnumerable<IParameter> parameters = GetParameters(treeNode);
            deviceSettingsPresenter.DisableReadButton();

            try
            {
                await Task.Run(() =>
                {
                    device.TryOpenPort();
                    ReadParametersFromDevice(parameters, device);
                });

                // Reached only when opening and reading did not throw, so a failed read leaves the
                // model unchanged.
                UpdateModels(treeNode);
            }
            finally
            {
                // Runs after success or failure, including when opening the port threw.
                device.TryClosePort();
                deviceSettingsPresenter.EnableReadButton();
            }
        }

        private static void UpdateModels(TreeNodeEx node)
        {
            StringBuilder error = new();

            // Errors come back through the out string, and any non-empty text becomes an
            // exception.
            node.ParamsContainer.UpdateModelFromParameters(out string errors);

            if (!string.IsNullOrEmpty(errors))
            {
                error.Append(errors);
            }

            string error_str = error.ToString();

            if (!string.IsNullOrEmpty(error_str))
            {
                throw new System.InvalidOperationException(error_str);
            }
        }

        private static void ReadParametersFromDevice(IEnumerable<IParameter> parameters, IDevice device)
        {
            int error_flags_count = 0;
            StringBuilder error_string = new();
            List<IParameter> parameterList = new(parameters);

            // An empty list counts as a failure, giving the read-error header, a new line, then
            // the empty-list text.
            if (parameterList.Count == 0)
            {
                error_string.Append(Properties.Resources.EmptyParamList);
                error_flags_count++;
            }
            else
            {
                foreach (IParameter p in parameterList)
                {
                    // Each parameter is cast to Parameter, so any other IParameter implementation
                    // throws InvalidCastException.
                    device.ReadParameter((Parameter)p);
                }
            }

            if (error_flags_count > 0)
            {
                throw new System.InvalidOperationException(
                    $"{Properties.Resources.CommandReadError}{Environment.NewLine}{error_string}"
                    );
            }
        }

        private IEnumerable<IParameter> GetParameters(TreeNodeEx node)
        {
            if (node == null)
            {
                yield break;
            }

            // Missing model info yields no parameters, which ends in the empty-list error.
            foreach (IParameter p in node.ParamsContainer.GetModelInfo()?.GetDeviceParameters(_deviceParameterFactory) ?? Enumerable.Empty<IParameter>())
            {
                yield return p;
            }
        }

        #endregion
    }
}
