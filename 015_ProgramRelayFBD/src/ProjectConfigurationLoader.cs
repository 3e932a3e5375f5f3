/*
 * Writes a project's configuration parameters to a device. Load first validates every container,
 * then sets "plc.l" to 0 and erases retain memory when the device has diagnostic storage. It may
 * also write the protection key. It then writes every parameter and finally sets "plc.l" back to
 * 1. Progress advances once per container during validation and once per parameter during storage,
 * which matches GetParametersCount. Updates are posted to the view through the synchronization
 * context captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD
{
    public sealed class ProjectConfigurationLoader : IConfigurationLoader
    {
        private readonly IProgrammingView _programmingView;
        private readonly IProjectSettingsFacade _projectSettingsFacade;
        private readonly List<IConfigurationParameters> _parameterContainers;
        /// <summary>
        /// This field is captured on the constructing thread, so construction must happen on a
        /// thread that has a context (such as the UI thread), because every progress update calls
        /// Post on it.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        /// <summary>
        /// The containers are copied into a list, so later changes to the source sequence have no
        /// effect; a null sequence makes ToList throw.
        /// </summary>
        public ProjectConfigurationLoader(IProgrammingView programmingView, IEnumerable<IConfigurationParameters> parameterContainers, IProjectSettingsFacade projectSettingsFacade)
        {
            if (projectSettingsFacade == null)
                throw new ArgumentNullException("projectSettingsFacade");

            if (programmingView == null)
                throw new ArgumentNullException("programmingView");
            _programmingView = programmingView;
            _projectSettingsFacade = projectSettingsFacade;
            _parameterContainers = parameterContainers.ToList();
        }

        public int GetParametersCount()
        {
            // Each container counts its parameters plus one for its validation step. For example,
            // containers with 3 and 5 parameters give 4 + 6 = 10.
            return _parameterContainers.Sum(item => item.GetConfigurationParameters().Count() + 1);
        }

        internal void ValidateConfigurationParameters(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            foreach (var item in _parameterContainers)
            {
                // Cancellation is checked before each container, so a cancel throws
                // OperationCanceledException after the containers already validated.
                cancellationToken.ThrowIfCancellationRequested();
                SetProgressValue(++valueProgress, Properties.Resources.String462);
                item.ValidateParameters(deviceCommunication);
            }
        }

        private void StoreConfigurationParameters(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            // The explicit Parameter type in the foreach casts each element, so an element of
            // another type throws InvalidCastException.
            foreach (Parameter parameter in _parameterContainers.SelectMany(item => item.GetConfigurationParameters()))
            {
                cancellationToken.ThrowIfCancellationRequested();
                SetProgressValue(++valueProgress, Properties.Resources.String463);
                // The second argument is text built from the parameter's description, name and
                // error.
                deviceCommunication.WriteParameter(parameter, string.Format(Properties.Resources.String258,
                    parameter.Description, parameter.Name, parameter.Error));
            }
        }

        public void LoadWithoutProtectionParameter(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            // This path never writes the protection key, whatever the device supports.
            Load(ref valueProgress, false, deviceCommunication, cancellationToken);
        }

        private void Load(ref int valueProgress, bool useProtectionParameter, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            // Any exception from validation stops the load before any parameter is written.
            ValidateConfigurationParameters(ref valueProgress, deviceCommunication, cancellationToken);
            // The same Parameter object is reused for the stop value here and the start value at
            // the end.
            var plStartParameter = new Parameter("plc.l", typeof(byte)) { Value = "0" };
            deviceCommunication.WriteParameter(plStartParameter, string.Format(Properties.Resources.String266,
                Properties.Resources.String316));
            EraseRetain(deviceCommunication);
            // The key is written only when the flag is set and the key file name is non-empty.
            if (useProtectionParameter)
            {
                var keyFileName = _projectSettingsFacade.GetProgramKeyFileName();
                if (!string.IsNullOrEmpty(keyFileName))
                {
                    var keyValue = _projectSettingsFacade.GetProgramKeyValueFromFile(keyFileName);
                    WriteProtectionParameter(keyValue, deviceCommunication);
                }
            }

            // If this step throws or is cancelled, "plc.l" stays 0, because the final write is
            // never reached.
            StoreConfigurationParameters(ref valueProgress, deviceCommunication, cancellationToken);

            plStartParameter.Value = "1";
            deviceCommunication.WriteParameter(plStartParameter, Properties.Resources.String267);
        }

        /// <summary>
        /// Whether the key is written depends on the device description's CanSetKey.
        /// </summary>
        public void Load(ref int valueProgress, IDeviceCommunication deviceCommunication, CancellationToken cancellationToken)
        {
            Load(ref valueProgress, _projectSettingsFacade.GetDeviceDescription().CanSetKey, deviceCommunication, cancellationToken);
        }

        /// <summary>
        /// Post is asynchronous; each call captures its own value, so later increments don't change
        /// an update already posted.
        /// </summary>
        private void SetProgressValue(int value, string message)
        {
            _syncContext.Post(a => _programmingView.SetProgressValue(value, message), null);
        }

        private void EraseRetain(IDeviceCommunication deviceCommunication)
        {
            // The erase is skipped unless some storage is Diagnostic; an empty storage list also
            // skips it, because All returns true on an empty sequence.
            if (_projectSettingsFacade.GetDeviceDescription().Architecture.StorageDescriptions.All(item => item.StorageType != StorageType.Diagnostic))
                return;
            var retainEParameter = new Parameter("ret.e", typeof(void), Properties.Resources.String287);
            deviceCommunication.WriteParameter(retainEParameter, string.Format(Properties.Resources.String258,
                retainEParameter.Description, retainEParameter.Name, retainEParameter.Error));
        }

        internal void WriteProtectionParameter(uint keyValue, IDeviceCommunication deviceCommunication)
        {
            // The key is sent as an invariant-culture decimal string; for example, 305419896
            // becomes "305419896".
            var parameter = new Parameter("EdS", typeof(uint), Properties.Resources.KeyParameterDescription) { Value = keyValue.ToString(CultureInfo.InvariantCulture)};
            deviceCommunication.WriteParameter(parameter, string.Format(Properties.Resources.String258,
                parameter.Description, parameter.Name, parameter.Error));
        }

        /// <summary>
        /// This passes a ProgrammingPresenter that wraps this loader and the project's view to the
        /// facade, which runs the store.
        /// </summary>
        public bool StoreToDevice(System.IO.Stream framesStream, IDeviceCommunication deviceCommunication, ProgramRelayFBD.Behaviors.IMessageStreamOut errorStreamOut)
        {
            return _projectSettingsFacade.StoreToDevice(new ProgrammingPresenter(_programmingView, this, deviceCommunication, framesStream, errorStreamOut));
        }
    }
}
